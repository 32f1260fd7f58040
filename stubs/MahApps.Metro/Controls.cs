// Stand-in for the MahApps.Metro controls that the file sorter uses, which no registry here
// serves: plain WPF controls with only the members that the program calls or sets.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window that shows its WindowCommands as a row of buttons at the top right and its
    /// Flyouts over the right side of its content (see Themes/Generic.xaml).
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty WindowCommandsProperty = DependencyProperty.Register("WindowCommands", typeof(WindowCommands), typeof(MetroWindow));
        public static readonly DependencyProperty FlyoutsProperty = DependencyProperty.Register("Flyouts", typeof(FlyoutsContainer), typeof(MetroWindow));

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public WindowCommands WindowCommands
        {
            get { return (WindowCommands)GetValue(WindowCommandsProperty); }
            set { SetValue(WindowCommandsProperty, value); }
        }

        public FlyoutsContainer Flyouts
        {
            get { return (FlyoutsContainer)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }
    }

    /// <summary>
    /// Lays its buttons out in a row.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        public WindowCommands()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }

    /// <summary>
    /// Lays its flyouts over each other, each on the side that its Position names.
    /// </summary>
    public class FlyoutsContainer : ItemsControl
    {
        public FlyoutsContainer()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }

    public enum Position
    {
        Left,
        Right,
    }

    /// <summary>
    /// A panel with a header that is shown only while IsOpen is true.
    /// </summary>
    public class Flyout : HeaderedContentControl
    {
        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
        }

        public Position Position
        {
            get { return HorizontalAlignment == HorizontalAlignment.Left ? Position.Left : Position.Right; }
            set { HorizontalAlignment = value == Position.Left ? HorizontalAlignment.Left : HorizontalAlignment.Right; }
        }

        public bool IsOpen
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }

    /// <summary>
    /// A check box whose Header is its label.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
        public object Header
        {
            get { return Content; }
            set { Content = value; }
        }
    }

    /// <summary>
    /// A text box for a number. Value follows what the user types and never goes below Minimum;
    /// text that is not a number is put back to Value when the box loses focus.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, (d, e) => ((NumericUpDown)d).showValue(), (d, value) => coerceValue((NumericUpDown)d, (double?)value)));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(double.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private static object coerceValue(NumericUpDown box, double? value)
        {
            if (value.HasValue && value.Value < box.Minimum)
            {
                return box.Minimum;
            }
            return value;
        }

        private void showValue()
        {
            string text = Value.HasValue ? Value.Value.ToString() : "";
            if (Text != text)
            {
                Text = text;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double value;
            if (double.TryParse(Text, out value))
            {
                Value = value;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            showValue();
        }
    }

    public class TransitioningContentControl : ContentControl
    {
    }
}
