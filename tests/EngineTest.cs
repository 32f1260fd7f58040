/*
 * Gives the engine tests one MainWindow, built once and shared, and a fresh folder of files for
 * each test under the temp path. Helpers write files, build and save rule sets under that folder,
 * run a sort on the calling thread and read back file names and logs, so a test arranges, calls
 * run, then asserts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DragonflyFileSorter
{
    /// <summary>
    /// Starts the engine once, as MainWindow's constructor does, and gives each test an empty data
    /// folder and a folder of its own for files, written as Windows paths as users type them.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected static readonly MainWindow wnd = start();
        protected static readonly string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mineto", "DragonflyFileSorter");
        /// <summary>
        /// Each test gets its own instance and so a new folder; forward slashes in the temp path
        /// become backslashes, e.g. a temp path /tmp/ becomes \tmp\.
        /// </summary>
        protected readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")).Replace("/", "\\");

        private static MainWindow start()
        {
            MainWindow window = new MainWindow();
            Sort.Initialize(window);
            JsonHelper.wnd = window;
            JsonHelper.LoadSettings(window);
            return window;
        }

        protected EngineTest()
        {
            // Tests expect this folder to start empty; it is removed only when present, since
            // Directory.Delete throws on a missing folder.
            if (Directory.Exists(dataFolder))
            {
                Directory.Delete(dataFolder, true);
            }
            Directory.CreateDirectory(root);
            // Mono answers "" for the Windows folder, which every path contains.
            wnd.Settings.PreventWindowsDirectory = false;
            // wnd is shared by every test, so the settings that tests change, excluded paths and
            // logging, are reset here.
            wnd.Settings.ExcludedPaths = new List<string>();
            wnd.Settings.DisableLogging = false;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Writes size 'x' characters, one byte each, so size is the file length in bytes and 0
        /// makes an empty file.
        /// </summary>
        protected string file(string path, int size = 10)
        {
            string fullPath = root + "\\" + path;
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            File.WriteAllText(fullPath, new string('x', size));
            return fullPath;
        }

        protected string[] names(string folder)
        {
            string fullPath = root + "\\" + folder;
            // Only files, not sub-folders, and sorted; a missing folder gives an empty array, so
            // Assert.Empty covers both.
            return Directory.Exists(fullPath) ? Directory.GetFiles(fullPath).Select(Path.GetFileName).OrderBy(name => name).ToArray() : new string[0];
        }

        protected RuleSet ruleSet(string name, string folder, Rule rule, params DestinationRule[] actions)
        {
            RuleSet set = new RuleSet { RuleName = name, Enabled = true };
            set.FolderRules.Add(new FolderRule { Folder = root + "\\" + folder, Enabled = true });
            // A null rule adds no condition, and the tests expect such a set to act on every file
            // in its folder.
            if (rule != null)
            {
                set.Rules.Add(rule);
            }
            set.DestinationRules.AddRange(actions);
            return set;
        }

        protected static Rule rule(Operation operation, Condition condition, string property)
        {
            return new Rule { Operation = operation, Condtion = condition, Property = property, Enabled = true };
        }

        protected DestinationRule action(Action action, string folder = null)
        {
            // A Rename destination is a new name, not a folder, so it gets no root; a null
            // destination, as Delete takes, stays null. E.g. Move to out gives root\out, Rename to
            // renamed gives renamed.
            return new DestinationRule { Action = action, Destination = folder == null || action == Action.Rename ? folder : root + "\\" + folder };
        }

        protected static void save(RuleSet set)
        {
            JsonHelper.SaveRuleSet(set, set.RuleName);
        }

        /// <summary>
        /// Runs the sort as Sort.Worker does, with the preview flag as its argument.
        /// </summary>
        protected static void run(bool preview)
        {
            // Sort.Run is called directly on the test thread, so the sort has finished when run
            // returns.
            Sort.Run(Sort.Worker, new DoWorkEventArgs(preview));
        }

        protected static string[] logs()
        {
            return JsonHelper.GetAllLogs().Select(Path.GetFileNameWithoutExtension).OrderBy(name => name).ToArray();
        }
    }
}
