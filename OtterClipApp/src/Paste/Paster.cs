/*
 * Turns a history entry back into clipboard data according to its kind and tells the clipboard
 * monitor to skip the change it is about to cause. Separately, it sends a synthetic Ctrl+V to a
 * chosen window. WriteToClipboard has to run before PasteInto for the keystroke to paste this
 * entry.
 */
using System.Windows;

using OtterClip.App.Clipboard;
using OtterClip.App.Interop;
using OtterClip.Core.Models;
using OtterClip.Core.Store;

namespace OtterClip.App.Paste;

/// <summary>
/// Writes a history entry onto the Windows clipboard (without re-capturing it) and synthesizes
/// Ctrl+V into a target window to paste.
/// </summary>
public sealed class Paster
{
    private readonly ClipboardMonitor _monitor;
    private readonly ImageStore _images;

    public Paster(ClipboardMonitor monitor, ImageStore images)
    {
        _monitor = monitor;
        _images = images;
    }

    /// <summary>Returns false when the clipboard could not be written, such as while another process holds it.</summary>
    public bool WriteToClipboard(ClipItem item, bool plain)
    {
        var data = new DataObject();
        switch (item.Kind)
        {
            case ClipKind.Image:
                // If there is no image reference or the load returns nothing, the data object
                // stays empty and is still written. OnLoad decodes the frame fully, so the stream
                // can be disposed at the end of this block.
                if (item.ImageFileRef is { } imageRef && _images.Load(imageRef) is { } png)
                {
                    using var ms = new MemoryStream(png);
                    var decoder = new System.Windows.Media.Imaging.PngBitmapDecoder(ms,
                        System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
                        System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                    data.SetImage(decoder.Frames[0]);
                }
                break;
            case ClipKind.File:
                // The stored text holds one path per line. Empty entries are dropped so a trailing
                // newline adds no blank path, and the raw text is also set for targets that accept
                // only text.
                var lines = item.Text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
                var drop = new System.Collections.Specialized.StringCollection();
                drop.AddRange(lines);
                data.SetFileDropList(drop);
                data.SetText(item.Text);
                break;
            case ClipKind.RichText:
                data.SetText(item.Text, TextDataFormat.UnicodeText);
                // Plain pastes keep only the Unicode text. Otherwise the stored RTF bytes are
                // decoded as UTF-8 and offered alongside it.
                if (!plain && item.RichData is { } rtf)
                {
                    data.SetData(DataFormats.Rtf, System.Text.Encoding.UTF8.GetString(rtf));
                }
                break;
            default:
                data.SetText(item.Text, TextDataFormat.UnicodeText);
                break;
        }

        // Set before the write so the monitor ignores the clipboard update this call causes. It is
        // reset when the write throws, so the next real copy is not skipped.
        _monitor.SuppressNext = true;
        try
        {
            System.Windows.Clipboard.SetDataObject(data, copy: true);
            return true;
        }
        catch (Exception)
        {
            _monitor.SuppressNext = false;
            return false;
        }
    }

    /// <summary>Focuses the target window and sends Ctrl+V so it receives the paste.</summary>
    public void PasteInto(IntPtr targetWindow)
    {
        // With a zero handle no window is focused, and the keystroke goes to whatever is in front.
        if (targetWindow != IntPtr.Zero)
        {
            NativeMethods.SetForegroundWindow(targetWindow);
        }
        SendCtrlV();
    }

    private static void SendCtrlV()
    {
        var inputs = new[]
        {
            KeyDown(NativeMethods.VK_CONTROL),
            KeyDown(NativeMethods.VK_V),
            KeyUp(NativeMethods.VK_V),
            KeyUp(NativeMethods.VK_CONTROL),
        };
        NativeMethods.SendInput((uint)inputs.Length, inputs, System.Runtime.InteropServices.Marshal.SizeOf<NativeMethods.INPUT>());
    }

    private static NativeMethods.INPUT KeyDown(ushort vk) => MakeInput(vk, 0);
    private static NativeMethods.INPUT KeyUp(ushort vk) => MakeInput(vk, NativeMethods.KEYEVENTF_KEYUP);

    private static NativeMethods.INPUT MakeInput(ushort vk, uint flags) => new()
    {
        type = NativeMethods.INPUT_KEYBOARD,
        u = new NativeMethods.InputUnion
        {
            ki = new NativeMethods.KEYBDINPUT
            {
                wVk = vk,
                dwFlags = flags,
            },
        },
    };
}
