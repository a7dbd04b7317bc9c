// Stand-in for WPF-UI's TextBox: a WPF TextBox that shows PlaceholderText while it is empty.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Wpf.Ui.Controls;

public class TextBox : System.Windows.Controls.TextBox
{
    public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
        nameof(PlaceholderText), typeof(string), typeof(TextBox),
        new PropertyMetadata("", (d, _) => ((TextBox)d).ShowPlaceholder()));

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        ShowPlaceholder();
    }

    private void ShowPlaceholder()
    {
        if (Text.Length > 0 || string.IsNullOrEmpty(PlaceholderText))
        {
            ClearValue(BackgroundProperty);
            return;
        }
        var hint = new TextBlock { Text = PlaceholderText, Opacity = 0.5, Margin = new Thickness(2, 0, 0, 0) };
        hint.SetBinding(TextBlock.ForegroundProperty, new System.Windows.Data.Binding(nameof(Foreground)) { Source = this });
        Background = new VisualBrush(hint) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Center };
    }
}
