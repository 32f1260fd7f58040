/*
 * Runs the whole engine against real files and checks the outcome: which files each condition
 * selects, what each action does and in what order, which files, folders and rule sets a sort
 * skips, and what preview, logging and the error count record. Each test builds files under its
 * own root, saves rule sets, calls run once or more, then checks folders, Sort's counters and the
 * saved logs.
 */
using System;
using System.IO;
using Xunit;

namespace DragonflyFileSorter
{
    public class SortTests : EngineTest
    {
        [Fact]
        public void SortMovesMatchingFilesAndLogsEachAction()
        {
            string text = file("in\\a.txt");
            string picture = file("in\\b.jpg");
            // Extensions compare with the dot and without regard to case, so .TXT picks a.txt but
            // not b.jpg.
            save(ruleSet("Texts", "in", rule(Operation.FileExtension, Condition.Matches, ".TXT"), action(Action.Move, "out")));

            run(false);

            Assert.Equal(new[] { "a.txt" }, names("out"));
            Assert.False(File.Exists(text));
            Assert.True(File.Exists(picture));
            // Only a.txt was acted on, so the count is 1.
            Assert.Equal(1, Sort.FileCount);
            string log = Assert.Single(logs());
            Assert.DoesNotContain("Preview", log);
            // A log line starts with the action's name and ends with the file it acted on.
            Assert.Contains(JsonHelper.LoadLog(log), line => line.StartsWith("Move: ") && line.EndsWith("a.txt"));
        }

        [Fact]
        public void PreviewLogsTheActionsAndChangesNothing()
        {
            string text = file("in\\a.txt");
            Directory.CreateDirectory(root + "\\in\\empty");
            RuleSet set = ruleSet("Delete all", "in", null, action(Action.Delete));
            set.DeleteEmptyFolders = true;
            save(set);
            // A preview is logged even with logging off.
            wnd.Settings.DisableLogging = true;

            run(true);

            Assert.True(File.Exists(text));
            // DeleteEmptyFolders is skipped in a preview too, so the empty folder survives.
            Assert.True(Directory.Exists(root + "\\in\\empty"));
            string log = Assert.Single(logs());
            Assert.EndsWith(" Preview", log);
            Assert.Contains(JsonHelper.LoadLog(log), line => line.StartsWith("Delete: ") && line.EndsWith("a.txt"));
        }

        [Fact]
        public void ConditionsSelectFilesByNameSizeExtensionAndDate()
        {
            file("in\\Report 2019.txt");
            file("in\\big.bin", 500);
            file("in\\img12.jpg");
            File.SetLastWriteTime(file("in\\old.doc"), DateTime.Now.AddDays(-10));
            // FileName is the name without its extension, compared without regard to case: REPORT
            // is in Report 2019.
            save(ruleSet("name", "in", rule(Operation.FileName, Condition.Contains, "REPORT"), action(Action.Copy, "name")));
            // Sizes are in bytes: big.bin has 500, above 100, the others 10.
            save(ruleSet("size", "in", rule(Operation.FileSize, Condition.GreaterThan, "100"), action(Action.Copy, "size")));
            // A size that is not a number selects nothing.
            save(ruleSet("bad size", "in", rule(Operation.FileSize, Condition.GreaterThan, "lots"), action(Action.Copy, "bad size")));
            // A comma list with spaces, no dots and any case: JPG picks img12.jpg.
            save(ruleSet("extension", "in", rule(Operation.FileExtension, Condition.MatchesOneOf, "png, JPG"), action(Action.Copy, "extension")));
            // The regex sees img12 without .jpg, so ^img\d+$ matches it.
            save(ruleSet("regex", "in", rule(Operation.FileName, Condition.RegexMatch, @"^img\d+$"), action(Action.Copy, "regex")));
            // LessThan on a date means earlier: old.doc, ten days old, is before five days ago,
            // while the new files are not.
            save(ruleSet("date", "in", rule(Operation.DateModified, Condition.LessThan, "5 days ago"), action(Action.Copy, "date")));
            // NotMatchOneOf keeps the one name outside the list, Report 2019.
            save(ruleSet("none of", "in", rule(Operation.FileName, Condition.NotMatchOneOf, "big, img12, old"), action(Action.Copy, "none of")));
            RuleSet both = ruleSet("both", "in", rule(Operation.FileExtension, Condition.NotMatches, "bin"), action(Action.Copy, "both"));
            // Every rule of a set must hold: not bin drops big.bin, no o drops Report 2019 and
            // old, leaving img12.jpg.
            both.Rules.Add(rule(Operation.FileName, Condition.NotContains, "o"));
            save(both);

            run(false);

            Assert.Equal(new[] { "Report 2019.txt" }, names("name"));
            Assert.Equal(new[] { "big.bin" }, names("size"));
            Assert.Empty(names("bad size"));
            Assert.Equal(new[] { "img12.jpg" }, names("extension"));
            Assert.Equal(new[] { "img12.jpg" }, names("regex"));
            Assert.Equal(new[] { "old.doc" }, names("date"));
            Assert.Equal(new[] { "Report 2019.txt" }, names("none of"));
            Assert.Equal(new[] { "img12.jpg" }, names("both"));
        }

        [Fact]
        public void EachActionWorksOnWhereTheLastOneLeftTheFile()
        {
            string original = file("in\\a.txt");
            file("bin\\b.txt");
            file("crate\\c.txt");
            file("notes\\d.txt");
            file("photos\\photos\\e.txt");
            // Rename acts on the copy in out, not on a.txt, and keeps the .txt extension.
            save(ruleSet("copy then rename", "in", null, action(Action.Copy, "out"), action(Action.Rename, "renamed")));
            save(ruleSet("delete", "bin", null, action(Action.Delete)));
            save(ruleSet("delete folder", "crate", null, action(Action.DeleteContaining)));
            // With ReplaceExtensions the new name replaces the extension as well, so d.txt becomes
            // d.md.
            RuleSet replace = ruleSet("replace extension", "notes", null, action(Action.Rename, "d.md"));
            replace.ReplaceExtensions = true;
            save(replace);
            // Only the containing folder is renamed, not its parent of the same name.
            save(ruleSet("rename folder", "photos\\photos", null, new DestinationRule { Action = Action.RenameContaining, Destination = "pics" }));

            run(false);

            Assert.True(File.Exists(original));
            Assert.Equal(new[] { "renamed.txt" }, names("out"));
            Assert.Empty(names("bin"));
            // DeleteContaining removes the folder crate along with its file.
            Assert.False(Directory.Exists(root + "\\crate"));
            Assert.Equal(new[] { "d.md" }, names("notes"));
            Assert.Equal(new[] { "e.txt" }, names("photos\\pics"));
            // FileCount counts files, not actions: five files, though a.txt had two actions.
            Assert.Equal(5, Sort.FileCount);
            Assert.Equal(0, Sort.ErrorCount);
        }

        [Fact]
        public void EmptyAndHiddenFilesAreIgnoredWhenTheRuleSetSaysSo()
        {
            file("in\\empty.txt", 0);
            file("in\\.hidden.txt");
            file("in\\plain.txt");
            RuleSet set = ruleSet("ignore", "in", null, action(Action.Move, "out"));
            // An empty file and one whose name starts with a dot are both skipped.
            set.IgnoreZeroKbFiles = true;
            set.IgnoreHiddenFiles = true;
            save(set);

            run(false);

            Assert.Equal(new[] { "plain.txt" }, names("out"));
        }

        [Fact]
        public void ExcludedFoldersAndDisabledRuleSetsAreLeftAlone()
        {
            file("in\\a.txt");
            file("in\\sub\\b.txt");
            file("in\\skip\\c.txt");
            RuleSet set = ruleSet("all", "in", null, action(Action.Copy, "out"));
            set.FolderRules[0].SubDirectory = true;
            save(set);
            RuleSet off = ruleSet("off", "in", null, action(Action.Copy, "off"));
            off.Enabled = false;
            save(off);
            // Excluded paths match without regard to case, so SKIP drops in\skip, while
            // SubDirectory lets in\sub\b.txt through.
            wnd.Settings.ExcludedPaths.Add("SKIP");

            run(false);

            Assert.Equal(new[] { "a.txt", "b.txt" }, names("out"));
            // A disabled rule set copies nothing.
            Assert.Empty(names("off"));
        }

        [Fact]
        public void EmptyFoldersAreDeletedBeforeTheSort()
        {
            file("in\\full\\a.txt");
            Directory.CreateDirectory(root + "\\in\\empty");
            RuleSet set = ruleSet("tidy", "in", null, action(Action.Copy, "out"));
            set.DeleteEmptyFolders = true;
            save(set);

            run(false);

            Assert.False(Directory.Exists(root + "\\in\\empty"));
            Assert.True(File.Exists(root + "\\in\\full\\a.txt"));

            // With sub-folders, nested empty folders go too, but not those in an excluded path.
            Directory.CreateDirectory(root + "\\in\\full\\nested");
            Directory.CreateDirectory(root + "\\in\\skip");
            wnd.Settings.ExcludedPaths.Add("SKIP");
            set.FolderRules[0].SubDirectory = true;
            save(set);
            run(false);

            Assert.False(Directory.Exists(root + "\\in\\full\\nested"));
            Assert.True(Directory.Exists(root + "\\in\\skip"));
        }

        [Fact]
        public void ExistingFilesAreKeptUnlessTheRuleSetOverwrites()
        {
            file("in\\a.txt", 3);
            string existing = file("out\\a.txt", 1);
            RuleSet set = ruleSet("copy", "in", null, action(Action.Copy, "out"));
            save(set);

            run(false);

            // out\a.txt exists and overwriting is off, so the copy counts one error and leaves the
            // 1-byte file.
            Assert.Equal(1, Sort.ErrorCount);
            Assert.Equal(1, new FileInfo(existing).Length);
            Assert.Contains(JsonHelper.LoadLog(Assert.Single(logs())), line => line.Contains(":Error:"));

            // Errors are counted with logging off too.
            wnd.Settings.DisableLogging = true;
            run(false);
            // Still 1, not 2: the count restarts with each run.
            Assert.Equal(1, Sort.ErrorCount);

            set.OverwriteExistingFiles = true;
            save(set);
            run(false);

            Assert.Equal(0, Sort.ErrorCount);
            // With OverwriteExistingFiles the 3-byte source replaces it and no error is counted.
            Assert.Equal(3, new FileInfo(existing).Length);
        }
    }
}
