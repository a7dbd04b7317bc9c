/*
 * Tests core rules: clip filtering, the capture gate, sealing and opening with a cipher, and
 * settings persistence. The constructor installs Harness.Key as Cipher.Shared before each test.
 * The settings test works in a fresh temporary directory and deletes it at the end.
 */
using System.Security.Cryptography;
using OtterClip.Core.Capture;
using OtterClip.Core.Crypto;
using OtterClip.Core.Models;
using OtterClip.Core.Settings;

namespace OtterClip.Core.Tests;

public sealed class RulesTests
{
    public RulesTests() => Cipher.Shared = Harness.Key;

    [Fact]
    public void Filter_ignores_case_and_accents_and_trims_the_query()
    {
        var items = new[] { "Café au lait", "tea", "CAFETERIA" }.Select(t => new ClipItem { Text = t }).ToList();

        // The query "  cafe " is trimmed to "cafe". It matches "Café au lait" through accent
        // folding and "CAFETERIA" through case folding, drops "tea", and keeps the input order.
        Assert.Equal(new[] { "Café au lait", "CAFETERIA" }, ClipFilter.Filter(items, "  cafe ").Select(i => i.Text));
        // A whitespace-only query returns all three items.
        Assert.Equal(3, ClipFilter.Filter(items, " \t").Count);
    }

    [Fact]
    public void Capture_gate_refuses_while_paused_and_for_excluded_apps()
    {
        var excluded = new HashSet<string> { "keepass.exe" };

        Assert.False(CaptureGate.ShouldCapture("notepad.exe", paused: true, excluded));
        Assert.False(CaptureGate.ShouldCapture("keepass.exe", paused: false, excluded));
        Assert.True(CaptureGate.ShouldCapture("notepad.exe", paused: false, excluded));
        // A null process name does not count as excluded, so capture goes ahead.
        Assert.True(CaptureGate.ShouldCapture(null, paused: false, excluded));
    }

    [Fact]
    public void Cipher_opens_what_it_sealed_and_nothing_else()
    {
        // A fresh random 32-byte key, so Harness.Key is expected to fail on its output.
        var cipher = new Cipher(RandomNumberGenerator.GetBytes(32));
        var data = new byte[] { 1, 2, 3, 4, 5 };

        Assert.Equal(data, cipher.Open(cipher.Seal(data)));
        Assert.Equal("Ünïcode", cipher.OpenString(cipher.SealString("Ünïcode")));

        var blob = cipher.Seal(data);
        Assert.Null(Harness.Key.Open(blob));
        // Flipping all bits of one byte in the sealed blob must make Open return null.
        blob[14] ^= 0xFF;
        Assert.Null(cipher.Open(blob));
        // A 27-byte buffer that was never sealed also yields null.
        Assert.Null(cipher.Open(new byte[27]));
    }

    [Fact]
    public void Settings_are_saved_on_each_change_and_a_corrupt_file_gives_defaults()
    {
        var path = Path.Combine(Path.GetTempPath(), "otterclip-" + Guid.NewGuid().ToString("N"), "settings.json");
        try
        {
            // The initializer sets each property after construction, and the second instance reads
            // them back, so each setter must have saved the file.
            var settings = new AppSettings(path)
            {
                HistoryLimit = 50, RetentionDays = 3, CaptureEnabled = false, PasteOnSingleClick = false,
                ExcludedApps = new List<string> { "keepass.exe" }, Appearance = "dark", AccentColorId = "teal",
                Language = "fr", Hotkey = "Ctrl+Alt+C",
            };

            var read = new AppSettings(path);
            Assert.Equal((50, 3, false, false), (read.HistoryLimit, read.RetentionDays, read.CaptureEnabled, read.PasteOnSingleClick));
            Assert.Equal(new[] { "keepass.exe" }, read.ExcludedApps);
            Assert.Equal(("dark", "teal", "fr", "Ctrl+Alt+C"), (read.Appearance, read.AccentColorId, read.Language, read.Hotkey));

            // With invalid JSON in the file, loading falls back to defaults.
            File.WriteAllText(path, "{ not json");
            var defaults = new AppSettings(path);
            Assert.Equal((200, 30, true, "system", "Ctrl+Shift+V"),
                (defaults.HistoryLimit, defaults.RetentionDays, defaults.CaptureEnabled, defaults.Appearance, defaults.Hotkey));
        }
        finally
        {
            // Runs even when an assertion fails.
            Directory.Delete(Path.GetDirectoryName(path)!, recursive: true);
        }
    }
}
