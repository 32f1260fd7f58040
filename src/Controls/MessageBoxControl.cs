using System.Windows.Controls;
using System.Windows;

namespace Controls
{
    /// <summary>
    /// Interaction logic for tiletheme.xaml
    /// </summary>
    public partial class MessageBoxControl : UserControl
    {
        /// <summary>
        /// WPF needs a public parameterless constructor to create this control from XAML markup.
        /// </summary>
        public MessageBoxControl()
        {
            InitializeComponent();
        }
    }
}
