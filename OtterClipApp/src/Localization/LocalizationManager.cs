using System.Globalization;
using System.Threading;

namespace OtterClip.App.Localization;

/// <summary>Applies the configured UI language to the current thread.</summary>
public static class LocalizationManager
{
    /// <summary>
    /// Applies the configured language culture. Takes effect on the next restart for already-shown
    /// windows; freshly created windows (palette, preview) pick it up immediately.
    /// </summary>
    public static void Apply(string language)
    {
        var culture = language switch
        {
            "fr" => new CultureInfo("fr"),
            "en" => new CultureInfo("en"),
            _ => CultureInfo.InstalledUICulture,
        };

        Thread.CurrentThread.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }
}
