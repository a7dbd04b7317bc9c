/*
 * Binds the preferences window to an AppSettings instance. Each control is filled from the
 * settings once, and afterwards each change handler writes its value straight back. Theme, hotkey
 * and history clearing are raised as events rather than handled here, and the startup option goes
 * to LaunchAtStartup rather than to the settings.
 */
using System.IO;
using System.Linq;
using System.Reflection;

using Microsoft.Win32;

using OtterClip.App.Clipboard;
using OtterClip.App.Hotkey;
using OtterClip.App.Localization;
using OtterClip.App.Startup;
using OtterClip.App.Theme;
using OtterClip.Core.Settings;

using Wpf.Ui.Controls;

using WpfKeyboard = System.Windows.Input.Keyboard;
using WpfKey = System.Windows.Input.Key;
using WpfKeyEventArgs = System.Windows.Input.KeyEventArgs;
using WpfRoutedEventArgs = System.Windows.RoutedEventArgs;
using WpfVisibility = System.Windows.Visibility;
using WpfModifierKeys = System.Windows.Input.ModifierKeys;
using WpfMessageBox = System.Windows.MessageBox;
using WpfMessageBoxButton = System.Windows.MessageBoxButton;
using WpfMessageBoxImage = System.Windows.MessageBoxImage;
using WpfMessageBoxResult = System.Windows.MessageBoxResult;
using WpfFrameworkElement = System.Windows.FrameworkElement;

namespace OtterClip.App.Settings;

/// <summary>Preferences window: appearance, shortcut, history, palette and capture options.</summary>
public partial class SettingsWindow : FluentWindow
{
    private readonly AppSettings _settings;

    public event Action? ClearHistoryRequested;
    public event Action<string>? HotkeyChanged;
    public event Action? AppearanceOrAccentChanged;

    // ---- Localized strings, exposed to XAML for binding ----
    public string L_Appearance => L.Get("Appearance");
    public string L_System => L.Get("AppearanceSystem");
    public string L_Light => L.Get("AppearanceLight");
    public string L_Dark => L.Get("AppearanceDark");
    public string L_Accent => L.Get("AccentColor");
    public string L_Language => L.Get("Language");
    public string L_RestartHint => L.Get("LanguageRestartHint");
    public string L_Shortcut => L.Get("Shortcut");
    public string L_History => L.Get("History");
    public string L_MaxItems => L.Get("MaxItems");
    public string L_Retention => L.Get("RetentionDays");
    public string L_ClearHistory => L.Get("ClearHistory");
    public string L_PaletteSection => L.Get("PaletteSection");
    public string L_PasteClickLabel => L.Get("PasteClickLabel");
    public string L_ClickSingle => L.Get("PasteClickSingle");
    public string L_ClickDouble => L.Get("PasteClickDouble");
    public string L_PasteClickHint => L.Get("PasteClickHint");
    public string L_CaptureSection => L.Get("CaptureSection");
    public string L_CaptureClipboard => L.Get("CaptureClipboard");
    public string L_LaunchStartup => L.Get("LaunchAtStartup");
    public string L_ExcludedApps => L.Get("ExcludedApps");
    public string L_AddApp => L.Get("AddApp");
    public string L_Remove => L.Get("RemoveApp");
    public string Hotkey => _settings.Hotkey;
    /// <summary>
    /// ToString(3) gives major.minor.build; "1.0.0" is used only if the assembly has no version.
    /// </summary>
    public string VersionText => "OtterClip " + (Assembly.GetExecutingAssembly().GetName().Version?.ToString(3) ?? "1.0.0");

    /// <summary>True while initial field values are being populated, so change handlers don't echo.</summary>
    private bool _initializing = true;

    public SettingsWindow(AppSettings settings)
    {
        _settings = settings;
        // Set before InitializeComponent so the XAML bindings to the localized-string properties
        // resolve against this window.
        DataContext = this;
        InitializeComponent();
        // The item source is filled before LoadState so the choice returned by ById can be
        // selected among these items.
        AccentBox.ItemsSource = AccentChoice.All;
        LoadState();
        // Cleared only after LoadState, because setting the controls there fires the change
        // handlers. Otherwise they would write the same values straight back or raise events.
        _initializing = false;
    }

    private void LoadState()
    {
        AppearanceBox.SelectedValue = _settings.Appearance;
        AccentBox.SelectedItem = AccentChoice.ById(_settings.AccentColorId);
        LanguageBox.SelectedValue = _settings.Language;
        MaxItemsBox.Value = _settings.HistoryLimit;
        RetentionBox.Value = _settings.RetentionDays;
        ClickModeBox.SelectedValue = _settings.PasteOnSingleClick ? "single" : "double";
        CaptureBox.IsChecked = _settings.CaptureEnabled;
        StartupBox.IsChecked = LaunchAtStartup.IsEnabled;
        RefreshExcluded();
    }

    private void RefreshExcluded() => ExcludedList.ItemsSource = _settings.ExcludedApps.ToList();

    private void Appearance_Changed(object sender, WpfRoutedEventArgs e)
    {
        if (_initializing) { return; }
        _settings.Appearance = (string)AppearanceBox.SelectedValue;
        AppearanceOrAccentChanged?.Invoke();
    }

    private void Accent_Changed(object sender, WpfRoutedEventArgs e)
    {
        if (_initializing || AccentBox.SelectedItem is not AccentChoice choice) { return; }
        _settings.AccentColorId = choice.Id;
        AppearanceOrAccentChanged?.Invoke();
    }

    private void Language_Changed(object sender, WpfRoutedEventArgs e)
    {
        if (_initializing) { return; }
        // Only the setting is stored; the culture is not applied here, so the hint tells the user
        // a restart is needed.
        _settings.Language = (string)LanguageBox.SelectedValue;
        RestartHint.Visibility = WpfVisibility.Visible;
    }

    private void Hotkey_PreviewKeyDown(object sender, WpfKeyEventArgs e)
    {
        // Always handled, so the pressed keys are never typed into the box as text.
        e.Handled = true;
        // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
        var key = e.Key == WpfKey.System ? e.SystemKey : e.Key;
        if (key is WpfKey.LeftCtrl or WpfKey.RightCtrl or WpfKey.LeftShift or WpfKey.RightShift
            or WpfKey.LeftAlt or WpfKey.RightAlt or WpfKey.LWin or WpfKey.RWin)
        {
            // A bare modifier press is ignored so the user can keep holding it and then press the
            // main key.
            return;
        }

        // Modifiers are added in a fixed order, so pressing Shift, Ctrl and V gives
        // "Ctrl+Shift+V". The Windows key is never recorded.
        var parts = new List<string>();
        if (WpfKeyboard.Modifiers.HasFlag(WpfModifierKeys.Control)) { parts.Add("Ctrl"); }
        if (WpfKeyboard.Modifiers.HasFlag(WpfModifierKeys.Shift)) { parts.Add("Shift"); }
        if (WpfKeyboard.Modifiers.HasFlag(WpfModifierKeys.Alt)) { parts.Add("Alt"); }
        if (parts.Count == 0) { return; } // require at least one modifier

        parts.Add(key.ToString());
        var descriptor = string.Join("+", parts);
        // A combination HotkeyManager cannot parse is dropped without changing the setting or the
        // box.
        if (!HotkeyManager.TryParse(descriptor, out _, out _))
        {
            return;
        }

        _settings.Hotkey = descriptor;
        HotkeyBox.Text = descriptor;
        HotkeyChanged?.Invoke(descriptor);
    }

    private void MaxItems_Changed(object sender, WpfRoutedEventArgs e)
    {
        if (_initializing) { return; }
        // Falls back to 200 when the box is empty.
        _settings.HistoryLimit = (int)(MaxItemsBox.Value ?? 200);
    }

    private void Retention_Changed(object sender, WpfRoutedEventArgs e)
    {
        if (_initializing) { return; }
        // Falls back to 30 when the box is empty.
        _settings.RetentionDays = (int)(RetentionBox.Value ?? 30);
    }

    private void ClickMode_Changed(object sender, WpfRoutedEventArgs e)
    {
        if (_initializing) { return; }
        // Any value other than "single" means double-click mode.
        _settings.PasteOnSingleClick = (string)ClickModeBox.SelectedValue == "single";
    }

    private void Capture_Changed(object sender, WpfRoutedEventArgs e)
    {
        if (_initializing) { return; }
        _settings.CaptureEnabled = CaptureBox.IsChecked == true;
    }

    private void Startup_Changed(object sender, WpfRoutedEventArgs e)
    {
        if (_initializing) { return; }
        // Applied at once through LaunchAtStartup and not stored in AppSettings; LoadState reads
        // it back from there.
        LaunchAtStartup.Set(StartupBox.IsChecked == true);
    }

    private void ClearHistory_Click(object sender, WpfRoutedEventArgs e)
    {
        // Only the OK button raises ClearHistoryRequested, and the clearing itself is left to the
        // subscriber.
        if (WpfMessageBox.Show(L.Get("ClearHistoryConfirm"), "OtterClip", WpfMessageBoxButton.OKCancel, WpfMessageBoxImage.Warning)
            == WpfMessageBoxResult.OK)
        {
            ClearHistoryRequested?.Invoke();
        }
    }

    private void AddExcluded_Click(object sender, WpfRoutedEventArgs e)
    {
        var dialog = new OpenFileDialog
        {
            Filter = "Applications (*.exe)|*.exe",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
        };
        if (dialog.ShowDialog() != true)
        {
            return;
        }
        // Only the lower-cased file name is kept, so "C:\Tools\App.EXE" is stored as "app.exe",
        // and a second pick of the same name is skipped.
        var name = Path.GetFileName(dialog.FileName).ToLowerInvariant();
        if (!_settings.ExcludedApps.Contains(name))
        {
            // A new list is assigned to ExcludedApps rather than changing the existing one in
            // place, and the list box gets a fresh copy.
            var list = _settings.ExcludedApps.ToList();
            list.Add(name);
            _settings.ExcludedApps = list;
            RefreshExcluded();
        }
    }

    private void RemoveExcluded_Click(object sender, WpfRoutedEventArgs e)
    {
        // The row button's Tag carries the entry's name; removing a name that is not in the list
        // changes nothing.
        if (sender is WpfFrameworkElement { Tag: string name })
        {
            var list = _settings.ExcludedApps.ToList();
            list.Remove(name);
            _settings.ExcludedApps = list;
            RefreshExcluded();
        }
    }
}
