/*
 * Declares the fixed choice lists for file-sorting rules: the actions a rule can take, the
 * conditions and file properties it tests, size units, and the @-prefixed tokens that can appear
 * in destination text. Each member carries a Description attribute holding human-readable text,
 * and token members also carry a StringValue attribute holding the literal token text. The
 * predefined templates are built only from tokens declared in AdvancedFunctions, so renaming a
 * token string means updating the templates that contain it.
 */
using System.ComponentModel;

namespace DragonflyFileSorter
{
    /// <summary>
    /// Actions that apply to a matched file; the underlying values run from Copy = 0 to
    /// RenameContaining = 8 in declaration order, so inserting a member renumbers the ones after
    /// it.
    /// </summary>
    public enum Action
    {
        [Description("Copy To")] Copy,
        [Description("Move To")] Move,
        [Description("Rename To")] Rename,
        [Description("Delete")] Delete,
        [Description("Recycle Bin")] Recycle,
        /// <summary>
        /// The Containing variants name the folder that holds the file, not the file itself, as
        /// their Description text states.
        /// </summary>
        [Description("Copy Containing Folder")] CopyContaining,
        [Description("Move Containing Folder")] MoveContaining,
        [Description("Delete Containing Folder")] DeleteContaining,
        [Description("Rename Containing Folder")] RenameContaining,
    }

    /// <summary>
    /// Tokens that destination or rename text can contain; the StringValue is the literal text,
    /// each starting with "@", and the Description is the label for it.
    /// </summary>
    public enum AdvancedFunctions
    {
        [StringValue("@Today")]
        [Description("Today's Date")]
        Today,
        [StringValue("@Yesterday")]
        [Description("Yesterday's Date")]
        Yesterday,
        [StringValue("@Tomorrow")]
        [Description("Tomorrow's Date")]
        Tomorrow,
        [Description("Day of the Month")]
        [StringValue("@Day")]
        Day,
        [Description("Month of the Year")]
        [StringValue("@Month")]
        Month,
        [Description("Current Year")]
        [StringValue("@Year")]
        Year,
        [Description("Current Time")]
        [StringValue("@Time")]
        Time,
        [Description("File Extension")]
        [StringValue("@FileExtension")]
        FileExtension,
        [StringValue("@FileName")]
        [Description("File Name")]
        FileName,
        /// <summary>
        /// The "(N)" in this token and the two Position tokens further down is literal text in the
        /// StringValue, standing where a position number goes.
        /// </summary>
        [Description("Character at Position (N)")]
        [StringValue("@Position(N)")]
        N,
        [Description("File's Folder Path")]
        [StringValue("@FolderPath")]
        FolderPath,
        [Description("File's Folder Name")]
        [StringValue("@FolderName")]
        FolderName,
        [Description("Number of Files in Folder")]
        [StringValue("@FileCount")]
        FileCount,
        [StringValue("@mp3Artist")]
        [Description("Mp3 Artist")]
        mp3Artist,
        [Description("Mp3 Album")]
        [StringValue("@mp3Album")]
        mp3Album,
        [Description("Mp3 Title")]
        [StringValue("@mp3Title")]
        mp3Title,
        [StringValue("@mp3Track")]
        [Description("Mp3 Track Number")]
        mp3Track,
        [Description("Mp3 Duration")]
        [StringValue("@mp3Duration")]
        mp3Length,
        [StringValue("@CreatedDate")]
        [Description("File's Date Created")]
        DateCreated,
        [StringValue("@CreatedDay")]
        [Description("File's Day of the Month Created")]
        DayCreated,
        [StringValue("@CreatedMonth")]
        [Description("File's Month of the Year Created")]
        MonthCreated,
        [Description("File's Year Created")]
        [StringValue("@CreatedYear")]
        YearCreated,
        [StringValue("@ModifiedDate")]
        [Description("File's Date Modified")]
        DateModified,
        [StringValue("@ModifiedDay")]
        [Description("File's Dayof the Month Modified")]
        DayModified,
        [StringValue("@ModifiedMonth")]
        [Description("File's Month of the Year Modified")]
        MonthModified,
        [Description("File's Year Modified")]
        [StringValue("@ModifiedYear")]
        YearModified,
        /// <summary>
        /// GlobalIncrement and RuleIncrement differ by scope as their descriptions say: one number
        /// shared across rules versus one per rule.
        /// </summary>
        [StringValue("@GlobalIncrement")]
        [Description("Global Incrementing Number")]
        GlobalIncrement,
        [Description("Rule specific Incrementing Number")]
        [StringValue("@RuleIncrement")]
        RuleIncrement,
        /// <summary>
        /// MinusN, LessThanN and GreaterThanN vary only the symbol inside the parentheses, "-",
        /// "&lt;" or "&gt;", before N.
        /// </summary>
        [Description("Character At Position From End (N)")]
        [StringValue("@Position(-N)")]
        MinusN,
        [StringValue("@Position(<N)")]
        [Description("All Characters Less Than This Position (N)")]
        LessThanN,
        [Description("All Characters Greater Than This Position (N)")]
        [StringValue("@Position(>N)")]
        GreaterThanN,
        [Description("Any DateTime found in the File Name")]
        [StringValue("@FindDateTime")]
        FindDateTime,
    }

    /// <summary>
    /// Comparison operators for a rule test; the first six are ordering or equality tests, the rest
    /// are text tests, each followed by its negated form.
    /// </summary>
    public enum Condition
    {
        [Description("Greater Than")] GreaterThan,
        [Description("Less Than")] LessThan,
        [Description("Equal To")] EqualTo,
        [Description("Greater Than Or Equal To")] GreaterOrEqualTo,
        [Description("Less Than Or Equal To")] LessThanOrEqualTo,
        [Description("Is Not Equal To")] NotEqualTo,
        [Description("Matches")] Matches,
        [Description("Does Not Match")] NotMatches,
        [Description("Contains")] Contains,
        [Description("Does Not Contain")] NotContains,
        [Description("Regex Matches")] RegexMatch,
        [Description("Regex Does Not Match")] NotRegexMatch,
        [Description("Matches One Of")] MatchesOneOf,
        [Description("Does Not Match One Of")] NotMatchOneOf,
    }

    /// <summary>
    /// Kinds of rule-editor UI elements; these members carry no attributes, so they have no display
    /// text of their own.
    /// </summary>
    public enum ControlType
    {
        ConditionCombo,
        OperationCombo,
        PropertyText,
        RemoveItemButton,
        SourceFolderTextBox,
        ActionCombo,
        DestinationTextBox,
        RemoveFolderButton,
        RemoveDestinationButton,
        SourceBrowseButton,
        DestinationBrowseButton,
        SubFolderCheckbox,
        PropertyOptionsCombo,
        AdvancedDestinationButton,
    }

    /// <summary>
    /// File properties a condition can test; Mp3Length's description gives its unit as seconds.
    /// </summary>
    public enum Operation
    {
        [Description("File Name")] FileName,
        [Description("File Size")] FileSize,
        [Description("File Extension")] FileExtension,
        [Description("Date Created")] DateCreated,
        [Description("Date Modified")] DateModified,
        [Description("Mp3 Title")] Mp3Title,
        [Description("Mp3 Artist")] Mp3Artist,
        [Description("Mp3 Album")] Mp3Album,
        [Description("Mp3 Length (Seconds)")] Mp3Length,
        [Description("Mp3 Track Number")] Mp3Track,
    }

    /// <summary>
    /// Ready-made templates whose StringValue combines tokens from AdvancedFunctions.
    /// </summary>
    public enum PredefinedAdvancedFunctions
    {
        [StringValue("@Today @FileName@FileExtension")]
        [Description("File with date appended to the Start")]
        TodayFileExtension,
        [StringValue("@mp3Title")]
        [Description("Rename file to mp3 Title")]
        RenameMp3Title,
        [StringValue("@FolderPath\\@mp3Artist\\@mp3Album")]
        [Description("Move file to their mp3 Arist/Album folder")]
        MoveMp3Artist,
        [Description("Move file to daily backup folder")]
        [StringValue("@Today Backup")]
        DailyBackupFolder,
    }

    /// <summary>
    /// Size units in ascending order, b = 0 through tb = 4; the Description holds the upper-case
    /// label for each.
    /// </summary>
    public enum PropertyOptions
    {
        [Description("B")] b,
        [Description("KB")] kb,
        [Description("MB")] mb,
        [Description("GB")] gb,
        [Description("TB")] tb,
    }
}
