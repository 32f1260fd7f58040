/*
 * Sorts files according to rule sets loaded through JsonHelper. For each enabled rule set and each
 * of its folder rules, Run walks the folder into the shared files and folders lists and filters
 * every file through the set's rules. It then applies the set's destination rules in order,
 * chaining the path each action returns into the next one. Every action becomes a text line in
 * PreviewLog, and UndoSort parses lines of that shape back to reverse copies, moves and renames.
 * Initialize must run first: it stores the window whose Settings control logging and exclusions,
 * and it attaches Run to the shared BackgroundWorker. Preview mode only writes log lines and
 * leaves the disk untouched.
 */
namespace DragonflyFileSorter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;

    using Microsoft.VisualBasic.FileIO;

    using TagLib;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Class for performing the file manipulation
    /// </summary>
    static class Sort
    {
        /// <summary>
        /// The rule sets of the current run
        /// </summary>
        private static RuleSets loadedRuleSets;

        /// <summary>
        /// List of seen preview items
        /// </summary>
        private static List<string> previewLog = new List<string>();

        /// <summary>
        /// List of all files in the folder
        /// </summary>
        private static List<string> files = new List<string>();

        /// <summary>
        /// List of all sub folders of the folder
        /// </summary>
        private static List<DirectoryInfo> folders = new List<DirectoryInfo>();

        /// <summary>
        /// Gets the List of the seen preview items
        /// </summary>
        /// <value>The list of seen preview items</value>
        public static List<string> PreviewLog
        {
            // The list is cleared at the start of Run and UndoSort and then filled by writeLog.
            // writeLog appends to the backing field, so assigning a new list through this setter
            // changes which list later lines go into.
            get { return Sort.previewLog; }
            set { Sort.previewLog = value; }
        }

        /// <summary>
        /// Is the sorter in preview mode
        /// </summary>
        public static bool preview;

        /// <summary>
        /// Number of files
        /// </summary>
        static long fileCount;

        /// <summary>
        /// Number of errors
        /// </summary>
        static int errorCount;

        /// <summary>
        /// Time taken to sort
        /// </summary>
        static double timeTaken;

        /// <summary>
        /// New number of files
        /// </summary>
        private static long newFileCount;

        /// <summary>
        /// Gets the new number of files
        /// </summary>
        /// <value>The new number of files</value>
        public static long NewFileCount
        {
            // Set at the end of Run and UndoSort from countFiles, so it holds the number of files
            // still found in the rule set folders after the work is done.
            get { return Sort.newFileCount; }
            set { Sort.newFileCount = value; }
        }

        /// <summary>
        /// Gets the time taken to sort
        /// </summary>
        /// <value>Time taken to sort</value>
        public static double TimeTaken
        {
            // Elapsed seconds of the last Run or UndoSort, measured from its start to just after
            // the final recount; it is passed to SaveLog as a string.
            get { return Sort.timeTaken; }
            set { Sort.timeTaken = value; }
        }

        /// <summary>
        /// Gets the number of files
        /// </summary>
        /// <value>Number of files</value>
        public static long FileCount
        {
            // Run increments this once for each file that passes its rule set's filters, however
            // many destination rules follow, and it does so in preview too. UndoSort increments it
            // once for each copy, move or rename line it undoes.
            get { return Sort.fileCount; }
            set { Sort.fileCount = value; }
        }

        /// <summary>
        /// Gets the number of errors
        /// </summary>
        /// <value>Number of errors</value>
        public static int ErrorCount
        {
            // Incremented by writeLog whenever a logged destination starts with ":Error:" or
            // building a log line throws, including while logging is disabled.
            get { return Sort.errorCount; }
            set { Sort.errorCount = value; }
        }

        /// <summary>
        /// A Background worker to undertake the sort
        /// </summary>
        public static BackgroundWorker Worker = new BackgroundWorker() { WorkerSupportsCancellation = true };

        /// <summary>
        /// Main wndow of the program
        /// </summary>
        private static MainWindow wnd;

        /// <summary>
        /// Initializes the Sort class with a window and sets up the sort worker
        /// </summary>
        /// <param name="_wnd">A window to set as the main window</param>
        public static void Initialize(MainWindow _wnd)
        {
            // wnd must be set before any run, because FullDirList, writeLog and Run all read
            // wnd.Settings.
            wnd = _wnd;
            // Each call adds another Run subscription to DoWork, and every subscription runs on
            // each RunWorkerAsync.
            Worker.DoWork += new DoWorkEventHandler(Run);
        }

        /// <summary>
        /// Counts the number of files ready to be sorted
        /// </summary>
        public static void CountFiles(object sender, DoWorkEventArgs e)
        {
            // The count travels to the worker's RunWorkerCompleted handler through e.Result.
            e.Result = countFiles();
        }

        /// <summary>
        /// Counts the number of files within the rule sets folders
        /// </summary>
        /// <returns>the number of possible files to sort</returns>
        private static long countFiles()
        {
            // Counts the files that Run would consider, before any rule filtering, summed over
            // every folder rule of every enabled set.
            files.Clear();
            folders.Clear();
            long returnValue = 0;

            // Rules are read fresh, so the count reflects the saved state, including increments
            // that Run has just saved.
            RuleSets ruleSets = JsonHelper.GetAllRules();

            foreach (var ruleSet in ruleSets.RuleSet)
            {
                // Null and disabled sets are skipped. Cancellation is checked once per set, so
                // after a cancel the remaining sets add nothing and the partial total is returned.
                if (ruleSet != null && ruleSet.Enabled && !Sort.Worker.CancellationPending)
                {
                    foreach (var folderRule in ruleSet.FolderRules)
                    {
                        // FullDirList only appends to these lists, so without this clear the files
                        // of the previous folder rule would be counted again.
                        files.Clear();
                        folders.Clear();

                        System.IO.SearchOption searchOption = folderRule.SubDirectory ? System.IO.SearchOption.AllDirectories : System.IO.SearchOption.TopDirectoryOnly;
                        DirectoryInfo di = new DirectoryInfo(folderRule.Folder);
                        // The "*" pattern takes every file. Subfolders are walked only when the
                        // folder rule asks for them.
                        FullDirList(di, "*", searchOption);
                        // For example, two folder rules whose folders hold 3 and 5 files give 8. A
                        // folder named by two rule sets is counted once for each.
                        returnValue += files.Count;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Runs the file sort
        /// </summary>
        public static void Run(object sender, DoWorkEventArgs e)
        {
            // Run does a real or preview sort over all enabled rule sets, using the same walk as
            // countFiles, and then saves the log.
            files.Clear();
            folders.Clear();

            fileCount = 0;
            errorCount = 0;
            try
            {
                // e.Argument must be a boxed bool. Anything else makes the cast throw, and Run
                // returns with the counters already zeroed and nothing else done.
                Sort.preview = (bool)e.Argument;
            }
            catch (Exception)
            {
                return;
            }
            // Clearing here means the saved log holds only this run's lines.
            Sort.PreviewLog.Clear();
            DateTime startTime = DateTime.Now;

            // RuleIncrement changes are made on these loaded objects and saved per set after its
            // folders are processed.
            loadedRuleSets = JsonHelper.GetAllRules();

            foreach (var ruleSet in loadedRuleSets.RuleSet)
            {
                if (ruleSet != null && ruleSet.Enabled && !Sort.Worker.CancellationPending)
                {
                    foreach (var folderRule in ruleSet.FolderRules)
                    {
                        // Each folder rule gets its own walk. The lists must be empty first
                        // because FullDirList appends to them.
                        files.Clear();
                        folders.Clear();

                        System.IO.SearchOption searchOption = folderRule.SubDirectory ? System.IO.SearchOption.AllDirectories : System.IO.SearchOption.TopDirectoryOnly;
                        DirectoryInfo di = new DirectoryInfo(folderRule.Folder);
                        // The walk must come before deleteEmptyFolders, which takes its subfolder
                        // list from the folders filled here.
                        FullDirList(di, "*", searchOption);

                        // Empty folders are removed before any file is acted on, so a folder
                        // emptied by this run's moves is only removed on a later run.
                        if (!Sort.preview && ruleSet.DeleteEmptyFolders)
                        {
                            deleteEmptyFolders(di.FullName, searchOption);
                        }

                        // The list is a snapshot taken by the walk. Actions change the disk but
                        // not this list.
                        foreach (var file in files)
                        {
                            // foundFileName follows the file as destination rules change it. For
                            // example, a Move to D:\x followed by a Rename to "y" renames
                            // D:\x\a.txt to D:\x\y.txt.
                            string foundFileName = file;

                            // A file that fails the filters, or that comes up after a cancel, is
                            // skipped entirely and not counted.
                            if (checkRulesForFile(ruleSet, foundFileName) && !Sort.Worker.CancellationPending)
                            {
                                FileCount++;

                                // This is a local copy of the increment because
                                // ReplaceAdvancedDestinations may advance it through ref for every
                                // destination it expands.
                                long ruleIncrement = ruleSet.RuleIncrement;

                                // Destination rules run in their stored order, each on the path
                                // left by the one before it.
                                foreach (var destinationRule in ruleSet.DestinationRules)
                                {
                                    // If a cancel becomes pending in a real run, the remaining
                                    // destination rules take the else branch and are logged as
                                    // preview lines.
                                    if (!Sort.preview && !Sort.Worker.CancellationPending)
                                    {
                                        try
                                        {
                                            // The template is expanded against the current path. A
                                            // result starting with ":Error:" makes doAction leave
                                            // the file where it is.
                                            string advancedDestination = AdvancedDestinations.ReplaceAdvancedDestinations(destinationRule.Destination, foundFileName, ref ruleIncrement, wnd);
                                            // The log line needs the source path as it was before
                                            // the action changed it.
                                            string originalFileName = foundFileName;
                                            // For Delete, Recycle and DeleteContaining, doAction
                                            // returns the old path. Any later destination rule
                                            // therefore works on a path whose file is gone and
                                            // ends in the catch below.
                                            foundFileName = doAction(foundFileName, destinationRule.Action, advancedDestination, ruleSet);
                                            // In a real run writeLog receives the already expanded
                                            // destination, so it does not expand it again or
                                            // change the increment.
                                            writeLog(originalFileName, destinationRule.Action, advancedDestination, false, ruleIncrement, ruleSet);

                                            // The increment is written back only when both the
                                            // action and the log line succeed.
                                            ruleSet.RuleIncrement = ruleIncrement;
                                        }
                                        catch (Exception ee)
                                        {
                                            // The ":Error: " prefix makes writeLog count the error
                                            // and makes UndoSort skip the line. foundFileName is
                                            // unchanged, so the next destination rule starts from
                                            // the same path.
                                            writeLog(foundFileName, destinationRule.Action, ":Error: " + ee.Message, false, ruleIncrement, ruleSet);
                                        }
                                    }
                                    else
                                    {
                                        // In preview the raw template is logged and writeLog
                                        // expands it itself, so nothing is created, moved or
                                        // deleted; it returns the advanced increment.
                                        ruleIncrement = writeLog(foundFileName, destinationRule.Action, destinationRule.Destination, true, ruleIncrement, ruleSet);

                                        // In preview the advanced increment stays on the in-memory
                                        // rule set only, because the save below is skipped in
                                        // preview.
                                        ruleSet.RuleIncrement = ruleIncrement;
                                    }
                                }
                            }
                        }
                    }
                }
                // This save sits outside the enabled check, so in a real run it runs once per rule
                // set after all of its folder rules.
                if (!Sort.preview)
                {
                    // Save the New Increment
                    JsonHelper.SaveRuleSet(ruleSet, ruleSet.RuleName);
                }
            }

            // countFiles clears and refills the shared files and folders lists, so after Run they
            // hold countFiles's last walk, not Run's.
            Sort.newFileCount = countFiles();

            // The time includes the recount above.
            timeTaken = DateTime.Now.Subtract(startTime).TotalSeconds;
            // A preview log is always saved; a real run's log is saved only when logging is
            // enabled. The label is the start date and time, and the final false sets this call
            // apart from UndoSort's call, which passes true.
            if (Sort.preview || !wnd.Settings.DisableLogging)
            {
                JsonHelper.SaveLog(startTime.ToLongDateString() + " " + startTime.ToLongTimeString(), Sort.PreviewLog, Sort.TimeTaken.ToString(), Sort.preview, false);
            }

            // This is computed again from the clock, so it can be slightly later than timeTaken.
            Console.WriteLine("Time Taken: " + (DateTime.Now.Subtract(startTime)).TotalSeconds);
        }

        /// <summary>
        /// Runs the undo sort
        /// </summary>
        public static void UndoSort(object sender, DoWorkEventArgs e)
        {
            // e.Argument must be a List<string> of lines in the shape writeLog produces; any other
            // argument makes the cast throw.
            List<string> UndoLog = (List<string>)e.Argument;

            // Reverse works in place on the caller's list. Later actions are undone first, so a
            // Move followed by a Rename has its Rename undone before the Move.
            UndoLog.Reverse();

            fileCount = 0;
            errorCount = 0;
            Sort.PreviewLog.Clear();
            DateTime startTime = DateTime.Now;

            foreach (var item in UndoLog)
            {
                string actionString = "";
                string actionSource = "";
                string actionTarget = "";
                // action defaults to Copy, so a line that fails before parsing is logged in the
                // catch under Copy with an empty target.
                Action action = Action.Copy;

                // After a cancel the loop keeps going but does nothing for the remaining lines.
                if (!Sort.Worker.CancellationPending)
                {
                    try
                    {
                        // Lines containing ":Error:" anywhere, and empty lines, are skipped
                        // because they record no completed action.
                        if (!item.Contains(":Error:") && item != string.Empty)
                        {
                            // The action name is the text before the first colon; for example,
                            // "Move: C:\a\x.txt - :to: - D:\b\x.txt" gives "Move". A name that
                            // Enum.Parse does not know, such as "No Action", throws and is logged
                            // as an error.
                            actionString = item.Substring(0, item.IndexOf(":"));
                            action = (Action)Enum.Parse(typeof(Action), actionString);

                            if (action == Action.Delete || action == Action.Recycle || action == Action.DeleteContaining)
                            {
                                // These lines have no target part, so the target is everything
                                // after the colon, such as " C:\a\x.txt" with its leading space;
                                // these actions are only logged as not undoable.
                                actionTarget = item.Substring(actionString.Length + 1);
                            }
                            else
                            {
                                // "- :to: -" is the separator writeLog puts between source and
                                // target; its length of 8 is skipped below.
                                int actionToIndex = item.IndexOf("- :to: -");
                                if (actionToIndex == -1)
                                {
                                    throw new Exception("Error reading log line");
                                }
                                // Traced on "Move: C:\a\x.txt - :to: - D:\b\x.txt": the separator
                                // is found at 17, the source is Substring(5, 12), giving "
                                // C:\a\x.txt ", and the target is Substring(25), giving "
                                // D:\b\x.txt". Both are used exactly as extracted.
                                actionSource = item.Substring(actionString.Length + 1, actionToIndex - actionString.Length - 1);
                                actionTarget = item.Substring(actionToIndex + 8);
                            }

                            switch (action)
                            {
                                // A copy is undone by deleting the copy at the target and logging
                                // it as a Delete.
                                case Action.Copy:
                                    FileCount++;
                                    System.IO.File.Delete(actionTarget);
                                    writeLog(actionTarget, Action.Delete, actionSource, false, 0, null);
                                    break;
                                // File.Move throws if a file now exists at the original path; the
                                // catch logs that as an error.
                                case Action.Move:
                                    FileCount++;
                                    System.IO.File.Move(actionTarget, actionSource);
                                    writeLog(actionTarget, Action.Move, actionSource, false, 0, null);
                                    break;
                                case Action.Rename:
                                    FileCount++;
                                    System.IO.File.Move(actionTarget, actionSource);
                                    // The original file name is passed as the new name. writeLog
                                    // treats a null rule set as ReplaceExtensions, so the name is
                                    // used as is, extension included.
                                    writeLog(actionTarget, Action.Rename, Path.GetFileName(actionSource), false, 0, null);
                                    break;
                                case Action.Delete:
                                    // Not undoable, so an error line is logged and counted.
                                    // actionSource is still empty for this action, so nothing is
                                    // appended to the message.
                                    writeLog(actionTarget, Action.Delete, ":Error: Cannot undo a deletion of a file" + actionSource, false, 0, null);
                                    break;
                                case Action.Recycle:
                                    writeLog(actionTarget, Action.Recycle, ":Error: Cannot undo a recycle of a file (you may still be able to retrieve this manually from the reycle bin)" + actionSource, false, 0, null);
                                    break;
                                case Action.CopyContaining:
                                    FileCount++;
                                    // The log line is written before the recursive delete, so if
                                    // the delete throws the catch adds an error line as well.
                                    writeLog(actionTarget, Action.Delete, actionSource, false, 0, null);
                                    System.IO.Directory.Delete(actionTarget, true);
                                    break;
                                case Action.MoveContaining:
                                    FileCount++;
                                    writeLog(actionTarget, Action.MoveContaining, actionSource, false, 0, null);
                                    // The whole folder is moved back to its original location with
                                    // the Visual Basic FileSystem helper.
                                    FileSystem.MoveDirectory(actionTarget, actionSource);
                                    break;
                                case Action.DeleteContaining:
                                    writeLog(actionTarget, Action.Delete, ":Error: Cannot undo a deletion of a folder" + actionSource, false, 0, null);
                                    break;
                                case Action.RenameContaining:
                                    FileCount++;
                                    writeLog(actionTarget, Action.Rename, Path.GetFileName(actionSource), false, 0, null);
                                    // Moving the renamed folder back to its original path restores
                                    // its old name.
                                    FileSystem.MoveDirectory(actionTarget, actionSource);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error line keeps the parsed action and target; for a line that
                        // failed to parse, the target is still empty.
                        writeLog(actionTarget, action, ":Error: " + ex.Message, false, 0, null);
                    }
                }
            }

            // The recount refills the shared lists, as it does at the end of Run.
            Sort.newFileCount = countFiles();

            timeTaken = DateTime.Now.Subtract(startTime).TotalSeconds;
            if (!wnd.Settings.DisableLogging)
            {
                // The final true sets this undo log apart from Run's logs. Unlike Run, the log is
                // saved only when logging is enabled.
                JsonHelper.SaveLog(startTime.ToLongDateString() + " " + startTime.ToLongTimeString(), Sort.PreviewLog, Sort.TimeTaken.ToString(), false, true);
            }
        }

        /// <summary>
        /// Deletes empty subfolders of folderPath; folderPath itself is deleted only when no
        /// subfolder was listed and it is empty. A folder holding nothing at all is therefore
        /// removed along with its parent rule folder.
        /// </summary>
        private static void deleteEmptyFolders(string folderPath, System.IO.SearchOption subDirectories)
        {
            // With AllDirectories the subfolders are the ones FullDirList listed, which leaves out
            // excluded and unreadable subtrees; the list is taken up front, so a parent that
            // becomes empty only after its empty children are deleted is not removed in this pass.
            string[] dirs = subDirectories == System.IO.SearchOption.AllDirectories ? folders.Select(folder => folder.FullName).ToArray() : System.IO.Directory.GetDirectories(folderPath, "*", subDirectories);

            // The increment stays 0. writeLog only changes it in preview, which this method never
            // uses.
            long previewIncrement = 0;

            foreach (string dir in dirs)
            {
                // folderEmpty returns false on any error, so missing or unreadable folders are
                // left alone.
                if (folderEmpty(dir))
                {
                    try
                    {
                        // The non-recursive delete throws if something appeared in the folder
                        // since the check; the catch logs that.
                        System.IO.Directory.Delete(dir, false);
                        // writeLog's Delete case logs only "Delete: path" and ignores the message
                        // text. UndoSort later reads that line as a deletion it cannot undo.
                        writeLog(dir, Action.Delete, " Empty folder deleted", false, previewIncrement, null);
                    }
                    catch (Exception ex)
                    {
                        // The ":Error:" prefix makes writeLog count this failure.
                        writeLog(dir, Action.Delete, ":Error: Failed to deleted empty folder - " + ex.Message, false, previewIncrement, null);
                    }
                }
            }

            // A root folder that has subfolders is never deleted here, even if every one of them
            // was just removed.
            if (dirs.Length == 0 && folderEmpty(folderPath))
            {
                try
                {
                    System.IO.Directory.Delete(folderPath, false);
                    writeLog(folderPath, Action.Delete, " Empty folder deleted", false, previewIncrement, null);
                }
                catch (Exception ex)
                {
                    writeLog(folderPath, Action.Delete, ":Error: Failed to deleted empty folder - " + ex.Message, false, previewIncrement, null);
                }
            }
        }

        /// <summary>
        /// A folder counts as empty only when it has no files and no subfolders. Any exception,
        /// such as a missing or unreadable folder, gives false, so the folder is not deleted.
        /// </summary>
        private static bool folderEmpty(string folderPath)
        {
            try
            {
                return !Directory.EnumerateFileSystemEntries(folderPath).Any() && !Directory.EnumerateDirectories(folderPath).Any();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills the shared files and folders lists by walking dir; it appends without clearing, so
        /// callers must clear the lists first. Excluded folders are taken out of folders again.
        /// </summary>
        private static void FullDirList(DirectoryInfo dir, string searchPattern, System.IO.SearchOption searchOption)
        {
            // A cancel stops the walk at the next folder, leaving the lists partly filled.
            if (Sort.Worker.CancellationPending)
            {
                return;
            }

            // The match is case-insensitive containment, so the Windows folder and every folder
            // below it are skipped.
            string windowsDirectoryPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);

            if (wnd.Settings.PreventWindowsDirectory)
            {
                if (dir.FullName.ToLower().Contains(windowsDirectoryPath.ToLower()))
                {
                    // The parent's loop adds this same DirectoryInfo just before recursing, so
                    // Remove takes it out of folders again. For the root call nothing was added,
                    // so only the return takes effect and the root yields no files.
                    folders.Remove(dir);
                    return;
                }
            }

            // A null list means no exclusions. Each entry is matched as a case-insensitive
            // substring of the full path, so it also excludes every folder whose path contains it.
            if (wnd.Settings.ExcludedPaths != null)
            {
                foreach (string excludedPath in wnd.Settings.ExcludedPaths)
                {
                    if (dir.FullName.ToLower().Contains(excludedPath.ToLower()))
                    {
                        folders.Remove(dir);
                        return;
                    }
                }
            }

            try
            {
                // Only this folder's own files are listed here; subfolders are handled by the
                // recursion below.
                foreach (FileInfo f in dir.GetFiles(searchPattern))
                    files.Add(f.FullName);
            }
            catch
            {
                // A folder whose files cannot be read stays in folders if its parent added it, but
                // none of its subfolders are walked.
                Console.WriteLine("Directory {0}  \n could not be accessed!!!!", dir.FullName);
                return;  // We alredy got an error trying to access dir so dont try to access it again
            }

            // process each directory
            // If I have been able to see the files in the directory I should also be able 
            // to look at its directories so I dont think I should place this in a try catch block
            if (searchOption == System.IO.SearchOption.AllDirectories)
            {
                foreach (DirectoryInfo d in dir.GetDirectories())
                {
                    // The subfolder is recorded before recursing, so an excluded subfolder can
                    // remove itself again. Recursion depth follows folder depth.
                    folders.Add(d);
                    FullDirList(d, searchPattern, searchOption);
                }
            }
        }

        /// <summary>
        /// Does the action to the file
        /// </summary>
        /// <param name="filePath">File path of the file</param>
        /// <param name="action">Action to be done to the file</param>
        /// <param name="advancedDestination">destination of the action</param>
        /// <param name="ruleSet">current rule set being acted on</param>
        private static string doAction(string filePath, Action action, string advancedDestination, RuleSet ruleSet)
        {
            // Performs one destination action and returns the path where the file now is, so Run
            // can chain the next destination rule from it. Delete, Recycle, DeleteContaining and
            // the error marker return the unchanged path.
            string fileName = System.IO.Path.GetFileName(filePath);
            // For a file at a drive root, such as "C:\x.txt", this gives "C:\". The trim below
            // makes it "C:", so joining with "\" gives "C:\new.txt".
            string orgFilePath = System.IO.Path.GetDirectoryName(filePath);

            //Trim any Trailing "\"
            if (orgFilePath.EndsWith(@"\"))
            {
                orgFilePath = orgFilePath.Substring(0, orgFilePath.Length - 1);
            }
            // The trim keeps "D:\out\" + "\" + name from producing a doubled separator.
            if (advancedDestination.EndsWith(@"\"))
            {
                advancedDestination = advancedDestination.Substring(0, advancedDestination.Length - 1);
            }

            // An expanded destination carrying the error marker leaves the file where it is;
            // writeLog counts the error.
            if (advancedDestination.StartsWith(":Error:"))
            {
                return filePath;
            }

            switch (action)
            {
                case Action.Copy:
                    // Illegal characters are removed only when the folder has to be created; an
                    // existing folder with the given name is used as it is.
                    if (!System.IO.Directory.Exists(advancedDestination))
                    {
                        advancedDestination = AdvancedDestinations.removeIllegalFolderCharacters(advancedDestination);
                        System.IO.Directory.CreateDirectory(advancedDestination);
                    }

                    // When overwriting is off, File.Copy throws if the file already exists, and
                    // Run logs that as an error.
                    System.IO.File.Copy(filePath, advancedDestination + @"\" + fileName, ruleSet.OverwriteExistingFiles);

                    // Returning the copy's path means the following destination rules act on the
                    // copy, not the original.
                    return advancedDestination + @"\" + fileName;

                case Action.Move:
                    if (!System.IO.Directory.Exists(advancedDestination))
                    {
                        advancedDestination = AdvancedDestinations.removeIllegalFolderCharacters(advancedDestination);
                        System.IO.Directory.CreateDirectory(advancedDestination);
                    }

                    //Delete the file if it is set to overwrite the existing files
                    if (ruleSet.OverwriteExistingFiles)
                    {
                        if (System.IO.File.Exists(advancedDestination + @"\" + fileName))
                        {
                            System.IO.File.Delete(advancedDestination + @"\" + fileName);
                        }
                    }

                    System.IO.File.Move(filePath, advancedDestination + @"\" + fileName);

                    return advancedDestination + @"\" + fileName;

                case Action.Rename:
                    //Remove characters from new file name that are illegal
                    advancedDestination = AdvancedDestinations.removeIllegalFileCharacters(advancedDestination);

                    // Overwrite the Existing File if it exists
                    if (ruleSet.OverwriteExistingFiles)
                    {
                        if (ruleSet.ReplaceExtensions)
                        {
                            if (System.IO.File.Exists(orgFilePath + @"\" + advancedDestination))
                            {
                                // This guard stops a rename to the file's own name from deleting
                                // the file itself.
                                if (filePath != orgFilePath + @"\" + advancedDestination)
                                {
                                    System.IO.File.Delete(orgFilePath + @"\" + advancedDestination);
                                }
                            }
                        }
                        else
                        {
                            if (System.IO.File.Exists(orgFilePath + @"\" + advancedDestination + System.IO.Path.GetExtension(filePath)))
                            {
                                if (filePath != orgFilePath + @"\" + advancedDestination + System.IO.Path.GetExtension(filePath))
                                {
                                    System.IO.File.Delete(orgFilePath + @"\" + advancedDestination + System.IO.Path.GetExtension(filePath));
                                }
                            }
                        }
                    }

                    //Rename the file, either with or without the file extension being added
                    if (ruleSet.ReplaceExtensions)
                    {
                        System.IO.File.Move(filePath, orgFilePath + @"\" + advancedDestination);
                    }
                    else
                    {
                        System.IO.File.Move(filePath, orgFilePath + @"\" + advancedDestination + System.IO.Path.GetExtension(filePath));
                        return orgFilePath + @"\" + advancedDestination + System.IO.Path.GetExtension(filePath);
                    }

                    return orgFilePath + @"\" + advancedDestination;

                case Action.Delete:
                    // The file is gone, but its old path is returned.
                    System.IO.File.Delete(filePath);
                    return filePath;

                case Action.Recycle:
                    // Sends the file to the recycle bin through the Visual Basic FileSystem,
                    // showing dialogs only for errors.
                    FileSystem.DeleteFile(filePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    return filePath;

                // Copies the file's whole folder into the destination under the same folder name.
                // For example, "C:\in\pics\a.jpg" to "D:\out" copies C:\in\pics to D:\out\pics and
                // returns D:\out\pics\a.jpg. This happens once for every matching file in that
                // folder.
                case Action.CopyContaining:
                    if (!System.IO.Directory.Exists(advancedDestination))
                    {
                        advancedDestination = AdvancedDestinations.removeIllegalFolderCharacters(advancedDestination);
                        System.IO.Directory.CreateDirectory(advancedDestination);
                    }

                    FileSystem.CopyDirectory(System.IO.Path.GetDirectoryName(filePath), advancedDestination + @"\" + Path.GetFileName(Path.GetDirectoryName(filePath)), ruleSet.OverwriteExistingFiles);
                    return advancedDestination + @"\" + Path.GetFileName(Path.GetDirectoryName(filePath)) + @"\" + fileName;

                // Moves the whole containing folder. The remaining listed files from that folder
                // are then no longer at their listed paths.
                case Action.MoveContaining:
                    if (!System.IO.Directory.Exists(advancedDestination))
                    {
                        advancedDestination = AdvancedDestinations.removeIllegalFolderCharacters(advancedDestination);
                        System.IO.Directory.CreateDirectory(advancedDestination);
                    }

                    FileSystem.MoveDirectory(Path.GetDirectoryName(filePath), advancedDestination + @"\" + Path.GetFileName(Path.GetDirectoryName(filePath)), ruleSet.OverwriteExistingFiles);
                    return advancedDestination + @"\" + Path.GetFileName(Path.GetDirectoryName(filePath)) + @"\" + fileName;

                case Action.DeleteContaining:
                    // Recursively deletes the file's entire folder, not just the file.
                    System.IO.Directory.Delete(Path.GetDirectoryName(filePath), true);
                    return filePath;

                case Action.RenameContaining:
                    // The folder keeps its parent, e.g. "C:\b\b\x.txt" renamed to "c" gives "C:\b\c".
                    FileSystem.MoveDirectory(Path.GetDirectoryName(filePath), Path.GetDirectoryName(Path.GetDirectoryName(filePath)) + @"\" + advancedDestination, ruleSet.OverwriteExistingFiles);
                    // The returned path keeps the file name, so the next destination rule finds
                    // the file inside the renamed folder.
                    return Path.GetDirectoryName(Path.GetDirectoryName(filePath)) + @"\" + advancedDestination + @"\" + fileName;
            }
            // Reached only for action values not handled above; Run would chain the empty path
            // into the next destination rule.
            return "";
        }

        /// <summary>
        /// Writes the logs for the sorting of the file
        /// </summary>
        /// <param name="filePath">File path of the file that has been sorted</param>
        /// <param name="action">Action done to the file</param>
        /// <param name="destination">Destination of the file action</param>
        /// <param name="preview">Whether the sort is in preview mode</param>
        /// <param name="ruleSet">Current rule set being sorted</param>
        /// <returns>The rule increment, advanced by a preview's expansion</returns>
        private static long writeLog(string filePath, Action action, string destination, bool preview, long ruleIncrement, RuleSet ruleSet)
        {
            // Builds one line per action, "Action: source - :to: - target" or "Action: path",
            // which UndoSort splits at the first colon and at "- :to: -". It returns the rule
            // increment, which changes only when a preview expands a template.
            try
            {
                // When logging is disabled only real-run lines are dropped, though their errors
                // are still counted; preview lines are still kept.
                if (wnd.Settings.DisableLogging && !preview)
                {
                    // With logging off the error is still counted, so ErrorCount stays correct
                    // without a log.
                    if (destination.StartsWith(":Error:"))
                    {
                        errorCount++;
                    }
                    return ruleIncrement;
                }

                string fileName = System.IO.Path.GetFileName(filePath);
                string orgFilePath = System.IO.Path.GetDirectoryName(filePath);
                string advancedDestination = "";

                if (preview)
                {
                    // In preview the template is expanded here, advancing the increment that is
                    // returned, so each preview line shows the value the real run would use.
                    advancedDestination = AdvancedDestinations.ReplaceAdvancedDestinations(destination, filePath, ref ruleIncrement, wnd);
                }
                else
                {
                    advancedDestination = destination;
                }

                // This trim and the next one each remove one trailing backslash, so up to two are
                // dropped; "D:\out\\" becomes "D:\out".
                if (orgFilePath.EndsWith(@"\"))
                {
                    orgFilePath = orgFilePath.Substring(0, orgFilePath.Length - 1);
                }

                if (orgFilePath.EndsWith(@"\"))
                {
                    orgFilePath = orgFilePath.Substring(0, orgFilePath.Length - 1);
                }

                // Trimming the destination the same way as doAction does keeps the logged target
                // equal to the path doAction builds.
                if (advancedDestination.EndsWith(@"\"))
                {
                    advancedDestination = advancedDestination.Substring(0, advancedDestination.Length - 1);
                }

                if (advancedDestination.EndsWith(@"\"))
                {
                    advancedDestination = advancedDestination.Substring(0, advancedDestination.Length - 1);
                }

                //Log the action taken to the file
                if (advancedDestination.StartsWith(":Error:"))
                {
                    // Log Error
                    previewLog.Add("" + action + ": " + filePath + " - " + advancedDestination);
                    // The error line, "Move: C:\a\x.txt - :Error: msg", contains ":Error:", so
                    // UndoSort skips it.
                    errorCount++;
                }
                else
                {
                    // doAction strips illegal characters from a folder it has to create, so the
                    // log names that folder.
                    if ((action == Action.Copy || action == Action.Move || action == Action.CopyContaining || action == Action.MoveContaining) && !System.IO.Directory.Exists(advancedDestination))
                    {
                        // An existing folder is logged unchanged, matching doAction, which cleans
                        // the name only when it creates the folder.
                        advancedDestination = AdvancedDestinations.removeIllegalFolderCharacters(advancedDestination);
                    }
                    switch (action)
                    {
                        case Action.Copy:
                            // Copy and Move log the folder plus the file name, the same path
                            // doAction returns.
                            previewLog.Add("" + action + ": " + filePath + " - :to: - " + advancedDestination + @"\" + fileName);
                            break;
                        case Action.Move:
                            previewLog.Add("" + action + ": " + filePath + " - :to: - " + advancedDestination + @"\" + fileName);

                            break;
                        case Action.Rename:
                            //Remove characters from new file name that are illegal
                            advancedDestination = AdvancedDestinations.removeIllegalFileCharacters(advancedDestination);
                            // UndoSort passes a null rule set and a full file name, so a null set
                            // is treated like ReplaceExtensions and the name is logged as given.
                            if (ruleSet == null || ruleSet.ReplaceExtensions == true)
                            {
                                previewLog.Add("" + action + ": " + filePath + " - :to: - " + orgFilePath + @"\" + advancedDestination);
                            }
                            else
                            {
                                previewLog.Add("" + action + ": " + filePath + " - :to: - " + orgFilePath + @"\" + advancedDestination + System.IO.Path.GetExtension(filePath));
                            }
                            break;
                        case Action.Delete:
                            // Delete and Recycle lines carry no target; the destination text is
                            // not logged.
                            previewLog.Add("" + action + ": " + filePath);
                            break;
                        case Action.Recycle:
                            previewLog.Add("" + action + ": " + filePath);
                            break;
                        case Action.CopyContaining:
                            // Containing actions log the folder, not the file: "CopyContaining:
                            // C:\in\pics - :to: - D:\out\pics". UndoSort then deletes D:\out\pics
                            // recursively.
                            previewLog.Add("" + action + ": " + System.IO.Path.GetDirectoryName(filePath) + " - :to: - " + advancedDestination + @"\" + Path.GetFileName(Path.GetDirectoryName(filePath)));
                            break;
                        case Action.MoveContaining:
                            previewLog.Add("" + action + ": " + System.IO.Path.GetDirectoryName(filePath) + " - :to: - " + advancedDestination + @"\" + Path.GetFileName(Path.GetDirectoryName(filePath)));
                            break;
                        case Action.DeleteContaining:
                            previewLog.Add("" + action + ": " + System.IO.Path.GetDirectoryName(filePath));
                            break;
                        case Action.RenameContaining:
                            // The target is a sibling of the original folder, under the same
                            // parent.
                            previewLog.Add("" + action + ": " + System.IO.Path.GetDirectoryName(filePath) + " - :to: - " + System.IO.Path.GetDirectoryName(Path.GetDirectoryName(filePath)) + @"\" + advancedDestination);
                            break;
                        default:
                            // Used for action values not listed above; the folder's name inside
                            // its path is replaced with the destination text.
                            previewLog.Add("No Action: " + System.IO.Path.GetDirectoryName(filePath) + " - :to: - " + System.IO.Path.GetDirectoryName(filePath).Replace(System.IO.Path.GetFileName(Path.GetDirectoryName(filePath)), advancedDestination));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while building a line is recorded as an error line and counted.
                previewLog.Add("" + action + ": " + filePath + " - :Error: " + ex.Message);
                errorCount++;
            }
            // Only the preview branch changes this value; real runs get back what they passed in.
            return ruleIncrement;
        }

        /// <summary>
        /// Checks the rules for a file with a certain rule set
        /// </summary>
        /// <param name="ruleSet">Rule set to check file against</param>
        /// <param name="filePath">File path of the file</param>
        private static bool checkRulesForFile(RuleSet ruleSet, string filePath)
        {
            // Every rule must pass, and the first failure returns false. Any exception, such as a
            // missing file, a non-numeric size or an unreadable date, also gives false, so a
            // malformed rule excludes every file.
            try
            {
                //Check if ruleset should include zero KB files
                if (ruleSet.IgnoreZeroKbFiles)
                {
                    // FileInfo.Length throws for a missing file, which the outer catch turns into
                    // false.
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);

                    long fileSize = fileInfo.Length;

                    if (fileSize == 0)
                    {
                        return false;
                    }
                }

                //Check if ruleset should include system files
                if (ruleSet.IgnoreSystemFiles)
                {
                    FileAttributes attributes = System.IO.File.GetAttributes(filePath);

                    // The attribute checks run before the rules, so system and hidden files can be
                    // excluded even when a set has no rules.
                    if ((attributes & FileAttributes.System) == FileAttributes.System)
                    {
                        return false;
                    }
                }

                //Check if ruleset should include hidden files
                if (ruleSet.IgnoreHiddenFiles)
                {
                    FileAttributes attributes = System.IO.File.GetAttributes(filePath);

                    if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        return false;
                    }
                }

                // With an empty Rules list, every file that passes the attribute checks is
                // accepted.
                foreach (var rule in ruleSet.Rules)
                {
                    string property = rule.Property;

                    switch (rule.Operation)
                    {
                        case Operation.FileName:
                            if (!ruleFileName(filePath, rule.Condtion, rule.Property))
                            {
                                return false;
                            }
                            break;
                        case Operation.FileSize:
                            // The property is a byte count; text that cannot be converted throws
                            // and excludes the file.
                            if (!ruleFileSize(filePath, rule.Condtion, Convert.ToInt64(rule.Property)))
                            {
                                return false;
                            }
                            break;
                        case Operation.FileExtension:
                            if (!ruleFileExtension(filePath, rule.Condtion, rule.Property))
                            {
                                return false;
                            }
                            break;
                        case Operation.DateCreated:
                            // Relative dates are turned into a date. For "30 days ago", " days
                            // ago" is stripped to leave "30", and today minus 30 days becomes a
                            // short date string. Convert.ToDateTime then reads it back as midnight
                            // in the current culture.
                            if (rule.Property.ToLower().Contains("days ago"))
                            {
                                //Add Days to Property
                                TimeSpan days = new TimeSpan(Convert.ToInt32(property.ToLower().Replace(" days ago", "")), 0, 0, 0);
                                DateTime now = DateTime.Now;
                                DateTime newDate = now.Subtract(days);
                                property = newDate.ToShortDateString();
                            }
                            // File dates are compared by day, so GreaterThan with "7 days ago"
                            // matches files created after that day.
                            if (!ruleDateCreated(filePath, rule.Condtion, Convert.ToDateTime(property)))
                            {
                                return false;
                            }
                            break;
                        case Operation.DateModified:
                            // The same relative-date handling as for DateCreated, applied to the
                            // last write time.
                            if (rule.Property.ToLower().Contains("days ago"))
                            {
                                //Add Days to Property
                                TimeSpan days = new TimeSpan(Convert.ToInt32(property.ToLower().Replace(" days ago", "")), 0, 0, 0);
                                DateTime now = DateTime.Now;
                                DateTime newDate = now.Subtract(days);
                                property = newDate.ToShortDateString();
                            }
                            if (!ruleDateModified(filePath, rule.Condtion, Convert.ToDateTime(property)))
                            {
                                return false;
                            }
                            break;
                        case Operation.Mp3Album:
                            // Each tag rule opens the file through TagLib again; there is no
                            // caching between rules.
                            if (!mp3AlbumMatches(filePath, rule.Condtion, rule.Property))
                            {
                                return false;
                            }
                            break;
                        case Operation.Mp3Artist:
                            if (!mp3ArtistMatches(filePath, rule.Condtion, rule.Property))
                            {
                                return false;
                            }
                            break;
                        case Operation.Mp3Track:
                            // The property must be a whole number, or Convert.ToInt32 throws and
                            // the file is excluded.
                            if (!mp3TrackMatches(filePath, rule.Condtion, Convert.ToInt32(rule.Property)))
                            {
                                return false;
                            }
                            break;
                        case Operation.Mp3Title:
                            if (!mp3TitleMatches(filePath, rule.Condtion, rule.Property))
                            {
                                return false;
                            }
                            break;
                        case Operation.Mp3Length:
                            // The property is a whole number of seconds.
                            if (!mp3DurationMatches(filePath, rule.Condtion, Convert.ToInt32(rule.Property)))
                            {
                                return false;
                            }
                            break;

                    }
                }
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if a file name matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file name</param>
        /// <param name="fileNameToMatch">value or string to match the file against</param>
        private static bool ruleFileName(string filePath, Condition condition, string fileNameToMatch)
        {
            //Lower Cases the file name and file name to match as string comparison is case sensetive
            fileNameToMatch = fileNameToMatch.ToLower();
            // The extension is dropped and both sides are lower-cased, so "Report.PDF" is compared
            // as "report".
            string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath).ToLower();

            switch (condition)
            {
                case Condition.Matches:
                    if (fileName == fileNameToMatch) return true;
                    break;
                case Condition.NotMatches:
                    if (fileName != fileNameToMatch) return true;
                    break;
                case Condition.Contains:
                    if (fileName.Contains(fileNameToMatch)) return true;
                    break;
                case Condition.NotContains:
                    if (!fileName.Contains(fileNameToMatch)) return true;
                    break;
                case Condition.RegexMatch:
                    // Regex.Match is not anchored, so the pattern "rep" matches "report".
                    if (Regex.Match(fileName, fileNameToMatch).Success) return true;
                    break;
                case Condition.NotRegexMatch:
                    if (!Regex.Match(fileName, fileNameToMatch).Success) return true;
                    break;
                case Condition.MatchesOneOf:
                    // The list is comma separated and each entry is trimmed; "a, b" matches a file
                    // named "a" or "b" exactly.
                    foreach (string match in fileNameToMatch.Split(','))
                    {
                        if (match.Trim() == fileName) return true;
                    }
                    break;
                case Condition.NotMatchOneOf:
                    // anyMatch becomes true when any entry matches; the file passes only when no
                    // entry matched.
                    bool anyMatch = false;
                    // Entries are trimmed and compared exactly, the same as in MatchesOneOf.
                    foreach (string match in fileNameToMatch.Split(','))
                    {
                        if (match.Trim() == fileName) anyMatch = true;
                    }
                    if (!anyMatch) return true;
                    break;

            }
            return false;
        }

        /// <summary>
        /// Checks if the file titile metatag matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file title</param>
        /// <param name="titleToMatch">value or string to match the file title against</param>
        private static bool mp3TitleMatches(string filePath, Condition condition, string titleToMatch)
        {
            // A file TagLib cannot open leaves file null. Positive conditions then fail and
            // negative ones pass. If Title is null, ToLower throws and the outer catch returns
            // false for every condition.
            try
            {
                //Lower Cases the file name and file name to match as string comparison is case sensetive
                titleToMatch = titleToMatch.ToLower();
                TagLib.File file = null;

                try
                {
                    file = TagLib.File.Create(filePath);
                }
                catch (Exception)
                {
                }

                switch (condition)
                {
                    case Condition.Matches:
                        // The title and the value are both lower-cased, so matching ignores case.
                        if (file != null && file.Tag.Title.ToLower() == titleToMatch) return true;
                        break;
                    case Condition.NotMatches:
                        if (file == null || file.Tag.Title.ToLower() != titleToMatch) return true;
                        break;
                    case Condition.Contains:
                        if (file != null && file.Tag.Title.ToLower().Contains(titleToMatch)) return true;
                        break;
                    case Condition.NotContains:
                        if (file == null || !file.Tag.Title.ToLower().Contains(titleToMatch)) return true;
                        break;
                    case Condition.RegexMatch:
                        if (file != null && Regex.Match(file.Tag.Title.ToLower(), titleToMatch).Success) return true;
                        break;
                    case Condition.NotRegexMatch:
                        if (file == null || !Regex.Match(file.Tag.Title.ToLower(), titleToMatch).Success) return true;
                        break;
                    case Condition.MatchesOneOf:
                        if (file != null)
                        {
                            foreach (string match in titleToMatch.Split(','))
                            {
                                if (match.Trim() == file.Tag.Title.ToLower()) return true;
                            }
                        }
                        break;
                    case Condition.NotMatchOneOf:
                        bool anyMatch = false;
                        // An unreadable file counts as matching none of the entries.
                        if (file == null) return true;
                        foreach (string match in titleToMatch.Split(','))
                        {
                            if (match.Trim() == file.Tag.Title.ToLower()) anyMatch = true;
                        }
                        if (!anyMatch) return true;
                        break;

                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checks if the file artist metatag matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file artist</param>
        /// <param name="artistToMatch">value or string to match the file artist against</param>
        private static bool mp3ArtistMatches(string filePath, Condition condition, string artistToMatch)
        {
            // Same scheme as the title check, using the first performer. If FirstPerformer is
            // null, ToLower throws and the outer catch gives false.
            try
            {

                //Lower Cases the file name and file name to match as string comparison is case sensetive
                artistToMatch = artistToMatch.ToLower();
                TagLib.File file = null;

                try
                {
                    file = TagLib.File.Create(filePath);
                }
                catch (Exception)
                {
                }

                switch (condition)
                {
                    case Condition.Matches:
                        if (file != null && file.Tag.FirstPerformer.ToLower() == artistToMatch) return true;
                        break;
                    case Condition.NotMatches:
                        if (file == null || file.Tag.FirstPerformer.ToLower() != artistToMatch) return true;
                        break;
                    case Condition.Contains:
                        if (file != null && file.Tag.FirstPerformer.ToLower().Contains(artistToMatch)) return true;
                        break;
                    case Condition.NotContains:
                        if (file == null || !file.Tag.FirstPerformer.ToLower().Contains(artistToMatch)) return true;
                        break;
                    case Condition.RegexMatch:
                        if (file != null && Regex.Match(file.Tag.FirstPerformer.ToLower(), artistToMatch).Success) return true;
                        break;
                    case Condition.NotRegexMatch:
                        if (file == null || !Regex.Match(file.Tag.FirstPerformer.ToLower(), artistToMatch).Success) return true;
                        break;
                    case Condition.MatchesOneOf:
                        if (file != null)
                        {
                            foreach (string match in artistToMatch.Split(','))
                            {
                                // Entries are trimmed and compared with the lower-cased first
                                // performer.
                                if (match.Trim() == file.Tag.FirstPerformer.ToLower()) return true;
                            }
                        }
                        break;
                    case Condition.NotMatchOneOf:
                        bool anyMatch = false;
                        if (file == null) return true;
                        foreach (string match in artistToMatch.Split(','))
                        {
                            if (match.Trim() == file.Tag.FirstPerformer.ToLower()) anyMatch = true;
                        }
                        if (!anyMatch) return true;
                        break;

                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checks if the file album metatag matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file album</param>
        /// <param name="albumToMatch">value or string to match the file album against</param>
        private static bool mp3AlbumMatches(string filePath, Condition condition, string albumToMatch)
        {
            //Lower Cases the file name and file name to match as string comparison is case sensetive
            albumToMatch = albumToMatch.ToLower();
            // Same scheme as the title check, using the album. A null album makes ToLower throw,
            // which gives false.
            try
            {
                TagLib.File file = null;

                try
                {
                    file = TagLib.File.Create(filePath);
                }
                catch (Exception)
                {
                }

                switch (condition)
                {
                    case Condition.Matches:
                        if (file != null && file.Tag.Album.ToLower() == albumToMatch) return true;
                        break;
                    case Condition.NotMatches:
                        if (file == null || file.Tag.Album.ToLower() != albumToMatch) return true;
                        break;
                    case Condition.Contains:
                        if (file != null && file.Tag.Album.ToLower().Contains(albumToMatch)) return true;
                        break;
                    case Condition.NotContains:
                        if (file == null || !file.Tag.Album.ToLower().Contains(albumToMatch)) return true;
                        break;
                    case Condition.RegexMatch:
                        if (file != null && Regex.Match(file.Tag.Album.ToLower(), albumToMatch).Success) return true;
                        break;
                    case Condition.NotRegexMatch:
                        if (file == null || !Regex.Match(file.Tag.Album.ToLower(), albumToMatch).Success) return true;
                        break;
                    case Condition.MatchesOneOf:
                        if (file != null)
                        {
                            foreach (string match in albumToMatch.Split(','))
                            {
                                if (match.Trim() == file.Tag.Album.ToLower()) return true;
                            }
                        }
                        break;
                    case Condition.NotMatchOneOf:
                        bool anyMatch = false;
                        // An unreadable file passes NotMatchOneOf, as in the other tag checks.
                        if (file == null) return true;
                        foreach (string match in albumToMatch.Split(','))
                        {
                            if (match.Trim() == file.Tag.Album.ToLower()) anyMatch = true;
                        }
                        if (!anyMatch) return true;
                        break;

                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checks if the file track metatag matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file track</param>
        /// <param name="trackToMatch">value or string to match the file track against</param>
        private static bool mp3TrackMatches(string filePath, Condition condition, int trackToMatch)
        {
            try
            {

                TagLib.File file = null;

                try
                {
                    file = TagLib.File.Create(filePath);
                }
                catch (Exception)
                {
                }

                // Unlike the text tag checks, an unreadable file fails every condition here,
                // including NotEqualTo.
                if (file == null) return false;

                switch (condition)
                {
                    case Condition.GreaterThan:
                        // A file with no track number reads as 0 in TagLib, so LessThan 1 selects
                        // such files.
                        if (file.Tag.Track > trackToMatch) return true;
                        break;
                    case Condition.LessThan:
                        if (file.Tag.Track < trackToMatch) return true;
                        break;
                    case Condition.EqualTo:
                        if (file.Tag.Track == trackToMatch) return true;
                        break;
                    case Condition.GreaterOrEqualTo:
                        if (file.Tag.Track >= trackToMatch) return true;
                        break;
                    case Condition.LessThanOrEqualTo:
                        if (file.Tag.Track <= trackToMatch) return true;
                        break;
                    case Condition.NotEqualTo:
                        if (file.Tag.Track != trackToMatch) return true;
                        break;

                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checks if the file length (duration) metatag matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file length (duration)</param>
        /// <param name="durationToMatch">value or string to match the file length (duration) against</param>
        private static bool mp3DurationMatches(string filePath, Condition condition, int durationToMatch)
        {
            try
            {
                TagLib.File file = null;

                try
                {
                    file = TagLib.File.Create(filePath);
                }
                catch (Exception)
                {
                }

                // An unreadable file fails every condition, including NotEqualTo.
                if (file == null) return false;

                switch (condition)
                {
                    case Condition.GreaterThan:
                        // TotalSeconds is a double with fractions, so EqualTo matches only
                        // whole-second durations; 180.5 seconds never equals 180.
                        if (file.Properties.Duration.TotalSeconds > durationToMatch) return true;
                        break;
                    case Condition.LessThan:
                        if (file.Properties.Duration.TotalSeconds < durationToMatch) return true;
                        break;
                    case Condition.EqualTo:
                        if (file.Properties.Duration.TotalSeconds == durationToMatch) return true;
                        break;
                    case Condition.GreaterOrEqualTo:
                        if (file.Properties.Duration.TotalSeconds >= durationToMatch) return true;
                        break;
                    case Condition.LessThanOrEqualTo:
                        if (file.Properties.Duration.TotalSeconds <= durationToMatch) return true;
                        break;
                    case Condition.NotEqualTo:
                        if (file.Properties.Duration.TotalSeconds != durationToMatch) return true;
                        break;

                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checks if a files extension matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file extension</param>
        /// <param name="extensionToMatch">value or string to match the file extension against</param>
        private static bool ruleFileExtension(string filePath, Condition condition, string extensionToMatch)
        {
            // GetExtension gives only the last extension, so "a.tar.gz" is compared as "gz".
            string fileExtension = System.IO.Path.GetExtension(filePath).ToLower();
            //Trim the Extension so both are without "."
            fileExtension = fileExtension.Replace(".", string.Empty);
            // All dots are removed from both sides and the value is lower-cased, so ".JPG" matches
            // a "photo.jpg" file.
            extensionToMatch = extensionToMatch.Replace(".", string.Empty).ToLower();

            switch (condition)
            {
                case Condition.Matches:
                    if (extensionToMatch == fileExtension) return true;
                    break;
                case Condition.NotMatches:
                    if (extensionToMatch != fileExtension) return true;
                    break;
                case Condition.Contains:
                    // Contains works on the extension text, so "jp" matches "jpg" and "jpeg".
                    if (fileExtension.Contains(extensionToMatch)) return true;
                    break;
                case Condition.NotContains:
                    if (!fileExtension.Contains(extensionToMatch)) return true;
                    break;
                case Condition.RegexMatch:
                    if (Regex.Match(fileExtension, extensionToMatch).Success) return true;
                    break;
                case Condition.NotRegexMatch:
                    if (!Regex.Match(fileExtension, extensionToMatch).Success) return true;
                    break;
                case Condition.MatchesOneOf:
                    // A comma-separated list, entries trimmed, such as "jpg, png".
                    foreach (string match in extensionToMatch.Split(','))
                    {
                        if (match.Trim() == fileExtension) return true;
                    }
                    break;
                case Condition.NotMatchOneOf:
                    bool anyMatch = false;
                    foreach (string match in extensionToMatch.Split(','))
                    {
                        if (match.Trim() == fileExtension) anyMatch = true;
                    }
                    if (!anyMatch) return true;
                    break;

            }
            return false;
        }

        /// <summary>
        /// Checks if a files size matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file size</param>
        /// <param name="fileSizeToMatch">value or string to match the file size against</param>
        private static bool ruleFileSize(string filePath, Condition condition, long fileSizeToMatch)
        {
            // Sizes are in bytes. A missing file makes Length throw, and checkRulesForFile turns
            // that into false.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);

            long fileSize = fileInfo.Length;

            switch (condition)
            {
                case Condition.GreaterThan:
                    if (fileSize > fileSizeToMatch) return true;
                    break;
                case Condition.LessThan:
                    if (fileSize < fileSizeToMatch) return true;
                    break;
                case Condition.EqualTo:
                    if (fileSize == fileSizeToMatch) return true;
                    break;
                case Condition.GreaterOrEqualTo:
                    if (fileSize >= fileSizeToMatch) return true;
                    break;
                case Condition.LessThanOrEqualTo:
                    if (fileSize <= fileSizeToMatch) return true;
                    break;
                case Condition.NotEqualTo:
                    if (fileSize != fileSizeToMatch) return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Checks if a file date created matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file date created</param>
        /// <param name="dateTimeToMatch">date time to match the file date created against</param>
        private static bool ruleDateCreated(string filePath, Condition condition, DateTime dateTimeToMatch)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);

            // .Date drops the time of day, and a value from a short date string is midnight, so
            // EqualTo compares whole days in local time.
            DateTime fileDateTime = fileInfo.CreationTime.Date;

            switch (condition)
            {
                case Condition.GreaterThan:
                    if (fileDateTime > dateTimeToMatch) return true;
                    break;
                case Condition.LessThan:
                    if (fileDateTime < dateTimeToMatch) return true;
                    break;
                case Condition.EqualTo:
                    if (fileDateTime == dateTimeToMatch) return true;
                    break;
                case Condition.GreaterOrEqualTo:
                    if (fileDateTime >= dateTimeToMatch) return true;
                    break;
                case Condition.LessThanOrEqualTo:
                    if (fileDateTime <= dateTimeToMatch) return true;
                    break;
                case Condition.NotEqualTo:
                    if (fileDateTime != dateTimeToMatch) return true;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Checks if a file date modified matches a condition
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <param name="condition">condition of the file date modified</param>
        /// <param name="dateTimeToMatch">date time to match the file date modified against</param>
        private static bool ruleDateModified(string filePath, Condition condition, DateTime dateTimeToMatch)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);

            // LastWriteTime is the modified date; .Date makes the comparison work on whole days,
            // as for creation time.
            DateTime fileDateTime = fileInfo.LastWriteTime.Date;

            switch (condition)
            {
                case Condition.GreaterThan:
                    if (fileDateTime > dateTimeToMatch) return true;
                    break;
                case Condition.LessThan:
                    if (fileDateTime < dateTimeToMatch) return true;
                    break;
                case Condition.EqualTo:
                    if (fileDateTime == dateTimeToMatch) return true;
                    break;
                case Condition.GreaterOrEqualTo:
                    if (fileDateTime >= dateTimeToMatch) return true;
                    break;
                case Condition.LessThanOrEqualTo:
                    if (fileDateTime <= dateTimeToMatch) return true;
                    break;
                case Condition.NotEqualTo:
                    if (fileDateTime != dateTimeToMatch) return true;
                    break;
            }

            return false;
        }
    }
}
