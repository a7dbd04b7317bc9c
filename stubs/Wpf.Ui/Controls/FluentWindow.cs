// Stand-in for WPF-UI's FluentWindow: a plain Window painted with the theme brushes that
// Wpf.Ui.Appearance puts into the application's resources.
using System.Windows;
using Wpf.Ui.Appearance;

namespace Wpf.Ui.Controls;

public class FluentWindow : Window
{
    public FluentWindow()
    {
        SetResourceReference(BackgroundProperty, ApplicationThemeManager.BackgroundBrushKey);
        SetResourceReference(ForegroundProperty, ApplicationThemeManager.TextBrushKey);
        SetResourceReference(BorderBrushProperty, ApplicationAccentColorManager.AccentBrushKey);
        BorderThickness = new Thickness(1);
    }
}
