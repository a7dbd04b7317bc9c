// Stand-in for WPF-UI's accent manager: puts the accent colour into the application's resources,
// where FluentWindow reads it.
using System.Windows;
using System.Windows.Media;

namespace Wpf.Ui.Appearance;

public static class ApplicationAccentColorManager
{
    public const string AccentBrushKey = "SystemAccentColorBrush";

    public static void Apply(Color accent) =>
        Application.Current.Resources[AccentBrushKey] = ApplicationThemeManager.Frozen(accent);

    /// <summary>Applies Windows' own accent colour, the one that it paints window frames with.</summary>
    public static void ApplySystemAccent() => Apply(SystemParameters.WindowGlassColor);
}
