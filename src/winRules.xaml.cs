using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using MahApps.Metro.Controls.Dialogs;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace DragonflyFileSorter
{
    /// <summary>
    /// Interaction logic for winRules.xaml
    /// </summary>
    public partial class winRules : Page
    {
        /// <summary>
        /// Object that stores all the main Controls for each configurable condition in the rules display
        /// </summary>
        private List<ComboBox> OperationCombosList = new List<ComboBox>();
        /// <summary>
        /// These five lists are parallel: index i in each holds a control of the i-th condition
        /// row. Handlers find a row by locating the sender in one list and reading the rest at that
        /// index. Rows must therefore be added to and removed from all five together.
        /// </summary>
        private List<ComboBox> ConditionCombosList = new List<ComboBox>();
        private List<TextBox> PropertyTextBoxList = new List<TextBox>();
        private List<ComboBox> PropertyOptionsComboList = new List<ComboBox>();
        private List<Button> RemoveItemButtonList = new List<Button>();
        /// <summary>
        /// Object that stores all the main controls for each configurable destination in the rules display
        /// </summary>
        private List<TextBox> DestinationTextBoxList = new List<TextBox>();
        /// <summary>
        /// Parallel lists for action rows, kept aligned by index in the same way as the condition
        /// lists.
        /// </summary>
        private List<Button> DestinationBrowseButtonList = new List<Button>();
        private List<Button> RemoveDestinationButtonList = new List<Button>();
        private List<ComboBox> ActionCombosList = new List<ComboBox>();
        private List<Button> AdvancedDestinationButtonList = new List<Button>();
        /// <summary>
        /// Object that stores all the main controls for each configurable Source Folder in the rules display
        /// </summary>
        private List<TextBox> SourceFolderTextBoxList = new List<TextBox>();
        /// <summary>
        /// Parallel lists for source folder rows. SourceFolderTextBoxList, SubFolderCheckBoxList,
        /// SourceBrowseButtonList and RemoveFolderButtonList share indices.
        /// </summary>
        private List<CheckBox> SubFolderCheckBoxList = new List<CheckBox>();
        private List<Button> SourceBrowseButtonList = new List<Button>();
        private List<Button> RemoveFolderButtonList = new List<Button>();
        private List<ComboBox> IncludeFolderComboList = new List<ComboBox>();

        private MainWindow wnd;
        /// <summary>
        /// The property box the calendar writes into, set when a date box gains focus.
        /// </summary>
        private TextBox dateTextBox;
        /// <summary>
        /// Object to store the original filename so it can be overwritten if the user changes the name of the rule
        /// </summary>
        private string originalFileName;

        /// <summary>
        /// Builds one row of controls per saved condition, folder and action, selects the stored
        /// values, then copies the rule's flags into the main window's settings toggles. A null
        /// ruleset starts an empty rule with default settings. wnd must be non-null, since its
        /// controls are written straight away.
        /// </summary>
        public winRules(RuleSet ruleset, MainWindow _wnd)
        {
            InitializeComponent();
            this.wnd = _wnd;
            //Set the page title to New Rule, this may be changed if the user is editing an existing rule
            wnd.PageTitle.Text = "New Rule";
            // Both header texts are restored to the rule list's values by ShowDialog after a save.
            wnd.SettingsButtonText.Text = "Rule Settings";

            /// Bind to ruleset if applicable
            if (ruleset != null)
            {
                wnd.PageTitle.Text = "Edit Rule";
                RuleNameTextBox.Text = ruleset.RuleName;
                originalFileName = ruleset.RuleName;
                if (ruleset.Rules.Count > 0)
                {
                    for (int i = 0; i < ruleset.Rules.Count; i++)
                    {
                        // Condition rows start at index 1 because row 0 of the conditions canvas
                        // holds the heading and the + button. Folder and action rows pass i, and
                        // createControl adds their offset itself.
                        ComboBox ConditionCombo = (ComboBox)createControl(i + 1, ControlType.ConditionCombo);
                        ComboBox OperationCombo = (ComboBox)createControl(i + 1, ControlType.OperationCombo);
                        TextBox PropertyText = (TextBox)createControl(i + 1, ControlType.PropertyText);
                        ComboBox PropertyOptionsCombo = (ComboBox)createControl(i + 1, ControlType.PropertyOptionsCombo);
                        Button RemoveItemButton = (Button)createControl(i + 1, ControlType.RemoveItemButton);

                        // Order matters here. Setting the operation raises
                        // operationCombo_SelectedIndexChanged, which finds this row's siblings
                        // through the parallel lists. It then clears and refills the condition
                        // combo and, for FileSize, refills the unit combo and selects mb. So all
                        // five controls must already exist, and the condition and unit must be
                        // selected after this line or they are wiped.
                        OperationCombo.SelectedItem = EnumHelper.GetEnumKeyValuePair(ruleset.Rules[i].Operation);
                        // The pair is matched against the combo's items by value, since
                        // KeyValuePair is a struct whose Equals compares key and value, so a
                        // freshly built pair selects the existing entry. If the stored condition
                        // is not in the list the operation just loaded, nothing is selected.
                        ConditionCombo.SelectedItem = EnumHelper.GetEnumKeyValuePair(ruleset.Rules[i].Condtion);

                        // If there is a Property Option associated with this rule, then select it from the dropdown
                        if (ruleset.Rules[i].PropertyOption != null)
                        {
                            PropertyOptionsCombo.SelectedItem = EnumHelper.GetEnumKeyValuePair(ruleset.Rules[i].PropertyOption);
                        }

                        if (ruleset.Rules[i].Operation == Operation.FileSize)
                        {
                            if (ruleset.Rules[i].PropertyOption != null) // Shouldn't ever be null here, as fileSize operation is always accompied by PropertyOption
                            {
                                // Stored sizes are bytes and are shown in the saved unit with
                                // integer division, e.g. 1572864 bytes under mb shows as 1. The
                                // stored text must parse as Int64 or this throws.
                                PropertyText.Text = unconvertFileSize(Int64.Parse(ruleset.Rules[i].Property), ruleset.Rules[i].PropertyOption);
                            }
                            else
                            {
                                PropertyText.Text = ruleset.Rules[i].Property;
                            }
                        }
                        else
                        {
                            PropertyText.Text = ruleset.Rules[i].Property;
                        }

                        RuleNameTextBox.Text = ruleset.RuleName;

                        //Resize Grid so rules can display correctly
                        if (i > 3)
                        {
                            // The conditions grid is 160 high, enough for rows at tops 30 to 120.
                            // From the fifth row (i = 4, top 150) each row adds 30 to the grid,
                            // pushes the actions grid down and lengthens the scroll canvas so the
                            // ScrollViewer can reach it.
                            conditionsGrid.Height = conditionsGrid.Height + 30;
                            Canvas.SetTop(destinationsGrid, Canvas.GetTop(destinationsGrid) + 30);
                            scrollCanvas.Height = scrollCanvas.Height + 30;
                        }
                    }
                }


                if (ruleset.FolderRules.Count > 0)
                {
                    for (int i = 0; i < ruleset.FolderRules.Count; i++)
                    {
                        TextBox folderPathText = (TextBox)createControl(i, ControlType.SourceFolderTextBox);
                        Button RemoveFolderButton = (Button)createControl(i, ControlType.RemoveFolderButton);
                        Button BrowseFolderButton = (Button)createControl(i, ControlType.SourceBrowseButton);
                        CheckBox SubFolderCheck = (CheckBox)createControl(i, ControlType.SubFolderCheckbox);

                        SubFolderCheck.IsChecked = ruleset.FolderRules[i].SubDirectory;

                        folderPathText.Text = ruleset.FolderRules[i].Folder;

                        //Resize the grid so controls load correctly
                        if (i > 1)
                        {
                            // The folder grid is 110 high and holds rows at tops 30 and 60. From
                            // the third row (i = 2, top 90) each row grows it by 30 and shifts
                            // both grids below it.
                            folderGrid.Height = folderGrid.Height + 30;
                            Canvas.SetTop(conditionsGrid, Canvas.GetTop(conditionsGrid) + 30);
                            Canvas.SetTop(destinationsGrid, Canvas.GetTop(destinationsGrid) + 30);
                            scrollCanvas.Height = scrollCanvas.Height + 30;
                        }
                    }
                }

                if (ruleset.DestinationRules.Count > 0)
                {
                    for (int i = 0; i < ruleset.DestinationRules.Count; i++)
                    {
                        ComboBox ActionCombo = (ComboBox)createControl(i, ControlType.ActionCombo);
                        TextBox destinationPathText = (TextBox)createControl(i, ControlType.DestinationTextBox);
                        Button RemoveDestinationButton = (Button)createControl(i, ControlType.RemoveDestinationButton);
                        Button BrowseDestinationButton = (Button)createControl(i, ControlType.DestinationBrowseButton);
                        Button AdvancedDestinationButton = (Button)createControl(i, ControlType.AdvancedDestinationButton);

                        ActionCombo.SelectedItem = EnumHelper.GetEnumKeyValuePair(ruleset.DestinationRules[i].Action);
                        destinationPathText.Text = ruleset.DestinationRules[i].Destination;

                        // Resize Grid correctly
                        if (i > 1)
                        {
                            // The actions grid is 90 high and holds rows at tops 22 and 52; from
                            // the third row it grows by 30. Nothing sits below it, so only the
                            // scroll canvas grows as well.
                            destinationsGrid.Height = destinationsGrid.Height + 30;
                            scrollCanvas.Height = scrollCanvas.Height + 30;
                        }
                    }
                }

                //update the checkboxes first
                wnd.OverwriteFilesToggle.IsChecked = ruleset.OverwriteExistingFiles;
                wnd.OverwriteFileExtension.IsChecked = ruleset.ReplaceExtensions;
                wnd.DeleteEmptyFolders.IsChecked = ruleset.DeleteEmptyFolders;
                wnd.IgnoreZeroKB.IsChecked = ruleset.IgnoreZeroKbFiles;
                wnd.IgnoreHiddenFiles.IsChecked = ruleset.IgnoreHiddenFiles;
                wnd.IgnoreSystemFiles.IsChecked = ruleset.IgnoreSystemFiles;
                wnd.RuleIncrement.Value = ruleset.RuleIncrement;
            }
            else
            {
                //set the default settings for a new rule
                wnd.OverwriteFilesToggle.IsChecked = false;
                wnd.OverwriteFileExtension.IsChecked = false;
                wnd.DeleteEmptyFolders.IsChecked = false;
                // New rules skip zero-byte, hidden and system files by default.
                wnd.IgnoreZeroKB.IsChecked = true;
                wnd.IgnoreHiddenFiles.IsChecked = true;
                wnd.IgnoreSystemFiles.IsChecked = true;
                wnd.RuleIncrement.Value = 0;
            }
            
        }

        /// <summary>
        /// Register this page with the main window once it has loaded and show the back button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            wnd.CurrentWindow = MainWindow.WindowPages.Rule;
            wnd.btnBack.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Method to create the UI elements required for a rule
        /// </summary>
        /// <param name="index">Reference number to store the controls besides eachother so they can be handled together later</param>
        /// <param name="controlType">Type of control to create</param>
        /// <returns></returns>
        private object createControl(int index, ControlType controlType)
        {
            // Each section places its rows by one formula. organiseControls,
            // organiseFolderControls and organiseDestinationControls repeat these formulas after a
            // removal, so both places must change together. Condition rows sit at 30 × index;
            // folder rows at 30 × index + 30, with browse 1 lower and the checkbox 3 lower to line
            // up; action rows at 30 × index + 22. A type not listed gives null.
            switch (controlType)
            {
                case ControlType.OperationCombo:
                    //Create an instance of the Combo and store a reference to the object
                    ComboBox OperationCombo = new ComboBox();
                    //Configure the correct position for this control
                    Canvas.SetTop(OperationCombo, (30 * index));
                    Canvas.SetLeft(OperationCombo, 25);
                    OperationCombo.Width = 165;

                    OperationCombo.SelectionChanged += new SelectionChangedEventHandler(operationCombo_SelectedIndexChanged);
                    //Populate the combo with Operations
                    addOperationsCombo(OperationCombo);
                    //add a reference of the newly created combo box to the stored list of combo boxes
                    OperationCombosList.Add(OperationCombo);
                    //add the newly created combo box to the canvas
                    canvas.Children.Add(OperationCombo);
                    return OperationCombo;

                //Repeat process for each new control created
                case ControlType.ConditionCombo:
                    ComboBox ConditionCombo = new ComboBox();
                    Canvas.SetTop(ConditionCombo, (30 * index));
                    Canvas.SetLeft(ConditionCombo, 200);
                    ConditionCombo.Width = 150;
                    ConditionCombo.SelectionChanged += new SelectionChangedEventHandler(conditionCombo_SelectedIndexChanged);
                    // Hidden until an operation is chosen; operationCombo_SelectedIndexChanged
                    // fills and shows it.
                    ConditionCombo.Visibility = System.Windows.Visibility.Hidden;
                    ConditionCombosList.Add(ConditionCombo);
                    canvas.Children.Add(ConditionCombo);
                    return ConditionCombo;

                case ControlType.PropertyText:
                    TextBox propertyText = new TextBox();
                    Canvas.SetTop(propertyText, (30 * index));
                    Canvas.SetLeft(propertyText, 360);
                    propertyText.Width = 200;
                    // Hidden until conditionCombo_SelectedIndexChanged shows it.
                    propertyText.Visibility = System.Windows.Visibility.Hidden;

                    propertyText.MouseEnter += new MouseEventHandler(textBox_MouseOver);
                    propertyText.GotFocus += new RoutedEventHandler(propertyText_GotFocus);
                    propertyText.LostFocus += new RoutedEventHandler(propertyText_LostFocus);
                    PropertyTextBoxList.Add(propertyText);
                    canvas.Children.Add(propertyText);
                    return propertyText;

                case ControlType.PropertyOptionsCombo:
                    ComboBox PropertyOptionsCombo = new ComboBox();
                    Canvas.SetTop(PropertyOptionsCombo, (30 * index));
                    Canvas.SetLeft(PropertyOptionsCombo, 530);
                    PropertyOptionsCombo.Width = 30;
                    // Made visible only for FileSize rows.
                    PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;

                    PropertyOptionsComboList.Add(PropertyOptionsCombo);
                    canvas.Children.Add(PropertyOptionsCombo);
                    return PropertyOptionsCombo;

                case ControlType.RemoveItemButton:
                    Button RemoveItemButton = new Button();
                    Canvas.SetTop(RemoveItemButton, (30 * index));
                    Canvas.SetLeft(RemoveItemButton, 570);
                    RemoveItemButton.Width = 40;
                    RemoveItemButton.Content = "X";

                    RemoveItemButton.Click += new RoutedEventHandler(removeItemButton_Click);
                    RemoveItemButtonList.Add(RemoveItemButton);
                    canvas.Children.Add(RemoveItemButton);
                    return RemoveItemButton;

                case ControlType.SourceFolderTextBox:
                    TextBox sourceFolderText = new System.Windows.Controls.TextBox();
                    Canvas.SetTop(sourceFolderText, (30 * index + 30));
                    Canvas.SetLeft(sourceFolderText, 98);
                    sourceFolderText.Width = 200;

                    sourceFolderText.MouseEnter += new MouseEventHandler(textBox_MouseOver);
                    SourceFolderTextBoxList.Add(sourceFolderText);
                    folderCanvas.Children.Add(sourceFolderText);
                    return sourceFolderText;

                case ControlType.SourceBrowseButton:
                    Button sourceBrowseButton = new System.Windows.Controls.Button();
                    Canvas.SetTop(sourceBrowseButton, (30 * index + 31));
                    Canvas.SetLeft(sourceBrowseButton, 296);
                    sourceBrowseButton.Width = 40;
                    sourceBrowseButton.Content = "...";

                    sourceBrowseButton.Click += new RoutedEventHandler(sourceBrowseButton_click);
                    SourceBrowseButtonList.Add(sourceBrowseButton);
                    folderCanvas.Children.Add(sourceBrowseButton);
                    return sourceBrowseButton;

                case ControlType.SubFolderCheckbox:
                    CheckBox subFolderCheckbox = new System.Windows.Controls.CheckBox();
                    Canvas.SetTop(subFolderCheckbox, (30 * index + 33));
                    Canvas.SetLeft(subFolderCheckbox, 345);
                    subFolderCheckbox.Content = "Include SubFolders";

                    SubFolderCheckBoxList.Add(subFolderCheckbox);
                    folderCanvas.Children.Add(subFolderCheckbox);
                    return subFolderCheckbox;

                case ControlType.RemoveFolderButton:
                    Button removeFolderButton = new System.Windows.Controls.Button();
                    Canvas.SetTop(removeFolderButton, (30 * index + 30));
                    Canvas.SetLeft(removeFolderButton, 480);
                    removeFolderButton.Width = 40;
                    removeFolderButton.Content = "X";

                    removeFolderButton.Click += new RoutedEventHandler(removeFolderButton_Click);
                    RemoveFolderButtonList.Add(removeFolderButton);
                    folderCanvas.Children.Add(removeFolderButton);
                    return removeFolderButton;

                case ControlType.ActionCombo:
                    ComboBox ActionCombo = new System.Windows.Controls.ComboBox();
                    Canvas.SetTop(ActionCombo, (30 * index + 22));
                    Canvas.SetLeft(ActionCombo, 62.5);
                    ActionCombo.Width = 175;

                    ActionCombo.SelectionChanged += new SelectionChangedEventHandler(actionCombo_SelectedIndexChanged);
                    ActionCombosList.Add(ActionCombo);
                    addActionsCombo(ActionCombo);
                    destinationCanvas.Children.Add(ActionCombo);
                    return ActionCombo;

                case ControlType.DestinationTextBox:
                    TextBox destinationTextBox = new System.Windows.Controls.TextBox();
                    Canvas.SetTop(destinationTextBox, (30 * index + 22));
                    Canvas.SetLeft(destinationTextBox, 247.5);
                    destinationTextBox.Width = 200;
                    // Hidden with its browse and "!" buttons until an action is picked;
                    // actionCombo_SelectedIndexChanged decides which appear.
                    destinationTextBox.Visibility = System.Windows.Visibility.Hidden;

                    destinationTextBox.MouseEnter += new MouseEventHandler(textBox_MouseOver);

                    DestinationTextBoxList.Add(destinationTextBox);
                    destinationCanvas.Children.Add(destinationTextBox);
                    return destinationTextBox;

                case ControlType.RemoveDestinationButton:
                    Button RemoveDestinationButton = new System.Windows.Controls.Button();
                    Canvas.SetTop(RemoveDestinationButton, (30 * index + 22));
                    Canvas.SetLeft(RemoveDestinationButton, 537.5);
                    RemoveDestinationButton.Width = 40;
                    RemoveDestinationButton.Content = "X";

                    RemoveDestinationButton.Click += new RoutedEventHandler(removeDestination_click);
                    RemoveDestinationButtonList.Add(RemoveDestinationButton);
                    destinationCanvas.Children.Add(RemoveDestinationButton);
                    return RemoveDestinationButton;

                case ControlType.DestinationBrowseButton:
                    Button destinationBrowseButton = new System.Windows.Controls.Button();
                    Canvas.SetTop(destinationBrowseButton, (30 * index + 22));
                    Canvas.SetLeft(destinationBrowseButton, 437.5);
                    destinationBrowseButton.Width = 40;
                    destinationBrowseButton.Height = 27;
                    destinationBrowseButton.Content = "...";
                    destinationBrowseButton.Visibility = System.Windows.Visibility.Hidden;
                    destinationBrowseButton.Click += new RoutedEventHandler(destinationBrowseButton_click);
                    DestinationBrowseButtonList.Add(destinationBrowseButton);
                    destinationCanvas.Children.Add(destinationBrowseButton);
                    return destinationBrowseButton;

                case ControlType.AdvancedDestinationButton:
                    Button advancedDestinationButton = new System.Windows.Controls.Button();
                    Canvas.SetTop(advancedDestinationButton, (30 * index + 22));
                    Canvas.SetLeft(advancedDestinationButton, 487.5);
                    advancedDestinationButton.Width = 40;
                    advancedDestinationButton.Height = 26;
                    advancedDestinationButton.Content = "!";
                    advancedDestinationButton.Visibility = System.Windows.Visibility.Hidden;

                    advancedDestinationButton.Click += new RoutedEventHandler(advancedDestinationButton_Click);
                    AdvancedDestinationButtonList.Add(advancedDestinationButton);
                    destinationCanvas.Children.Add(advancedDestinationButton);
                    return advancedDestinationButton;
            }

            return null;
        }


        /// <summary>
        /// When a property textbox gets focus for a date operation, show the calendar and preselect the date held in the textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void propertyText_GotFocus(object sender, RoutedEventArgs e)
        {
            //Find the controls index from inside the object
            TextBox textBox = (TextBox)sender;
            // Remembers which property box opened the calendar; calendar_SelectedDatesChanged and
            // the toggle handlers write into it. The calendar is only made visible from here, so
            // dateTextBox is set before those handlers act on it.
            int index = PropertyTextBoxList.FindIndex(x => x == textBox);

            dateTextBox = textBox;
            //store a handle to the other objects so we can prepopulate them with the dropdowns
            ComboBox operationCombo = OperationCombosList[index];
            KeyValuePair<string, string> keyValuePair = (KeyValuePair<string, string>)operationCombo.SelectedItem;
            Operation operation = (Operation)Enum.Parse(typeof(Operation), keyValuePair.Key);

            if (operation == Operation.DateCreated || operation == Operation.DateModified)
            {
                CalendarCanvas.Visibility = System.Windows.Visibility.Visible;

                if (dateTextBox.Text != string.Empty)
                {
                    var selectedDate = new DateTime(1000, 1, 1);

                    if (dateTextBox.Text.ToLower().Contains(" days ago"))
                    {
                        // Relative text such as "10 Days ago" is lower-cased, stripped to "10" and
                        // turned into a date ten days before now.
                        var subtract = new TimeSpan(Convert.ToInt32(dateTextBox.Text.ToLower().Replace(" days ago", "")), 0, 0, 0);
                        // Setting SelectedDate raises calendar_SelectedDatesChanged when the date
                        // changes, which rewrites the text in the form of the toggle's current
                        // state. Setting the toggle next raises its own handler when it changes
                        // and rewrites the text in the chosen form.
                        calendar.SelectedDate = DateTime.Now.Subtract(subtract);
                        relativeCalendarToggle.IsChecked = true;
                    }
                    else
                    {
                        // TryParse overwrites selectedDate either way; text that is not a date
                        // gives DateTime.MinValue.
                        DateTime.TryParse(dateTextBox.Text, out selectedDate);
                        calendar.SelectedDate = selectedDate;
                        relativeCalendarToggle.IsChecked = false;
                    }

                }

            }
        }

        private void propertyText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus leaves the box when the user clicks into the calendar, so the calendar stays
            // open while the pointer is over it. CalendarCanvas_MouseLeave hides it once the
            // pointer leaves.
            if (!CalendarCanvas.IsMouseDirectlyOver && !CalendarCanvas.IsMouseOver)
            {
                CalendarCanvas.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void advancedDestinationButton_Click(object sender, RoutedEventArgs e)
        {
            //Find the controls index from inside the object
            Button button = (Button)sender;
            int index = AdvancedDestinationButtonList.FindIndex(x => x == button);

            // The dialog receives this row's destination text box itself, and ShowDialog blocks
            // until it closes.
            winAdvancedDestinations advDest = new winAdvancedDestinations(DestinationTextBoxList[index], wnd);
            advDest.ShowDialog();


        }


        /// <summary>
        /// Actions to take when the select box is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void actionCombo_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            //Load Handles to the combo and relevant sibling controls
            ComboBox combo = (ComboBox)sender;
            KeyValuePair<string, string> keyValuePair = (KeyValuePair<string, string>)combo.SelectedItem;
            Action action = (Action)Enum.Parse(typeof(Action), keyValuePair.Key);

            // The row is found by the combo's position in ActionCombosList; the other action lists
            // hold the same row at the same index.
            TextBox destinationText = DestinationTextBoxList[ActionCombosList.FindIndex(x => x == combo)];
            Button browseButton = DestinationBrowseButtonList[ActionCombosList.FindIndex(x => x == combo)];
            Button advancedButton = AdvancedDestinationButtonList[ActionCombosList.FindIndex(x => x == combo)];


            //set the visibility of the other controls based on what has been selected
            switch (action)
            {
                case Action.Copy:
                    // Width 192 ends the box at 439.5, where the browse button begins at 437.5.
                    // Rename hides the browse button and widens to 230, reaching 477.5, just
                    // before the "!" button at 487.5.
                    destinationText.Width = 192;
                    destinationText.Visibility = System.Windows.Visibility.Visible;
                    browseButton.Visibility = System.Windows.Visibility.Visible;
                    advancedButton.Visibility = System.Windows.Visibility.Visible;
                    break;
                case Action.Move:
                    destinationText.Width = 192;
                    destinationText.Visibility = System.Windows.Visibility.Visible;
                    browseButton.Visibility = System.Windows.Visibility.Visible;
                    advancedButton.Visibility = System.Windows.Visibility.Visible;
                    break;
                case Action.Rename:
                    destinationText.Width = 230;
                    destinationText.Visibility = System.Windows.Visibility.Visible;
                    browseButton.Visibility = System.Windows.Visibility.Hidden;
                    advancedButton.Visibility = System.Windows.Visibility.Visible;

                    break;
                case Action.Delete:
                    // Delete and Recycle take no destination, so the box, browse and "!" buttons
                    // are hidden; btnSave_Click then ignores the box for these actions.
                    destinationText.Visibility = System.Windows.Visibility.Hidden;
                    browseButton.Visibility = System.Windows.Visibility.Hidden;
                    advancedButton.Visibility = System.Windows.Visibility.Hidden;

                    break;
                case Action.Recycle:
                    destinationText.Visibility = System.Windows.Visibility.Hidden;
                    browseButton.Visibility = System.Windows.Visibility.Hidden;
                    advancedButton.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Action.CopyContaining:
                    destinationText.Width = 192;
                    destinationText.Visibility = System.Windows.Visibility.Visible;
                    browseButton.Visibility = System.Windows.Visibility.Visible;
                    advancedButton.Visibility = System.Windows.Visibility.Visible;
                    break;
                case Action.MoveContaining:
                    destinationText.Width = 192;
                    destinationText.Visibility = System.Windows.Visibility.Visible;
                    browseButton.Visibility = System.Windows.Visibility.Visible;
                    advancedButton.Visibility = System.Windows.Visibility.Visible;
                    break;
                case Action.RenameContaining:
                    destinationText.Width = 230;
                    destinationText.Visibility = System.Windows.Visibility.Visible;
                    browseButton.Visibility = System.Windows.Visibility.Hidden;
                    advancedButton.Visibility = System.Windows.Visibility.Visible;

                    break;
                case Action.DeleteContaining:
                    destinationText.Visibility = System.Windows.Visibility.Hidden;
                    browseButton.Visibility = System.Windows.Visibility.Hidden;
                    advancedButton.Visibility = System.Windows.Visibility.Hidden;

                    break;
            }
        }

        /// <summary>
        /// Set the browse button to open the folder dialog chooser and write the chosen folder line on the textbox when clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sourceBrowseButton_click(object sender, RoutedEventArgs e)
        {
            //Find the controls index from inside the object
            Button button = (Button)sender;
            int index = SourceBrowseButtonList.FindIndex(x => x == button);

            FolderBrowserDialog fbd = new FolderBrowserDialog();
            DialogResult result = fbd.ShowDialog();

            if (result == DialogResult.OK)
            {
                SourceFolderTextBoxList[index].Text = fbd.SelectedPath;
            }
        }


        /// <summary>
        /// Set the browse button to open the folder dialog chooser and write the chosen folder line on the textbox when clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void destinationBrowseButton_click(object sender, RoutedEventArgs e)
        {
            //Find the controls index from inside the object
            Button button = (Button)sender;
            int index = DestinationBrowseButtonList.FindIndex(x => x == button);

            FolderBrowserDialog fbd = new FolderBrowserDialog();
            DialogResult result = fbd.ShowDialog();

            if (result == DialogResult.OK)
            {
                DestinationTextBoxList[index].Text = fbd.SelectedPath;
            }
        }

        private void removeDestination_click(object sender, RoutedEventArgs e)
        {
            //Find the controls index from inside the object
            Button button = (Button)sender;
            // Removes the row from the canvas and from every parallel list at the same index,
            // keeping the remaining rows aligned; organiseDestinationControls then closes the gap.
            int index = RemoveDestinationButtonList.FindIndex(x => x == button);

            //Remove Controls from canvas and lists
            destinationCanvas.Children.Remove(DestinationTextBoxList[index]);
            DestinationTextBoxList.RemoveAt(index);
            destinationCanvas.Children.Remove(RemoveDestinationButtonList[index]);
            RemoveDestinationButtonList.RemoveAt(index);
            destinationCanvas.Children.Remove(ActionCombosList[index]);
            ActionCombosList.RemoveAt(index);
            destinationCanvas.Children.Remove(DestinationBrowseButtonList[index]);
            DestinationBrowseButtonList.RemoveAt(index);
            destinationCanvas.Children.Remove(AdvancedDestinationButtonList[index]);
            AdvancedDestinationButtonList.RemoveAt(index);
            //If there were more than 2 elements before the removal, shrink the grid back by one row
            if (DestinationTextBoxList.Count > 1)
            {
                // Mirrors the growth in btnAddDestination_click. Each row beyond the second gives
                // back 30, so with two or fewer rows left the grid is back to its XAML height of
                // 90.
                destinationsGrid.Height = destinationsGrid.Height - 30;
                scrollCanvas.Height = scrollCanvas.Height - 30;
            }

            //Redraw the controls on the canvas to their neew positions
            organiseDestinationControls();
        }

        private void removeFolderButton_Click(object sender, RoutedEventArgs e)
        {
            //Find the controls index from inside the object
            Button button = (Button)sender;
            int index = RemoveFolderButtonList.FindIndex(x => x == button);

            //Remove Controls from canvas and lists
            folderCanvas.Children.Remove(SourceFolderTextBoxList[index]);
            SourceFolderTextBoxList.RemoveAt(index);
            folderCanvas.Children.Remove(RemoveFolderButtonList[index]);
            RemoveFolderButtonList.RemoveAt(index);
            folderCanvas.Children.Remove(SourceBrowseButtonList[index]);
            SourceBrowseButtonList.RemoveAt(index);
            folderCanvas.Children.Remove(SubFolderCheckBoxList[index]);
            SubFolderCheckBoxList.RemoveAt(index);

            //If there were more than 2 elements before the removal, shrink the grid back by one row
            if (SourceFolderTextBoxList.Count > 1)
            {
                // The conditions and actions grids sit below the folder grid, so they move up with
                // it.
                folderGrid.Height = folderGrid.Height - 30;
                Canvas.SetTop(conditionsGrid, Canvas.GetTop(conditionsGrid) - 30);
                Canvas.SetTop(destinationsGrid, Canvas.GetTop(destinationsGrid) - 30);
                scrollCanvas.Height = scrollCanvas.Height - 30;
            }



            //Redraw the controls on the canvas to their neew positions
            organiseFolderControls();
        }

        /// <summary>
        /// Remove all stored objects associated with this Rule, the re-draw the controls associated with the other rules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeItemButton_Click(object sender, EventArgs e)
        {
            //Find the controls index from inside the object
            Button button = (Button)sender;
            int index = RemoveItemButtonList.FindIndex(x => x == button);

            //Remove Controls from canvas and lists
            canvas.Children.Remove(PropertyTextBoxList[index]);
            PropertyTextBoxList.RemoveAt(index);
            canvas.Children.Remove(ConditionCombosList[index]);
            ConditionCombosList.RemoveAt(index);
            canvas.Children.Remove(OperationCombosList[index]);
            OperationCombosList.RemoveAt(index);
            canvas.Children.Remove(PropertyOptionsComboList[index]);
            PropertyOptionsComboList.RemoveAt(index);
            canvas.Children.Remove(RemoveItemButtonList[index]);
            RemoveItemButtonList.RemoveAt(index);

            //If there are more than 4 elements before we remove this rule, then resize the grid accordingly.
            //We would then have less than 4 elements after the removal and the grid can be set back to its original size
            if (OperationCombosList.Count > 3)
            {
                // Shrinks only when five or more rows existed before removal, matching the growth
                // in btnAdd_click.
                conditionsGrid.Height = conditionsGrid.Height - 30;
                Canvas.SetTop(destinationsGrid, Canvas.GetTop(destinationsGrid) - 30);
                scrollCanvas.Height = scrollCanvas.Height - 30;

            }

            //Redraw the controls on the canvas to their neew positions
            organiseControls();
        }

        /// <summary>
        /// Redraws all of the controls on the canvas based on their index value stored in the combo 
        /// This is called when we remove an element and move the remaining elements upwards
        /// </summary>
        private void organiseControls()
        {
            // Row i goes to 30 × (i + 1), so the first row sits at 30 under the heading, as in
            // createControl.
            for (int i = 0; i < OperationCombosList.Count; i++)
            {
                Canvas.SetTop(OperationCombosList[i], (30 * (i + 1)));
                Canvas.SetTop(PropertyTextBoxList[i], (30 * (i + 1)));
                Canvas.SetTop(ConditionCombosList[i], (30 * (i + 1)));
                Canvas.SetTop(PropertyOptionsComboList[i], (30 * (i + 1)));
                Canvas.SetTop(RemoveItemButtonList[i], (30 * (i + 1)));
            }
        }

        private void organiseFolderControls()
        {
            for (int i = 0; i < SourceFolderTextBoxList.Count; i++)
            {
                Canvas.SetTop(SourceFolderTextBoxList[i], (30 * i + 30));
                Canvas.SetTop(RemoveFolderButtonList[i], (30 * i + 30));
                Canvas.SetTop(SourceBrowseButtonList[i], (30 * i + 31));
                Canvas.SetTop(SubFolderCheckBoxList[i], (30 * i + 33));
            }
        }
        private void organiseDestinationControls()
        {
            for (int i = 0; i < DestinationTextBoxList.Count; i++)
            {
                Canvas.SetTop(DestinationTextBoxList[i], (30 * i + 22));
                Canvas.SetTop(ActionCombosList[i], (30 * i + 22));
                Canvas.SetTop(RemoveDestinationButtonList[i], (30 * i + 22));
                Canvas.SetTop(DestinationBrowseButtonList[i], (30 * i + 22));
                Canvas.SetTop(AdvancedDestinationButtonList[i], (30 * i + 22));
            }
        }

        private void conditionCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Load Handles to the combo and relevant sibling controls
            ComboBox combo = (ComboBox)sender;
            TextBox propertyText = PropertyTextBoxList[ConditionCombosList.FindIndex(x => x == combo)];
            ComboBox OperationCombo = OperationCombosList[ConditionCombosList.FindIndex(x => x == combo)];
            ComboBox propOptionsCombo = PropertyOptionsComboList[ConditionCombosList.FindIndex(x => x == combo)];
            // This handler also runs when operationCombo_SelectedIndexChanged clears this combo,
            // so it keys off the operation, which is already selected at that point, rather than
            // off its own selection.
            KeyValuePair<string, string> keyValuePair = (KeyValuePair<string, string>)OperationCombo.SelectedItem;
            Operation operation = (Operation)Enum.Parse(typeof(Operation), keyValuePair.Key);

            //make the control visible regardless so the user can at least enter a value without selecting a condition
            propertyText.Visibility = System.Windows.Visibility.Visible;

            switch (operation)
            {
                case Operation.FileName:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.FileSize:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Visible;
                    break;
                case Operation.FileExtension:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.DateCreated:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.DateModified:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.Mp3Album:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.Mp3Artist:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.Mp3Track:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.Mp3Title:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.Mp3Length:
                    propOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// The method to apply changes to the combo or any sibling controls when a selection is made
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void operationCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Load Handles to the combo and relevant sibling controls
            ComboBox combo = (ComboBox)sender;
            KeyValuePair<string, string> keyValuePair = (KeyValuePair<string, string>)combo.SelectedItem;
            Operation key = (Operation)Enum.Parse(typeof(Operation), keyValuePair.Key);
            ComboBox ConditionCombo = ConditionCombosList[OperationCombosList.FindIndex(x => x == combo)];
            ComboBox PropertyOptionsCombo = PropertyOptionsComboList[OperationCombosList.FindIndex(x => x == combo)];
            // Each operation gets its own condition list. Clearing also drops any old selection,
            // which raises conditionCombo_SelectedIndexChanged.
            ConditionCombo.Items.Clear();


            switch (key)
            {
                case Operation.FileName:
                    addStringComboConditions(ConditionCombo);
                    PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;

                case Operation.FileSize:
                    addMathematicalComboConditions(ConditionCombo);
                    // The unit combo's visibility is not set here;
                    // conditionCombo_SelectedIndexChanged shows it for FileSize rows.
                    addPropertyOptionsSize(PropertyOptionsCombo);
                    break;

                case Operation.FileExtension:
                    addStringComboConditions(ConditionCombo);
                    PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;

                case Operation.DateCreated:
                    addDateComboConditions(ConditionCombo);
                    PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;

                case Operation.DateModified:
                    addDateComboConditions(ConditionCombo);
                    PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case Operation.Mp3Album:
                    if (wnd.Registered)
                    {
                        addStringComboConditions(ConditionCombo);
                        PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        // When wnd.Registered is false, picking an MP3 operation falls back to
                        // index 0, the lowest Operation value. Setting the index re-enters this
                        // handler, which clears and refills the condition list for that operation;
                        // this call then carries on to the lines below. The same fallback hits
                        // saved rules with an MP3 operation when the constructor loads them.
                        combo.SelectedIndex = 0;
                        wnd.ShowMetroDialog("Option Unavailable in Free Edition", "This feature is not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.mineto.co.uk in order to unlock this feature");
                    }
                    break;
                case Operation.Mp3Artist:
                    if (wnd.Registered)
                    {
                        addStringComboConditions(ConditionCombo);
                        PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        combo.SelectedIndex = 0;
                        wnd.ShowMetroDialog("Option Unavailable in Free Edition", "Mp3 features are not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.mineto.co.uk in order to unlock this feature");
                    }
                    break;

                case Operation.Mp3Track:
                    if (wnd.Registered)
                    {
                        addMathematicalComboConditions(ConditionCombo);
                        PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        combo.SelectedIndex = 0;
                        wnd.ShowMetroDialog("Option Unavailable in Free Edition", "Mp3 features are not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.mineto.co.uk in order to unlock this feature");
                    }
                    break;

                case Operation.Mp3Title:
                    if (wnd.Registered)
                    {
                        addStringComboConditions(ConditionCombo);
                        PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        combo.SelectedIndex = 0;
                        wnd.ShowMetroDialog("Option Unavailable in Free Edition", "Mp3 features are not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.mineto.co.uk in order to unlock this feature");
                    }
                    break;

                case Operation.Mp3Length:
                    if (wnd.Registered)
                    {
                        addMathematicalComboConditions(ConditionCombo);
                        PropertyOptionsCombo.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        combo.SelectedIndex = 0;
                        wnd.ShowMetroDialog("Option Unavailable in Free Edition", "Mp3 features are not available in the free version of the Dragonfly File Sorter. Please purchase the full version from www.mineto.co.uk in order to unlock this feature");
                    }
                    break;

            }

            //Set the Visibility to visible and select nothing in the list so the correct items are shown to the user
            ConditionCombo.Visibility = System.Windows.Visibility.Visible;
            ConditionCombo.SelectedIndex = -1;
        }

        /// <summary>
        /// Repopulate the combo box subitems with all of the possible operations
        /// </summary>
        /// <param name="combo"></param>
        private void addOperationsCombo(ComboBox combo)
        {
            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";

            // Enum.GetValues returns values sorted by their underlying value, so index 0 is the
            // lowest Operation value, the one the free-edition fallback selects.
            foreach (Operation op in Enum.GetValues(typeof(Operation)))
            {
                combo.Items.Add(EnumHelper.GetEnumKeyValuePair(op));
            }
        }

        /// <summary>
        /// Repopulate the combo box subitems with mathematical options
        /// </summary>
        /// <param name="combo"></param>
        private void addMathematicalComboConditions(ComboBox combo)
        {
            //Populate the combo items with the available conditions
            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.GreaterThan));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.LessThan));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.EqualTo));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.GreaterOrEqualTo));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.LessThanOrEqualTo));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.NotEqualTo));
        }

        /// <summary>
        /// Repopulate the combo box subitems with String based options
        /// </summary>
        /// <param name="combo"></param>
        private void addStringComboConditions(ComboBox combo)
        {
            //Populate the combo items with the available conditions
            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.Matches));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.NotMatches));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.Contains));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.NotContains));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.MatchesOneOf));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.NotMatchOneOf));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.RegexMatch));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.NotRegexMatch));
        }

        /// <summary>
        /// Repopulate the combo box subitems with date based options
        /// </summary>
        /// <param name="combo"></param>
        private void addDateComboConditions(ComboBox combo)
        {
            //Populate the combo items with the available conditions
            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.GreaterThan));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.LessThan));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.EqualTo));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.GreaterOrEqualTo));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.LessThanOrEqualTo));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(Condition.NotEqualTo));
        }

        /// <summary>
        /// Repopulate the combo box subitems with filesize based options
        /// </summary>
        /// <param name="combo"></param>
        private void addPropertyOptionsSize(ComboBox combo)
        {
            // Cleared first because this runs every time FileSize is picked. mb is the default
            // unit until the constructor or the user picks another.
            combo.Items.Clear();
            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(PropertyOptions.b));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(PropertyOptions.kb));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(PropertyOptions.mb));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(PropertyOptions.gb));
            combo.Items.Add(EnumHelper.GetEnumKeyValuePair(PropertyOptions.tb));
            combo.SelectedItem = EnumHelper.GetEnumKeyValuePair(PropertyOptions.mb);
        }

        /// <summary>
        /// Method to handle user saving a rule to file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //Validate Before Saving
            if (!validateFields())
                return;
            //Create a new ruleset
            RuleSet ruleSet = new RuleSet();
            ruleSet.RuleName = RuleNameTextBox.Text;
            // Every saved rule set, rule and folder starts enabled.
            ruleSet.Enabled = true;


            //capture all of the rules
            for (int i = 0; i < OperationCombosList.Count; i++)
            {
                //Capture all the fields and associate them with a rule class

                if (ConditionCombosList[i].SelectedItem != null && OperationCombosList[i].SelectedItem != null)
                {
                    // Rows missing an operation, a condition or a value are dropped silently
                    // rather than failing the save.
                    if (PropertyTextBoxList[i].Text != string.Empty)
                    {
                        KeyValuePair<string, string> keyValuePair = (KeyValuePair<string, string>)OperationCombosList[i].SelectedItem;
                        Operation op = (Operation)Enum.Parse(typeof(Operation), keyValuePair.Key);

                        keyValuePair = (KeyValuePair<string, string>)ConditionCombosList[i].SelectedItem;
                        Condition condition = (Condition)Enum.Parse(typeof(Condition), keyValuePair.Key);

                        string property = PropertyTextBoxList[i].Text;

                        PropertyOptions? propertyOption = null;

                        // File sizes are stored in bytes. The typed number is multiplied by the
                        // unit, e.g. 5 with mb becomes 5 × 1048576 = 5242880, and
                        // unconvertFileSize divides it back when the rule is reopened.
                        if (op == Operation.FileSize)
                        {
                            // Never null for FileSize: addPropertyOptionsSize leaves mb selected
                            // whenever the operation is chosen, and the constructor may replace
                            // that with the stored unit.
                            keyValuePair = (KeyValuePair<string, string>)PropertyOptionsComboList[i].SelectedItem;
                            propertyOption = (PropertyOptions)Enum.Parse(typeof(PropertyOptions), keyValuePair.Key);

                            // Text too long for Int64, e.g. twenty digits, throws
                            // OverflowException and is replaced by Int64.MaxValue before the unit
                            // caps below apply.
                            try
                            {
                                Int64.Parse(property);
                            }
                            catch (OverflowException)
                            {
                                property = Convert.ToString(Int64.MaxValue);
                            }
                            switch (propertyOption)
                            {
                                case PropertyOptions.b:
                                    if (Int64.Parse(property) > Int64.MaxValue) //9,223,372,036,854,775,807
                                        property = Convert.ToString(Int64.MaxValue);
                                    break;
                                case PropertyOptions.kb:
                                    if (Int64.Parse(property) > (Int64.MaxValue / 1073741824)) //8,589,934,591
                                        property = Convert.ToString(Int64.MaxValue / 1073741824);
                                    property = Convert.ToString(Int64.Parse(property) * 1024);
                                    break;

                                case PropertyOptions.mb:
                                    if (Int64.Parse(property) > (Int64.MaxValue / 1048576)) //8,796,093,022,207
                                        property = Convert.ToString(Int64.MaxValue / 1048576);
                                    property = Convert.ToString(Int64.Parse(property) * 1048576);
                                    break;

                                case PropertyOptions.gb:
                                    if (Int64.Parse(property) > (Int64.MaxValue / 1073741824)) //8,589,934,591 
                                        property = Convert.ToString(Int64.MaxValue / 1073741824);
                                    property = Convert.ToString(Int64.Parse(property) * 1073741824);
                                    break;

                                // Each unit caps the number before multiplying so the byte count
                                // stays inside Int64. For tb the cap is 8388607, and 8388607 ×
                                // 1099511627776 = 9223370937343148032, just under Int64.MaxValue.
                                case PropertyOptions.tb:
                                    if (Int64.Parse(property) > (Int64.MaxValue / 1099511627776)) //8,388,607
                                        property = Convert.ToString(Int64.MaxValue / 1099511627776);
                                    property = Convert.ToString(Int64.Parse(property) * 1099511627776);
                                    break;
                            }
                        }
                            Rule rule = new Rule
                            {
                                Operation = op,
                                Condtion = condition,
                                Property = property,
                                PropertyOption = propertyOption,
                                Enabled = true
                            };
                            ruleSet.Rules.Add(rule);
                    }
                }
            }
            //Capture Destinations
            for (int i = 0; i < ActionCombosList.Count; i++)
            {
                // Rows with no action picked are skipped before the selected item is unboxed,
                // since unboxing null would throw.
                if (ActionCombosList[i].SelectedItem == null)
                    continue;
                KeyValuePair<string, string> keyValuePair = (KeyValuePair<string, string>)ActionCombosList[i].SelectedItem;
                Action action = (Action)Enum.Parse(typeof(Action), keyValuePair.Key);

                if(ActionCombosList[i].SelectedItem != null)
                {
                    // Delete, Recycle and DeleteContaining need no destination, so they are kept
                    // even with an empty box; every other action is dropped when its box is empty.
                    if (DestinationTextBoxList[i].Text != string.Empty || action == Action.Delete || action == Action.Recycle || action == Action.DeleteContaining)
                    {
                        DestinationRule destinationrule = new DestinationRule
                        {
                            Action = action,
                        };
                        // For those three actions Destination is left unset even if the hidden box
                        // still holds text from an earlier action.
                        if (action != Action.Delete && action != Action.Recycle && action != Action.DeleteContaining)
                        {
                            destinationrule.Destination = DestinationTextBoxList[i].Text;
                        }
                        ruleSet.DestinationRules.Add(destinationrule);
                    }
                }
            }

            //Capture folders and if we should include sub diredtories or not
            for (int i = 0; i < SourceFolderTextBoxList.Count; i++)
            {
                if (SourceFolderTextBoxList[i].Text != null && SourceFolderTextBoxList[i].Text != string.Empty)
                {
                    FolderRule folderRule = new FolderRule
                    {
                        Folder = SourceFolderTextBoxList[i].Text,
                        Enabled = true,
                        SubDirectory = (bool)SubFolderCheckBoxList[i].IsChecked
                    };

                    ruleSet.FolderRules.Add(folderRule);
                }
            }

            //Capture additional properities
            ruleSet.OverwriteExistingFiles = (bool)wnd.OverwriteFilesToggle.IsChecked;
            ruleSet.ReplaceExtensions = (bool)wnd.OverwriteFileExtension.IsChecked;
            ruleSet.DeleteEmptyFolders = (bool)wnd.DeleteEmptyFolders.IsChecked;
            ruleSet.IgnoreHiddenFiles = (bool)wnd.IgnoreHiddenFiles.IsChecked;
            ruleSet.IgnoreSystemFiles = (bool)wnd.IgnoreSystemFiles.IsChecked;
            ruleSet.IgnoreZeroKbFiles = (bool)wnd.IgnoreZeroKB.IsChecked;
            ruleSet.RuleIncrement = (long)wnd.RuleIncrement.Value;

            //Capture the filename and store it for future references, in case the user overwrites the datafile
            originalFileName = JsonHelper.SaveRuleSet(ruleSet, originalFileName);

            //Show an alert showing the save was sucessful and navigate back to the rules page
            ShowDialog(originalFileName);

        }

        /// <summary>
        /// Declared async void, so the save handler returns at the first await. Navigation back to
        /// the rule list happens only after the user dismisses the message, and it happens on error
        /// as well as on success.
        /// </summary>
        private async void ShowDialog(string text)
        {
            //check for any error in the string, if there are none, show the success method

            if (text.Contains("File could not be saved"))
                await wnd.ShowMessageAsync("Error", text);
            else
                await wnd.ShowMessageAsync("Success", text);

            //Navigate back to rule list after savinga rule to file
            Frame frame = new Frame();
            // A new Frame holding a new winRuleList replaces this page, and the header texts
            // changed in the constructor are put back.
            wnd.transitioning.Content = frame;
            frame.Content = new winRuleList(wnd);
            wnd.PageTitle.Text = "Rules";
            wnd.SettingsButtonText.Text = "Application Settings";
        }

        /// <summary>
        /// Method to create a dropdown tooltip to highlight errors
        /// </summary>
        /// <param name="control"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private ToolTip createTooltip(UIElement control, string message)
        {
            // Shown at once through IsOpen. StaysOpen false lets it close on an outside click, and
            // textBox_MouseOver removes it from a text box on hover.
            ToolTip tooltip = new ToolTip();
            tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            // A zero-size rectangle at the control's origin anchors the tooltip at its top-left
            // corner; the offsets then move it 10 left and 20 down.
            tooltip.PlacementRectangle = new System.Windows.Rect(0, 0, 0, 0);
            tooltip.PlacementTarget = control;
            tooltip.HorizontalOffset = -10;
            tooltip.VerticalOffset = 20;
            tooltip.IsOpen = true;
            tooltip.StaysOpen = false;
            tooltip.Content = message;
            var bc = new BrushConverter();
            SolidColorBrush brush = (SolidColorBrush)bc.ConvertFrom("#FF5D5D5D");

            tooltip.Background = brush;
            tooltip.Foreground = new SolidColorBrush(Colors.WhiteSmoke);
            return tooltip;
        }

        /// <summary>
        /// Method to populate the destination action combo box with the possible actions
        /// </summary>
        /// <param name="combo"></param>
        private void addActionsCombo(ComboBox combo)
        {
            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";

            foreach (Action op in Enum.GetValues(typeof(Action)))
            {
                combo.Items.Add(EnumHelper.GetEnumKeyValuePair(op));
            }
        }

        /*************************************
         * Event Handler for Button Events   *
         *************************************/

        #region Event Handlers

        /// <summary>
        /// Event Handler for adding a new source folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FolderAdd_click(object sender, RoutedEventArgs e)
        {
            // The new row's index is the current Count, which is the same in all four folder
            // lists.
            createControl(SourceFolderTextBoxList.Count, ControlType.SourceFolderTextBox);
            createControl(RemoveFolderButtonList.Count, ControlType.RemoveFolderButton);
            createControl(SourceBrowseButtonList.Count, ControlType.SourceBrowseButton);
            createControl(SubFolderCheckBoxList.Count, ControlType.SubFolderCheckbox);

            //Resize Items back so they are in the correct places
            if (SourceFolderTextBoxList.Count > 2)
            {
                // The third and later folder rows grow the grid and push the conditions and
                // actions grids down by 30, as in the constructor.
                folderGrid.Height = folderGrid.Height + 30;
                Canvas.SetTop(conditionsGrid, Canvas.GetTop(conditionsGrid) + 30);
                Canvas.SetTop(destinationsGrid, Canvas.GetTop(destinationsGrid) + 30);
                scrollCanvas.Height = scrollCanvas.Height + 30;
            }
        }

        /// <summary>
        /// Event Handler for adding a new rule to the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_click(object sender, RoutedEventArgs e)
        {
            // Count + 1 because condition rows start below the heading row. All five lists have
            // the same Count, so the new row lands after the last.
            createControl(OperationCombosList.Count + 1, ControlType.OperationCombo);
            createControl(ConditionCombosList.Count + 1, ControlType.ConditionCombo);
            createControl(PropertyTextBoxList.Count + 1, ControlType.PropertyText);
            createControl(PropertyOptionsComboList.Count + 1, ControlType.PropertyOptionsCombo);
            createControl(RemoveItemButtonList.Count + 1, ControlType.RemoveItemButton);
            //Resize Items back so they are in the correct places
            if (OperationCombosList.Count > 4)
            {
                // The fifth and later condition rows grow the grid by 30 and push the actions grid
                // down.
                conditionsGrid.Height = conditionsGrid.Height + 30;
                Canvas.SetTop(destinationsGrid, Canvas.GetTop(destinationsGrid) + 30);
                scrollCanvas.Height = scrollCanvas.Height + 30;
            }
        }


        /// <summary>
        /// Event Handler for adding a new destination resultant
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddDestination_click(object sender, RoutedEventArgs e)
        {
            createControl(ActionCombosList.Count, ControlType.ActionCombo);
            createControl(DestinationTextBoxList.Count, ControlType.DestinationTextBox);
            createControl(RemoveDestinationButtonList.Count, ControlType.RemoveDestinationButton);
            createControl(DestinationBrowseButtonList.Count, ControlType.DestinationBrowseButton);
            createControl(AdvancedDestinationButtonList.Count, ControlType.AdvancedDestinationButton);
            //Resize Items back so they are in the correct places
            if (DestinationTextBoxList.Count > 2)
            {
                // The third and later action rows grow the grid by 30.
                destinationsGrid.Height = destinationsGrid.Height + 30;
                scrollCanvas.Height = scrollCanvas.Height + 30;
            }
        }
        #endregion

        /// <summary>
        /// Method to validate all user input forms are worrect and complete before saving to file
        /// </summary>
        /// <returns></returns>
        private bool validateFields()
        {
            // Stops at the first failing field and shows a tooltip on that one only. The checks
            // run in order: name, folders, condition values, then actions.
            if (RuleNameTextBox.Text == string.Empty)
            {
                RuleNameTextBox.ToolTip = createTooltip(RuleNameTextBox, "Please enter a name for this Rule");
                return false;
            }

            foreach (TextBox textbox in SourceFolderTextBoxList)
            {
                // Every folder row must name an existing directory. An empty row fails too,
                // because Directory.Exists returns false for an empty path.
                if (!System.IO.Directory.Exists(textbox.Text))
                {
                    textbox.ToolTip = createTooltip(textbox, "Folder does not appear to exist, please select a different one");
                    return false;
                }
            }

            //Validate all Mathematical and date fields before saving
            foreach(TextBox textbox in PropertyTextBoxList)
            {
                ComboBox operationCombo = OperationCombosList[PropertyTextBoxList.FindIndex(x => x == textbox)];
                if (operationCombo.SelectedItem != null)
                {
                    KeyValuePair<string, string> keyValuePair = (KeyValuePair<string, string>)operationCombo.SelectedItem;
                    Operation operation = (Operation)Enum.Parse(typeof(Operation), keyValuePair.Key);

                    switch (operation)
                    {

                        //If this operation is meant to be a Digit one of the list, but isn't, throw an alert
                        case Operation.FileSize:
                        case Operation.Mp3Track:
                        case Operation.Mp3Length:

                            // TryParse leaves 0 on failure, so both text that is not a number and
                            // an entered 0 are rejected, e.g. "abc" and "0" fail while "12"
                            // passes. The save reads a file size as a whole number, so it takes
                            // digits only, e.g. "1.5" and "1,000" fail.
                            decimal decimalValue = 0;
                            Decimal.TryParse(textbox.Text, out decimalValue);
                            if (decimalValue == 0 || (operation == Operation.FileSize && !textbox.Text.All(c => c >= '0' && c <= '9')))
                            {                        
                                textbox.ToolTip = createTooltip(textbox, "Please ensure a valid number is entered in this field");
                                return false;
                            }
                            break;
                    }

                    //If this operation is meant to be a Date one of the list, but isn't, throw an alert
                    if (operation == Operation.DateModified || operation == Operation.DateCreated)
                    {
                        DateTime resultDate;
                        // A failed TryParse leaves DateTime.MinValue, which the next check
                        // compares against. Such text passes only when it contains "days ago" in
                        // any letter case.
                        DateTime.TryParse(textbox.Text, out resultDate);

                        //Blank date means it's not a valid date, use the same handling as above check
                        if (resultDate == DateTime.MinValue)
                        {
                            if (!textbox.Text.ToLower().Contains("days ago"))
                            {
                                textbox.ToolTip = createTooltip(textbox, "Please enter a date in a valid date format (eg. 01/31/1900) or a relative date (eg. 10 Days ago)");
                                return false;
                            }
                        }
                    }
                }
            }

            //If Action is Move or Copy Validate destination is a valid file path
            foreach (TextBox textbox in DestinationTextBoxList)
            {
                ComboBox actionCombo = ActionCombosList[DestinationTextBoxList.FindIndex(x => x == textbox)];
                if (actionCombo.SelectedItem != null)
                {
                    KeyValuePair<string, string> keyValuePair = (KeyValuePair<string, string>)actionCombo.SelectedItem;
                    Action action = (Action)Enum.Parse(typeof(Action), keyValuePair.Key);

                    //Validate file path is correct
                    bool validFilepath = validateFilePath(textbox.Text);

                    // Copy, Move, CopyContaining and MoveContaining need a path that
                    // validateFilePath accepts; the other actions skip this check.
                    if (!validFilepath && action != Action.Delete && action != Action.Rename && action != Action.Recycle && action != Action.DeleteContaining && action != Action.RenameContaining)
                    {
                        textbox.ToolTip = createTooltip(textbox, "Please specify a valid folder path");
                        return false;
                    }

                    //If it's a rename operation, check for illegal characters in the path
                    //Angle brackets are allowed when the name uses a position token
                    if (action == Action.Rename)
                    {
                        char[] InvalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                        foreach (char ch in InvalidFileNameChars)
                        {
                            foreach (char letter in textbox.Text)
                            {
                                if (letter == ch)
                                {
                                    if ((letter == '<' || letter == '>') && textbox.Text.Contains("@Position("))
                                        continue;

                                    textbox.ToolTip = createTooltip(textbox, "Please remove illegal characters from the rename path");
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Method to convert an individual file size into a more appropriate format for user consumption
        /// </summary>
        /// <param name="size"></param>
        /// <param name="propertyOptions"></param>
        /// <returns></returns>
        private string unconvertFileSize(Int64 size, PropertyOptions? propertyOptions)
        {
            switch (propertyOptions)
            {
                case PropertyOptions.b:
                    return Convert.ToString(size);
                case PropertyOptions.kb:
                    // Integer division drops the remainder, e.g. 1536 bytes shown as kb gives "1".
                    // A null or unmatched option gives an empty string; the constructor passes
                    // only non-null options.
                    return Convert.ToString(size / 1024);
                case PropertyOptions.mb:
                    return Convert.ToString(size / 1048576);
                case PropertyOptions.gb:
                    return Convert.ToString(size / 1073741824);
                case PropertyOptions.tb:
                    return Convert.ToString(size / 1099511627776);
            }

            return "";
        }

        /// <summary>
        /// Hovering clears the tooltip that validateFields attached, so a corrected field stops
        /// showing its old error.
        /// </summary>
        private void textBox_MouseOver(object sender, MouseEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            textbox.ToolTip = null;
        }

        public bool validateFilePath(string pathString)
        {
            //The path may need a filename at the end, for this reason we'll replace the @FolderPath with a valid folder C:\ for the validator to initially validate
            pathString = pathString.Replace("@FolderPath", "C:\\");

            Uri pathUri;
            Boolean isValidUri = Uri.TryCreate(pathString, UriKind.Absolute, out pathUri);
            return isValidUri && pathUri != null && pathUri.IsFile; 

        }

        /// <summary>
        /// When the calendar selection changes, and if we're using a relative date, parse it back to the text box as a number of days ago relative to todays date
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (relativeCalendarToggle.IsChecked == true)
            {
                // Relative mode writes whole days between today and the chosen date, e.g. a date
                // three days back gives "3 Days ago". Otherwise the date is written in the current
                // culture's short format.
                dateTextBox.Text = (DateTime.Now.Date - calendar.SelectedDate.Value).Days.ToString();
                dateTextBox.Text += " Days ago";
            }
            else
            {
                dateTextBox.Text = calendar.SelectedDate.Value.ToShortDateString();

            }
        }

        private void CalendarCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hides the calendar only when the pointer is over neither the canvas nor any of its
            // children.
            if (!CalendarCanvas.IsMouseDirectlyOver && !CalendarCanvas.IsMouseOver)
            {
                CalendarCanvas.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void relativeCalendarToggle_Checked(object sender, RoutedEventArgs e)
        {
            // Turning on relative mode with no date picked selects today, giving "0 Days ago".
            if(calendar.SelectedDate == null)
            {
                calendar.SelectedDate = DateTime.Now;
            }
            dateTextBox.Text = (DateTime.Now - calendar.SelectedDate.Value).Days.ToString();
            dateTextBox.Text += " Days ago";
        }

        private void relativeCalendarToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking follows a check, and relativeCalendarToggle_Checked always leaves a date
            // selected.
            dateTextBox.Text = calendar.SelectedDate.Value.ToShortDateString();
        }


    }
}
