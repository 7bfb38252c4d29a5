using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace IXLARIA
{
    /// <summary>
    /// Helpers of the client: files and folders, the autorun entry, the internet and search
    /// locks, and the end of the program.
    /// </summary>
    public static class TGU
    {
        public static volatile bool EXITAPP = false;
        public static volatile bool ENDSESSION = false;
        public static volatile bool SEARCHLOCK = false;

        public enum VMSG
        {
            WM_QUERYENDSESSION = 0x0011,
            WM_ENDSESSION = 0x0016,
            WM_HOTKEY_QUIT = 0x7001,
        }

        internal const string RUNKEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
        internal const string INETKEY = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public static bool UnregHotKey(IntPtr hwnd, int id)
        {
            return UnregisterHotKey(hwnd, id);
        }

        /// <summary>
        /// Notes that Windows ends the session, so that closing the forms ends the program.
        /// </summary>
        public static void CheckEndSession(int msg)
        {
            if (msg == (int)VMSG.WM_QUERYENDSESSION || msg == (int)VMSG.WM_ENDSESSION)
                ENDSESSION = true;
        }

        public static string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }

        public static string SpecialFolder(Environment.SpecialFolder f)
        {
            return Environment.GetFolderPath(f);
        }

        /// <summary>
        /// The path relative to basedir; the path itself when it lies outside basedir.
        /// </summary>
        public static string SubPath(string path, string basedir)
        {
            string b = basedir.TrimEnd('\\', '/');
            if (path.StartsWith(b, StringComparison.OrdinalIgnoreCase) && path.Length > b.Length)
                return path.Substring(b.Length + 1);
            return path;
        }

        /// <summary>
        /// Free and total bytes of the drive that holds the program, as "free/total".
        /// </summary>
        public static string DiskState()
        {
            try
            {
                DriveInfo di = new DriveInfo(Path.GetPathRoot(Client.Program.programPathStudent));
                return di.AvailableFreeSpace + "/" + di.TotalSize;
            }
            catch (Exception) { return ""; }
        }

        /// <summary>
        /// Deletes everything inside the folder and keeps the folder.
        /// </summary>
        public static void ClearDir(string path)
        {
            if (!Directory.Exists(path)) return;
            foreach (string f in Directory.GetFiles(path))
            {
                try { File.SetAttributes(f, FileAttributes.Normal); File.Delete(f); } catch (Exception) { }
            }
            foreach (string d in Directory.GetDirectories(path))
            {
                try { Directory.Delete(d, true); } catch (Exception) { }
            }
        }

        /// <summary>
        /// The autorun entry of this program in the Run key of the current user (user) or of the
        /// machine.
        /// </summary>
        public static bool IsRegARun(bool user)
        {
            try
            {
                using (RegistryKey rk = (user ? Registry.CurrentUser : Registry.LocalMachine).OpenSubKey(RUNKEY))
                {
                    return rk?.GetValue(Client.Program.programName) != null;
                }
            }
            catch (Exception) { return false; }
        }

        public static bool RegARun(bool user, bool on)
        {
            try
            {
                using (RegistryKey rk = (user ? Registry.CurrentUser : Registry.LocalMachine).CreateSubKey(RUNKEY))
                {
                    if (on) rk.SetValue(Client.Program.programName, "\"" + Application.ExecutablePath + "\"");
                    else rk.DeleteValue(Client.Program.programName, false);
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Internet on (true) or off: off points the browsers' proxy at a closed local port.
        /// </summary>
        public static void SetINet(bool on)
        {
            User.ClientMainForm.internetLocked = !on;
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(INETKEY))
                {
                    rk.SetValue("ProxyEnable", on ? 0 : 1, RegistryValueKind.DWord);
                    if (!on) rk.SetValue("ProxyServer", "127.0.0.1:1");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Search on (true) or off, kept where the state sent to the teacher reads it.
        /// </summary>
        public static void SetSearch(bool on)
        {
            SEARCHLOCK = !on;
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\clfplatform"))
                {
                    rk.SetValue("search", on ? "1" : "0");
                }
            }
            catch (Exception) { }
        }
    }
}
