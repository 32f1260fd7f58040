// Stand-in for the Hardcodet.Wpf.TaskbarNotification tray icon, which no registry here serves:
// a WPF element over the WinForms NotifyIcon, with only the members that the file sorter uses.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
    }

    /// <summary>
    /// Shows the application's icon in the tray while it exists. Its ContextMenu is the element's
    /// own, which the owner opens from TrayRightMouseUp.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private NotifyIcon notifyIcon = new NotifyIcon();

        public event RoutedEventHandler TrayMouseDoubleClick;
        public event RoutedEventHandler TrayRightMouseUp;

        public TaskbarIcon()
        {
            notifyIcon.Icon = SystemIcons.Application;
            notifyIcon.MouseDoubleClick += (sender, e) => TrayMouseDoubleClick?.Invoke(this, new RoutedEventArgs());
            notifyIcon.MouseUp += (sender, e) =>
            {
                if (e.Button == MouseButtons.Right)
                {
                    TrayRightMouseUp?.Invoke(this, new RoutedEventArgs());
                }
            };
            notifyIcon.Visible = true;
        }

        public string ToolTipText
        {
            get { return notifyIcon.Text; }
            set { notifyIcon.Text = value; }
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            notifyIcon.ShowBalloonTip(5000, title, message, ToolTipIcon.None);
        }

        public void Dispose()
        {
            notifyIcon.Dispose();
        }
    }
}
