/*
 * Licence window that checks an email and key pair through Serial, stores it, saves a sample rule
 * set, and switches the owning MainWindow to its rule list. The window keeps the MainWindow passed
 * to its constructor and changes that window's controls directly. Every outcome ends in
 * ShowMetroDialog. Only the exact success title makes that method refresh the main window's
 * licence state and close this window after the message is dismissed.
 */
namespace DragonflyFileSorter
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;

    /// <summary>
    /// Interaction logic for winLicenseKey.xaml
    /// </summary>
    public partial class winLicenseKey : MetroWindow
    {
        /// <summary>
        /// Owning main window, needed so a successful licence can change its page, header and
        /// licence display.
        /// </summary>
        private MainWindow wnd;

        public winLicenseKey(MainWindow _wnd)
        {
            this.wnd = _wnd;
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's absolute address with the shell's default handler, and marking the
            // event handled stops the hyperlink from navigating on its own.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void ConfirmLicenseClick(object sender, EventArgs e)
        {
            if (Serial.CheckRegistered(LicenseEmail.Text, LicenseKey.Text))
            {
                try
                {
                    Serial.SaveLicense(LicenseEmail.Text, LicenseKey.Text);
                }
                catch (Exception ex)
                {
                    // A save error is only reported in a dialog, and the steps below still run
                    // after it.
                    ShowMetroDialog("An Error Has Occured", ex.Message + " - Please ensure you are an Administrator in order to license this product succesfully");
                }

                // Sample rule set, saved disabled. It matches files with the mp3 extension, moves
                // them into artist and album folders under the folder path, and renames them to
                // the track title, using the @ placeholders below.
                RuleSet ruleSet = new RuleSet {
                    DeleteEmptyFolders = false,
                    Enabled = false,
                    IgnoreSystemFiles = true,
                    IgnoreHiddenFiles = true,
                    IgnoreZeroKbFiles = true,
                    OverwriteExistingFiles = false,
                    RuleIncrement = 0,
                    RuleName = "Mp3 Demo Rule",
                    ReplaceExtensions = false
                };

                ruleSet.Rules.Add(new Rule { Condtion = Condition.Matches, Operation = Operation.FileExtension, Property = "mp3" });
                ruleSet.DestinationRules.Add(new DestinationRule { Action = DragonflyFileSorter.Action.Move, Destination = "@FolderPath\\@mp3Artist\\@mp3Album" });
                ruleSet.DestinationRules.Add(new DestinationRule { Action = DragonflyFileSorter.Action.Rename, Destination = "@mp3Title" });

                JsonHelper.SaveRuleSet(ruleSet, ruleSet.RuleName);

                // Shows the main window's existing rule list page inside a new frame, then sets
                // the header, current page marker and back button to the rule list state.
                var frame = new Frame(); 
                wnd.transitioning.Content = frame;
                frame.Content = wnd.currentWinRuleList;

                wnd.SettingsButtonText.Text = "Application Settings";
                wnd.PageTitle.Text = "Rules";
                wnd.CurrentWindow = MainWindow.WindowPages.RuleList;
                wnd.btnBack.Visibility = Visibility.Hidden;

                ShowMetroDialog("Succesfully Licensed!", "Thank you for licensing Dragonfly File Sorter, you can now enjoy the benefits of the full version including mp3 file sorting, scheduled sorting and advanced destinations!");
            }
            else
            {
                ShowMetroDialog("Invalid License Key", "Please ensure that the email and serial you have enter are correct and try again");
            }
        }

        public async void ShowMetroDialog(string title, string text)
        {
            await DialogManager.ShowMessageAsync(this,
            title, text);

            // The title text alone selects the success path, so it must match the string passed
            // from ConfirmLicenseClick exactly.
            if(title == "Succesfully Licensed!")
            {
                wnd.CheckRegistered();
                wnd.DisplayLicense();
                this.Close();
            }
        }
    }
}
