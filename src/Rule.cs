/*
 * Plain data types for sorting rules, serialized to and from JSON by JsonHelper: each RuleSet is
 * stored in its own .rule file, and a FolderRules object in a .folder file.
 */
using Quartz;
using System;
using System.Collections.Generic;

namespace DragonflyFileSorter
{
    /// <summary>
    /// One named rule set with its conditions, source folders, destinations and option flags.
    /// RuleName also names its file, so a rename is handled by SaveRuleSet's originalFileName
    /// logic.
    /// </summary>
    public class RuleSet
    {
        public string RuleName { get; set; }

        /// <summary>
        /// The lists start empty rather than null, so a new set can be filled without null checks.
        /// </summary>
        List<Rule> rules = new List<Rule>();
        public List<Rule> Rules
        {
            get { return rules; }
            set { rules = value; }
        }

        List<FolderRule> folderRules = new List<FolderRule>();
        public List<FolderRule> FolderRules
        {
            get { return folderRules; }
            set { folderRules = value; }
        }

        List<DestinationRule> destinationRules = new List<DestinationRule>();
        public List<DestinationRule> DestinationRules { 
            get { return destinationRules; }
            set { destinationRules = value; }
        }

        public bool Enabled { get; set; }
        public bool OverwriteExistingFiles { get; set; }
        public bool ReplaceExtensions { get; set; }
        public bool DeleteEmptyFolders { get; set; }
        public bool IgnoreZeroKbFiles { get; set; }
        public bool IgnoreHiddenFiles { get; set; }
        public bool IgnoreSystemFiles { get; set; }
        /// <summary>
        /// Stored in the .rule file along with the rest of the set.
        /// </summary>
        public long RuleIncrement { get; set; }
    }

    public class FolderRule
    {
        public string Folder { get; set; }
        public bool Enabled { get; set; }
        public bool SubDirectory { get; set; }
    }

    public class Rule
    {
        public Operation Operation { get; set; }
        public Condition Condtion { get; set; }
        public string Property { get; set; }
        /// <summary>
        /// Nullable and null by default, so a rule without an option serializes it as null.
        /// </summary>
        public PropertyOptions? PropertyOption { get; set; } = null;
        public bool Enabled { get; set; }
    }

    public class DestinationRule
    {
        public Action Action { get; set; }
        public string Destination { get; set; }
    }

    /// <summary>
    /// Wrapper that JsonHelper.GetAllRules fills with each rule set that loads.
    /// </summary>
    public class RuleSets
    {
        List<RuleSet> ruleSet = new List<RuleSet>();
        public List<RuleSet> RuleSet
        {
            get { return ruleSet; }
            set { ruleSet = value; }
        }
    }

    /// <summary>
    /// Root object of a .folder file. Unlike the other lists, FolderRule has no initializer and
    /// stays null until set or read from JSON.
    /// </summary>
    public class FolderRules
    {
        public List<FolderRule> FolderRule { get; set; }
    }
}
