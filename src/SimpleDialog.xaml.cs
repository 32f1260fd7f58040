/*
 * A MahApps Metro dialog whose XAML child content goes to DialogBody; once loaded, it makes the
 * body re-evaluate its DataContext.
 */
using System.Windows;
using MahApps.Metro.Controls.Dialogs;

namespace DragonflyFileSorter {
    [System.Windows.Markup.ContentPropertyAttribute("DialogBody")]
    public partial class SimpleDialog : BaseMetroDialog {

        // ////////////////////////////////////////////////////////////////////
        // Constructor
        // ////////////////////////////////////////////////////////////////////
        public SimpleDialog() {
            InitializeComponent();
            // Waiting for Loaded means the dialog is in the visual tree when DataContext is
            // refreshed.
            this.Loaded += SimpleDialog_Loaded;
        } //End Constructor

        // ////////////////////////////////////////////////////////////////////
        // Functions
        // ////////////////////////////////////////////////////////////////////

        private void SimpleDialog_Loaded(object sender, RoutedEventArgs e) {
            // Empty bodies are skipped. Non-null content must be a FrameworkElement or the cast
            // throws. Invalidating DataContext makes WPF recompute it, so an inherited value is
            // picked up.
            if (DialogBody_ContentPresenter.Content != null) {
                ((FrameworkElement)DialogBody_ContentPresenter.Content).InvalidateProperty(FrameworkElement.DataContextProperty);
            }
        } //End SimpleDialog_Loaded
    }
}
