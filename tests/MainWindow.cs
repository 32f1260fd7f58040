// Test-only stand-in for the program's MainWindow: Mono has no WPF, so the engine's files are
// compiled beside a window with just the members that they read. It is never registered.
using System.Collections.Generic;
using MahApps.Metro.Controls.Dialogs;

namespace DragonflyFileSorter
{
    public class MainWindow
    {
        public Settings Settings;
        public List<string> Dialogs = new List<string>();

        public bool Registered
        {
            get { return false; }
        }

        public void ShowMetroDialog(string title, string text, MessageDialogStyle style = MessageDialogStyle.Affirmative)
        {
            Dialogs.Add(title + ": " + text);
        }
    }
}
