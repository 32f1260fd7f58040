/*
 * Reads and writes the program's stored data as files under one folder in local application data:
 * rule sets as JSON in .rule files, folder rules as JSON in .folder files, settings as JSON in
 * global.config, and plain-text logs in a Logs subfolder. Each read or write of a data file's
 * contents takes the shared _fileSync lock, so these run one at a time within the process. Names
 * map straight to files by appending an extension to saveLocation, and saveOverExistingFile picks
 * a numbered name when a save would collide. Most methods catch failures and report them as a
 * status string, a bool, a dialog on wnd or console output instead of throwing.
 */
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Controls;

namespace DragonflyFileSorter
{
    class JsonHelper
    {
        /// <summary>
        /// Must be assigned before any method that reports errors with a dialog runs, because those
        /// catch blocks call wnd directly.
        /// </summary>
        public static MainWindow wnd;
        /// <summary>
        /// Serializes all data file access in this class; it coordinates only threads within this
        /// process.
        /// </summary>
        private static object _fileSync = new object();
        /// <summary>
        /// Ends in a backslash, so paths are built by plain concatenation such as saveLocation +
        /// name + ".rule".
        /// </summary>
        static string saveLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mineto\\DragonflyFileSorter\\");

        /// <summary>
        /// Saves a rule set and returns a message for the user. originalFileName is the name the
        /// rule was loaded under, or empty for a new rule; when it differs from RuleName the save
        /// is treated as a rename or a first save.
        /// </summary>
        public static string SaveRuleSet(RuleSet ruleSet, string originalFileName = "")
        {
            try
            {
                if (!Directory.Exists(saveLocation))
                {
                    Directory.CreateDirectory(saveLocation);
                }

                //Check if the rule exists already if rule name different to original rule name.
                if (originalFileName != ruleSet.RuleName)
                {
                    if (File.Exists(saveLocation + ruleSet.RuleName + ".rule"))
                    {
                        // Target name taken: the set is written under a free numbered name,
                        // RuleName on the passed object is changed to match, and the file under
                        // originalFileName stays where it is.
                        var newFileName = saveOverExistingFile(ruleSet.RuleName);

                        lock (_fileSync)
                        {
                            using (StreamWriter file = new StreamWriter(saveLocation + newFileName + ".rule", false))
                            {
                                ruleSet.RuleName = newFileName;

                                file.Write(JsonConvert.SerializeObject(ruleSet));
                            }
                        }

                        return "Rule already existed, save as " + newFileName;
                    }
                    else
                    {
                        lock (_fileSync)
                        {
                            // The new file is written before the old one is deleted, so a failed
                            // write jumps to the catch and leaves the original rule on disk.
                            using (StreamWriter file = new StreamWriter(saveLocation + ruleSet.RuleName + ".rule", false))
                            {
                                file.Write(JsonConvert.SerializeObject(ruleSet));
                            }
                        }

                        //Delete original file
                        if (originalFileName != ruleSet.RuleName)
                        {
                            // An empty original name means the rule had no file yet, so nothing is
                            // deleted; DeleteRule's result message is not checked here.
                            if (originalFileName != "")
                                DeleteRule(originalFileName);
                        }
                    }
                }
                //Save file with same name, overwrite
                else
                {
                    lock (_fileSync)
                    {
                        // Same name: the existing file is overwritten, since the StreamWriter
                        // append flag is false.
                        using (StreamWriter file = new StreamWriter(saveLocation + ruleSet.RuleName + ".rule", false))
                        {
                            file.Write(JsonConvert.SerializeObject(ruleSet));
                        }
                    }
                }


            }
            catch (Exception e)
            {
                return "File could not be saved - " + e.Message;
            }

            return "Rule saved successfully";
        }

        /// <summary>
        /// Returns a name without an extension. It tries "name (1)" up to "name (998)" by checking
        /// for files with that extension in the given folder of saveLocation.
        /// </summary>
        private static string saveOverExistingFile(string fileName, string folder = "", string extension = ".rule")
        {
            for (int i = 1; i < 999; i++)
            {
                if (!File.Exists(saveLocation + folder + fileName + " (" + i + ")" + extension))
                {
                    return fileName + " (" + i + ")";
                }
            }

            // Reached only when names (1) through (998) all exist; the dated name is returned
            // without an existence check.
            return fileName + " " + DateTime.Now.ToShortDateString().Replace("/", "-");
        }

        /// <summary>
        /// Loads one rule by bare name, without extension. Returns null when the text is not a JSON
        /// object or has no RuleName; read or deserialization errors also show a dialog before
        /// returning null.
        /// </summary>
        public static RuleSet LoadRuleSet(string ruleName)
        {
            try
            {
                string json;

                lock (_fileSync)
                {
                    using (StreamReader reader = new StreamReader(saveLocation + ruleName + ".rule", System.Text.Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }
                }

                if (isRuleValid(json))
                {
                    RuleSet ruleSet = JsonConvert.DeserializeObject<RuleSet>(json);

                    if (ruleSet.RuleName != null)
                        return ruleSet;
                }
            }
            catch (Exception e)
            {
                wnd.ShowMetroDialog("Error Loading Rule", e.Message, MessageDialogStyle.Affirmative);
            }

            return null;
        }

        /// <summary>
        /// The verdict comes from JObject.Parse: text that parses as a JSON object passes, and
        /// anything else, including empty text, fails.
        /// </summary>
        private static bool isRuleValid(string json)
        {
            string jsonSchemaString = "";
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var reader = new StreamReader(assembly.GetManifestResourceStream("DragonflyFileSorter.Resources.RuleJsonScheme.txt"));
                using (reader)
                {
                    jsonSchemaString = reader.ReadToEnd();
                }
            }
            catch
            {
                // If the embedded schema resource cannot be read, every rule is treated as valid.
                return true;
            }

            //Validate that the rule has Json Data
            if (json.Length > 0)
            {
                JsonSchema.Parse(jsonSchemaString);

                try
                {
                    JObject.Parse(json);

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Collects every rule that loads; files LoadRuleSet rejects are left out, and each one
        /// that throws shows its own dialog.
        /// </summary>
        public static RuleSets GetAllRules()
        {
            RuleSets rulesets = new RuleSets() { RuleSet = new List<RuleSet>() };

            try
            {
                //Check if directory exists
                if (!Directory.Exists(saveLocation))
                {
                    Directory.CreateDirectory(saveLocation);
                }

                foreach (string file in Directory.GetFiles(saveLocation))
                {
                    if (file.EndsWith(".rule"))
                    {
                        // Drops the 5-character ".rule" before taking the file name, e.g.
                        // ...\Photos.rule becomes "Photos", the form LoadRuleSet expects. EndsWith
                        // is case-sensitive, so "Photos.RULE" is not listed.
                        var fileName = Path.GetFileName(file.Substring(0, file.Length - 5));
                        RuleSet newRuleSet = LoadRuleSet(fileName);
                        if (newRuleSet != null)
                        {
                            rulesets.RuleSet.Add(newRuleSet);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                wnd.ShowMetroDialog("Error Retrieving Rules", e.Message, MessageDialogStyle.Affirmative);
            }

            return rulesets;
        }

        /// <summary>
        /// Returns full paths of .log files, not bare names; LoadLog and DeleteLog take a name
        /// without folder or extension, so callers must convert.
        /// </summary>
        public static List<string> GetAllLogs()
        {
            List<string> logsList = new List<string>();

            try
            {
                //Check if directory exists
                if (!Directory.Exists(saveLocation + "Logs"))
                {
                    Directory.CreateDirectory(saveLocation + "Logs");
                }

                foreach (string file in Directory.GetFiles(saveLocation + "Logs"))
                {
                    if (file.EndsWith(".log"))
                    {
                        logsList.Add(file);
                    }
                }

            }
            catch (Exception e)
            {
                wnd.ShowMetroDialog("Error Retrieving Logs", e.Message, MessageDialogStyle.Affirmative);
            }

            return logsList;
        }

        /// <summary>
        /// Reads a log by name into lines. On an error a dialog is shown and whatever lines were
        /// read so far are returned.
        /// </summary>
        public static List<string> LoadLog(string logName)
        {
            List<string> Lines = new List<string>();
            try
            {
                string line;

                lock (_fileSync)
                {
                    //Read the log file line by line
                    using (StreamReader reader = new StreamReader(saveLocation + "Logs\\" + logName + ".log", System.Text.Encoding.UTF8))
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            Lines.Add(line);
                        }
                    }
                }


            }
            catch (Exception e)
            {
                wnd.ShowMetroDialog("Error Reading Log", e.Message, MessageDialogStyle.Affirmative);
            }

            return Lines;
        }

        /// <summary>
        /// Unlike the rule methods, this neither creates the folder nor catches errors: a missing
        /// folder or an unreadable .folder file throws to the caller. The 7-character ".folder" is
        /// stripped to get the name LoadFolderRule expects.
        /// </summary>
        public static List<FolderRules> GetAllFolderRules()
        {
            List<FolderRules> folderRulesList = new List<FolderRules>();

            foreach (string file in Directory.GetFiles(saveLocation))
            {
                if (file.EndsWith(".folder"))
                {
                    folderRulesList.Add(LoadFolderRule(Path.GetFileName(file.Substring(0, file.Length - 7))));
                }
            }

            return folderRulesList;
        }

        public static bool SaveFolderRule(FolderRules folderRule, string ruleName)
        {
            try
            {
                if (!Directory.Exists(saveLocation))
                {
                    Directory.CreateDirectory(saveLocation);
                }

                lock (_fileSync)
                {
                    using (StreamWriter file = new StreamWriter(saveLocation + ruleName + ".folder", false))
                    {
                        file.Write(JsonConvert.SerializeObject(folderRule));
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws to the caller if the file is missing or unreadable; the text is deserialized with
        /// no prior validation.
        /// </summary>
        public static FolderRules LoadFolderRule(string folderRuleName)
        {
            string json;
            lock (_fileSync)
            {
                using (StreamReader reader = new StreamReader(saveLocation + folderRuleName + ".folder", System.Text.Encoding.UTF8))
                {
                    json = reader.ReadToEnd();
                }
            }

            return JsonConvert.DeserializeObject<FolderRules>(json);
        }

        /// <summary>
        /// Returns an empty string on success, else the exception message. File.Delete does not
        /// throw for an absent file, so deleting a missing rule also counts as success.
        /// </summary>
        public static string DeleteRule(string ruleName)
        {
            try
            {
                lock (_fileSync)
                {
                    File.Delete(saveLocation + ruleName + ".rule");
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";
        }

        public static void SaveLog(string logName, List<String> log, string timeTaken, bool preview, bool undo = false)
        {
            // Slashes and colons from a date-time name are invalid in file names: "3/14/2019
            // 10:30:00" becomes "3-14-2019 10-30-00".
            logName = logName.Replace("/", "-").Replace(":", "-");
            //Check if preview log
            if (preview)
            {
                logName += " Preview";
            }
            if (undo)
            {
                logName += " Undo";
            }

            try
            {
                //Check if directory exists
                if (!Directory.Exists(saveLocation + "Logs"))
                {
                    Directory.CreateDirectory(saveLocation + "Logs");
                }

                //Check if log already exists, if so then create new with different number
                if (File.Exists(saveLocation + "Logs\\" + logName + ".log"))
                {
                    // saveOverExistingFile searches the Logs folder with the .log extension here,
                    // giving names like "... Preview (1)".
                    var newLogName = saveOverExistingFile(logName, "Logs\\", ".log");

                    lock (_fileSync)
                    {
                        using (StreamWriter logFile = new StreamWriter(saveLocation + "Logs\\" + newLogName + ".log", false))
                        {
                            // The first line of every log holds timeTaken, followed by the entries
                            // in order.
                            logFile.WriteLine(timeTaken);

                            foreach (var line in log)
                            {
                                logFile.WriteLine(line);
                            }
                        }
                    }
                }
                else
                {
                    lock (_fileSync)
                    {
                        using (StreamWriter logFile = new StreamWriter(saveLocation + "Logs\\" + logName + ".log", false))
                        {
                            logFile.WriteLine(timeTaken);

                            foreach (var line in log)
                            {
                                logFile.WriteLine(line);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Failures are only written to the console; the caller gets no result to check.
                System.Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Writes the whole settings object as JSON to global.config, replacing it; returns false
        /// on any error.
        /// </summary>
        public static bool SaveSettings(Settings settings)
        {
            try
            {
                if (!Directory.Exists(saveLocation))
                {
                    Directory.CreateDirectory(saveLocation);
                }

                lock (_fileSync)
                {
                    using (StreamWriter file = new StreamWriter(saveLocation + "global.config", false))
                    {
                        file.Write(JsonConvert.SerializeObject(settings));
                    }
                }

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills wnd.Settings and returns true when global.config was read. An empty file gives the
        /// defaults plus a Run-key entry in the current user's registry so the program starts with
        /// Windows. A missing, unreadable or undeserializable file, or a failed registry write,
        /// lands in the catch, which sets the same defaults, tries the registry again and returns
        /// false.
        /// </summary>
        public static bool LoadSettings(MainWindow wnd)
        {
            try
            {
                string json;

                lock (_fileSync)
                {
                    using (StreamReader reader = new StreamReader(saveLocation + "global.config", System.Text.Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }
                }

                if (json.Length == 0)
                {
                    wnd.Settings = new Settings()
                    {
                        CheckNewFiles = false,
                        ScheduleSort = false,
                        StartDate = DateTime.Now,
                        Interval = 1,
                        TimePeriod = 3,
                        LastFileCount = -1,
                        PreventWindowsDirectory = true,
                        AllowAnonymousUsageData = false,
                        AutoCheckUpdates = true,
                        DisableLogging = false,
                        GlobalIncrement = 0,
                        RunOnStartup = true,
                        ExcludedPaths = new List<string>()
                    };
                    //Set run on startup in Registry
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        // CodeBase is the assembly location in URI form, and that string is what
                        // the Run value stores.
                        rk.SetValue("Dragonfly File Sorter", Assembly.GetExecutingAssembly().CodeBase);
                    }
                }
                else
                {
                    Settings settings = JsonConvert.DeserializeObject<Settings>(json);
                    wnd.Settings = settings;
                }
            }
            catch (Exception)
            {
                // These defaults match the empty-file branch above, so a change to one needs the
                // same change in the other.
                wnd.Settings = new Settings()
                {
                    CheckNewFiles = false,
                    ScheduleSort = false,
                    StartDate = DateTime.Now,
                    Interval = 1,
                    TimePeriod = 3,
                    LastFileCount = -1,
                    PreventWindowsDirectory = true,
                    AllowAnonymousUsageData = false,
                    AutoCheckUpdates = true,
                    DisableLogging = false,
                    GlobalIncrement = 0,
                    RunOnStartup = true,
                    ExcludedPaths = new List<string>()
                };

                // Registry errors here are swallowed so the default settings still stand.
                try
                {
                    //Set run on startup in Registry
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        rk.SetValue("Dragonfly File Sorter", Assembly.GetExecutingAssembly().CodeBase);
                    }
                }
                catch (Exception)
                { }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes a bare log name like LoadLog does; errors show a dialog.
        /// </summary>
        internal static void DeleteLog(string currentlySelectedLog)
        {
            try
            {
                lock (_fileSync)
                {
                    File.Delete(saveLocation + "\\Logs\\" + currentlySelectedLog + ".log");
                }
            }
            catch (Exception e)
            {
                wnd.ShowMetroDialog("Error Deleting Log", e.Message, MessageDialogStyle.Affirmative);
            }
        }
    }
}
