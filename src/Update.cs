using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.IO;
using System.Net;

namespace DragonflyFileSorter
{
    class Update
    {
        private MainWindow wnd;

        public decimal CheckUpdate(MainWindow _wnd)
        {
            wnd = _wnd;

            try
            {
                WebClient wc = new WebClient();

                Stream stream = wc.OpenRead("http://vendor.example/softwareUpdates/DragonflyVersion.txt");
                StreamReader sr = new StreamReader(stream);
                var line = sr.ReadToEnd();

                return decimal.Parse(line);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public void DownloadUpdate(MainWindow _wnd, string version)
        {
            try
            {
                WebClient wc = new WebClient();

                var urlString = "http://vendor.example/softwareUpdates/Dragonfly - " + version + ".exe";

                string temp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Mineto\DragonflyFileSorter\Update.exe");

                wc.DownloadFile(urlString, temp);

                System.Diagnostics.Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Mineto\DragonflyFileSorter\Update.exe"));

                _wnd.Close();

                Environment.Exit(Environment.ExitCode);
            }
            catch (Exception)
            {
                wnd.ShowMetroDialog("Error Occured", "An error has occured downloading the update, please try again later", MessageDialogStyle.Affirmative);
            }
        }
    }
}
