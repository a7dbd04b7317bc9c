using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OtterClip.App.Source;

/// <summary>Icons of source apps, found through a running process of that executable and cached per name.</summary>
public static class AppIconCache
{
    private static readonly Dictionary<string, ImageSource?> Cache = new(StringComparer.OrdinalIgnoreCase);

    public static ImageSource? Icon(string? sourceApp)
    {
        if (string.IsNullOrEmpty(sourceApp)) { return null; }
        if (!Cache.TryGetValue(sourceApp, out var icon))
        {
            icon = Load(sourceApp);
            Cache[sourceApp] = icon;
        }
        return icon;
    }

    private static ImageSource? Load(string sourceApp)
    {
        foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(sourceApp)))
        {
            using (process)
            {
                try
                {
                    if (process.MainModule?.FileName is not { } path) { continue; }
                    using var icon = System.Drawing.Icon.ExtractAssociatedIcon(path);
                    if (icon is null) { continue; }
                    var image = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    image.Freeze();
                    return image;
                }
                catch (Exception e) when (e is Win32Exception or InvalidOperationException)
                {
                    // an elevated or exiting process: try the next one
                }
            }
        }
        return null;
    }
}
