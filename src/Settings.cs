/*
 * Holds application settings as plain properties with no logic of its own, so other code decides
 * how they are read, saved and applied.
 */
namespace DragonflyFileSorter
{
    using System;
    using System.Collections.Generic;


    public class Settings
    {
        public bool CheckNewFiles { get; set; }
        public bool ScheduleSort { get; set; }
        public DateTime StartDate { get; set; }
        public long Interval { get; set; }
        public int TimePeriod { get; set; }
        public DateTime LastSort { get; set; }
        public long LastFileCount { get; set; }
        public bool PreventWindowsDirectory { get; set; }
        /// <summary>
        /// This class never initializes the list, so it stays null until a caller or deserializer
        /// assigns one.
        /// </summary>
        public List<string> ExcludedPaths { get; set; }
        public bool RunOnStartup { get; set; }
        public long GlobalIncrement { get; set; }
        public bool AutoCheckUpdates { get; set; }
        public bool AllowAnonymousUsageData { get; set; }
        public bool DisableLogging { get; set; }
    }
}
