/*
 * Runs a classroom client's main window, which takes orders from a teacher's server over one of
 * two channels: a socket login through TGClient, or, when socketConnectionType is "ftp", a folder
 * on the teacher's FTP server whose entry names are commands. The constructor starts INITTMR,
 * whose tick calls Run, and from then on CONNTMR_Tick either reconnects the socket or runs
 * PollFTP, which passes each listed entry name to FTPCommandProcess. Handled entries are deleted
 * or renamed with a trailing "1", a name no branch matches, so later polls skip them. Three
 * FtpClient fields split the traffic: client for commands and updates, clientContents for chat and
 * cloud contents, and clientDownload for file and tab transfers, with volatile busy flags keeping
 * the file and tab jobs from overlapping. A UDP listener on BDPORT collects classroom
 * announcements, and BDTMR uses them to open the classroom list by itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Diagnostics;
using Client;
using IXLARIA;
using System.Net.Sockets;
using Microsoft.Win32;
using static System.Collections.Specialized.BitVector32;
using Settings = Client.Properties.Settings;
using System.ServiceProcess;
using WinFormsApp17;
using System.Net.NetworkInformation;
using System.Management;
using System.Security.Cryptography;
using FluentFTP.Helpers;
using FluentFTP;
using System.Linq.Expressions;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace User
{
    public partial class ClientMainForm : Form
    {
        /// <summary>
        /// Reads /u/i.txt, a semicolon list of hashes, over the command connection. For each hash
        /// that differs from the local one, it downloads the matching zip from /u/ into the temp
        /// folder and unpacks it there. If any unpack succeeded, RunUpdater starts the updater.
        /// Field 0 is compared with CHash for the platform program, field 1 with FHash on cloud
        /// clients, and field 2 with FHash on PC clients. Because the method is async void, callers
        /// cannot await it, and every exception ends in the final empty catch.
        /// </summary>
        private async void UpdateFromFTP()
        {
            // Non-PC clients update only when the process runs under the account name system or
            // wmsshell, compared in lower case. PC clients go on under any account.
            if (!Client.Program.clientTypeIsPC)
            {
                if (Environment.UserName.ToLower() != "system" && Environment.UserName.ToLower() != "wmsshell")
                {
                    return;
                }
                
            }
            // Becomes true once at least one zip unpacks without error; the updater runs only in
            // that case.
            bool updated = false;

            try
            {
                // The temp folder holds both the downloaded zips and their unpacked files, so it
                // has to exist before any download writes into it.
                if (!Directory.Exists(Path.Combine(Client.Program.programPathStudent, "temp")))
                {
                    Directory.CreateDirectory(Path.Combine(Client.Program.programPathStudent, "temp"));
                }

                // Nothing is checked when the command connection is missing or down, because this
                // method never reconnects it; a later call finds it reconnected by PollFTP.
                if (client != null && client.IsConnected)
                {
                    using (var stream = new MemoryStream())
                    {
                        bool success = client.DownloadStream(stream, "/u/i.txt");
                        if (success)
                        {
                            // Writing into the MemoryStream leaves its position at the end of the
                            // data, so it is rewound before the reader starts.
                            stream.Position = 0;
                            using (var reader = new StreamReader(stream))
                            {
                                string content = await reader.ReadToEndAsync();
                                // Example: "a1;b2;c3" gives parts[0] "a1", parts[1] "b2" and
                                // parts[2] "c3". With fewer fields, the later index throws, and
                                // the outer catch ends the whole update without running the
                                // updater.
                                string[] parts = content.Split(';');

                                // An empty field means no platform package is offered, and a field
                                // equal to CHash means the installed platform program already
                                // matches.
                                if (!string.IsNullOrEmpty(parts[0]) && parts[0] != CHash)
                                {
                                    // The zip shares the program's base name. For a program file
                                    // "X.exe", the remote file is /u/X.zip and the local file is
                                    // temp\X.zip.
                                    string fileNameOnly = Path.GetFileNameWithoutExtension(Client.Program.programExeNamePlatform);
                                    FtpStatus downloadSuccess = client.DownloadFile(Path.Combine(Client.Program.programPathStudent, "temp", fileNameOnly + ".zip"), "/u/" + fileNameOnly + ".zip", FtpLocalExists.Overwrite);
                                    if (downloadSuccess == FtpStatus.Success)
                                    {
                                        bool extractSuccess = await ExtractZipFile(fileNameOnly);
                                        if (extractSuccess)
                                        {
                                            updated = true;
                                        }
                                    }
                                    // The zip is removed whether or not the download or unpack
                                    // worked, so no archive is left in temp for a later unpack to
                                    // trip over; delete errors are ignored.
                                    try
                                    {
                                        File.Delete(Path.Combine(Client.Program.programPathStudent, "temp", fileNameOnly + ".zip"));
                                    }
                                    catch { }

                                    // Waits one second after handling the platform package, before
                                    // the client's own package is checked.
                                    await Task.Delay(1000);
                                }

                                // Cloud clients compare field 1 and PC clients compare field 2.
                                // Both compare against FHash, which GetFState computes from
                                // whichever own program clientTypeIsPC selects.
                                if (!Client.Program.clientTypeIsPC)
                                {
                                    if (!string.IsNullOrEmpty(parts[1]) && parts[1] != FHash)
                                    {
                                        string fileNameOnly = Path.GetFileNameWithoutExtension(Client.Program.programExeNameCloud);
                                        FtpStatus downloadSuccess = client.DownloadFile(Path.Combine(Client.Program.programPathStudent, "temp", fileNameOnly + ".zip"), "/u/" + fileNameOnly + ".zip", FtpLocalExists.Overwrite);
                                        if (downloadSuccess == FtpStatus.Success)
                                        {
                                            bool extractSuccess = await ExtractZipFile(fileNameOnly);
                                            if (extractSuccess)
                                            {
                                                updated = true;
                                            }
                                        }
                                        try
                                        {
                                            File.Delete(Path.Combine(Client.Program.programPathStudent, "temp", fileNameOnly + ".zip"));
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(parts[2]) && parts[2] != FHash)
                                    {
                                        string fileNameOnly = Path.GetFileNameWithoutExtension(Client.Program.programExeNamePC);
                                        FtpStatus downloadSuccess = client.DownloadFile(Path.Combine(Client.Program.programPathStudent, "temp", fileNameOnly + ".zip"), "/u/" + fileNameOnly + ".zip", FtpLocalExists.Overwrite);
                                        if (downloadSuccess == FtpStatus.Success)
                                        {
                                            bool extractSuccess = await ExtractZipFile(fileNameOnly);
                                            if (extractSuccess)
                                            {
                                                updated = true;
                                            }
                                        }
                                        try
                                        {
                                            File.Delete(Path.Combine(Client.Program.programPathStudent, "temp", fileNameOnly + ".zip"));
                                        }
                                        catch { }
                                        
                                    }
                                }
                            }
                        }
                    }
                }

                // RunUpdater ends by calling GetFState, so the hashes this method compares against
                // are reread after the updater is started.
                if (updated)
                {
                    RunUpdater();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Unpacks temp\&lt;fileName&gt;.zip into temp itself on a thread-pool thread and returns
        /// true on success. Any exception gives false, for example a missing zip, or an entry whose
        /// file already exists, since ExtractToDirectory without an overwrite flag does not replace
        /// files.
        /// </summary>
        private async Task<bool> ExtractZipFile(string fileName)
        {
            string zipFilePath = Path.Combine(Client.Program.programPathStudent, "temp", fileName + ".zip");
            string extractPath = Path.Combine(Client.Program.programPathStudent, "temp");

            try
            {
                if (!Directory.Exists(extractPath))
                {
                    Directory.CreateDirectory(extractPath);
                }

                // Task.Run keeps the unpacking off the thread that awaits this method.
                await Task.Run(() =>
                {
                    System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, extractPath);
                });

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Starts the updater from programPathStudent after a one-second pause. Whatever happens,
        /// the finally block rereads the program hashes and size through GetFState.
        /// </summary>
        private async void RunUpdater()
        {
            string exeName = Client.Program.programUpdatorName;
            // On non-PC clients the updater name is given an ".exe" extension in place of its own,
            // so "upd.bin" becomes "upd.exe". PC clients use programUpdatorName unchanged.
            if(!Client.Program.clientTypeIsPC)
            {
                exeName = Path.GetFileNameWithoutExtension(Client.Program.programUpdatorName) + ".exe"; 
            }
            string updaterPath = Path.Combine(Client.Program.programPathStudent, exeName);

            try
            {
                // With UseShellExecute false, the file is started directly as an executable rather
                // than through the shell's file associations.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = updaterPath,
                    UseShellExecute = false
                };

                // Disposing the Process object only releases this side's handle; the started
                // updater keeps running after the using block.
                using (Process process = new Process { StartInfo = startInfo })
                {
                    await Task.Delay(1000);
                    process.Start();
                }
            }
            catch
            {
                
            }

            finally
            {
                GetFState();
            }
        }
        /// <summary>
        /// Uploads msg as UTF-8 text into the /&lt;Base64 of id@password&gt;/cc folder over the
        /// contents connection. The file is named one past the highest numeric name already there.
        /// Returns true only when an upload reports success; any exception in the setup steps, such
        /// as a failed listing, ends as false.
        /// </summary>
        public async Task<bool> SendChatMessage(string msg)
        {
            string hostIP = TGClient.SVRIP;
            string userName = ftpServerID;
            string userPassWord = ConvertToBase64(ftpServerPASS);
            // passWordCode is this client's folder name, built the same way as the folder PollFTP
            // lists for commands.
            string passWordCode = ConvertToBase64(ftpServerID + "@" + ftpServerPASS);
            string url = "/" + passWordCode + "/cc";
            string nextFileName = "1";
            int maxRetries = 5;
            int delayMilliseconds = 3000;
            bool result = false;
            try
            {
                // InitializeFtpClient(1) is the reconnect this class uses for clientContents; 0 is
                // used for client and 2 for clientDownload.
                if (clientContents == null || !clientContents.IsConnected)
                {
                    InitializeFtpClient(1);
                }

                FtpListItem[] items = clientContents.GetListing(passWordCode);
                // The cc folder is looked up by name, ignoring case, and is created only when
                // absent, so the existing message files are kept.
                bool exists = items.Any(item => item.Name.Equals("cc", StringComparison.OrdinalIgnoreCase));
                if (!exists)
                {
                    clientContents.CreateDirectory(url);
                }

                FtpListItem[] items1 = clientContents.GetListing(url);
                // With files present, the new name is the highest number plus one: names "1", "2",
                // "7" and "tmp" give "8". When no name parses as a number, DefaultIfEmpty(0) makes
                // the name "1".
                if (items1.Length > 0)
                {
                    // 이미 존재하는 파일 중 가장 높은 숫자 찾기
                    int maxNumber = items1
                                    .Select(item => item.Name)
                                    .Where(name => int.TryParse(name, out _))
                                    .Select(name => int.Parse(name))
                                    .DefaultIfEmpty(0)
                                    .Max();

                    // 다음 파일 이름은 가장 높은 숫자 + 1
                    int nextNumber = maxNumber + 1;
                    nextFileName = nextNumber.ToString();

                    // Up to five tries with no pause between them. A failed status or an exception
                    // just moves on to the next try, and a success stops the loop.
                    for (int attempt = 0; attempt < maxRetries; attempt++)
                    {
                        try
                        {
                            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(msg)))
                            {
                                // With Overwrite, a file of the same name that was written after
                                // the listing is replaced by this message.
                                var uploadStatus = clientContents.UploadStream(ms, url + "/" + nextFileName, FtpRemoteExists.Overwrite, false);
                                if (uploadStatus != FtpStatus.Success)
                                {
                                    result = false;
                                }
                                else
                                {
                                    result = true;
                                    break;
                                }
                                
                            }
                        }
                        catch (Exception ex)
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    // An empty cc folder always gets the file "1". The first try waits 100 ms and
                    // each retry waits 3000 ms, so five failed tries spend 100 + 4 × 3000 = 12,100
                    // ms waiting.
                    for (int attempt = 0; attempt < maxRetries; attempt++)
                    {
                        try
                        {
                            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(msg)))
                            {
                                if (attempt > 0)
                                {
                                    await Task.Delay(delayMilliseconds);
                                }
                                else
                                {
                                    await Task.Delay(100);
                                }
                                var uploadStatus = clientContents.UploadStream(ms, url + "/1", FtpRemoteExists.Overwrite, false);
                                if (uploadStatus != FtpStatus.Success)
                                {
                                    result = false;
                                }
                                else
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            result = false;
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            // result is the outcome of the last try, or false when the setup before the tries
            // threw.
            return result;
        }


        /// <summary>
        /// Collects each interface's hardware address as dash-separated byte pairs, joins them with
        /// ";" and returns the UTF-8 bytes. For example, "001A2B3C4D5E" becomes
        /// "00-1A-2B-3C-4D-5E". Interfaces whose address text is empty are skipped, so a machine
        /// with no such addresses yields an empty array.
        /// </summary>
        public static byte[] GetAllMacAddresses()
        {
            List<string> macAddresses = new List<string>();

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                string macAddress = nic.GetPhysicalAddress().ToString();
                if (!string.IsNullOrEmpty(macAddress))
                {
                    // Format MAC address with dashes (-)
                    string formattedMac = string.Join("-", Enumerable.Range(0, macAddress.Length / 2)
                        .Select(i => macAddress.Substring(i * 2, 2)));

                    macAddresses.Add(formattedMac);
                }
            }

            // Join the MAC addresses with a separator (e.g., ";")
            string result = string.Join(";", macAddresses);

            // Convert the resulting string to a byte array
            byte[] byteArray = Encoding.UTF8.GetBytes(result);

            return byteArray;
        }
        public static byte[] GetAllIpAddresses()
        {
            List<string> ipAddresses = new List<string>();

            // Get all network interfaces
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties ipProperties = nic.GetIPProperties();
                
                foreach (UnicastIPAddressInformation ip in ipProperties.UnicastAddresses)
                {
                    // Filter for IPv4 addresses only
                    if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {

                        string ipAddress = ip.Address.ToString();
                        if (ipAddress != "127.0.0.1") // Exclude the loopback address
                        {
                            ipAddresses.Add(ipAddress);
                        }
                    }
                }
            }

            // Join all IP addresses with a separator (e.g., ";")
            string result = string.Join(";", ipAddresses);

            // Convert the string to a byte array
            byte[] byteArray = Encoding.UTF8.GetBytes(result);

            return byteArray;
        }
        /// <summary>
        /// Acts on one command entry from this client's FTP folder, chosen by its name lastPart.
        /// Exact names are tested first, then any name containing "i-". Names that match no branch,
        /// such as an entry already renamed with a trailing "1", are ignored. The transfer commands
        /// ce, to, tc, fs and fr start on the thread pool and return at once; the others run in
        /// place, and an exception stops only this entry.
        /// </summary>
        private async void FTPCommandProcess(string url, string userPath, string userName, string password, string lastPart)
        {
            try
            {
                if(lastPart == "ce")
                {
                    // The cloud contents zip is downloaded and unpacked into cloudplatform on a
                    // thread-pool thread, so this call returns before that work finishes.
                    _ = Task.Run(() => CopyFtpContentsZipFileToLocal(userName, password, userPath, lastPart));
                }
                else if(lastPart == "cs")
                {
                    // Each file in the cs folder is one chat message. Its text goes to
                    // CF.Invoke_ShowChatMsg and the file is then deleted. When the folder is
                    // empty, the folder itself is removed.
                    FtpListItem[] items = client.GetListing(userPath + "/" + lastPart);
                    if (items.Length != 0)
                    {
                        foreach (var item in items)
                        {
                            try
                            {
                                using (var stream = new MemoryStream())
                                {
                                    var file = item.Name;
                                    bool success = client.DownloadStream(stream, userPath + "/" + lastPart + "/" + file);
                                    if (success)
                                    {
                                        stream.Position = 0;
                                        using (var reader = new StreamReader(stream))
                                        {
                                            string content = await reader.ReadToEndAsync();
                                            CF.Invoke_ShowChatMsg(content);
                                            // The message file is deleted only after it was read
                                            // and passed on, so a failed download leaves it in
                                            // place for the next poll.
                                            DeleteFtpFile("/" + userPath + "/" + lastPart + "/" + file, userName, password, 0);
                                        }
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                    else
                    {
                        // Removing the empty cs folder drops it from later listings of this
                        // client's folder.
                        DeleteFtpDirectory("/" + userPath + "/" + lastPart, userName, password);
                    }
                }
                else if (lastPart == "cd")
                {
                    try
                    {
                        // The three-second pause separates TGClient.End_reg from
                        // TGClient.Kill_clf. The cloudplatform folder is cleared only after both
                        // have run, and the cd entry is deleted last.
                        TGClient.End_reg();
                        await Task.Delay(3000);
                        TGClient.Kill_clf();
                        string cloudplatformPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "cloudplatform");
                        TGClient.ConClearDir(cloudplatformPath);
                        TGU.SetSearch(false);
                        DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
                    }
                    catch
                    {

                    }
                }
                else if (lastPart == "se")
                {
                    try
                    {
                        // se and the other state commands (sd, ie, id, ne, nd, ue, ud) finish with
                        // type 1. The entry is renamed rather than deleted, so it stays on the
                        // server under a name no branch here handles.
                        ScrLockForm.InvokeLockSCR(false, "", null);
                        SK.SendState();
                        DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 1);
                    }
                    catch
                    {

                    }
                }
                else if (lastPart == "sd")
                {
                    // The lock text comes from the shared /s/s.txt, not from this entry; see
                    // ScreenLockFromFTP.
                    ScreenLockFromFTP(url, userPath, userName, password, lastPart);
                }
                else if (lastPart == "ie")
                {
                    TGU.SetINet(true);
                    TGClient.INTER_UNLOCK();
                    SK.SendState();
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 1);
                }
                else if (lastPart == "id")
                {
                    InternetLockFromFTP(userPath, userName, password, lastPart);
                }
                else if (lastPart == "fd")
                {
                    // fd clears both the 보낼파일 and the 받은파일 folders under "<programName> 공유폴더" in
                    // My Documents; ds and dr below each clear just one of them.
                    string MyDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    string spath = Path.Combine(MyDocumentsPath, Client.Program.programName + " 공유폴더", "보낼파일");
                    string rpath = Path.Combine(MyDocumentsPath, Client.Program.programName + " 공유폴더", "받은파일");
                    TGU.ClearDir(spath);
                    TGU.ClearDir(rpath);
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
                }
                else if (lastPart == "ds")
                {
                    string MyDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    string spath = Path.Combine(MyDocumentsPath, Client.Program.programName + " 공유폴더", "보낼파일");
                    TGU.ClearDir(spath);
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
                }
                else if (lastPart == "dr")
                {
                    string MyDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    string rpath = Path.Combine(MyDocumentsPath, Client.Program.programName + " 공유폴더", "받은파일");
                    TGU.ClearDir(rpath);
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
                }
                else if (lastPart.Contains("i-"))
                {
                    InternetOpenFromFTP(userPath, userName, password, lastPart);
                }
                else if (lastPart == "te")
                {
                    // te uses the existing SK, while rc below builds a new TGClient bound to this
                    // form for the same call.
                    SK.Tvnexec();
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
                }
                else if (lastPart == "dc")
                {
                    // dc clears the cloudplatform folder without the End_reg and Kill_clf steps
                    // that cd performs first.
                    string cloudplatformPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "cloudplatform");
                    TGClient.ConClearDir(cloudplatformPath);
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
                }
                else if (lastPart == "ne")
                {
                    SearchOpenFromFTP(url, userPath, userName, password, lastPart);
                }
                else if (lastPart == "nd")
                {
                    TGU.SetSearch(false);
                    SK.SendState();
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 1);
                }
                else if (lastPart == "ue")
                {
                    // Writes the string "1" for ue, or "0" for ud below, as the value user under
                    // HKCU\Software\clfplatform, creating either key when it is missing.
                    using (RegistryKey rk = Registry.CurrentUser.CreateSubKey("Software")
                        .CreateSubKey("clfplatform"))
                    {
                        rk.SetValue("user", "1");
                    }
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 1);
                }
                else if (lastPart == "ud")
                {
                    using (RegistryKey rk = Registry.CurrentUser.CreateSubKey("Software")
                        .CreateSubKey("clfplatform"))
                    {
                        rk.SetValue("user", "0");
                    }
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 1);
                }
                else if (lastPart == "rc")
                {
                    TGClient cl = new TGClient(this);
                    cl.Tvnexec();
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
                }
                else if (lastPart == "pc")
                {
                    PublicUserNameChangeFromFTP(url, userPath, userName, password, lastPart);
                }
                else if (lastPart == "to")
                {
                    // For to, tc, fs and fr the entry is a folder whose files are the items. The
                    // worker gets the folder path without a leading "/" and adds it when deleting
                    // items.
                    string userPathWithLastPart = userPath + "/" + lastPart;
                    _ = Task.Run(() => TabOpenFromFTP(url, userPathWithLastPart, userName, password));
                }
                else if (lastPart == "tc")
                {
                    string userPathWithLastPart = userPath + "/" + lastPart;
                    _ = Task.Run(() => TabCloseFromFTP(url, userPathWithLastPart, userName, password));
                }
                else if (lastPart == "fs")
                {
                    string userPathWithLastPart = userPath + "/" + lastPart;
                    _ = Task.Run(() => FileReceiveFromFTP(url, userPathWithLastPart, userName, password));
                }
                else if (lastPart == "fr")
                {
                    string userPathWithLastPart = userPath + "/" + lastPart;
                    _ = Task.Run(() => FileSendToFTP(url, userPathWithLastPart, userName, password));
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds an FtpWebRequest for url with the given login and FTP method, for example
        /// WebRequestMethods.Ftp.DeleteFile, and returns it without sending it.
        /// </summary>
        private FtpWebRequest CreateFtpRequest(string url, string userName, string password, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);
            request.Credentials = new NetworkCredential(userName, password);
            request.Method = method;
            return request;
        }

        /// <summary>
        /// Finishes a command entry over the command connection: type 0 deletes the file at url,
        /// type 1 renames it, and any other type does nothing. client is reconnected through
        /// InitializeFtpClient(0) when it is down. The method awaits nothing, so despite async void
        /// it runs to the end before returning, and every error is dropped.
        /// </summary>
        private async void DeleteFtpFile(string url, string userName, string password, int type)
        {
            if (client == null || !client.IsConnected)
            {
                InitializeFtpClient(0);
            }
            try
            {
                if (type == 0)
                {
                    client.DeleteFile(url);
                }
                else if (type == 1)
                {
                    // Example: "/abc/se" becomes "/abc/se1". Overwrite lets the rename succeed
                    // even when an earlier se1 is still there.
                    client.MoveFile(url, url + "1", FtpRemoteExists.Overwrite);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Removes the folder at url over the command connection, reconnecting first when needed;
        /// failures are dropped.
        /// </summary>
        private async void DeleteFtpDirectory(string url, string userName, string password)
        {
            if (client == null || !client.IsConnected)
            {
                InitializeFtpClient(0);
            }
            try
            {
                client.DeleteDirectory(url);
            }
            catch (Exception ex)
            {
            }
           
        }
        /// <summary>
        /// Downloads the lock text from the shared /s/s.txt, locks the screen with it, reports
        /// state, and renames the sd entry to sd1. When the download reports failure nothing else
        /// happens and the sd entry stays, so the next poll tries again.
        /// </summary>
        private async void ScreenLockFromFTP(string remoteFilePath, string userPath, string userName, string password, string lastPart)
        {
            string fileName = "/s/s.txt";
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    bool success = client.DownloadStream(memoryStream, fileName);
                    if (success)
                    {
                        memoryStream.Position = 0;
                        using (var reader = new StreamReader(memoryStream))
                        {
                            string remoteContent = await reader.ReadToEndAsync();
                            ScrLockForm.InvokeLockSCR(true, remoteContent, null);
                            TGClient.SCR_LOCK();
                            SK.SendState();
                            DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Uploads every file directly inside My Documents\&lt;programName&gt; 공유폴더\보낼파일, leaving
        /// out subfolders, to /f/r/ over the download connection. The fr entry is renamed to fr1
        /// only when no upload reported failure; an exception leaves the entry for the next poll.
        /// While one run is active, FileSendToFTPRunning makes other calls return at once.
        /// </summary>
        private async void FileSendToFTP(string remoteFilePath, string userPathWithLastPart, string userName, string password)
        {
            if (FileSendToFTPRunning == true)
            {
                return;
            }
            FileSendToFTPRunning = true;
            string MyDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string directoryPath = Path.Combine(MyDocumentsPath, Client.Program.programName + " 공유폴더", "보낼파일");
            try
            {
                
                string[] files = Directory.GetFiles(directoryPath);
                bool allUploadsSuccessful = true;
                // An empty folder only shows a notice at this form's location.
                // allUploadsSuccessful stays true, so the fr entry is still renamed and the
                // request counts as done.
                if (files.Length == 0)
                {
                    NotificationForm.ShowNotification("내 문서의 [보낼파일] 폴더에 파일이 없습니다.", Location);
                }
                else
                {
                    if (clientDownload == null || !clientDownload.IsConnected)
                    {
                        InitializeFtpClient(2);
                    }
                    string upass = DecodeBase64(password);
                    string uplace = userName + "@" + upass + "_";
                    foreach (string file in files)
                    {
                        string fileName = Path.GetFileName(file);

                        // The final true lets FluentFTP create missing remote folders, and
                        // Overwrite replaces a remote file of the same name.
                        var status = clientDownload.UploadFile(
                            file,
                            "/f/r/" + uplace + fileName,
                            FtpRemoteExists.Overwrite,
                            true
                        );

                        // A failed file does not stop the loop, so the remaining files are still
                        // sent; the flag only keeps the fr entry from being renamed.
                        if (status != FtpStatus.Success)
                        {
                            allUploadsSuccessful = false;
                            continue;
                        }
                    }
                }
                

                if (allUploadsSuccessful)
                {
                    DeleteFtpFile("/" + userPathWithLastPart, userName, password, 1);
                }
            }
            catch
            {
            }
            finally
            {
                FileSendToFTPRunning = false;
            }
        }
        /// <summary>
        /// True when candidatePath, once made absolute, is baseFolder itself or lies under it,
        /// ignoring case and trailing separators. With base C:\A\R, "C:\A\R\..\x" resolves to
        /// C:\A\x and gives false. "C:\A\R2\y" also gives false, because the prefix must end with a
        /// separator. Paths that cannot be resolved give false.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string candidatePath)
        {
            try
            {
                string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string fullPath = Path.GetFullPath(candidatePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
                    || fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Carries out an fs command. Each item in the folder names a folder or file to copy into
        /// My Documents\&lt;programName&gt; 공유폴더\받은파일, and each item is deleted once handled. A
        /// failed item stays, so the fs folder outlives this call and the next poll runs it again;
        /// once the folder is empty, it is removed and the job ends. FileReceiveFromFTPRunning
        /// keeps runs from overlapping.
        /// </summary>
        private async void FileReceiveFromFTP(string remoteFilePath, string userPathWithLastPart, string userName, string password)
        {
            if (FileReceiveFromFTPRunning == true)
            {
                return;
            }
            FileReceiveFromFTPRunning = true;
            
            try
            {
                if (clientDownload == null || !clientDownload.IsConnected)
                {
                    InitializeFtpClient(2);
                }
                List<string> contents = new List<string>();
                try
                {
                    // A failed listing is swallowed and leaves contents empty, which takes the
                    // same path as an empty folder below.
                    FtpListItem[] items = clientDownload.GetListing(userPathWithLastPart);
                    foreach (var item in items)
                    {
                        contents.Add(item.Name);
                    }
                }
                catch (Exception ex) { }
                bool allSuccessful = true;
                string MyDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string mainpath = Path.Combine(MyDocumentsPath, Client.Program.programName + " 공유폴더", "받은파일");
                // An empty fs folder means every item is done. The folder is removed, Explorer
                // opens the receive folder, and the download connection is closed and set to null,
                // so the next job connects afresh.
                if (contents.Count < 1)
                {
                    DeleteFtpDirectory("/" + userPathWithLastPart, userName, password);
                    Process.Start("explorer.exe", "\"" + mainpath + "\"");
                    try
                    {
                        clientDownload.Disconnect();
                        clientDownload.Dispose();
                        clientDownload = null;
                    }
                    catch { }
                    return;
                }
                foreach (var content in contents)
                {
                    if (!content.Equals(".") && !content.Equals(".."))
                    {
                        int attempt = 0;
                        bool fileProcessed = false;
                        // The body runs once: attempt becomes 1 on the first pass, so attempt < 1
                        // ends the loop whatever the outcome.
                        while (attempt < 1 && !fileProcessed)
                        {
                            attempt++;
                            // Item names are one type letter followed by the Base64 of a path
                            // relative to 받은파일. For example, "d" plus Base64 of "sub" creates the
                            // folder sub, and any other first letter downloads a file.
                            string sType = content.Substring(0, 1);
                            string sfile = content.Substring(1);
                            string file = DecodeBase64(sfile);
                            // A decoded path that leads outside 받은파일, such as "..\x", is skipped,
                            // and its item is left on the server.
                            if (!IsPathInsideFolder(mainpath, Path.Combine(mainpath, file)))
                            {
                                break;
                            }
                            if (sType == "d")
                            {
                                if (!Directory.Exists(Path.Combine(mainpath, file)))
                                {
                                    try
                                    {
                                        Directory.CreateDirectory(Path.Combine(mainpath, file));
                                        fileProcessed = true;
                                    }
                                    catch { }
                                }
                                else
                                {
                                    fileProcessed = true;
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The backslash path is re-encoded one part at a time for the
                                    // server. For example, "sub\a.txt" becomes /f/s/ +
                                    // Base64("sub") + "/" + Base64("a.txt").
                                    string[] components = file.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                                    // 각 컴포넌트를 Base64로 인코딩
                                    string encodedPath = string.Join("/", components.Select(s => ConvertToBase64(s)));

                                    string remoteFilePaths = "/f/s/" + encodedPath;

                                    string localFilePath = Path.Combine(mainpath, file);

                                    // 로컬 디렉토리 확인 및 생성
                                    string localDirectory = Path.GetDirectoryName(localFilePath);
                                    try
                                    {
                                        if (!Directory.Exists(localDirectory))
                                        {
                                            Directory.CreateDirectory(localDirectory);
                                        }
                                    }
                                    catch { }

                                    // 파일 다운로드 시도
                                    FtpStatus downloadSuccess = clientDownload.DownloadFile(
                                        localFilePath,
                                        remoteFilePaths,
                                        FtpLocalExists.Overwrite
                                    );

                                    if (downloadSuccess == FtpStatus.Success)
                                    {
                                        fileProcessed = true;
                                    }
                                    else
                                    {
                                        fileProcessed = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // With attempt at 1 this waits one second before the item is
                                    // given up for this run.
                                    await Task.Delay(1000 * attempt);
                                    if (attempt == 1)
                                    {
                                        allSuccessful = false;
                                    }
                                }
                            }
                            
                            
                            // Only a processed item is deleted; folders that already existed count
                            // as processed.
                            if (fileProcessed)
                            {
                                DeleteFtpFile("/" + userPathWithLastPart + "/" + content, userName, password, 0);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                FileReceiveFromFTPRunning = false;
            }
        }
        /// <summary>
        /// Carries out a to command. Each item is the Base64 of an address or a file name to open
        /// as cloud contents. If cloudplatform.xml already exists, the item is added as a line of
        /// t.bin; otherwise a new xml is written with the item as its internet file. Each handled
        /// item is deleted, and an empty folder is removed along with the download connection.
        /// TabWorkFromFTPRunning is shared with TabCloseFromFTP, so the two never edit t.bin at the
        /// same time.
        /// </summary>
        private async void TabOpenFromFTP(string remoteFilePath, string userPathWithLastPart, string userName, string password)
        {
            if (TabWorkFromFTPRunning == true)
            {
                return;
            }
            TabWorkFromFTPRunning = true;
            try
            {
                if (clientDownload == null || !clientDownload.IsConnected)
                {
                    InitializeFtpClient(2);
                }
                List<string> contents = new List<string>();
                try
                {
                    FtpListItem[] items = clientDownload.GetListing(userPathWithLastPart);
                    foreach (var item in items)
                    {
                        contents.Add(item.Name);
                    }
                }
                catch (Exception ex) {}
                bool allSuccessful = true;
                if (contents.Count < 1)
                {
                    DeleteFtpDirectory("/" + userPathWithLastPart, userName, password);
                    try
                    {
                        clientDownload.Disconnect();
                        clientDownload.Dispose();
                        clientDownload = null;
                    }
                    catch { }
                    return;
                }
                foreach (var encodedFileName in contents)
                {
                    if (!encodedFileName.Equals(".") && !encodedFileName.Equals(".."))
                    {
                        int attempt = 0;
                        bool fileProcessed = false;
                        while (attempt < 1 && !fileProcessed)
                        {
                            attempt++;
                            string fileName = DecodeBase64(encodedFileName);
                            try
                            {
                                string content = fileName;
                                string downloadPath = null;
                                string UserProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                                string spath = Path.Combine(UserProfilePath, "cloudplatform");
                                if (content.Contains("youtube.com/watch"))
                                {
                                    content = YouTubeWrite(content) + ".html";
                                }
                                string cloudzippath = Path.Combine(spath, "cloudplatform.zip");
                                string cloudxmlpath = Path.Combine(spath, "cloudplatform.xml");
                                // The branch depends on whether cloudplatform.xml exists: with it
                                // the item joins the t.bin list, and without it the item becomes
                                // the first contents.
                                if (File.Exists(cloudxmlpath))
                                {
                                    string tpath = Path.Combine(spath, "t.bin");
                                    if (File.Exists(tpath))
                                    {
                                        try
                                        {
                                            // Lines are trimmed before the comparison, so "x " and
                                            // "x" count as the same entry and no duplicate is
                                            // added.
                                            var lines = File.ReadAllLines(tpath).Select(line => line.Trim()).ToList();  // 줄 앞뒤 공백 및 개행 문자 제거
                                            if (!lines.Contains(content))  // URL이 이미 존재하는지 확인
                                            {
                                                lines.Add(content);  // URL 추가
                                                File.WriteAllLines(tpath, lines);  // 파일에 다시 쓰기
                                            }
                                            fileProcessed = true;
                                        }
                                        catch (Exception ex)
                                        {
                                            await Task.Delay(1000 * attempt);  // 지연 시간 추가
                                            if (attempt == 1) // 마지막 시도에서도 실패하면
                                            {
                                                allSuccessful = false;  // 작업 성공 여부 업데이트
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // A missing t.bin is created holding just this one
                                            // item.
                                            File.WriteAllText(tpath, content);
                                            fileProcessed = true;
                                        }
                                        catch (Exception ex)
                                        {
                                            await Task.Delay(1000 * attempt);  // 지연 시간 추가
                                            if (attempt == 1) // 마지막 시도에서도 실패하면
                                            {
                                                allSuccessful = false;  // 작업 성공 여부 업데이트
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Any old cloudplatform.zip is deleted before the new xml is
                                    // written.
                                    if (File.Exists(cloudzippath))
                                    {
                                        File.Delete(cloudzippath);
                                    }
                                    // Local ".html" pages get their full path, for example
                                    // "<profile>\cloudplatform\abc123.html". Any other item, such
                                    // as a web address, is written unchanged.
                                    if (Path.GetExtension(content).ToLower().Equals(".html"))
                                    {
                                        content = Path.Combine(spath, content);
                                    }

                                    // The item is placed inside the CDATA of the 인터넷파일 element,
                                    // and the other elements stay empty.
                                    string cloudxmlbody = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><Books><제목></제목><참고></참고><세부내용><![CDATA[]]></세부내용><교재파일></교재파일><예제파일></예제파일><실행파일></실행파일><인터넷파일><![CDATA[" + content + "]]></인터넷파일><html파일></html파일></Books>";
                                    File.WriteAllText(cloudxmlpath, cloudxmlbody);
                                    TGFileServer.ConClose();
                                    fileProcessed = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                await Task.Delay(1000 * attempt);  // 지연 시간 추가
                                if (attempt == 1) // 마지막 시도에서도 실패하면
                                {
                                    allSuccessful = false;  // 작업 성공 여부 업데이트
                                }
                            }
                            // The item is deleted from the server only after it was written into
                            // t.bin or the xml.
                            if (fileProcessed)
                            {
                                DeleteFtpFile("/" + userPathWithLastPart + "/" + encodedFileName, userName, password, 0);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                TabWorkFromFTPRunning = false;
            }
        }

        /// <summary>
        /// The socketConnectionType value that switches CONNTMR_Tick from socket login to FTP
        /// polling.
        /// </summary>
        public const string FTPTYPE = "ftp";
        /// <summary>
        /// The UDP port that StartBroadCastListener binds for classroom announcements.
        /// </summary>
        public const int BDPORT = 20212;

        /// <summary>
        /// Any value other than FTPTYPE, including the initial empty string, keeps CONNTMR_Tick in
        /// socket mode.
        /// </summary>
        public static string socketConnectionType = "";
        /// <summary>
        /// The FTP login; PollFTP and SendChatMessage build this client's folder name from Base64
        /// of "id@password".
        /// </summary>
        public static string ftpServerID = "";
        public static string ftpServerPASS = "";
        /// <summary>
        /// Filled by GetFState: CHash from the platform program, and FHash and FSize from this
        /// client's own program. Each is "" when its file is missing.
        /// </summary>
        public static string FSize = "";
        public static string CHash = "";
        public static string FHash = "";
        public static volatile bool internetLocked = false;
        /// <summary>
        /// True while PublicUserNameChangeFromFTP saves the new name and refreshes the login.
        /// </summary>
        public static volatile bool PUBLICNAMECHANGING = false;

        /// <summary>
        /// One tuple per announced classroom: the "x@password@label@serverIP" part and the text
        /// after "|". AddReceivedMessage edits the list only while holding _receivedMessages.
        /// </summary>
        public static readonly List<Tuple<string, string>> receivedMessages = new List<Tuple<string, string>>();
        public static readonly System.Threading.SemaphoreSlim _receivedMessages = new System.Threading.SemaphoreSlim(1, 1);
        public static string[] publicClass = { "공용", "특별실", "컴퓨터실" };
        /// <summary>
        /// A DateTime.Ticks value; BDTMR_Tick opens the list by itself only once a full minute has
        /// passed since this value.
        /// </summary>
        public static long CHECKTM = 0;
        /// <summary>
        /// Set when the classroom list is opened; while true, BDTMR_Tick does not open another.
        /// </summary>
        public static bool openfrmys = false;
        public static bool conWhile = true;
        /// <summary>
        /// While true BDTMR_Tick does not open the list; the timer from StartBdFormTimer sets it
        /// back to false.
        /// </summary>
        public static bool broadCastReceiveFormDisabled = false;
        /// <summary>
        /// Kept in a field so the next StartBdFormTimer call can dispose the pending timer, and so
        /// the timer stays referenced until it fires.
        /// </summary>
        private static System.Threading.Timer bdFormTimer;

        public string MBOXCAPTION = Client.Program.programName;
        public string MBOXCAPTION2 = Client.Program.programName;
        public ChatForm CF;
        public TGClient SK;
        public TaskbarForm TF;
        public WinEvent WE = new WinEvent();
        public bool AUTOCONN = false;
        public volatile bool scrimgStop = false;
        public bool PortYS = false;
        public bool RegYS = false;

        /// <summary>
        /// Reconnected through InitializeFtpClient(0), (1) and (2) respectively.
        /// </summary>
        private FtpClient client;
        private FtpClient clientContents;
        private FtpClient clientDownload;
        private bool clientReconnected;
        private bool clientContentsReconnected;
        private bool clientDownloadReconnected;
        private int clientConnectCounter = 0;
        /// <summary>
        /// Busy flags written and read from thread-pool threads, hence volatile.
        /// </summary>
        private volatile bool FileSendToFTPRunning = false;
        private volatile bool FileReceiveFromFTPRunning = false;
        private volatile bool TabWorkFromFTPRunning = false;
        /// <summary>
        /// Each is 0 or 1. CONNTMR_Tick sets them with Interlocked.Exchange, and the worker's
        /// finally puts back 0, so at most one socket connect and one FTP poll run at a time.
        /// </summary>
        private int connecting = 0;
        private int ftpPolling = 0;
        private System.Net.Sockets.UdpClient bdListener;

        /// <summary>
        /// Builds the helpers before the timers start. ReadSVRIP and GetFState load the server
        /// address and program hashes, CF and TF are created, and the broadcast listener binds, so
        /// the first ticks of INITTMR, BDTMR and PORTTMR find everything in place.
        /// </summary>
        public ClientMainForm()
        {
            InitializeComponent();
            SetIconBasedOnOEM(this);
            Text = MBOXCAPTION;
            NFI.Icon = Icon;
            NFI.Text = MBOXCAPTION;
            Client.ApplicationSettings.UI = this;
            new ScrLockForm();
            SK = new TGClient(this);
            TGClient.ReadSVRIP();
            GetFState();
            CF = new ChatForm(this);
            // Reading Handle creates the chat window's native handle now, so calls marshalled onto
            // it work before it is ever shown.
            IntPtr cfHandle = CF.Handle;
            // Created without a taskbar button, as its Load asks: changing it inside Load makes
            // Mono recreate the window and run Load a second time, leaving a blank label on top.
            TF = new TaskbarForm { ShowInTaskbar = false };
            TF.Show();
            ShowCFG();
            StartBroadCastListener();
            INITTMR.Start();
            BDTMR.Start();
            PORTTMR.Start();
        }

        /// <summary>
        /// Shows or hides the form with one flag. Showing also reruns ShowCFG and brings the form
        /// to the front.
        /// </summary>
        public void Show(bool sw)
        {
            Visible = sw;
            if (sw)
            {
                ShowCFG();
                Activate();
            }
        }

        /// <summary>
        /// Starts connecting to the teacher, and keeps retrying while the connection is down.
        /// </summary>
        public void Run()
        {
            // The direct CONNTMR_Tick call makes the first attempt happen now instead of one timer
            // interval later.
            AUTOCONN = true;
            SetButtonEnabled();
            CONNTMR.Start();
            CONNTMR_Tick(this, EventArgs.Empty);
        }

        public void Stop()
        {
            // AUTOCONN is cleared first, so a tick that is already queued returns without
            // reconnecting; the socket and FTP connections are then closed.
            AUTOCONN = false;
            CONNTMR.Stop();
            SetButtonEnabled();
            SK.Close();
            FtpClientDisconnect();
        }

        private void INITTMR_Tick(object sender, EventArgs e)
        {
            // INITTMR fires once: it stops itself before calling Run.
            INITTMR.Stop();
            Run();
        }

        /// <summary>
        /// Each tick in FTP mode starts a poll unless one is still running. In socket mode it
        /// reconnects on a thread-pool thread, also dropping a connection whose peer is no longer
        /// the configured server.
        /// </summary>
        private void CONNTMR_Tick(object sender, EventArgs e)
        {
            if (!AUTOCONN) return;
            if (socketConnectionType == FTPTYPE)
            {
                // In FTP mode an open socket is closed, so only one channel is in use.
                if (SK.Connected()) SK.Close();
                if (System.Threading.Interlocked.Exchange(ref ftpPolling, 1) == 0)
                    Task.Run(() => { try { PollFTP(); } finally { ftpPolling = 0; } });
                return;
            }
            if (System.Threading.Interlocked.Exchange(ref connecting, 1) != 0) return;
            Task.Run(() =>
            {
                try
                {
                    if (SK.Connected() && TGClient.ReadSVRIP() != SK.SOCKET.RemoteEndPoint.ToString().Split(':')[0])
                        SK.Close();
                    if (!SK.Connected()) SK.ConnectLogin();
                }
                catch (Exception) { }
                finally { connecting = 0; }
            });
        }

        /// <summary>
        /// Lists the client's own folder on the teacher's FTP server and carries out each entry.
        /// </summary>
        private void PollFTP()
        {
            // Reconnecting first refreshes the login through CmdLogin().GetInfo() and the server
            // address through ReadSVRIP, so InitializeFtpClient(0) uses current values.
            if (client == null || !client.IsConnected)
            {
                new CmdLogin().GetInfo();
                TGClient.ReadSVRIP();
                InitializeFtpClient(0);
            }
            // When the reconnect fails this poll does nothing, and the next tick tries again.
            if (client == null || !client.IsConnected) return;
            string userPath = ConvertToBase64(ftpServerID + "@" + ftpServerPASS);
            // The url is only passed along to the handlers; listing and file work use paths
            // relative to the server root.
            string url = "ftp://" + TGClient.SVRIP + ":22221/" + userPath;
            foreach (FtpListItem item in client.GetListing("/" + userPath))
            {
                // Every entry name is passed on. The password goes in Base64 form, and
                // FileSendToFTP turns it back with DecodeBase64.
                FTPCommandProcess(url, userPath, ftpServerID, ConvertToBase64(ftpServerPASS), item.Name);
            }
        }

        /// <summary>
        /// Awaits nothing, so the returned task is already complete, which lets BDTMR_Tick read
        /// .Result without waiting.
        /// </summary>
        public async Task<bool> IsFTPClientConnected()
        {
            return socketConnectionType == FTPTYPE && client != null && client.IsConnected;
        }

        /// <summary>
        /// Accepts the URL-safe alphabet and missing padding. "YQ" has length 2, so (4 - 2) % 4 = 2
        /// signs of "=" give "YQ==", which decodes to "a". A length that is already a multiple of
        /// four adds nothing. Invalid input throws FormatException to the caller.
        /// </summary>
        public static string DecodeBase64(string text)
        {
            string s = text.Replace('-', '+').Replace('_', '/');
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        /// <summary>
        /// The hashes of the programs that an update compares, and the size of this client's
        /// program.
        /// </summary>
        public static void GetFState()
        {
            try
            {
                string platform = Path.Combine(Client.Program.programPathStudent, Client.Program.programExeNamePlatform);
                // The own program is the PC or the cloud executable, as clientTypeIsPC selects;
                // FSize is its length in bytes, as text.
                string own = Path.Combine(Client.Program.programPathStudent, Client.Program.clientTypeIsPC ? Client.Program.programExeNamePC : Client.Program.programExeNameCloud);
                CHash = File.Exists(platform) ? GetSHA256HashFromFile(platform) : "";
                FHash = File.Exists(own) ? GetSHA256HashFromFile(own) : "";
                FSize = File.Exists(own) ? new FileInfo(own).Length.ToString() : "";
            }
            catch { }
        }

        /// <summary>
        /// Writes a page that plays the YouTube video of the address into the cloudplatform
        /// folder, and gives its name without ".html" (the video's id).
        /// </summary>
        private string YouTubeWrite(string address)
        {
            // The page is named after the video id and is overwritten when it already exists.
            string id = YouTubeId(address);
            string spath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "cloudplatform");
            Directory.CreateDirectory(spath);
            File.WriteAllText(Path.Combine(spath, id + ".html"), "<!DOCTYPE html><html><body style=\"margin:0\"><iframe width=\"100%\" height=\"100%\" src=\"https://www.youtube.com/embed/" + id + "\" allowfullscreen></iframe></body></html>");
            return id;
        }

        /// <summary>
        /// The video's id: the value of v= in a YouTube address.
        /// </summary>
        private static string YouTubeId(string address)
        {
            return address.Substring(address.IndexOf("v=") + 2).Split('&')[0];
        }

        /// <summary>
        /// ce: the entry is the cloud contents' zip; it is unpacked into the cloudplatform folder.
        /// </summary>
        private void CopyFtpContentsZipFileToLocal(string userName, string password, string userPath, string lastPart)
        {
            try
            {
                if (clientContents == null || !clientContents.IsConnected)
                {
                    InitializeFtpClient(1);
                }
                string spath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "cloudplatform");
                string zip = Path.Combine(spath, "cloudplatform.zip");
                Directory.CreateDirectory(spath);
                // The zip is downloaded over clientContents from the entry itself, replacing any
                // earlier cloudplatform.zip.
                if (clientContents.DownloadFile(zip, "/" + userPath + "/" + lastPart, FtpLocalExists.Overwrite) == FtpStatus.Success)
                {
                    using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            string target = Path.Combine(spath, entry.FullName);
                            // An entry whose path leads outside cloudplatform, such as "../x", is
                            // skipped.
                            if (!IsPathInsideFolder(spath, target)) continue;
                            // An entry with an empty Name is a folder entry: only the folder is
                            // created.
                            if (entry.Name == "") { Directory.CreateDirectory(target); continue; }
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, target, true);
                        }
                    }
                    // The ce entry is deleted only after every entry unpacked; an exception during
                    // unpacking leaves it for the next poll.
                    DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
                }
            }
            catch { }
        }

        private void InternetLockFromFTP(string userPath, string userName, string password, string lastPart)
        {
            // Like se, the id entry is renamed with type 1 rather than deleted.
            TGU.SetINet(false);
            SK.SendState();
            DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 1);
        }

        /// <summary>
        /// i-&lt;Base64 address&gt;: opens the page.
        /// </summary>
        private void InternetOpenFromFTP(string userPath, string userName, string password, string lastPart)
        {
            // The entry is deleted before the page opens, so an address that fails to open is not
            // tried again.
            DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
            try
            {
                // The text after the first "i-" is Base64 decoded, and the shell opens the result
                // with the program registered for it.
                Process.Start(new ProcessStartInfo(DecodeBase64(lastPart.Substring(lastPart.IndexOf("i-") + 2))) { UseShellExecute = true });
            }
            catch { }
        }

        private void SearchOpenFromFTP(string url, string userPath, string userName, string password, string lastPart)
        {
            // Sets search on, reports state, and renames the ne entry to ne1.
            TGU.SetSearch(true);
            SK.SendState();
            DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 1);
        }

        /// <summary>
        /// pc: the entry holds the user's new name, which the next login and the FTP folder use.
        /// </summary>
        private void PublicUserNameChangeFromFTP(string url, string userPath, string userName, string password, string lastPart)
        {
            // Reads the new name from the pc entry, deletes the entry, stores the name with the
            // server details, and refreshes the login. PUBLICNAMECHANGING is true for the whole
            // update.
            string name;
            using (var stream = new MemoryStream())
            {
                // When the download fails, the entry stays and nothing changes.
                if (!client.DownloadStream(stream, "/" + userPath + "/" + lastPart)) return;
                name = Encoding.UTF8.GetString(stream.ToArray()).Trim();
            }
            DeleteFtpFile("/" + userPath + "/" + lastPart, userName, password, 0);
            PUBLICNAMECHANGING = true;
            try
            {
                // The third, fourth and fifth lines of the server address file are saved back
                // together with the new name; a file with fewer lines throws into the empty catch.
                string[] lines = File.ReadAllLines(Client.Program.serveraddrPath);
                Client.ApplicationSettings.SaveUser(lines[2], lines[3], lines[4], name);
                new CmdLogin().GetInfo();
                // The disconnect follows the new GetInfo, so a later PollFTP that finds no
                // connected client logs in again from the start.
                FtpClientDisconnect();
            }
            catch { }
            finally
            {
                PUBLICNAMECHANGING = false;
            }
        }

        /// <summary>
        /// tc: each entry names a tab (Base64) to take out of t.bin.
        /// </summary>
        private void TabCloseFromFTP(string remoteFilePath, string userPathWithLastPart, string userName, string password)
        {
            // Shares TabWorkFromFTPRunning with TabOpenFromFTP, so a close waits for no open and
            // is simply skipped while an open is running.
            if (TabWorkFromFTPRunning) return;
            TabWorkFromFTPRunning = true;
            try
            {
                if (clientDownload == null || !clientDownload.IsConnected)
                {
                    InitializeFtpClient(2);
                }
                FtpListItem[] items = clientDownload.GetListing(userPathWithLastPart);
                // An empty tc folder is removed and nothing else is done.
                if (items.Length < 1)
                {
                    DeleteFtpDirectory("/" + userPathWithLastPart, userName, password);
                    return;
                }
                string tpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "cloudplatform", "t.bin");
                foreach (var item in items)
                {
                    // YouTube addresses become "<id>.html", the same form TabOpenFromFTP stored,
                    // so the matching line is found.
                    string content = DecodeBase64(item.Name);
                    if (content.Contains("youtube.com/watch"))
                    {
                        content = YouTubeId(content) + ".html";
                    }
                    if (File.Exists(tpath))
                    {
                        // Rewrites t.bin with every trimmed line except those equal to the item.
                        // For example, lines "a", "b ", "a" with item "a" leave only "b". Without
                        // a t.bin, the item is simply deleted.
                        File.WriteAllLines(tpath, File.ReadAllLines(tpath).Select(line => line.Trim()).Where(line => line != content));
                    }
                    DeleteFtpFile("/" + userPathWithLastPart + "/" + item.Name, userName, password, 0);
                }
            }
            catch { }
            finally
            {
                TabWorkFromFTPRunning = false;
            }
        }

        /// <summary>
        /// Sets the Start value of two service keys under HKLM to 4, the Windows value for a
        /// disabled service, then restarts the machine at once.
        /// </summary>
        private void s_stop()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MUTENX_SERVICE"))
                {
                    // CreateSubKey makes the key when it is missing; the null check covers a call
                    // that yields no key.
                    key?.SetValue("Start", 4, RegistryValueKind.DWord);
                }
                using (RegistryKey key2 = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MUTESV_SERVICE"))
                {
                    key2?.SetValue("Start", 4, RegistryValueKind.DWord);
                }
            }
            catch
            {
            }
            // The restart runs even when the registry writes failed, because the catch above only
            // swallows those errors.
            Process.Start("shutdown.exe", "-r -f -t 0");
        }

        /// <summary>
        /// 교실정보보기: the list of the announced classrooms.
        /// </summary>
        private void Class_view_Click(object sender, EventArgs e)
        {
            // Only one classroom list is open at a time. Opening it sets openfrmys, which stops
            // BDTMR_Tick from opening another.
            if (Application.OpenForms.OfType<BroadCastReceive>().Any()) return;
            openfrmys = true;
            BroadCastReceive.closeys = false;
            new BroadCastReceive().Show();
        }

        /// <summary>
        /// Opens the classroom list by itself while classrooms are announced, the client is not
        /// connected, and the user has not closed the list a short while ago.
        /// </summary>
        private void BDTMR_Tick(object sender, EventArgs e)
        {
            // Needs a PC client, no list already opened or recently closed, conWhile set, and
            // neither the socket nor the FTP channel connected.
            if (!Client.Program.clientTypeIsPC || openfrmys || broadCastReceiveFormDisabled || !conWhile || SK.Connected() || IsFTPClientConnected().Result) return;
            // Example: with CHECKTM set 30 seconds ago the tick returns; after 61 seconds, with at
            // least one announcement, the list opens.
            if (receivedMessages.Count == 0 || DateTime.Now.Ticks - CHECKTM < TimeSpan.TicksPerMinute) return;
            Class_view_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// After the user closed the classroom list, lets it open by itself again in five minutes.
        /// </summary>
        public static void StartBdFormTimer()
        {
            // Disposing the earlier timer restarts the count, so only the latest call clears the
            // flag, 5 × 60 × 1000 = 300,000 ms later and once only.
            bdFormTimer?.Dispose();
            bdFormTimer = new System.Threading.Timer(_ => broadCastReceiveFormDisabled = false, null, 5 * 60 * 1000, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Receives the teachers' classroom announcements on BDPORT: "x@password@label@serverIP|type".
        /// </summary>
        private void StartBroadCastListener()
        {
            // When the port cannot be bound, no listener runs and receivedMessages fills only
            // through other calls to AddReceivedMessage.
            try
            {
                bdListener = new System.Net.Sockets.UdpClient();
                // ReuseAddress is set before Bind, so the port can be shared with another socket
                // that binds it the same way.
                bdListener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                bdListener.Client.Bind(new IPEndPoint(IPAddress.Any, BDPORT));
            }
            catch
            {
                return;
            }
            Task.Run(async () =>
            {
                // Receives until the client is disposed, which ends the loop through
                // ObjectDisposedException; any other error just moves on to the next datagram.
                while (true)
                {
                    try
                    {
                        var r = await bdListener.ReceiveAsync();
                        await AddReceivedMessage(Encoding.UTF8.GetString(r.Buffer));
                    }
                    catch (ObjectDisposedException) { return; }
                    catch { }
                }
            });
        }

        /// <summary>
        /// Keeps one entry per teacher's classroom (serverIP and label), the last announcement.
        /// </summary>
        public static async Task<bool> AddReceivedMessage(string text)
        {
            // Splits off the text after the first "|" and requires exactly four "@" fields in the
            // rest. The task gives false for any other shape and true once the entry is stored.
            string[] parts = text.Trim().Split('|');
            string[] f = parts[0].Split('@');
            if (f.Length != 4) return false;
            await _receivedMessages.WaitAsync();
            try
            {
                receivedMessages.RemoveAll(m => m.Item1.Split('@')[3] == f[3] && m.Item1.Split('@')[2].Split('/')[0] == f[2].Split('/')[0]);
                // The second item is "" when the text has no "|".
                receivedMessages.Add(Tuple.Create(parts[0], parts.Length > 1 ? parts[1] : ""));
            }
            finally
            {
                _receivedMessages.Release();
            }
            return true;
        }
    }
}
