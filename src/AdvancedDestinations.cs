/*
 * Expands placeholder tokens in a destination path template into text taken from the file being
 * sorted, the clock, its tags or counters, and strips characters Windows rejects in folder and
 * file names. ReplaceAdvancedDestinations is the entry point: it walks every AdvancedFunctions
 * value, asks advancedFunction for that token's text and substitutes it, then resolves any
 * @Position(...) tokens by slicing the file name. advancedFunction reads file metadata and audio
 * tags, and changes shared state for the two counter tokens: the global count held in wnd.Settings
 * and the per-rule count passed by ref. The two remove methods are separate helpers for cleaning a
 * whole folder path or a single name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TagLib;

namespace DragonflyFileSorter
{
    public  static class AdvancedDestinations
    {
        /// <summary>
        /// Returns the template with its tokens replaced, and an empty string for a null template.
        /// The ref ruleIncrement goes straight through to advancedFunction, so the caller's counter
        /// advances once per call when the rule-increment token is present, however many times it
        /// appears, because one computed value is substituted into every occurrence.
        /// </summary>
        public static string ReplaceAdvancedDestinations(string destinationPath, string filePath, ref long ruleIncrement, MainWindow wnd)
        {
            if (destinationPath == null)
                return "";

            // When wnd.Registered is false the template comes back unchanged, tokens and all.
            if (!wnd.Registered)
                return destinationPath;

            //See if destination path contains advanced destination functions
            if (destinationPath.Contains("@"))
            {
                foreach (AdvancedFunctions function in Enum.GetValues(typeof(AdvancedFunctions)))
                {
                    // The token text searched for is each enum value's string form as read through
                    // EnumHelper; one result replaces all occurrences, so a date or counter number
                    // is the same everywhere it appears in the path.
                    if (destinationPath.Contains(EnumHelper.GetStringValue(function)))
                    {
                        destinationPath = destinationPath.Replace(EnumHelper.GetStringValue(function), advancedFunction(filePath, function, ref ruleIncrement, wnd));
                    }
                }

                //Check if Position Function is in string
                int i = 0;
                // Position slicing always works on the name without its extension, e.g.
                // "Report2021" for C:\In\Report2021.pdf.
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                // Each pass resolves the leftmost @Position( token. A token whose argument fails
                // to parse throws, is caught and stays in the string, so it is found again on the
                // next pass; the cap of 20 passes bounds the loop.
                while (destinationPath.Contains("@Position(") && i < 20)
                {
                    try
                    {
                        int startPosition = destinationPath.IndexOf("@Position(");
                        int endPosition = destinationPath.IndexOf(")", startPosition);

                        // The argument is the text between "@Position(", which is 10 characters
                        // long, and the next ")".
                        var propertyOption = destinationPath.Substring(startPosition + 10, endPosition - (startPosition + 10));

                        if (propertyOption.StartsWith("-"))
                        {
                            // Each branch first removes the whole token, closing parenthesis
                            // included, then inserts the slice at the same index.
                            destinationPath = destinationPath.Remove(startPosition, endPosition - startPosition + 1);
                            // "-k" takes the single character k places from the end: -2 on
                            // "Report2021" gives index 10-2=8, the character "2".
                            destinationPath = destinationPath.Insert(startPosition, fileName.Substring(fileName.Length - Convert.ToInt32(propertyOption.Substring(1)), 1));
                        }
                        else if (propertyOption.StartsWith("<"))
                        {
                            destinationPath = destinationPath.Remove(startPosition, endPosition - startPosition + 1);
                            // "<k" keeps the first k-1 characters: <4 on "Report2021" gives "Rep".
                            destinationPath = destinationPath.Insert(startPosition, fileName.Substring(0, Convert.ToInt32(propertyOption.Substring(1)) - 1));
                        }
                        else if (propertyOption.StartsWith(">"))
                        {
                            destinationPath = destinationPath.Remove(startPosition, endPosition - startPosition + 1);
                            // ">k" keeps everything from index k onward: >6 on "Report2021" gives
                            // "2021".
                            destinationPath = destinationPath.Insert(startPosition, fileName.Substring(Convert.ToInt32(propertyOption.Substring(1))));
                        }
                        else
                        {
                            destinationPath = destinationPath.Remove(startPosition, endPosition - startPosition + 1);
                            // A bare number k is 1-based: 3 on "Report2021" reads index 2, the
                            // character "p".
                            destinationPath = destinationPath.Insert(startPosition, fileName.Substring(Convert.ToInt32(propertyOption) - 1, 1));
                        }
                    }
                    catch (Exception)
                    {}

                    i++;
                }
            }

            return destinationPath;
        }

        /// <summary>
        /// Cleans a folder path. After dropping one trailing backslash and every character the
        /// platform rejects in paths, only the last segment is also run through the stricter
        /// file-name rules, so separators and the drive colon earlier in the path survive. Example:
        /// "C:\Music\AC:DC\" becomes "C:\Music\AC:DC" and then "C:\Music\ACDC".
        /// </summary>
        public static string removeIllegalFolderCharacters(string folderName)
        {
            if (folderName.EndsWith(@"\"))
            {
                folderName = folderName.Substring(0, folderName.Length - 1);
            }

            //Remove
            char[] invalid = Path.GetInvalidPathChars();

            foreach (char character in invalid)
            {
                folderName = folderName.Replace(character.ToString(), "");
            }

            var folderNameSplit = folderName.Split('\\');
            var folder = folderNameSplit[folderNameSplit.Length - 1];

            // String.Replace works on every occurrence of the segment's text in the whole path, so
            // matching text inside earlier folder names is rewritten too.
            folderName = folderName.Replace(folder, removeIllegalFileCharacters(folder));

            return folderName;
        }

        /// <summary>
        /// Removes each character invalid in a file name, both slash kinds included, so the result
        /// can only serve as a single path segment.
        /// </summary>
        public static string removeIllegalFileCharacters(string fileName)
        {
            //Remove
            char[] invalid = Path.GetInvalidFileNameChars();

            foreach (char character in invalid)
            {
                fileName = fileName.Replace(character.ToString(), "");
            }

            return fileName;
        }


        #region Advanced Destination Functions

        /// <summary>
        /// Computes the text for one token. properties is the offset for the N-style tokens;
        /// ReplaceAdvancedDestinations never passes it, so there it is 0 and N yields the first
        /// character, MinusN the last, and LessThanN and GreaterThanN the whole name.
        /// </summary>
        private static string advancedFunction(string filePath, AdvancedFunctions advancedFunction, ref long ruleIncrement, MainWindow wnd, int properties = 0)
        {
            FileInfo fileInfo = new System.IO.FileInfo(filePath);
            TagLib.File mp3File = null;
            try
            {
                // Tags are read for every token, whatever its kind. Any failure leaves mp3File
                // null, which the tag cases turn into an ":Error:" text that is put into the path
                // in place of the token.
                mp3File = TagLib.File.Create(filePath);
            }
            catch (Exception)
            { }

            switch (advancedFunction)
            {

                case AdvancedFunctions.Today:
                    {
                        // ToShortDateString follows the current culture and may contain slashes;
                        // turning them into dashes keeps a date from adding folder levels, e.g.
                        // 3/14/2019 becomes 3-14-2019.
                        return DateTime.Now.ToShortDateString().Replace("/", "-");
                    }
                case AdvancedFunctions.Yesterday:
                    {
                        return DateTime.Now.AddDays(-1).ToShortDateString().Replace("/", "-");
                    }
                case AdvancedFunctions.Tomorrow:
                    {
                        return DateTime.Now.AddDays(1).ToShortDateString().Replace("/", "-");
                    }
                case AdvancedFunctions.Day:
                    {
                        return DateTime.Now.Day.ToString();
                    }
                case AdvancedFunctions.Month:
                    {
                        return DateTime.Now.Month.ToString();
                    }
                case AdvancedFunctions.Year:
                    {
                        return DateTime.Now.Year.ToString();
                    }
                case AdvancedFunctions.Time:
                    {
                        // The parts are not zero-padded: 9:05:03 gives "9-5-3".
                        return DateTime.Now.TimeOfDay.Hours + "-" + DateTime.Now.TimeOfDay.Minutes + "-" + DateTime.Now.TimeOfDay.Seconds;
                    }
                case AdvancedFunctions.FileExtension:
                    {
                        return Path.GetExtension(filePath);
                    }
                case AdvancedFunctions.FileName:
                    {
                        return Path.GetFileNameWithoutExtension(filePath);
                    }
                case AdvancedFunctions.N:
                    {
                        return Path.GetFileNameWithoutExtension(filePath).Substring(properties, 1);
                    }
                case AdvancedFunctions.FolderPath:
                    {
                        return Path.GetDirectoryName(filePath);
                    }
                case AdvancedFunctions.FolderName:
                    {
                        return Path.GetFileName(Path.GetDirectoryName(filePath));
                    }
                case AdvancedFunctions.FileCount:
                    {
                        // Counts only files directly in the source file's folder, the file itself
                        // included; subfolders and their files are not counted.
                        return Directory.EnumerateFiles(Path.GetDirectoryName(Path.GetFullPath(filePath)), "*", SearchOption.TopDirectoryOnly).Count().ToString();
                    }
                case AdvancedFunctions.mp3Artist:
                    {
                        if (mp3File != null)
                        {
                            // Only the first performer is used when a file lists several.
                            if (mp3File.Tag.Performers.Count() > 0)
                            {
                                return mp3File.Tag.Performers[0];
                            }
                            else
                            {
                                return ":Error: mp3 Artist could not be found for this file";
                            }
                        }
                        else
                        {
                            return
                                ":Error: mp3 Artist could not be found for this file";
                        }
                    }
                case AdvancedFunctions.mp3Album:
                    {
                        if (mp3File != null)
                        {
                            if (mp3File.Tag.Album != null)
                            {
                                return mp3File.Tag.Album;
                            }
                            else
                            {
                                return ":Error: mp3 Album could not be found for this file";
                            }
                        }
                        else
                        {
                            return ":Error: mp3 Album could not be found for this file";
                        }
                    }
                case AdvancedFunctions.mp3Title:
                    {
                        if (mp3File != null)
                        {
                            if (mp3File.Tag.Title != null)
                            {
                                return mp3File.Tag.Title;
                            }
                            else
                            {
                                return ":Error: mp3 Title could not be found for this file";
                            }
                        }
                        else
                        {
                            return ":Error: mp3 Title could not be found for this file";
                        }
                    }
                case AdvancedFunctions.mp3Track:
                    {
                        if (mp3File != null)
                        {
                            // A track number of 0 reads as unset, so it is reported as missing.
                            if (mp3File.Tag.Track != 0)
                            {
                                return mp3File.Tag.Track.ToString();
                            }
                            else
                            {
                                return ":Error: mp3 Track Number could not be found for this file";
                            }
                        }
                        else
                        {
                            return ":Error: mp3 Track Number could not be found for this file";
                        }
                    }
                case AdvancedFunctions.mp3Length:
                    {
                        if (mp3File != null)
                        {
                            // Whole minutes come from TotalMinutes, so hours fold into them: 65
                            // minutes 7 seconds gives "65-7".
                            return (int)mp3File.Properties.Duration.TotalMinutes + "-" + mp3File.Properties.Duration.Seconds;
                        }
                        else
                        {
                            return ":Error: mp3 Length could not be found for this file";
                        }
                    }
                case AdvancedFunctions.DateCreated:
                    {
                        // The created and modified date tokens use FileInfo's local times and are
                        // formatted like Today, with slashes turned into dashes.
                        return fileInfo.CreationTime.Date.ToShortDateString().Replace("/", "-");
                    }
                case AdvancedFunctions.DayCreated:
                    {
                        return fileInfo.CreationTime.Day.ToString();
                    }
                case AdvancedFunctions.MonthCreated:
                    {
                        return fileInfo.CreationTime.Month.ToString();
                    }
                case AdvancedFunctions.YearCreated:
                    {
                        return fileInfo.CreationTime.Year.ToString();
                    }
                case AdvancedFunctions.DateModified:
                    {
                        return fileInfo.LastWriteTime.Date.ToShortDateString().Replace("/", "-");
                    }
                case AdvancedFunctions.DayModified:
                    {
                        return fileInfo.LastWriteTime.Day.ToString();
                    }
                case AdvancedFunctions.MonthModified:
                    {
                        return fileInfo.LastWriteTime.Month.ToString();
                    }
                case AdvancedFunctions.YearModified:
                    {
                        return fileInfo.LastWriteTime.Year.ToString();
                    }
                case AdvancedFunctions.GlobalIncrement:
                    {
                        // Increments before reading, so from a stored 0 the first value is 1. The
                        // new value lives in wnd.Settings; JsonHelper.SaveSettings is what writes
                        // it to global.config.
                        wnd.Settings.GlobalIncrement = wnd.Settings.GlobalIncrement + 1;
                        return wnd.Settings.GlobalIncrement.ToString();
                    }
                case AdvancedFunctions.RuleIncrement:
                    {
                        // Pre-increments the caller's counter through ref: a count of 4 becomes 5
                        // and "5" is returned.
                        ruleIncrement = ruleIncrement + 1;
                        return ruleIncrement.ToString();
                    }
                case AdvancedFunctions.MinusN:
                    {
                        // properties counts from the last character, as it counts from the first for N.
                        return Path.GetFileNameWithoutExtension(filePath).Substring(Path.GetFileNameWithoutExtension(filePath).Length - 1 - properties, 1);
                    }
                case AdvancedFunctions.LessThanN:
                    {
                        // Drops properties characters from the end: with properties 2,
                        // "Report2021" gives "Report20".
                        return Path.GetFileNameWithoutExtension(filePath).Substring(0, Path.GetFileNameWithoutExtension(filePath).Length - properties);
                    }
                case AdvancedFunctions.GreaterThanN:
                    {
                        // Skips the first properties characters: with properties 6, "Report2021"
                        // gives "2021".
                        return Path.GetFileNameWithoutExtension(filePath).Substring(properties);
                    }
                case AdvancedFunctions.FindDateTime:
                    {
                        // The first run of numbers split by "-", "_", ".", "/" or a space that
                        // reads as a date, e.g. "Invoice 2019-03-14" gives the 14th of March 2019.
                        foreach (Match match in Regex.Matches(Path.GetFileNameWithoutExtension(filePath), @"\d{1,4}[-_./ ]\d{1,2}[-_./ ]\d{1,4}"))
                        {
                            DateTime dt;
                            // Underscores become dashes before parsing. TryParse uses the current
                            // culture, so a match like 01-02-2019 is read in that culture's day
                            // and month order; matches that don't parse are skipped and the next
                            // is tried.
                            if (DateTime.TryParse(match.Value.Replace('_', '-'), out dt))
                            {
                                return dt.ToShortDateString().Replace("/", "-");
                            }
                        }
                        return ":Error: A date could not be found in this file name";
                    }
                default:
                    // An enum value with no case here becomes an empty string, so its token simply
                    // disappears from the path.
                    return "";
            }
        }

        #endregion
    }
}
