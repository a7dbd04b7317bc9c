// Stand-in for WPF-UI's SymbolIcon: draws the symbol as a glyph of Windows' own icon fonts.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Wpf.Ui.Controls;

public enum SymbolRegular
{
    Pin20,
    PinOff20,
    Delete24,
}

public class SymbolIcon : TextBlock
{
    public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(
        nameof(Symbol), typeof(SymbolRegular), typeof(SymbolIcon),
        new PropertyMetadata(SymbolRegular.Pin20, (d, e) => ((SymbolIcon)d).Text = Glyph((SymbolRegular)e.NewValue)));

    public SymbolIcon()
    {
        FontFamily = new FontFamily("Segoe Fluent Icons, Segoe MDL2 Assets");
        Text = Glyph(Symbol);
    }

    public SymbolRegular Symbol
    {
        get => (SymbolRegular)GetValue(SymbolProperty);
        set => SetValue(SymbolProperty, value);
    }

    private static string Glyph(SymbolRegular symbol) => symbol switch
    {
        SymbolRegular.PinOff20 => "\uE77A",
        SymbolRegular.Delete24 => "\uE74D",
        _ => "\uE718",
    };
}
