/*
 * Tests that rule sets, run logs and settings survive a save and load through JsonHelper's files
 * in the data folder, and that names that clash get numbered. They also check that the licence
 * check rejects a made-up key and that a destination template stays as typed. The shared helpers
 * and fields come from EngineTest.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DragonflyFileSorter
{
    public class StorageTests : EngineTest
    {
        [Fact]
        public void RuleSetsAreSavedRenamedAndLoaded()
        {
            RuleSet set = ruleSet("Photos", "in", rule(Operation.FileExtension, Condition.Matches, "jpg"), action(Action.Move, "out"));
            Assert.Equal("Rule saved successfully", JsonHelper.SaveRuleSet(set));
            set.RuleName = "Pictures";
            // Passing the old name "Photos" renames the stored set instead of adding one, so a
            // single set loads afterwards.
            JsonHelper.SaveRuleSet(set, "Photos");

            RuleSet loaded = Assert.Single(JsonHelper.GetAllRules().RuleSet);
            Assert.Equal("Pictures", loaded.RuleName);
            Assert.Equal("jpg", loaded.Rules[0].Property);
            Assert.Equal(Action.Move, loaded.DestinationRules[0].Action);

            // A new rule set under a name that is taken is saved beside the old one.
            RuleSet other = ruleSet("Pictures", "in", null);
            // A clashing name gets the suffix " (1)", and the returned message reports it.
            Assert.Equal("Rule already existed, save as Pictures (1)", JsonHelper.SaveRuleSet(other));
            // Files that hold no rule set are passed over.
            File.WriteAllText(Path.Combine(dataFolder, "broken.rule"), "not json");
            // "{}" is valid JSON but holds no rule set, so it is skipped just like the unparsable
            // file. OrderBy keeps the check independent of load order.
            File.WriteAllText(Path.Combine(dataFolder, "empty.rule"), "{}");
            Assert.Equal(new[] { "Pictures", "Pictures (1)" }, JsonHelper.GetAllRules().RuleSet.Select(r => r.RuleName).OrderBy(name => name));

            // Only the exact name is deleted, so "Pictures (1)" remains.
            JsonHelper.DeleteRule("Pictures");
            Assert.Equal("Pictures (1)", Assert.Single(JsonHelper.GetAllRules().RuleSet).RuleName);
        }

        [Fact]
        public void LogsAreSavedListedLoadedAndDeleted()
        {
            // Slashes and colons in the timestamp become dashes in the log name: "1/2/2026
            // 10:30:00" gives "1-2-2026 10-30-00".
            JsonHelper.SaveLog("1/2/2026 10:30:00", new List<string> { "Move: a - :to: - b" }, "1.5", false);
            JsonHelper.SaveLog("1/2/2026 10:30:00", new List<string>(), "2", false);
            // A preview log gets " Preview" instead of a number, so the next normal save still
            // takes "(2)".
            JsonHelper.SaveLog("1/2/2026 10:30:00", new List<string>(), "3", true);
            JsonHelper.SaveLog("1/2/2026 10:30:00", new List<string>(), "4", false);

            Assert.Equal(new[] { "1-2-2026 10-30-00", "1-2-2026 10-30-00 (1)", "1-2-2026 10-30-00 (2)", "1-2-2026 10-30-00 Preview" }, logs());
            // LoadLog returns the third argument first, then the entries.
            Assert.Equal(new[] { "1.5", "Move: a - :to: - b" }, JsonHelper.LoadLog("1-2-2026 10-30-00"));

            // Deleting "(1)" leaves the other numbered names unchanged.
            JsonHelper.DeleteLog("1-2-2026 10-30-00 (1)");
            Assert.Equal(new[] { "1-2-2026 10-30-00", "1-2-2026 10-30-00 (2)", "1-2-2026 10-30-00 Preview" }, logs());
        }

        [Fact]
        public void SettingsAreSavedAndLoadedWithDefaultsWhenMissing()
        {
            MainWindow window = new MainWindow();
            // False means no settings file was found, yet the defaults are still filled in.
            Assert.False(JsonHelper.LoadSettings(window));
            Assert.True(window.Settings.PreventWindowsDirectory);
            Assert.Equal(3, window.Settings.TimePeriod);

            window.Settings.Interval = 5;
            window.Settings.ExcludedPaths.Add("temp");
            Assert.True(JsonHelper.SaveSettings(window.Settings));

            MainWindow reloaded = new MainWindow();
            Assert.True(JsonHelper.LoadSettings(reloaded));
            Assert.Equal(5, reloaded.Settings.Interval);
            Assert.Equal(new[] { "temp" }, reloaded.Settings.ExcludedPaths);
        }

        [Fact]
        public void LicenceRefusesAMadeUpKeyAndTemplatesStayAsTyped()
        {
            Assert.False(Serial.CheckRegistered("someone@example.com", "abcde-12345-abcde-12345-abcde-12345-abcde-12345"));
            // A null key returns false rather than throwing.
            Assert.False(Serial.CheckRegistered("someone@example.com", null));

            long increment = 0;
            // The increment counter starts at zero and is passed by ref; here "@FileName" comes
            // back unchanged.
            Assert.Equal("@FileName", AdvancedDestinations.ReplaceAdvancedDestinations("@FileName", root + "\\a.txt", ref increment, wnd));
        }
    }
}
