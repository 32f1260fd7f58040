/*
 * Quartz job that starts a sort when its trigger fires, using the main window that ScheduledSort
 * placed in the job data map. It returns a completed task at once, while the sort itself runs on
 * the shared Sort.Worker.
 */
using Hardcodet.Wpf.TaskbarNotification;
using Quartz;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace DragonflyFileSorter
{
    class StartScheduledSortJob : IJob
    {
        MainWindow wnd;
        public Task Execute(IJobExecutionContext context)
        {
            var jobData = context.JobDetail.JobDataMap;

            wnd = (MainWindow)jobData.Get("wnd");

            // Nothing happens when the window is absent or the copy is unregistered.
            if (wnd == null || wnd.Registered == false)
            {
                return Task.CompletedTask;
            }

            // When a sort is already running, this firing is skipped rather than queued.
            if (!Sort.Worker.IsBusy)
            {
                // If it's not busy then run the sortworker
                wnd.NotifyIcon.ShowBalloonTip("Dragonfly File Sorter", "Sort has started", BalloonIcon.None);
                // Quartz runs the job on its own thread, so the control changes are marshalled to
                // the UI thread.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(delegate
                {
                    wnd.currentWinRuleList.btnSort.Content = "Cancel";
                    wnd.ContextSort.Header = "Cancel Sort";
                    wnd.currentWinRuleList.btnPreview.IsEnabled = false;
                }));

                Sort.Worker.RunWorkerAsync(false);
            }
            return Task.CompletedTask;
        }
    }
}
