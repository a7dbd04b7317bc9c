using System.Windows.Input;
using System.Windows.Interop;

using OtterClip.App.Interop;

namespace OtterClip.App.Hotkey;

/// <summary>Registers one global hotkey, given as a descriptor such as "Ctrl+Shift+V", and reports its presses.</summary>
public sealed class HotkeyManager : IDisposable
{
    private const int HotkeyId = 1;
    private readonly HwndSource _window;
    private bool _registered;

    public event Action? Pressed;

    public HotkeyManager()
    {
        _window = new HwndSource(new HwndSourceParameters("OtterClipHotkey") { ParentWindow = NativeMethods.HWND_MESSAGE });
        _window.AddHook(WndProc);
    }

    /// <summary>
    /// Parses one or more of Ctrl, Shift and Alt followed by a <see cref="Key"/> name, joined by '+'.
    /// </summary>
    public static bool TryParse(string descriptor, out ModifierKeys modifiers, out Key key)
    {
        modifiers = ModifierKeys.None;
        key = Key.None;
        var parts = descriptor.Split('+');
        foreach (var part in parts[..^1])
        {
            var modifier = part switch
            {
                "Ctrl" => ModifierKeys.Control,
                "Shift" => ModifierKeys.Shift,
                "Alt" => ModifierKeys.Alt,
                _ => ModifierKeys.None,
            };
            if (modifier == ModifierKeys.None || modifiers.HasFlag(modifier)) { return false; }
            modifiers |= modifier;
        }
        var name = parts[^1];
        return modifiers != ModifierKeys.None
            && name.Length > 0 && char.IsLetter(name[0])
            && Enum.TryParse(name, out key) && key != Key.None;
    }

    /// <summary>Replaces the registered hotkey with this one; false when it can't be parsed or is taken.</summary>
    public bool Register(string descriptor)
    {
        Unregister();
        if (!TryParse(descriptor, out var modifiers, out var key)) { return false; }

        uint mods = NativeMethods.MOD_NOREPEAT;
        if (modifiers.HasFlag(ModifierKeys.Control)) { mods |= NativeMethods.MOD_CONTROL; }
        if (modifiers.HasFlag(ModifierKeys.Shift)) { mods |= NativeMethods.MOD_SHIFT; }
        if (modifiers.HasFlag(ModifierKeys.Alt)) { mods |= NativeMethods.MOD_ALT; }
        _registered = NativeMethods.RegisterHotKey(_window.Handle, HotkeyId, mods, (uint)KeyInterop.VirtualKeyFromKey(key));
        return _registered;
    }

    public void Unregister()
    {
        if (_registered) { NativeMethods.UnregisterHotKey(_window.Handle, HotkeyId); }
        _registered = false;
    }

    public void Dispose()
    {
        Unregister();
        _window.Dispose();
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == NativeMethods.WM_HOTKEY && wParam.ToInt32() == HotkeyId)
        {
            Pressed?.Invoke();
            handled = true;
        }
        return IntPtr.Zero;
    }
}
