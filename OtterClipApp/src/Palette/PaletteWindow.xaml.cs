/*
 * Hosts the palette overlay. Each summon records the foreground window, reloads the view model,
 * places the window by the cursor and focuses the search box. Keys and clicks map to view-model
 * actions, and choosing an item hides the window and raises PasteRequested with the item and a
 * plain-text flag. The window is hidden instead of closed, and its size is saved to the registry
 * on each hide.
 */
using OtterClip.App.Interop;
using OtterClip.Core.Models;
using OtterClip.Core.Settings;

using Wpf.Ui.Controls;

namespace OtterClip.App.Palette;

/// <summary>The summoned overlay: search box plus a list of recent clipboard items.</summary>
public partial class PaletteWindow : FluentWindow
{
    private readonly PaletteViewModel _vm;
    private readonly AppSettings _settings;

    public string SearchPlaceholder => OtterClip.App.Localization.L.Get("Search");

    /// <summary>The application window that was focused before the palette appeared (paste target).</summary>
    public IntPtr PreviousWindow { get; private set; }

    public event Action<ClipItem, bool>? PasteRequested;

    public PaletteWindow(PaletteViewModel vm, AppSettings settings)
    {
        _vm = vm;
        _settings = settings;
        DataContext = vm;
        InitializeComponent();
        RestoreSize();
    }

    /// <summary>Shows the palette near the cursor, clamped inside the current screen work area.</summary>
    public void ShowNearCursor()
    {
        // Captured before Show and Activate take focus, so it still names the window the user was
        // working in.
        PreviousWindow = NativeMethods.GetForegroundWindow();
        _vm.Reload();
        SearchBox.Text = "";
        PositionNearCursor();
        Show();
        Activate();
        SearchBox.Focus();
    }

    private void PositionNearCursor()
    {
        // The cursor and work area are in physical pixels, while Width, Height, Left and Top are
        // in device-independent units. The size is scaled up for clamping and the result scaled
        // back. For example, at scale 1.5 a 600-unit window is 900 pixels wide. With the cursor at
        // x 1500 and the work area's right edge at 1920, x becomes 1020 and Left becomes 680.
        NativeMethods.GetCursorPos(out var cursor);
        var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(cursor.X, cursor.Y)).WorkingArea;
        var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(this);
        double w = Width * dpi.DpiScaleX, h = Height * dpi.DpiScaleY;
        double x = Math.Min(cursor.X, screen.Right - w);
        double y = Math.Min(cursor.Y, screen.Bottom - h);
        // Applied after the right and bottom clamp, so a window larger than the work area still
        // keeps its top-left corner on screen.
        x = Math.Max(screen.Left, x);
        y = Math.Max(screen.Top, y);
        Left = x / dpi.DpiScaleX;
        Top = y / dpi.DpiScaleY;
    }

    private void RestoreSize()
    {
        if (_settings is null) { return; }
        if (PaletteState.Width > 0) { Width = PaletteState.Width; }
        if (PaletteState.Height > 0) { Height = PaletteState.Height; }
    }

    protected override void OnDeactivated(EventArgs e)
    {
        base.OnDeactivated(e);
        HidePalette();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true; // keep the window alive for the next summon
        HidePalette();
        base.OnClosing(e);
    }

    private void HidePalette()
    {
        PaletteState.Save(Width, Height);
        Hide();
    }

    private void SearchBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) =>
        _vm.Query = SearchBox.Text;

    private void SearchBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        var ctrl = System.Windows.Input.Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control);
        var shift = System.Windows.Input.Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Shift);
        switch (e.Key)
        {
            case System.Windows.Input.Key.Down:
                _vm.MoveSelection(1);
                // ScrollIntoView keeps the new selection visible. Selected is null when the list
                // is empty.
                List.ScrollIntoView(_vm.Selected);
                e.Handled = true;
                break;
            case System.Windows.Input.Key.Up:
                _vm.MoveSelection(-1);
                List.ScrollIntoView(_vm.Selected);
                e.Handled = true;
                break;
            case System.Windows.Input.Key.Escape:
                HidePalette();
                e.Handled = true;
                break;
            case System.Windows.Input.Key.Enter:
                PasteSelected(plain: shift);
                e.Handled = true;
                break;
            case System.Windows.Input.Key.P when ctrl:
                if (_vm.Selected is { } pinRow) { _vm.TogglePin(pinRow.Item); }
                e.Handled = true;
                break;
            case System.Windows.Input.Key.Delete when ctrl:
                if (_vm.Selected is { } deleteRow) { _vm.Delete(deleteRow.Item); }
                e.Handled = true;
                break;
            default:
                // Ctrl+1 to Ctrl+9 paste the matching visible row directly, with Shift for plain
                // text. Ctrl+3 gives 3 and so Rows[2]. The key is consumed even when no such row
                // exists.
                if (ctrl && e.Key is >= System.Windows.Input.Key.D1 and <= System.Windows.Input.Key.D9)
                {
                    if (_vm.RowForNumber((int)e.Key - (int)System.Windows.Input.Key.D1 + 1) is { } row)
                    {
                        Paste(row.Item, plain: shift);
                    }
                    e.Handled = true;
                }
                break;
        }
    }

    // ListBoxItems are virtualized, so clicks are handled on the ListBox itself rather than on the
    // item containers.
    private void List_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (IsRowActionClick(e.OriginalSource)) { return; }
        // Double-click pastes only in double-click mode; single-click mode is handled by the
        // button-up handler below.
        if (!_settings.PasteOnSingleClick) { PasteSelected(plain: false); }
    }

    private void List_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (IsRowActionClick(e.OriginalSource)) { return; }
        // In single-click mode, any release over the list pastes the current selection, unless the
        // click landed on a row button.
        if (_settings.PasteOnSingleClick && _vm.Selected is not null) { PasteSelected(plain: false); }
    }

    private void Pin_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if ((sender as System.Windows.FrameworkElement)?.DataContext is PaletteRow row) { _vm.TogglePin(row.Item); }
        e.Handled = true;
    }

    private void Delete_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if ((sender as System.Windows.FrameworkElement)?.DataContext is PaletteRow row) { _vm.Delete(row.Item); }
        e.Handled = true;
    }

    private static bool IsRowActionClick(object originalSource)
    {
        // Never paste when clicking one of the row's action buttons; walk the tree up from the source.
        System.Windows.DependencyObject? current = originalSource as System.Windows.DependencyObject;
        while (current is not null)
        {
            if (current is System.Windows.Controls.Primitives.ButtonBase)
            {
                return true;
            }
            // VisualTreeHelper.GetParent accepts only Visual or Visual3D, so content elements such
            // as a Run inside text are walked through their logical parent instead.
            current = current is System.Windows.Media.Visual or System.Windows.Media.Media3D.Visual3D
                ? System.Windows.Media.VisualTreeHelper.GetParent(current)
                : System.Windows.LogicalTreeHelper.GetParent(current);
        }
        return false;
    }

    private void PasteSelected(bool plain)
    {
        if (_vm.Selected is { } row) { Paste(row.Item, plain); }
    }

    private void Paste(ClipItem item, bool plain)
    {
        // Saves the size and hides before raising the event, so subscribers run with the palette
        // already out of view.
        PaletteState.Save(Width, Height);
        Hide();
        PasteRequested?.Invoke(item, plain);
    }
}
