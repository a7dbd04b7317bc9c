/*
 * Holds the user's preferences as observable properties and persists them to a JSON file. Each
 * setter goes through SetField, which ignores an unchanged value, writes the whole object back to
 * the file and then raises PropertyChanged. The constructor that takes a path reads the file once
 * and copies the fields directly, so loading neither rewrites the file nor notifies listeners.
 * Instances built without a path never write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace OtterClip.Core.Settings
{
    public sealed class AppSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        [JsonIgnore]
        private readonly string _path;

        [JsonIgnore]
        private bool _loading;

        // Maximum number of entries: the older ones are deleted.
        private int _historyLimit = 200;
        public int HistoryLimit { get => _historyLimit; set => SetField(ref _historyLimit, value); }

        // How long to keep entries, in days.
        private int _retentionDays = 30;
        public int RetentionDays { get => _retentionDays; set => SetField(ref _retentionDays, value); }

        // Whether to record the clipboard at all. When off, copies simply aren't saved.
        private bool _captureEnabled = true;
        public bool CaptureEnabled { get => _captureEnabled; set => SetField(ref _captureEnabled, value); }

        // Exclusion list of app identifiers: clipboard copies coming from these apps aren't recorded.
        private List<string> _excludedApps = new();
        /// <summary>
        /// SetField compares lists by reference here, so adding or removing entries in the existing
        /// list neither saves nor notifies; only assigning a different list instance does.
        /// </summary>
        public List<string> ExcludedApps { get => _excludedApps; set => SetField(ref _excludedApps, value); }

        // Whether a single click on a history entry pastes it.
        private bool _pasteOnSingleClick = true;
        public bool PasteOnSingleClick { get => _pasteOnSingleClick; set => SetField(ref _pasteOnSingleClick, value); }

        // Appearance: "system", "dark" or "light".
        private string _appearance = "system";
        public string Appearance { get => _appearance; set => SetField(ref _appearance, value); }

        // Accent color id, or "system".
        private string _accentColorId = "system";
        public string AccentColorId { get => _accentColorId; set => SetField(ref _accentColorId, value); }

        // UI language, or "system".
        private string _language = "system";
        public string Language { get => _language; set => SetField(ref _language, value); }

        // Global shortcut to show the window.
        private string _hotkey = "Ctrl+Shift+V";
        public string Hotkey { get => _hotkey; set => SetField(ref _hotkey, value); }

        /// <summary>
        /// Builds a new set from the list on each read, so lookups reflect the list at that moment
        /// and changes made to the set are not kept.
        /// </summary>
        [JsonIgnore] public ISet<string> ExcludedSet => new HashSet<string>(_excludedApps);

        /// <summary>
        /// Used by the deserializer in Load; with an empty path, Save returns without writing.
        /// </summary>
        public AppSettings()
        {
            _path = "";
        }

        public AppSettings(string path)
        {
            _path = path;
            Load();
        }

        private void Load()
        {
            // A missing file leaves every field at its default.
            if (!File.Exists(_path)) return;
            // Only JsonException is caught; other errors from reading the file propagate out of
            // the constructor.
            try
            {
                _loading = true;
                // The loaded copy has an empty path, so its own setters, which the deserializer
                // runs, write nothing.
                var loaded = JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(_path));
                if (loaded is null) return;
                _historyLimit = loaded._historyLimit;
                _retentionDays = loaded._retentionDays;
                _captureEnabled = loaded._captureEnabled;
                // An explicit null in the JSON falls back to the same default as the field
                // initializer.
                _excludedApps = loaded._excludedApps ?? new List<string>();
                _pasteOnSingleClick = loaded._pasteOnSingleClick;
                _appearance = loaded._appearance ?? "system";
                _accentColorId = loaded._accentColorId ?? "system";
                _language = loaded._language ?? "system";
                _hotkey = loaded._hotkey ?? "Ctrl+Shift+V";
            }
            catch (JsonException) { /* corrupted file: use defaults */ }
            finally { _loading = false; }
        }

        private void Save()
        {
            // Skips writing while Load is running and for instances that have no path.
            if (_loading || string.IsNullOrEmpty(_path)) return;
            // Creates the settings folder on the first save; the null-forgiving operator relies on
            // the path having a directory part.
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            var json = JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(_path, json);
        }

        private void SetField<T>(ref T field, T value, [CallerMemberName] string? name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            // The file is written before listeners are notified, so a handler that reads the file
            // sees the new value.
            Save();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
