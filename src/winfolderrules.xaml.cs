/*
 * Page that fills one combo box with the names of saved rule sets and another with each Action
 * value as a key and display pair from EnumHelper. The add button does nothing when no action is
 * chosen. Otherwise it parses the chosen pair's key back into an Action.
 */
namespace DragonflyFileSorter
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for winFolderRules.xaml
    /// </summary>
    public partial class winFolderRules : Page
    {
        public winFolderRules()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RuleSets rules = JsonHelper.GetAllRules();
            foreach (RuleSet rule in rules.RuleSet)
            {
                RulesCombo.Items.Add(rule.RuleName);
            }

            addActionsCombo(ActionCombo);
        }

        private void addActionsCombo(ComboBox combo)
        {
            // Items are key/value pairs, so the combo displays each pair's Value and selects by
            // its Key.
            combo.SelectedValuePath = "Key";
            combo.DisplayMemberPath = "Value";

            foreach (DragonflyFileSorter.Action action in Enum.GetValues(typeof(DragonflyFileSorter.Action)))
            {
                combo.Items.Add(EnumHelper.GetEnumKeyValuePair(action));
            }
        }

        private void btnAdd_click(object sender, RoutedEventArgs e)
        {
            if (ActionCombo.SelectedItem == null)
                return;

            KeyValuePair<string, string> item = (KeyValuePair<string, string>)ActionCombo.SelectedItem;
            // Enum.Parse throws if the key is neither an Action name nor a number.
            DragonflyFileSorter.Action action = (DragonflyFileSorter.Action)Enum.Parse(typeof(DragonflyFileSorter.Action), item.Key);
        }
    }
}
