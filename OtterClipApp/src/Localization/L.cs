using System.Resources;

namespace OtterClip.App.Localization;

/// <summary>Looks up UI strings from the embedded resource manager, falling back to the key itself.</summary>
public static class L
{
    private static readonly ResourceManager Manager = new(
        "OtterClip.App.Localization.Strings",
        typeof(L).Assembly);

    public static string Get(string key) => Manager.GetString(key) ?? key;
}
