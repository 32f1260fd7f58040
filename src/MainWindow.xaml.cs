/*
 * Main window of a tray-resident file sorter: it hands itself to the shared Sort and JsonHelper
 * helpers, loads settings, reads the registration state and starts a ScheduledSort. On load it
 * puts the rule list page into the transitioning control and hooks the tray icon and the sort
 * worker's completion event. CurrentWindow and the Back button track page navigation, and the text
 * of SettingsButtonText decides which settings flyout opens. The flyouts copy values between the
 * Settings object and the controls. Saving writes them through JsonHelper, and saving the schedule
 * also rebuilds the ScheduledSort. Closing only hides the window; Quit disposes the workers and
 * ends the process.
 */
using Hardcodet.Wpf.TaskbarNotification;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DragonflyFileSorter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Records the page now shown in the transitioning frame. btnBack_click switches on it to
        /// choose the previous page, so each navigation handler must update it.
        /// </summary>
        public WindowPages CurrentWindow = WindowPages.RuleList;

        /// <summary>
        /// Only CheckRegistered sets the backing field. The schedule and new-file toggles, and
        /// DisplayLicense, read it.
        /// </summary>
        public bool Registered
        {
            get { return registered; }
        }

        /// <summary>
        /// Filled by CheckRegistered from Serial and shown by DisplayLicense.
        /// </summary>
        public string Email { get; set; }
        public string License { get; set; }


        /// <summary>
        /// Replaced with a new instance each time the schedule is saved. Quit disposes its two
        /// workers.
        /// </summary>
        private ScheduledSort scheduleSort;
        private bool registered = false;

        /// <summary>
        /// A single rule list page is created in Window_Loaded and reused when Back returns to it,
        /// so its state survives page switches. The tray Sort handler also changes its buttons.
        /// </summary>
        public winRuleList currentWinRuleList;
        /// <summary>
        /// Not assigned in this class. LoadSettings, CheckUpdates and both save handlers read it,
        /// so it must be set before Window_Loaded runs.
        /// </summary>
        public Settings Settings;


        /// <summary>
        /// The order matters. Sort and JsonHelper receive this window before settings are loaded,
        /// and ScheduledSort is created last, after settings and registration state are in place.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Sort.Initialize(this);
            JsonHelper.wnd = this;
            JsonHelper.LoadSettings(this);
            CheckRegistered();
            scheduleSort = new ScheduledSort(this);
        }


        /// <summary>
        /// Shows the window if it is hidden and hides it otherwise. Hide() sets Visibility to
        /// Hidden, which is the state tested here.
        /// </summary>
        private void NotifyIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (this.Visibility == Visibility.Hidden)
            {
                this.Show();
            }
            else
                this.Hide();
        }


        /// <summary>
        /// registered is set only when both values are non-null. If either is missing, the field
        /// keeps its earlier value, which is false at startup.
        /// </summary>
        public void CheckRegistered()
        {
            Email = Serial.GetUsername();
            License = Serial.GetKey();
            if (Email != null && License != null)
            {
                this.registered = Serial.CheckRegistered(this.Email, this.License);
            }
        }

        /// <summary>
        /// An unlicensed install shows an empty key and the license button. A registered one shows
        /// the stored email and key and hides the button.
        /// </summary>
        public void DisplayLicense()
        {
            if (!this.Registered)
            {
                LicensedTo.Text = "Licensed To: Unlicensed";
                LicenseKey.Text = "";
                LicenseButton.Visibility = Visibility.Visible;
            }
            else
            {
                LicensedTo.Text = "Licensed To: " + this.Email;
                LicenseKey.Text = this.License;
                LicenseButton.Visibility = Visibility.Hidden;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each navigation assigns a new Frame to transitioning.Content and then fills it with
            // a page.
            Frame page = new Frame();
            transitioning.Content = page;
            currentWinRuleList = new winRuleList(this);
            page.Content = currentWinRuleList;
            NotifyIcon.TrayMouseDoubleClick += NotifyIcon_TrayMouseDoubleClick;
            NotifyIcon.TrayRightMouseUp += NotifyIcon_TrayRightMouseUp;
            Sort.Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            // Adds the values 1 to 99 at indexes 0 to 98. LoadSettings selects index Interval - 1,
            // so an interval of 5 selects index 4, which shows 5.
            for (int n = 1; n < 100; n++)
            {
                scheduledTimeCombo.Items.Add(new ComboBoxItem() { Content = n });
            }
            // Must run after the combo items exist, because LoadSettings selects an index in
            // scheduledTimeCombo.
            LoadSettings();
            DisplayLicense();
            CheckUpdates();

        }

        /// <summary>
        /// The worker raises this event, so Dispatcher.Invoke moves the update onto the UI thread.
        /// Resetting the header to "Sort" returns the tray Sort item to its idle state after a sort
        /// ends or is cancelled.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                ContextSort.Header = "Sort";
            }));
        }

        /// <summary>
        /// Enables only the item that would change visibility: Open when hidden, Close when
        /// visible. The tray context menu is then opened by hand on right-button release.
        /// </summary>
        void NotifyIcon_TrayRightMouseUp(object sender, RoutedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                contextOpen.IsEnabled = false;
                contextClose.IsEnabled = true;
            }
            else
            {
                contextOpen.IsEnabled = true;
                contextClose.IsEnabled = false;
            }
            NotifyIcon.ContextMenu.IsOpen = true;
        }

        private void btnBack_click(object sender, RoutedEventArgs e)
        {
            Frame page = new Frame();
            transitioning.Content = page;
            // The Rule and LogList cases go back to the cached rule list. LogFile goes back to a
            // new log list page. Each case except RuleList resets the settings button text to
            // "Application Settings".
            switch (CurrentWindow)
            {
                case MainWindow.WindowPages.RuleList:
                    btnBack.Visibility = Visibility.Hidden;
                    break;
                case MainWindow.WindowPages.Rule:
                    page.Content = currentWinRuleList;
                    SettingsButtonText.Text = "Application Settings";
                    this.PageTitle.Text = "Rules";
                    CurrentWindow = WindowPages.RuleList;
                    btnBack.Visibility = Visibility.Hidden;
                    break;
                case MainWindow.WindowPages.LogList:
                    page.Content = currentWinRuleList;
                    CurrentWindow = WindowPages.RuleList;
                    btnBack.Visibility = Visibility.Hidden;
                    SettingsButtonText.Text = "Application Settings";
                    this.PageTitle.Text = "Rules";
                    break;
                case MainWindow.WindowPages.LogFile:
                    page.Content = new wnLog(this);
                    SettingsButtonText.Text = "Application Settings";
                    CurrentWindow = WindowPages.LogList;
                    btnBack.Visibility = Visibility.Visible;
                    this.PageTitle.Text = "Sort Logs";
                    break;
            }

        }

        private void settings_click(object sender, RoutedEventArgs e)
        {
            // Button text that contains "Rule" opens the rule settings flyout. Any other text
            // opens the application settings flyout, which reloads its controls from Settings on
            // opening and drops unsaved edits.
            if (SettingsButtonText.Text.Contains("Rule"))
            {
                if (!this.ruleSettingsFlyout.IsOpen)
                {
                    this.ruleSettingsFlyout.IsOpen = true;
                }
                else
                    this.ruleSettingsFlyout.IsOpen = false;
            }
            else
            {
                if (!this.settingsFlyout.IsOpen)
                {
                    this.settingsFlyout.IsOpen = true;
                    LoadSettings();
                }
                else
                    this.settingsFlyout.IsOpen = false;
            }
        }
        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the app running in the tray. ContextMenuQuit_Click
            // removes this handler before calling Close so that the close goes through.
            e.Cancel = true;
            this.Hide();
        }

        private void ContextMenuOpen_Click(object sender, RoutedEventArgs e)
        {
            this.Show();
        }
        private void ContextMenuSort_Click(object sender, RoutedEventArgs e)
        {
            // The header text holds the sort state: "Sort" means idle. The Cancel branch only asks
            // the worker to stop; Worker_RunWorkerCompleted later sets the header back to "Sort".
            if ((string)ContextSort.Header == "Sort")
            {
                NotifyIcon.ShowBalloonTip("Dragonfly File Sorter", "Sort has started", BalloonIcon.None);
                currentWinRuleList.btnSort.Content = "Cancel";
                this.ContextSort.Header = "Cancel Sort";
                this.currentWinRuleList.btnPreview.IsEnabled = false;
                // The false argument is passed to the sort worker, and Sort gives it its meaning.
                Sort.Worker.RunWorkerAsync(false);
            }
            else
            {
                Sort.Worker.CancelAsync();
                NotifyIcon.ShowBalloonTip("Dragonfly File Sorter", "Sort has been cancelled", BalloonIcon.None);
                this.currentWinRuleList.btnPreview.IsEnabled = true;
            }
        }
        private void ContextMenuQuit_Click(object sender, RoutedEventArgs e)
        {
            // Order: unhook the hiding close handler, dispose the sort worker, the schedule
            // workers and the tray icon, close the window, then end the process with
            // Environment.Exit.
            this.Closing -= new CancelEventHandler(this.MetroWindow_Closing);
            Sort.Worker.Dispose();
            this.scheduleSort.countBackgroundWorker.Dispose();
            this.scheduleSort.scheduledSortWorker.Dispose();
            NotifyIcon.Dispose();
            this.Close();
            Environment.Exit(Environment.ExitCode);
        }
        /// <summary>
        /// Only hides the window. The process and any scheduled sorts keep running.
        /// </summary>
        private void ContextMenuClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Opens the log list page. Back from here returns to the cached rule list.
        /// </summary>
        private void ViewLogs_click(object sender, RoutedEventArgs e)
        {
            Frame page = new Frame();
            this.transitioning.Content = page;
            page.Content = new wnLog(this);
            this.PageTitle.Text = "Sort Logs";
            SettingsButtonText.Text = "Application Settings";
            this.CurrentWindow = WindowPages.LogList;
            btnBack.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Toggles the schedule flyout open or closed.
        /// </summary>
        private void Schedule_click(object sender, RoutedEventArgs e)
        {
            if (!this.scheduleFlyout.IsOpen)
            {
                scheduleFlyout.IsOpen = true;
            }
            else
                scheduleFlyout.IsOpen = false;
        }

        /// <summary>
        /// The first call fills the unit combo with five placeholder items. Index 0 in the count
        /// combo is the value 1, so singular unit labels are used for it and plural labels for
        /// every other count.
        /// </summary>
        private void scheduledTimeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox currentCombo = (ComboBox)sender;
            if (scheduledTimeIntervalCombo.Items.Count == 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    scheduledTimeIntervalCombo.Items.Add(new ComboBoxItem());
                }
            }
            // Replacing an item can drop it from the selection, so the unit index is saved here
            // and restored after the labels change.
            int selectedIndex = scheduledTimeIntervalCombo.SelectedIndex;
            if (currentCombo.SelectedIndex == 0)
            {
                // The index order (0 Second up to 4 Week) is the value stored in
                // Settings.TimePeriod.
                scheduledTimeIntervalCombo.Items[0] = "Second";
                scheduledTimeIntervalCombo.Items[1] = "Minute";
                scheduledTimeIntervalCombo.Items[2] = "Hour";
                scheduledTimeIntervalCombo.Items[3] = "Day";
                scheduledTimeIntervalCombo.Items[4] = "Week";
            }
            else
            {
                scheduledTimeIntervalCombo.Items[0] = "Seconds";
                scheduledTimeIntervalCombo.Items[1] = "Minutes";
                scheduledTimeIntervalCombo.Items[2] = "Hours";
                scheduledTimeIntervalCombo.Items[3] = "Days";
                scheduledTimeIntervalCombo.Items[4] = "Weeks";
            }
            scheduledTimeIntervalCombo.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// SelectionBoxItem is the shown content of the count combo, so selecting "5" stores an
        /// Interval of 5.
        /// </summary>
        private void ScheduleSave_Click(object sender, RoutedEventArgs e)
        {
            Settings.CheckNewFiles = DetectFilesToggle.IsChecked.Value;
            Settings.ScheduleSort = ScheduleSortsToggle.IsChecked.Value;
            Settings.Interval = System.Convert.ToInt64(scheduledTimeCombo.SelectionBoxItem);
            Settings.TimePeriod = scheduledTimeIntervalCombo.SelectedIndex;
            // DateTime.Parse uses the current culture, which matches the ToShortDateString format
            // LoadSettings writes into the picker.
            DateTime startDate = DateTime.Parse(SortStartDatePicker.Text);
            int minute = System.Convert.ToInt32(SortStartTimePicker.SelectedMinute);
            int hour = System.Convert.ToInt32(SortStartTimePicker.SelectedHour);
            // Keeps the picked date and replaces its time with the picked hour and minute, with
            // seconds at zero. For example, a date of 3 May with 14:30 gives 3 May 14:30:00.
            startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, hour, minute, 0);
            Settings.StartDate = startDate;
            // On a failed save the new values stay in memory, and the scheduler below is still
            // rebuilt.
            if (!JsonHelper.SaveSettings(Settings))
            {
                ShowMetroDialog("Error - Settings Not Saved", "An unexpected error has occured and the settings could not be saved. Any changes made will only be applied until the application is closed");
            }
            scheduleFlyout.IsOpen = false;
            // Tears down the old schedule: disposes both workers, stops the new-files timer and
            // shuts the scheduler down, blocking the UI thread until that finishes. The new
            // ScheduledSort is then built after the Settings changes above.
            scheduleSort.scheduledSortWorker.Dispose();
            scheduleSort.countBackgroundWorker.Dispose();
            scheduleSort.newFilesTimer.Stop();
            scheduleSort.newFilesTimer.Dispose();
            scheduleSort.scheduler.Shutdown().GetAwaiter().GetResult();
            scheduleSort = new ScheduledSort(this);
        }

        /// <summary>
        /// Copies Settings into the controls of both flyouts. It runs on load and each time the
        /// application settings flyout opens.
        /// </summary>
        private void LoadSettings()
        {
            DetectFilesToggle.IsChecked = Settings.CheckNewFiles;
            ScheduleSortsToggle.IsChecked = Settings.ScheduleSort;
            // Unchecked fires only when IsChecked changes, so the handler is called directly to
            // grey out the schedule controls when the toggle is already off.
            if (!Settings.ScheduleSort)
            {
                ScheduleSortsToggle_Unchecked(ScheduleSortsToggle, null);
            }
            SortStartDatePicker.Text = Settings.StartDate.Date.ToShortDateString();
            SortStartTimePicker.SelectedMinute = Settings.StartDate.Minute;
            SortStartTimePicker.SelectedHour = Settings.StartDate.Hour;
            // Converts the 1-based interval to the combo index: an Interval of 1 selects index 0.
            scheduledTimeCombo.SelectedIndex = (int)Settings.Interval - 1;
            scheduledTimeIntervalCombo.SelectedIndex = Settings.TimePeriod;
            PreventWindowsDirectory.IsChecked = Settings.PreventWindowsDirectory;
            RunOnStartup.IsChecked = Settings.RunOnStartup;
            AutoCheckForUpdates.IsChecked = Settings.AutoCheckUpdates;
            AllowAnonymousData.IsChecked = Settings.AllowAnonymousUsageData;
            DisableLogging.IsChecked = Settings.DisableLogging;
            GlobalIncrement.Value = Settings.GlobalIncrement;

            // Shows only the major and minor version, for example "Version: 2.4".
            Version.Text = "Version: " + Assembly.GetExecutingAssembly().GetName().Version.Major + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor;
        }

        /// <summary>
        /// For an unregistered user this also runs when LoadSettings checks the toggle. Setting
        /// IsChecked back to false raises Unchecked, which then disables the schedule controls.
        /// </summary>
        private void ScheduleSortsToggle_Checked(object sender, RoutedEventArgs e)
        {
            var control = (MahApps.Metro.Controls.ToggleSwitch)sender;
            if (!Registered)
            {
                ShowMetroDialog("Option Unavailable in Free Edition", "This feature is not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.vendor.example in order to unlock this feature");
                control.IsChecked = false;
            }
            else if (control.IsChecked == true)
            {
                SortStartTimePicker.IsEnabled = true;
                SortStartDatePicker.IsEnabled = true;
                SortStartTimePicker.Foreground = new SolidColorBrush(Colors.Black);
                scheduledTimeCombo.IsEnabled = true;
                scheduledTimeIntervalCombo.IsEnabled = true;
                text1.Foreground = new SolidColorBrush(Colors.Black);
                text2.Foreground = new SolidColorBrush(Colors.Black);
                text3.Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        private void ScheduleSortsToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            var control = (MahApps.Metro.Controls.ToggleSwitch)sender;
            if (control.IsChecked == false)
            {
                SortStartTimePicker.IsEnabled = false;
                SortStartDatePicker.IsEnabled = false;
                SortStartTimePicker.Foreground = new SolidColorBrush(Colors.LightGray);
                scheduledTimeCombo.IsEnabled = false;
                scheduledTimeIntervalCombo.IsEnabled = false;
                text1.Foreground = new SolidColorBrush(Colors.Gray);
                text2.Foreground = new SolidColorBrush(Colors.Gray);
                text3.Foreground = new SolidColorBrush(Colors.Gray);
            }
        }


        /// <summary>
        /// Reads the toggle itself, not Settings, so a changed but unsaved toggle counts.
        /// </summary>
        public bool ScheduleSortEnabled
        {
            get { return ScheduleSortsToggle.IsChecked.Value; }
        }

        /// <summary>
        /// async void, so callers cannot await it and carry on as soon as the dialog is shown.
        /// </summary>
        public async void ShowMetroDialog(string title, string text, MessageDialogStyle style = MessageDialogStyle.Affirmative)
        {
            await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, title, text, style);
        }

        /// <summary>
        /// Awaitable form of the dialog that returns which button the user pressed.
        /// </summary>
        public async Task<MessageDialogResult> ShowMetroDialogWithResponse(string title, string text, MessageDialogStyle style)
        {
            return await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, title, text, style);
        }

        private void RuleIncrementReset_Click(object sender, RoutedEventArgs e)
        {
            RuleIncrement.Value = 0;
        }

        /// <summary>
        /// Manual check. A result of -1 is treated as failure and shown as an error.
        /// </summary>
        private async void CheckUpdates_Click(object sender, RoutedEventArgs e)
        {
            Update update = new Update();
            decimal serverVersion = update.CheckUpdate(this);
            if (serverVersion == -1)
            {
                ShowMetroDialog("Error Occured", "An error occured when checking for updates");
            }
            else
            {
                // The client version is built as "Major.Minor" and parsed as a decimal. Version
                // 1.10 therefore parses to 1.1 and compares equal to 1.1. Parsing uses the
                // invariant culture, whose decimal separator is the dot.
                decimal clientVersion = decimal.Parse(Assembly.GetExecutingAssembly().GetName().Version.Major + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor, CultureInfo.InvariantCulture);
                // For example, server 1.3 against client 1.2 prompts the user. Equal or older
                // server versions show the "latest version" dialog.
                if (clientVersion < serverVersion)
                {

                    var result = await ShowMetroDialogWithResponse("Update Now?", "A new version of Dragonfly File Sorter is available, update now? Note: This will cancel any currently running sorts and restart the application", MessageDialogStyle.AffirmativeAndNegative);
                    if (result == MessageDialogResult.Affirmative)
                    {
                        // If a sort is running, cancellation is requested before the download
                        // starts. The call does not wait for the worker to stop.
                        if (Sort.Worker.IsBusy)
                        {
                            Sort.Worker.CancelAsync();
                            NotifyIcon.ShowBalloonTip("Dragonfly File Sorter", "Sort has been cancelled", BalloonIcon.None);
                        }
                        // The version goes out as invariant text, for example "1.3".
                        update.DownloadUpdate(this, serverVersion.ToString(CultureInfo.InvariantCulture));
                    }

                }
                else
                {
                    await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, "No Update Available", "You already have the latest version of Dragonfly File Sorter");
                }

            }
        }

        /// <summary>
        /// Startup form of CheckUpdates_Click, called from Window_Loaded. It does nothing unless
        /// AutoCheckUpdates is on, and it shows no dialog on failure or when already up to date.
        /// </summary>
        private async void CheckUpdates()
        {
            if (Settings.AutoCheckUpdates)
            {
                Update update = new Update();
                decimal serverVersion = update.CheckUpdate(this);
                if (serverVersion != -1)
                {
                    decimal clientVersion = decimal.Parse(Assembly.GetExecutingAssembly().GetName().Version.Major + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor, CultureInfo.InvariantCulture);

                    if (clientVersion < serverVersion)
                    {
                        var result = await ShowMetroDialogWithResponse("Update Now?", "A new version of Dragonfly File Sorter is available, update now? Note: This will cancel any currently running sorts and restart the application", MessageDialogStyle.AffirmativeAndNegative);
                        if (result == MessageDialogResult.Affirmative)
                        {
                            if (Sort.Worker.IsBusy)
                            {
                                Sort.Worker.CancelAsync();
                                NotifyIcon.ShowBalloonTip("Dragonfly File Sorter", "Sort has been cancelled", BalloonIcon.None);
                            }
                            update.DownloadUpdate(this, serverVersion.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the global increment control to 0. The stored value changes only when
        /// SaveSettings_Click runs.
        /// </summary>
        private void GlobalIncrementReset_Click(object sender, RoutedEventArgs e)
        {
            GlobalIncrement.Value = 0;
        }

        /// <summary>
        /// Opens the license key window modally and passes it this window.
        /// </summary>
        private void LicenseButton_Click(object sender, RoutedEventArgs e)
        {
            winLicenseKey winLicenseKey = new winLicenseKey(this);
            winLicenseKey.ShowDialog();
        }

        private void SaveSettings_Click(object sender, RoutedEventArgs e)
        {
            Settings.PreventWindowsDirectory = PreventWindowsDirectory.IsChecked.Value;
            // The HKCU Run key is changed only when the checkbox differs from the stored
            // RunOnStartup value.
            if (!Settings.RunOnStartup)
            {
                if (RunOnStartup.IsChecked == true)
                {
                    try
                    {
                        // OpenSubKey returns null if the key is missing. The call then throws, and
                        // the catch unchecks the box, so the saved setting matches what actually
                        // happened in the registry.
                        using (var reg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                        {
                            reg.SetValue("Dragonfly File Sorter", "\"" + (System.Reflection.Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", "").Replace("/", @"\")) + "\"");
                        }
                    }
                    catch (Exception)
                    {
                        RunOnStartup.IsChecked = false;
                    }
                }
            }
            if (Settings.RunOnStartup)
            {
                if (RunOnStartup.IsChecked == false)
                {
                    try
                    {
                        using (var reg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                        {
                            // Passing false means a value that is already missing is not treated
                            // as an error. Other failures re-check the box.
                            reg.DeleteValue("Dragonfly File Sorter", false);
                        }
                    }
                    catch (Exception)
                    {
                        RunOnStartup.IsChecked = true;
                    }
                }
            }
            Settings.RunOnStartup = RunOnStartup.IsChecked.Value;
            Settings.AutoCheckUpdates = AutoCheckForUpdates.IsChecked.Value;
            Settings.AllowAnonymousUsageData = AllowAnonymousData.IsChecked.Value;
            Settings.DisableLogging = DisableLogging.IsChecked.Value;
            // Casting to long drops any fractional part of the control's value.
            Settings.GlobalIncrement = (long)GlobalIncrement.Value;
            if (!JsonHelper.SaveSettings(Settings))
            {
                ShowMetroDialog("Error - Settings Not Saved", "An unexpected error has occured and the settings could not be saved. Any changes made will only be applied until the application is closed");
            }
            settingsFlyout.IsOpen = false;
        }

        /// <summary>
        /// Same free-edition gate as the schedule toggle: reverting IsChecked undoes the switch.
        /// </summary>
        private void DetectFilesToggle_Checked(object sender, RoutedEventArgs e)
        {
            var control = (MahApps.Metro.Controls.ToggleSwitch)sender;
            if (!Registered)
            {
                ShowMetroDialog("Option Unavailable in Free Edition", "This feature is not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.vendor.example in order to unlock this feature");
                control.IsChecked = false;
            }
        }

        private void DetectFilesToggle_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void MetroWindow_Initialized(object sender, EventArgs e)
        {

        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a URL hands it to the shell, which opens the default browser.
            Process.Start("http://www.vendor.example/software/dragonfly-file-sorter/help");
        }

        private void settingsFlyout_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {

        }

        /// <summary>
        /// Opens the exclude folder window modally and passes it this window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            winExcludeFolder winExcludeFolder = new winExcludeFolder(this);
            winExcludeFolder.ShowDialog();
        }

        /// <summary>
        /// The values stored in CurrentWindow. Back goes from LogFile to LogList, and from Rule or
        /// LogList to RuleList.
        /// </summary>
        public enum WindowPages
        {
            RuleList = 0,
            LogFile = 1,
            Rule = 2,
            LogList = 3
        }

    }
}
