using System.ComponentModel;
using System.Windows;

using OtterClip.App.Clipboard;
using OtterClip.App.Hotkey;
using OtterClip.App.Localization;
using OtterClip.App.Palette;
using OtterClip.App.Paste;
using OtterClip.App.Settings;
using OtterClip.App.Theme;
using OtterClip.Core;
using OtterClip.Core.Crypto;
using OtterClip.Core.Settings;
using OtterClip.Core.Store;

using Wpf.Ui.Appearance;

using Forms = System.Windows.Forms;

namespace OtterClip.App;

/// <summary>
/// The tray program: joins the store, the clipboard monitor, the hotkey, the palette and the settings
/// window, and runs until Quit is chosen in the tray menu.
/// </summary>
public partial class App : Application
{
    private AppSettings _settings = null!;
    private ClipDbContext _db = null!;
    private ClipStore _store = null!;
    private ClipboardMonitor _monitor = null!;
    private HotkeyManager _hotkey = null!;
    private PaletteWindow _palette = null!;
    private Forms.NotifyIcon _tray = null!;
    private SettingsWindow? _settingsWindow;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        AppPaths.EnsureCreated();
        _settings = new AppSettings(AppPaths.SettingsFile);
        LocalizationManager.Apply(_settings.Language);
        ApplyTheme();

        Cipher.Shared = new Cipher(KeyProvider.LoadOrCreate(AppPaths.KeyFile));
        _db = new ClipDbContext(AppPaths.DatabaseFile);
        _db.Database.EnsureCreated();
        var images = new ImageStore(AppPaths.ImagesDirectory, Cipher.Shared);
        ImageThumbnailCache.Images = images;
        _store = new ClipStore(_db, images);
        ApplyLimits();

        _monitor = new ClipboardMonitor(_store, _settings);
        _monitor.Start();
        var paster = new Paster(_monitor, images);
        // The store already keeps the history within its limits, so the palette loads all of it.
        _palette = new PaletteWindow(new PaletteViewModel(_store, int.MaxValue), _settings);
        _palette.PasteRequested += (item, plain) =>
        {
            if (paster.WriteToClipboard(item, plain))
                paster.PasteInto(_palette.PreviousWindow);
        };
        _hotkey = new HotkeyManager();
        _hotkey.Pressed += _palette.ShowNearCursor;
        _hotkey.Register(_settings.Hotkey);

        _settings.PropertyChanged += Settings_PropertyChanged;
        _tray = CreateTray();
    }

    private void ApplyTheme()
    {
        switch (_settings.Appearance)
        {
            case "light":
                ApplicationThemeManager.Apply(ApplicationTheme.Light);
                break;
            case "dark":
                ApplicationThemeManager.Apply(ApplicationTheme.Dark);
                break;
            default:
                ApplicationThemeManager.ApplySystemTheme();
                break;
        }

        if (AccentChoice.ById(_settings.AccentColorId).Color is { } accent)
        {
            ApplicationAccentColorManager.Apply(accent);
        }
        else
        {
            ApplicationAccentColorManager.ApplySystemAccent();
        }
    }

    private void Settings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(AppSettings.HistoryLimit):
            case nameof(AppSettings.RetentionDays):
                ApplyLimits();
                break;
            case nameof(AppSettings.Language):
                LocalizationManager.Apply(_settings.Language);
                break;
        }
    }

    private void ApplyLimits()
    {
        _store.MaxItems = _settings.HistoryLimit;
        _store.RetentionDays = _settings.RetentionDays;
        _store.EnforceLimits();
    }

    private Forms.NotifyIcon CreateTray()
    {
        var menu = new Forms.ContextMenuStrip();
        menu.Items.Add(L.Get("TraySettings"), null, (_, _) => ShowSettings());
        menu.Items.Add(L.Get("TrayQuit"), null, (_, _) => Quit());
        var icon = Environment.ProcessPath is { } exe ? System.Drawing.Icon.ExtractAssociatedIcon(exe) : null;
        return new Forms.NotifyIcon
        {
            Icon = icon ?? System.Drawing.SystemIcons.Application,
            Text = "OtterClip",
            ContextMenuStrip = menu,
            Visible = true,
        };
    }

    private void ShowSettings()
    {
        if (_settingsWindow is not null)
        {
            _settingsWindow.Activate();
            return;
        }
        _settingsWindow = new SettingsWindow(_settings);
        _settingsWindow.ClearHistoryRequested += _store.ClearAll;
        _settingsWindow.HotkeyChanged += descriptor => _hotkey.Register(descriptor);
        _settingsWindow.AppearanceOrAccentChanged += ApplyTheme;
        _settingsWindow.Closed += (_, _) => _settingsWindow = null;
        _settingsWindow.Show();
    }

    private void Quit()
    {
        _hotkey.Dispose();
        _monitor.Dispose();
        _tray.Visible = false;
        _tray.Dispose();
        _db.Dispose();
        Shutdown();
    }
}
