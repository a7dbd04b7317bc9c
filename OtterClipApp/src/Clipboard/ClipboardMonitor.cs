using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

using OtterClip.App.Interop;
using OtterClip.Core.Capture;
using OtterClip.Core.Models;
using OtterClip.Core.Settings;
using OtterClip.Core.Store;

namespace OtterClip.App.Clipboard;

/// <summary>Listens for clipboard changes and records each copy that the capture gate lets through.</summary>
public sealed class ClipboardMonitor : IDisposable
{
    private readonly ClipStore _store;
    private readonly AppSettings _settings;
    private HwndSource? _window;

    /// <summary>Set before the App writes the clipboard itself, so that its own write is not recorded.</summary>
    public bool SuppressNext { get; set; }

    public ClipboardMonitor(ClipStore store, AppSettings settings)
    {
        _store = store;
        _settings = settings;
    }

    public void Start()
    {
        _window = new HwndSource(new HwndSourceParameters("OtterClipClipboard") { ParentWindow = NativeMethods.HWND_MESSAGE });
        _window.AddHook(WndProc);
        NativeMethods.AddClipboardFormatListener(_window.Handle);
    }

    public void Dispose()
    {
        if (_window is null) { return; }
        NativeMethods.RemoveClipboardFormatListener(_window.Handle);
        _window.Dispose();
        _window = null;
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == NativeMethods.WM_CLIPBOARDUPDATE)
        {
            OnClipboardUpdate();
            handled = true;
        }
        return IntPtr.Zero;
    }

    private void OnClipboardUpdate()
    {
        if (SuppressNext)
        {
            SuppressNext = false;
            return;
        }

        var source = SourceApp();
        if (!CaptureGate.ShouldCapture(source, !_settings.CaptureEnabled, _settings.ExcludedSet)) { return; }

        ClipContent? content;
        try
        {
            content = Read();
        }
        catch (ExternalException)
        {
            return; // another program holds the clipboard open
        }
        if (content is not null) { _store.RecordContent(content, source ?? ""); }
    }

    private static ClipContent? Read()
    {
        var data = System.Windows.Clipboard.GetDataObject();
        if (data is null) { return null; }

        if (data.GetData(DataFormats.FileDrop) is string[] files)
        {
            return new ClipContent.Files(files);
        }
        if (data.GetData(DataFormats.UnicodeText) is string text)
        {
            return data.GetData(DataFormats.Rtf) is string rtf
                ? new ClipContent.RichText(text, Encoding.UTF8.GetBytes(rtf))
                : new ClipContent.Text(text);
        }
        if (data.GetDataPresent(DataFormats.Bitmap) && System.Windows.Clipboard.GetImage() is { } image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using var ms = new MemoryStream();
            encoder.Save(ms);
            return new ClipContent.Image(ms.ToArray());
        }
        return null;
    }

    /// <summary>The lowercase .exe file name of the foreground window's process, as ExcludedApps holds it.</summary>
    private static string? SourceApp()
    {
        NativeMethods.GetWindowThreadProcessId(NativeMethods.GetForegroundWindow(), out var pid);
        if (pid == 0) { return null; }
        try
        {
            using var process = Process.GetProcessById((int)pid);
            return process.ProcessName.ToLowerInvariant() + ".exe";
        }
        catch (ArgumentException)
        {
            return null; // the process has exited
        }
    }
}
