/*
 * Keeps the store's most recent items in memory and rebuilds the visible rows through the capture
 * filter whenever the query changes or an item is pinned or deleted. Every rebuild resets the
 * selection to the first row.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using OtterClip.Core.Capture;
using OtterClip.Core.Models;
using OtterClip.Core.Store;

namespace OtterClip.App.Palette;

/// <summary>Backing state for the palette: loaded rows, the search query, and the current selection.</summary>
public sealed class PaletteViewModel : INotifyPropertyChanged
{
    private readonly ClipStore _store;
    private readonly int _loadLimit;
    private List<ClipItem> _all = new();
    private string _query = "";
    private int _selectedIndex;

    public event PropertyChangedEventHandler? PropertyChanged;

    public ObservableCollection<PaletteRow> Rows { get; } = new();

    public PaletteViewModel(ClipStore store, int loadLimit)
    {
        _store = store;
        _loadLimit = loadLimit;
    }

    public string Query
    {
        get => _query;
        set { _query = value; Refilter(); }
    }

    public int SelectedIndex
    {
        get => _selectedIndex;
        // Clamped into the row range. With no rows, Math.Max(0, -1) gives 0, so the index is 0 and
        // Selected returns null. Moving up from row 0 stays at 0.
        set { _selectedIndex = Math.Clamp(value, 0, Math.Max(0, Rows.Count - 1)); Notify(nameof(SelectedIndex)); }
    }

    public PaletteRow? Selected => SelectedIndex >= 0 && SelectedIndex < Rows.Count ? Rows[SelectedIndex] : null;

    public void Reload()
    {
        _all = _store.RecentItems(_loadLimit).ToList();
        // Writes the field directly rather than through the setter, so the list is filtered only
        // once, by the following call.
        _query = "";
        Refilter();
    }

    public void MoveSelection(int delta) => SelectedIndex += delta;

    /// <summary>Selects the row at a 1-based index among the currently visible rows.</summary>
    public PaletteRow? RowForNumber(int oneBased) =>
        oneBased < 1 || oneBased > Rows.Count ? null : Rows[oneBased - 1];

    public void TogglePin(ClipItem item)
    {
        _store.TogglePin(item);
        ReloadKeepingQuery();
    }

    public void Delete(ClipItem item)
    {
        _store.Delete(item);
        ReloadKeepingQuery();
    }

    /// <summary>
    /// Re-reads the store after a pin or delete but keeps the current query, so the user's filtered
    /// view survives the change.
    /// </summary>
    private void ReloadKeepingQuery()
    {
        _all = _store.RecentItems(_loadLimit).ToList();
        Refilter();
    }

    private void Refilter()
    {
        var filtered = ClipFilter.Filter(_all, _query);
        Rows.Clear();
        foreach (var item in filtered)
        {
            Rows.Add(new PaletteRow(item));
        }
        SelectedIndex = 0;
        Notify(nameof(Query));
    }

    private void Notify(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
