/*
 * Runs sorts automatically in two ways, both set up on a background worker that the constructor
 * starts. When new-file checking is on, a two-second timer starts a file count on a second worker.
 * If that count differs from the last one stored in settings (or none is stored yet) and no sort
 * is running, the shared Sort.Worker is started and the new count saved. When scheduled sorting is
 * on, a Quartz job carrying the main window is scheduled to repeat from the start date, at an
 * interval whose unit comes from the time period setting.
 */
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using System;
using System.Timers;
using System.Windows;

using System.ComponentModel;
using Hardcodet.Wpf.TaskbarNotification;

namespace DragonflyFileSorter
{
    class ScheduledSort
    {
        /// <summary>
        /// System.Timers.Timer keeps AutoReset true by default, so once enabled it raises Elapsed
        /// every 2000 ms on a thread pool thread until it is disabled.
        /// </summary>
        public System.Timers.Timer newFilesTimer = new System.Timers.Timer(2000); // Fires every two seconds
        public BackgroundWorker countBackgroundWorker;

        public BackgroundWorker scheduledSortWorker = new BackgroundWorker();
        /// <summary>
        /// Created with the default factory when this object is built, but only started when
        /// scheduled sorting is on.
        /// </summary>
        public IScheduler scheduler = StdSchedulerFactory.GetDefaultScheduler().GetAwaiter().GetResult();

        private MainWindow wnd;

        /// <summary>
        /// -1 means no count has been recorded, which makes the next completed count start a sort
        /// whatever its value.
        /// </summary>
        private long lastCount = -1;

        public ScheduledSort(MainWindow _wnd)
        {
            wnd = _wnd;

            lastCount = wnd.Settings.LastFileCount;

            scheduledSortWorker.DoWork += new DoWorkEventHandler(scheduledSort_DoWork);
            // The setup below runs on this worker, so the timer handler and the Quartz job may not
            // be in place yet when the constructor returns.
            scheduledSortWorker.RunWorkerAsync();

            countBackgroundWorker = new BackgroundWorker();
            // Sort.CountFiles must set e.Result to a boxed long, because the completion handler
            // unboxes it with a (long) cast, which throws for any other boxed type.
            countBackgroundWorker.DoWork += new DoWorkEventHandler(Sort.CountFiles);
            countBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(countBackgroundWorker_RunWorkerCompleted);
        }

        void scheduledSort_DoWork(object sender, DoWorkEventArgs e)
        {
            if (wnd.Settings.CheckNewFiles)
            {
                // New File
                newFilesTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);

                // The Elapsed handler is attached only here, so with checking turned off the timer
                // never starts a count.
                CheckNewFiles();
            }

            if (wnd.Settings.ScheduleSort)
            {
                scheduler.Start().GetAwaiter().GetResult();

                IJobDetail job = JobBuilder.Create<StartScheduledSortJob>()
                    .WithIdentity("job1", "group1")
                    .Build();

                // The window instance travels in the job data map because Quartz creates the job
                // object itself; StartScheduledSortJob reads it back under the same key.
                job.JobDataMap["wnd"] = wnd;

                ITrigger trigger = null;

                // TimePeriod picks the unit of Interval: 0 seconds, 1 minutes, 2 hours, 3 days and
                // 4 weeks, the last two converted to hours; for example Interval 2 with period 4
                // repeats every 336 hours.
                switch (wnd.Settings.TimePeriod)
                {
                    case 0:
                         trigger = TriggerBuilder.Create()
                            .WithIdentity("trigger3", "group1")
                            .StartAt(wnd.Settings.StartDate)
                            .WithSimpleSchedule(x =>
                            {
                                x.WithIntervalInSeconds((int)wnd.Settings.Interval)
                                    .RepeatForever();
                            })
                            .ForJob(job)
                            .Build();
                        break;
                    case 1:
                        trigger = TriggerBuilder.Create()
                            .WithIdentity("trigger3", "group1")
                            .StartAt(wnd.Settings.StartDate)
                            .WithSimpleSchedule(x =>
                            {

                                x.WithIntervalInMinutes((int)wnd.Settings.Interval)
                                    .RepeatForever();
                            })
                            .ForJob(job)
                            .Build();
                        break;
                    case 2:
                        trigger = TriggerBuilder.Create()
                            .WithIdentity("trigger3", "group1")
                            .StartAt(wnd.Settings.StartDate)
                            .WithSimpleSchedule(x =>
                            {

                                x.WithIntervalInHours((int)wnd.Settings.Interval)
                                    .RepeatForever();
                            })
                            .ForJob(job)
                            .Build();
                        break;
                    case 3:
                        trigger = TriggerBuilder.Create()
                            .WithIdentity("trigger3", "group1")
                            .StartAt(wnd.Settings.StartDate)
                            .WithSimpleSchedule(x =>
                            {

                                x.WithIntervalInHours((int)wnd.Settings.Interval * 24)
                                    .RepeatForever();
                            })
                            .ForJob(job)
                            .Build();
                        break;
                    case 4:
                        trigger = TriggerBuilder.Create()
                            .WithIdentity("trigger3", "group1")
                            .StartAt(wnd.Settings.StartDate)
                            .WithSimpleSchedule(x =>
                            {

                                x.WithIntervalInHours((int)wnd.Settings.Interval * 168)
                                    .RepeatForever();
                            })
                            .ForJob(job)
                            .Build();
                        break;
                }

                // Tell quartz to schedule the job using our trigger
                scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
            }
        }

        private void CheckNewFiles()
        {
            newFilesTimer.Enabled = true;
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // A count is started only when neither a count nor a sort is running, so counting
            // never overlaps a sort that is moving files.
            if (!countBackgroundWorker.IsBusy && !Sort.Worker.IsBusy)
            {
                countBackgroundWorker.RunWorkerAsync();
            }
            else
            {
                // Enabling an already enabled timer changes nothing, so this tick is skipped and
                // the next one two seconds later tries again.
                CheckNewFiles();
            }
        }

        private void countBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An unregistered copy takes no action on a completed count.
            if (wnd.Registered == false)
            {
                return;
            }

            // For example, a stored count of 120 and a new count of 125 start a sort and store
            // 125; a second result of 125 then does nothing.
            if (lastCount != (long)e.Result || lastCount == -1)
            {
                // If a sort is already running, lastCount is left unchanged, so the differing
                // count is seen again on a later tick.
                if (!Sort.Worker.IsBusy)
                {
                    wnd.NotifyIcon.ShowBalloonTip("Dragonfly File Sorter", "Sort has started", BalloonIcon.None);
                    // The count worker was started from a timer thread, so this handler does not
                    // run on the UI thread and the control changes go through the dispatcher.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(delegate
                    {
                        wnd.currentWinRuleList.btnSort.Content = "Cancel";
                        wnd.ContextSort.Header = "Cancel Sort";
                        wnd.currentWinRuleList.btnPreview.IsEnabled = false;
                    }));

                    // The false argument is passed through to the DoWork handler of the sort
                    // worker.
                    Sort.Worker.RunWorkerAsync(false);
                    lastCount = (long)e.Result;

                    // Storing the count lets the comparison carry across restarts, since the
                    // constructor reloads it from settings.
                    wnd.Settings.LastFileCount = lastCount;
                    JsonHelper.SaveSettings(wnd.Settings);
                }
            }

            // Call it again
            CheckNewFiles();
        }
    }
}
