using OtterClip.App.Localization;

using MediaColor = System.Windows.Media.Color;

namespace OtterClip.App.Theme;

/// <summary>An accent colour the settings offer; "system" follows Windows' own accent and has no colour.</summary>
public sealed record AccentChoice(string Id, string Name, MediaColor? Color)
{
    public static IReadOnlyList<AccentChoice> All { get; } = new[]
    {
        new AccentChoice("system", L.Get("AppearanceSystem"), null),
        new AccentChoice("blue", "Blue", Rgb(0x00, 0x78, 0xD4)),
        new AccentChoice("teal", "Teal", Rgb(0x00, 0x83, 0x8F)),
        new AccentChoice("green", "Green", Rgb(0x10, 0x7C, 0x10)),
        new AccentChoice("orange", "Orange", Rgb(0xF7, 0x63, 0x0C)),
        new AccentChoice("red", "Red", Rgb(0xE8, 0x11, 0x23)),
        new AccentChoice("pink", "Pink", Rgb(0xE3, 0x00, 0x8C)),
        new AccentChoice("purple", "Purple", Rgb(0x88, 0x17, 0x98)),
    };

    public static AccentChoice ById(string id) => All.FirstOrDefault(c => c.Id == id) ?? All[0];

    /// <summary>The name the settings' combo box shows.</summary>
    public override string ToString() => Name;

    private static MediaColor Rgb(byte r, byte g, byte b) => MediaColor.FromRgb(r, g, b);
}
