// Stand-in for WPF-UI's NumberBox: a TextBox holding a number no lower than Minimum, raising
// ValueChanged when the number typed changes.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Wpf.Ui.Controls;

public class NumberBox : System.Windows.Controls.TextBox
{
    private double? _value;

    public double Minimum { get; set; } = double.MinValue;

    public double? Value
    {
        get => _value;
        set
        {
            var clamped = value is { } v ? Math.Max(v, Minimum) : (double?)null;
            if (clamped != _value)
            {
                _value = clamped;
                ValueChanged?.Invoke(this, new RoutedEventArgs());
            }
            if (!IsKeyboardFocusWithin) { Text = Format(); }
        }
    }

    public event RoutedEventHandler? ValueChanged;

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var typed)) { Value = typed; }
    }

    protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        base.OnLostKeyboardFocus(e);
        Text = Format();
    }

    private string Format() => _value?.ToString(CultureInfo.CurrentCulture) ?? "";
}
