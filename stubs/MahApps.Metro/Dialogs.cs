// Stand-in for the MahApps.Metro dialogs that the file sorter uses, which no registry here
// serves: a message box over the window.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative,
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative,
    }

    public class BaseMetroDialog : ContentControl
    {
    }

    public static class DialogManager
    {
        /// <summary>
        /// Shows a modal message box over the window, on the window's own thread, and answers
        /// Affirmative for OK and Negative for Cancel.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative)
        {
            MessageBoxButton buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK : MessageBoxButton.OKCancel;
            MessageBoxResult result = window.Dispatcher.Invoke(() => MessageBox.Show(window, message, title, buttons));
            return Task.FromResult(result == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }
    }
}
