/*
 * Edits the list of folders excluded from sorting, held in the main window's settings. The list
 * box is filled from the settings on load, entries are added from the path box and removed by
 * selection, and only Save writes the list back and stores the settings as JSON; closing the
 * window any other way discards the edits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using MahApps.Metro.Controls;
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Navigation;
using System.Windows.Shell;
using System.Windows.Media.Effects;

namespace DragonflyFileSorter
{
    /// <summary>
    /// Interaction logic for winExcludeFolders.xaml
    /// </summary>
    public partial class winExcludeFolder : MetroWindow
    {
        private MainWindow wnd;

        public winExcludeFolder(MainWindow _wnd)
        {
            wnd = _wnd;

            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The link target is opened through the shell, which hands a web address to the
            // default browser; marking the event handled stops any further navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Empty text is skipped, but duplicates and paths that do not exist are added as
            // typed.
            if (this.FolderPath.Text != "" && this.FolderPath.Text != null)
            {
                folderList.Items.Add(new System.Windows.Controls.TextBlock() { Text = this.FolderPath.Text });
            }
        }

        private void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (wnd.Settings.ExcludedPaths != null)
            {
                // Clearing keeps the same list instance, so anything holding a reference to
                // ExcludedPaths sees the new contents.
                wnd.Settings.ExcludedPaths.Clear();
            }
            else
            {
                wnd.Settings.ExcludedPaths = new List<string>();
            }

            // Each item was added as a TextBlock, either on load or by the add button, so the cast
            // in the loop holds.
            foreach (TextBlock block in folderList.Items)
            {
                wnd.Settings.ExcludedPaths.Add(block.Text);
            }

            JsonHelper.SaveSettings(wnd.Settings);

            this.Close();
        }

        private void MetroWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // A null list in settings leaves the box empty.
            if (wnd.Settings.ExcludedPaths != null)
            {
                foreach (var folder in wnd.Settings.ExcludedPaths)
                {
                    folderList.Items.Add(new System.Windows.Controls.TextBlock() { Text = folder });
                }
            }
        }

        private void folderList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (folderList.SelectedItem != null)
            {
                // The remove button is usable only while an item is selected.
                RemoveSelectedButton.IsEnabled = true;
            }
            else
            {
                RemoveSelectedButton.IsEnabled = false;
            }
        }

        private void RemoveSelectedButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            folderList.Items.Remove(folderList.SelectedItem);
        }
    }
}
