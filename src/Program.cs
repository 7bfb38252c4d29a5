using System;
using System.IO;
using System.Windows.Forms;
using Settings = Client.Properties.Settings;

namespace Client
{
    static class Program
    {
        public static string programPathStudent;
        public static string programPathStudentFIX;
        public static string serveraddrPath;
        public static string programName;
        public static int programNameSelect;
        public static string programExeNamePlatform;
        public static string programExeNameCloud;
        public static string programExeNamePC;
        public static string programUpdatorName;
        public static bool clientTypeIsPC;

        /// <summary>
        /// Sets the paths and names from the program's folder and its settings.
        /// </summary>
        public static void Init(string folder)
        {
            programPathStudent = folder;
            programPathStudentFIX = folder;
            serveraddrPath = Path.Combine(folder, Settings.Default.ServerAddrFile);
            programName = Settings.Default.ProgramName;
            programNameSelect = Settings.Default.ProgramNameSelect;
            programExeNamePlatform = Settings.Default.ProgramExeNamePlatform;
            programExeNameCloud = Settings.Default.ProgramExeNameCloud;
            programExeNamePC = Settings.Default.ProgramExeNamePC;
            programUpdatorName = Settings.Default.ProgramUpdatorName;
            clientTypeIsPC = Settings.Default.ClientTypeIsPC;
        }

        [STAThread]
        static void Main()
        {
            Init(Application.StartupPath);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new User.ClientMainForm());
        }
    }
}
