using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using OtterClip.Core.Store;

namespace OtterClip.App.Palette;

/// <summary>Thumbnails of image items, decrypted through the ImageStore and cached per file.</summary>
public static class ImageThumbnailCache
{
    private const int MaxHeight = 64;
    private static readonly Dictionary<string, ImageSource> Cache = new();

    /// <summary>The store the image files are read through; the start sets it.</summary>
    public static ImageStore? Images { get; set; }

    public static ImageSource? Get(string? imageFileRef)
    {
        if (imageFileRef is null || Images is null) { return null; }
        if (Cache.TryGetValue(imageFileRef, out var cached)) { return cached; }
        if (Images.Load(imageFileRef) is not { } png) { return null; }

        using var ms = new MemoryStream(png);
        var height = BitmapFrame.Create(ms, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).PixelHeight;
        ms.Position = 0;
        var thumbnail = new BitmapImage();
        thumbnail.BeginInit();
        thumbnail.StreamSource = ms;
        thumbnail.CacheOption = BitmapCacheOption.OnLoad;
        if (height > MaxHeight) { thumbnail.DecodePixelHeight = MaxHeight; }
        thumbnail.EndInit();
        thumbnail.Freeze();
        Cache[imageFileRef] = thumbnail;
        return thumbnail;
    }
}
