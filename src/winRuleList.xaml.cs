using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using MahApps.Metro.Controls.Dialogs;

namespace DragonflyFileSorter
{
    /// <summary>
    /// Interaction logic for winRuleList.xaml
    /// </summary>
    public partial class winRuleList : Page
    {
        private MainWindow wnd;

        /// <summary>
        /// Lists the saved rule sets. The newest page becomes the window's currentWinRuleList and
        /// takes over listening for the end of a sort from the page it replaces, so the sort state
        /// always reaches the page on screen.
        /// </summary>
        public winRuleList(MainWindow _wnd)
        {
            InitializeComponent();
            this.wnd = _wnd;

            if (wnd.currentWinRuleList != null)
            {
                Sort.Worker.RunWorkerCompleted -= wnd.currentWinRuleList.Worker_RunWorkerCompleted;
            }
            wnd.currentWinRuleList = this;
            Sort.Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            if (Sort.Worker.IsBusy)
            {
                btnSort.Content = "Cancel";
                btnPreview.IsEnabled = false;
            }
        }

        private void loadRules()
        {
            ruleList.ItemsSource = JsonHelper.GetAllRules().RuleSet;
        }

        /// <summary>
        /// Register this page with the main window once it has loaded and hide the back button.
        /// The rule sets are read again each time the page is shown, since a sort, the rule editor
        /// or a new licence may have changed them.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            wnd.CurrentWindow = MainWindow.WindowPages.RuleList;
            wnd.btnBack.Visibility = Visibility.Hidden;
            loadRules();
        }

        private void enabledCheck_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = (CheckBox)sender;
            RuleSet ruleSet = (RuleSet)check.DataContext;
            ruleSet.Enabled = check.IsChecked == true;
            JsonHelper.SaveRuleSet(ruleSet, ruleSet.RuleName);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            showRule((RuleSet)((Button)sender).DataContext);
        }

        private void btnNewRule_Click(object sender, RoutedEventArgs e)
        {
            showRule(null);
        }

        /// <summary>
        /// Opens the rule editor in a new Frame, a null rule set starting a new rule.
        /// </summary>
        private void showRule(RuleSet ruleSet)
        {
            Frame frame = new Frame();
            wnd.transitioning.Content = frame;
            frame.Content = new winRules(ruleSet, wnd);
        }

        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            RuleSet ruleSet = (RuleSet)((Button)sender).DataContext;
            var result = await wnd.ShowMetroDialogWithResponse("Delete Rule?", "Are you sure you want to delete the rule " + ruleSet.RuleName + "?", MessageDialogStyle.AffirmativeAndNegative);
            if (result == MessageDialogResult.Affirmative)
            {
                JsonHelper.DeleteRule(ruleSet.RuleName);
                loadRules();
            }
        }

        /// <summary>
        /// Starts a sort, or cancels the one that is running.
        /// </summary>
        private void btnSort_Click(object sender, RoutedEventArgs e)
        {
            if (Sort.Worker.IsBusy)
            {
                Sort.Worker.CancelAsync();
                return;
            }
            startSort(false);
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            if (!Sort.Worker.IsBusy)
            {
                startSort(true);
            }
        }

        private void startSort(bool preview)
        {
            btnSort.Content = "Cancel";
            wnd.ContextSort.Header = "Cancel Sort";
            btnPreview.IsEnabled = false;
            Sort.Worker.RunWorkerAsync(preview);
        }

        /// <summary>
        /// The completed event can be raised off the UI thread, so the page is updated through
        /// the dispatcher. The result is told in the tray, as the start of a scheduled sort is.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                btnSort.Content = "Sort";
                btnPreview.IsEnabled = true;
                string result = Sort.FileCount + " files, " + Sort.ErrorCount + " errors, " + Sort.TimeTaken.ToString("0.##") + " seconds.";
                if (Sort.preview)
                {
                    wnd.NotifyIcon.ShowBalloonTip("Preview Complete", result + " The preview is in the saved logs (View Logs).", BalloonIcon.None);
                }
                else
                {
                    wnd.NotifyIcon.ShowBalloonTip("Sort Complete", result, BalloonIcon.None);
                }
            }));
        }
    }
}
