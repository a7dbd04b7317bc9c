using System.IO;
using System.Windows.Media;

using OtterClip.App.Source;
using OtterClip.Core.Models;

using Wpf.Ui.Controls;

namespace OtterClip.App.Palette;

/// <summary>One row in the palette list, exposing display-ready properties from a <see cref="ClipItem"/>.</summary>
public sealed class PaletteRow
{
    public ClipItem Item { get; }

    public PaletteRow(ClipItem item) => Item = item;

    public bool IsPinned => Item.IsPinned;

    /// <summary>Source application icon. Cached per executable in <see cref="AppIconCache"/>.</summary>
    public ImageSource? SourceIcon => AppIconCache.Icon(Item.SourceApp);

    public SymbolRegular PinSymbol => IsPinned ? SymbolRegular.PinOff20 : SymbolRegular.Pin20;

    public bool IsImage => Item.Kind == ClipKind.Image;

    /// <summary>Thumbnail preview for image items; null for text and file items.</summary>
    public ImageSource? Thumbnail => IsImage ? ImageThumbnailCache.Get(Item.ImageFileRef) : null;

    /// <summary>The one-line preview: text content, or file names for a copied file/folder list.</summary>
    public string Preview => Item.Kind switch
    {
        ClipKind.Image => "",
        ClipKind.File => "📄  " + string.Join("  ·  ", Item.Text.Split('\n', StringSplitOptions.RemoveEmptyEntries)
            .Select(Path.GetFileName)),
        _ => Item.Text,
    };
}
