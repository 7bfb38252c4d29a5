using System;
using System.Diagnostics;
using System.IO;
using Client;
using Microsoft.Win32;

namespace IXLARIA
{
    /// <summary>
    /// The client's TCP connection to the teacher: logs in, reports its state and carries out
    /// the teacher's commands as they arrive.
    /// </summary>
    public class TGClient : TGSocket
    {
        /// <summary>
        /// The teacher's address, line 0 of the server-address file.
        /// </summary>
        public static string SVRIP = "";
        public static volatile bool SCRLOCK = false;

        private readonly User.ClientMainForm MF;

        public TGClient(User.ClientMainForm mf)
        {
            MF = mf;
        }

        /// <summary>
        /// Reads the teacher's address from the server-address file.
        /// </summary>
        public static string ReadSVRIP()
        {
            try
            {
                string[] lines = File.ReadAllLines(Program.serveraddrPath);
                if (lines.Length > 0) SVRIP = lines[0].Trim();
            }
            catch (Exception) { }
            return SVRIP;
        }

        /// <summary>
        /// Connects to the teacher, logs in and starts receiving.
        /// </summary>
        public bool ConnectLogin()
        {
            if (!Connect(ReadSVRIP(), DEFAULTPORT)) return false;
            CmdLogin login = new CmdLogin(CmdLogin.TYPE_CONNECTION);
            login.SCRLOCK = SCRLOCK;
            login.INETLOCK = User.ClientMainForm.internetLocked;
            login.SEARCHLOCK = TGU.SEARCHLOCK;
            login.MAC = GetMAC();
            if (!WriteCmd(IxlaRiaType.HC_LOGIN, login) || !BeginReceive())
            {
                Close();
                return false;
            }
            return true;
        }

        public bool SendState()
        {
            CmdState cs = new CmdState();
            cs.SCRLOCK = SCRLOCK;
            cs.INETLOCK = User.ClientMainForm.internetLocked;
            cs.SEARCHLOCK = TGU.SEARCHLOCK;
            return SendCmd(IxlaRiaType.HC_STATE, cs);
        }

        public override void OnReceiveCmd()
        {
            byte cmd;
            CmdData o;
            while (GetRC(out cmd, out o))
            {
                string s = (o as CmdString)?.S ?? "";
                switch (cmd)
                {
                    case IxlaRiaType.HC_CHATMSG:
                        MF.CF.Invoke_ShowChatMsg(s);
                        break;
                    case IxlaRiaType.HC_SCRLOCK:
                        ScrLockForm.InvokeLockSCR(true, s, null);
                        SCR_LOCK();
                        SendState();
                        break;
                    case IxlaRiaType.HC_SCRUNLOCK:
                        ScrLockForm.InvokeLockSCR(false, "", null);
                        SendState();
                        break;
                    case IxlaRiaType.HC_INETLOCK:
                        TGU.SetINet(false);
                        SendState();
                        break;
                    case IxlaRiaType.HC_INETUNLOCK:
                        TGU.SetINet(true);
                        INTER_UNLOCK();
                        SendState();
                        break;
                    case IxlaRiaType.HC_SEARCHLOCK:
                        TGU.SetSearch(false);
                        SendState();
                        break;
                    case IxlaRiaType.HC_SEARCHUNLOCK:
                        TGU.SetSearch(true);
                        SendState();
                        break;
                    case IxlaRiaType.HC_GETSTATE:
                        SendState();
                        break;
                }
            }
        }

        public override void OnSRError(int en)
        {
            Close();
        }

        public static void SCR_LOCK()
        {
            SCRLOCK = true;
        }

        /// <summary>
        /// Takes away the proxy that the internet lock left.
        /// </summary>
        public static void INTER_UNLOCK()
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(TGU.INETKEY))
                {
                    rk.DeleteValue("ProxyServer", false);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Removes the cloud program's autorun entry.
        /// </summary>
        public static void End_reg()
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(TGU.RUNKEY))
                {
                    rk.DeleteValue(Path.GetFileNameWithoutExtension(Program.programExeNameCloud), false);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Ends the running cloud program.
        /// </summary>
        public static void Kill_clf()
        {
            foreach (Process p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Program.programExeNameCloud)))
            {
                try { p.Kill(); } catch (Exception) { }
            }
        }

        public static void ConClearDir(string path)
        {
            TGU.ClearDir(path);
        }

        /// <summary>
        /// Starts the remote-control server in the program's folder so that the teacher can view
        /// this screen; false when it cannot be started.
        /// </summary>
        public bool Tvnexec()
        {
            try
            {
                Process.Start(Path.Combine(Program.programPathStudent, "tvnserver.exe"));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
