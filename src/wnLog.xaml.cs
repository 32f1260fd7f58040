using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DragonflyFileSorter
{
    /// <summary>
    /// Interaction logic for wnLog.xaml. The page lists the saved logs, and shows the lines of the
    /// log it opens in the same list.
    /// </summary>
    public partial class wnLog : Page
    {
        private MainWindow wnd;
        /// <summary>
        /// The log that Delete and Undo act on: the selected one on the list, the opened one after.
        /// </summary>
        private string currentlySelectedLog;
        /// <summary>
        /// Undo runs on its own worker, since Sort.Worker always runs a sort.
        /// </summary>
        private BackgroundWorker undoWorker = new BackgroundWorker();

        public wnLog(MainWindow _wnd)
        {
            InitializeComponent();
            this.wnd = _wnd;
            undoWorker.DoWork += new DoWorkEventHandler(Sort.UndoSort);
            undoWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(undoWorker_RunWorkerCompleted);
            showLogs();
        }

        private void showLogs()
        {
            logList.Items.Clear();
            foreach (string log in JsonHelper.GetAllLogs())
            {
                logList.Items.Add(Path.GetFileNameWithoutExtension(log));
            }
            currentlySelectedLog = null;
            btnOpen.Visibility = Visibility.Visible;
            wnd.CurrentWindow = MainWindow.WindowPages.LogList;
            wnd.PageTitle.Text = "Sort Logs";
        }

        private bool logSelected()
        {
            if (wnd.CurrentWindow == MainWindow.WindowPages.LogList)
            {
                currentlySelectedLog = (string)logList.SelectedItem;
            }
            return currentlySelectedLog != null;
        }

        /// <summary>
        /// The first line of a log is the time taken and every other line one entry. Back takes
        /// the log file page to the list.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            if (wnd.CurrentWindow != MainWindow.WindowPages.LogList || !logSelected())
                return;

            List<string> lines = JsonHelper.LoadLog(currentlySelectedLog);
            logList.Items.Clear();
            for (int i = 0; i < lines.Count; i++)
            {
                logList.Items.Add(i == 0 ? "Time taken: " + lines[i] + " seconds" : lines[i]);
            }
            btnOpen.Visibility = Visibility.Hidden;
            wnd.CurrentWindow = MainWindow.WindowPages.LogFile;
            wnd.PageTitle.Text = currentlySelectedLog;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!logSelected())
                return;

            JsonHelper.DeleteLog(currentlySelectedLog);
            showLogs();
        }

        /// <summary>
        /// Undoes the sort that a log records, never while a sort runs. Preview and undo logs
        /// record nothing to reverse.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            if (!logSelected() || undoWorker.IsBusy)
                return;

            if (currentlySelectedLog.EndsWith(" Preview") || currentlySelectedLog.EndsWith(" Undo"))
            {
                wnd.ShowMetroDialog("Cannot Undo", "Only the log of a sort can be undone");
            }
            else if (Sort.Worker.IsBusy)
            {
                wnd.ShowMetroDialog("Sort Running", "Please wait for the running sort to finish before undoing a sort");
            }
            else
            {
                List<string> lines = JsonHelper.LoadLog(currentlySelectedLog);
                if (lines.Count > 0)
                {
                    lines.RemoveAt(0);
                    btnUndo.IsEnabled = false;
                    undoWorker.RunWorkerAsync(lines);
                }
            }
        }

        private void undoWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnUndo.IsEnabled = true;
            // The undo's own log is listed, unless the user has left this page.
            if (IsLoaded)
            {
                showLogs();
            }
            wnd.ShowMetroDialog("Undo Complete", Sort.FileCount + " files restored, " + Sort.ErrorCount + " errors.");
        }
    }
}
