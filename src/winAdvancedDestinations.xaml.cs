/*
 * Dialog for composing a destination pattern, either by inserting tokens from a list into free
 * text or by picking a ready-made pattern. Both lists hold KeyValuePairs of enum name and
 * description; a chosen entry is parsed back to its enum, and its StringValue attribute supplies
 * the token or pattern text. Once an example file is chosen,
 * AdvancedDestinations.ReplaceAdvancedDestinations renders a preview of the pattern for that file.
 * Confirming copies the pattern into the textbox the caller passed in, for registered copies only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace DragonflyFileSorter
{
    /// <summary>
    /// Interaction logic for winAdvancedDestinations.xaml
    /// </summary>
    public partial class winAdvancedDestinations : MetroWindow
    {
        /// <summary>
        /// The caller's textbox; the result is handed back by setting its Text rather than by a
        /// return value.
        /// </summary>
        private TextBox returnTextbox;
        private MainWindow wnd;

        public winAdvancedDestinations(TextBox textbox, MainWindow _wnd)
        {
            InitializeComponent();

            wnd = _wnd;
            returnTextbox = textbox;


        }

        private void MetroWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both lists are filled on load, once the XAML controls exist.
            addAdvancedDestinations(CustomAdvancedFunctions);
            addPredefinedAdvancedDestinations(PredefinedComboBox);
        }

        private void addAdvancedDestinations(ComboBox combo)
        {
            // These paths name the Key and Value properties of the KeyValuePair items, so the
            // selected value is the enum name and the list shows the description.
            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";

            foreach (AdvancedFunctions function in Enum.GetValues(typeof(AdvancedFunctions)))
            {
                // Key is the enum name and Value its Description attribute, or the name again when
                // the member has none.
                combo.Items.Add(EnumHelper.GetEnumKeyValuePair(function));
            }
        }

        private void addPredefinedAdvancedDestinations(ComboBox combo)
        {

            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";

            foreach (PredefinedAdvancedFunctions function in Enum.GetValues(typeof(PredefinedAdvancedFunctions)))
            {
                combo.Items.Add(EnumHelper.GetEnumKeyValuePair(function));
            }
        }

        private void addCustomAdvancedDestination_click(object sender, System.Windows.RoutedEventArgs e)
        {
            // SelectedItem is unboxed directly, so this needs a selection; the insert button only
            // becomes visible once one is made.
            var item = (KeyValuePair<string, string>)CustomAdvancedFunctions.SelectedItem;

            // Enum.Parse round-trips because Key came from the member's ToString.
            AdvancedFunctions function = (AdvancedFunctions)Enum.Parse(typeof(AdvancedFunctions), item.Key);

            // The token is appended to the end of the text, not at the caret; a member without
            // StringValue gives null, which adds nothing when concatenated.
            CustomDestinationText.Text = CustomDestinationText.Text + EnumHelper.GetStringValue(function);
        }

        private void CustomAdvancedFunctions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CustomInsertDestinationBtn.Visibility = System.Windows.Visibility.Visible;
        }

        private void CustomExampleFileBrowseBtn_click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenFileDialog diag = new OpenFileDialog();
            // The dialog result is ignored; a cancelled dialog leaves FileName empty, and the
            // check below then skips the preview.
            diag.ShowDialog();

            // The example's rule increment counts from 0 and is not kept
            long ruleIncrement = 0;

            if (diag.FileName != string.Empty)
            {
                CustomExampleFileTextBox.Text = diag.FileName;

                // Live updating example
                customPreviewText.Text = AdvancedDestinations.ReplaceAdvancedDestinations(CustomDestinationText.Text, diag.FileName, ref ruleIncrement, wnd);
            }
        }

        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Starting from 0 on every call makes each preview show the first increment rather
            // than a running count.
            long ruleIncrement = 0;

            // Live updating example
            if (CustomExampleFileTextBox.Text != string.Empty)
            {
                // The preview is recalculated on each edit, but only after an example file has
                // been chosen.
                customPreviewText.Text = AdvancedDestinations.ReplaceAdvancedDestinations(CustomDestinationText.Text, CustomExampleFileTextBox.Text, ref ruleIncrement, wnd);
            }
        }

        private void PredefinedComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Same unboxing and parse as in addCustomAdvancedDestination_click, so this handler
            // also expects a selected item.
            var item = (KeyValuePair<string, string>)PredefinedComboBox.SelectedItem;

            PredefinedAdvancedFunctions function = (PredefinedAdvancedFunctions)Enum.Parse(typeof(PredefinedAdvancedFunctions), item.Key);

            // The example's rule increment counts from 0 and is not kept
            long ruleIncrement = 0;

            // Populate the textbox based on the selection
            PredefinedDestinationTextBox.Text = EnumHelper.GetStringValue(function);

            // The preview updates only when a file has already been chosen in the predefined
            // section.
            if (PredefinedFileName.Text != string.Empty)
            {
                // Show a live example
                PredefinedPreview.Text = AdvancedDestinations.ReplaceAdvancedDestinations(PredefinedDestinationTextBox.Text, PredefinedFileName.Text, ref ruleIncrement, wnd);
            }

        }

        private void PredefinedFileBrowse_click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenFileDialog diag = new OpenFileDialog();
            // As with the custom browse button, a cancelled dialog leaves FileName empty.
            diag.ShowDialog();


            // The example's rule increment counts from 0 and is not kept
            long ruleIncrement = 0;

            if (diag.FileName != string.Empty)
            {
                PredefinedFileName.Text = diag.FileName;

                // Live updating example
                PredefinedPreview.Text = AdvancedDestinations.ReplaceAdvancedDestinations(PredefinedDestinationTextBox.Text, diag.FileName, ref ruleIncrement, wnd);
            }
        }

        private void PredefinedConfirm_click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A feature for registered users

            if (wnd.Registered == false)
            {
                // Unregistered users get a notice on the main window, and this dialog closes
                // without writing anything back.
                wnd.ShowMetroDialog("Option Unavailable in Free Edition", "This feature is not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.vendor.example in order to unlock this feature", MahApps.Metro.Controls.Dialogs.MessageDialogStyle.Affirmative);
                this.Close();
                return;
            }

            // The caller's textbox receives whatever PredefinedDestinationTextBox holds when
            // confirming.
            returnTextbox.Text = PredefinedDestinationTextBox.Text;

            this.Close();
        }

        private void CustomConfirm_click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A feature for registered users

            if (wnd.Registered == false)
            {
                wnd.ShowMetroDialog("Option Unavailable in Free Edition", "This feature is not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.vendor.example in order to unlock this feature", MahApps.Metro.Controls.Dialogs.MessageDialogStyle.Affirmative);
                this.Close();
                return;
            }


            // The custom text is copied as typed, with no check that it holds any tokens.
            returnTextbox.Text = CustomDestinationText.Text;

            this.Close();
        }
    }
}
