/*
 * Stores the palette window's width and height under a per-user registry key as invariant-culture
 * strings, and reads them back.
 */
using System.Globalization;

using Microsoft.Win32;

namespace OtterClip.App.Palette;

/// <summary>Persists the palette's size in the current user's registry.</summary>
public static class PaletteState
{
    private const string Key = @"Software\OtterClip\Palette";

    public static double Width => ReadDouble("Width");
    public static double Height => ReadDouble("Height");

    public static void Save(double width, double height)
    {
        using var key = Registry.CurrentUser.CreateSubKey(Key);
        key?.SetValue("Width", width.ToString(CultureInfo.InvariantCulture));
        key?.SetValue("Height", height.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Returns 0 when the key or value is missing or the value does not parse. The palette window
    /// treats 0 as "nothing saved" and keeps its default size.
    /// </summary>
    private static double ReadDouble(string name)
    {
        using var key = Registry.CurrentUser.OpenSubKey(Key);
        if (key?.GetValue(name) is string s
            && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        {
            return value;
        }
        return 0;
    }
}
