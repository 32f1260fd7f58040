/*
 * Checks for and installs program updates over HTTP. CheckUpdate reads a version number from a
 * text file on the update server and also stores the window that DownloadUpdate uses for its error
 * dialog, so it has to be called on the same instance first. DownloadUpdate fetches the installer
 * for a given version into the local application data folder, checks its Authenticode signature
 * and signer through WinVerifyTrust, starts it and ends the program.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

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
                using (WebClient wc = new WebClient())
                using (Stream stream = wc.OpenRead("http://vendor.example/softwareUpdates/DragonflyVersion.txt"))
                using (StreamReader sr = new StreamReader(stream))
                {
                    // The whole response is parsed with the invariant culture, so "1.25" gives
                    // 1.25 under any system locale; surrounding whitespace is accepted, while
                    // other text throws and ends in -1.
                    return decimal.Parse(sr.ReadToEnd(), CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                // -1 stands for every failure, whether network or parsing.
                return -1;
            }
        }

        public void DownloadUpdate(MainWindow _wnd, string version)
        {
            try
            {
                WebClient wc = new WebClient();

                // The version string goes into the file name unchanged; version 1.25 gives a file
                // named "Dragonfly - 1.25.exe".
                var urlString = "http://vendor.example/softwareUpdates/Dragonfly - " + version + ".exe";

                string temp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Mineto\DragonflyFileSorter\Update.exe");

                // DownloadFile overwrites an earlier Update.exe at the same path.
                wc.DownloadFile(urlString, temp);

                // The download is run only when its signature is valid and from this program's own
                // publisher; otherwise the error below is shown.
                if (!signedByThisPublisher(temp))
                {
                    throw new Exception("The update is not signed by this program's publisher");
                }

                System.Diagnostics.Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Mineto\DragonflyFileSorter\Update.exe"));

                // The window is closed and the process exits right after the installer is
                // launched, so nothing after these lines runs.
                _wnd.Close();

                Environment.Exit(Environment.ExitCode);
            }
            catch (Exception)
            {
                // Every failure, a rejected signature included, ends here with the same message.
                wnd.ShowMetroDialog("Error Occured", "An error has occured downloading the update, please try again later", MessageDialogStyle.Affirmative);
            }
        }

        /// <summary>
        /// Checks the file's Authenticode signature with Windows, then that its signer is the one
        /// that signed this program. False for a bad or missing signature; an unsigned program
        /// throws.
        /// </summary>
        private static bool signedByThisPublisher(string filePath)
        {
            WinTrustFileInfo fileInfo = new WinTrustFileInfo { cbStruct = Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = filePath };
            // The file info is copied into unmanaged memory because WinTrustData refers to it by
            // pointer.
            IntPtr pFile = Marshal.AllocHGlobal(fileInfo.cbStruct);
            try
            {
                Marshal.StructureToPtr(fileInfo, pFile, false);
                // No user interface, no revocation check, a file to verify.
                WinTrustData data = new WinTrustData { cbStruct = Marshal.SizeOf(typeof(WinTrustData)), dwUIChoice = 2, dwUnionChoice = 1, pFile = pFile };
                // WinVerifyTrust returns 0 only when the signature verifies; any other value gives
                // false without looking at the signer.
                if (WinVerifyTrust(IntPtr.Zero, new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE"), ref data) != 0)
                {
                    return false;
                }
            }
            finally
            {
                // DestroyStructure frees the unmanaged copy of the path string before the block
                // itself is released, on both the success and the failure path.
                Marshal.DestroyStructure(pFile, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(pFile);
            }

            // The two signers are matched by their certificates' subject names alone.
            return X509Certificate.CreateFromSignedFile(filePath).Subject == X509Certificate.CreateFromSignedFile(Assembly.GetExecutingAssembly().Location).Subject;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

        /// <summary>
        /// Sequential layout with Unicode strings makes the path marshal as a wide-character
        /// pointer, with fields in the order the native structure expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Only cbStruct, dwUIChoice, dwUnionChoice and pFile are set; every other field stays
        /// zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
        }
    }
}
