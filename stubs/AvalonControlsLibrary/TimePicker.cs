// Stand-in for the AvalonControlsLibrary time picker, which no registry here serves: an hour and
// a minute list side by side, with only the members that the file sorter uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AC.AvalonControlsLibrary.Controls
{
    /// <summary>
    /// The user picks an hour from 0 to 23 and a minute from 0 to 59. Both lists follow the
    /// picker's IsEnabled and Foreground.
    /// </summary>
    public class TimePicker : UserControl
    {
        private ComboBox hours = new ComboBox();
        private ComboBox minutes = new ComboBox();

        public TimePicker()
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            fill(hours, 24, panel);
            panel.Children.Add(new TextBlock() { Text = ":", Margin = new Thickness(3, 0, 3, 0), VerticalAlignment = VerticalAlignment.Center });
            fill(minutes, 60, panel);
            Content = panel;
        }

        private void fill(ComboBox combo, int count, StackPanel panel)
        {
            for (int n = 0; n < count; n++)
            {
                combo.Items.Add(n.ToString("00"));
            }
            combo.SelectedIndex = 0;
            combo.SetBinding(ForegroundProperty, new Binding("Foreground") { Source = this });
            panel.Children.Add(combo);
        }

        public int SelectedHour
        {
            get { return hours.SelectedIndex; }
            set { hours.SelectedIndex = value; }
        }

        public int SelectedMinute
        {
            get { return minutes.SelectedIndex; }
            set { minutes.SelectedIndex = value; }
        }
    }
}
