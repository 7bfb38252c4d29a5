/*
 * Configures attached station devices in one run. The form asks for confirmation, then the first
 * button starts Auto_set, an async sequence. It checks that the driver installer exists and counts
 * devices through WMI. It then reinstalls the display package and rebuilds per-terminal values
 * under the video adapter's registry key. For each station device it writes a source index, a node
 * bit and a seat record. Finally it writes fixed service settings through reg.exe and forces a
 * restart. The helpers run cmd.exe or reg.exe hidden and finish only when the process exits.
 * Because Auto_set starts from a Click handler, its awaits resume on the form's thread, which is
 * what lets it update the label directly.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IXLARIA
{
    public partial class AutoMapInfo : Form
    {
        /// <summary>
        /// Set to true only when the mapping button starts Auto_set, before the sequence runs.
        /// </summary>
        public bool autosetupys = false;

        public AutoMapInfo()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the icon chosen here replaces the one the designer
            // loads from resources.
            User.ClientMainForm.SetIconBasedOnOEM(this);
        }

        /// <summary>
        /// Callers pass the whole cmd.exe argument string, including the leading "/c". The task
        /// completes only after the process exits, and the process's output is read and discarded.
        /// </summary>
        private async Task RunCommandAsync(string command)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = command,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            process.Start();
            // The output is read to its end, or a command that writes more than the pipe holds
            // would wait forever for a reader.
            await Task.Run(() => { process.StandardOutput.ReadToEnd(); process.WaitForExit(); });
            process.Dispose();
        }

        /// <summary>
        /// Removes every "/c " and splits once at the first space. For example, "/c reg add X /v Y"
        /// becomes parts[0] = "reg" and parts[1] = "add X /v Y". Only parts[1] goes to reg.exe. A
        /// command with no space left after the removal has no parts[1], and the indexing throws.
        /// </summary>
        private async Task RunRegCommandAsync(string command)
        {
            // reg.exe 직접 실행
            string[] parts = command.Replace("/c ", "").Split(new[] { ' ' }, 2);
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "reg.exe",
                    Arguments = parts[1], // reg.exe의 인자만 전달
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            process.Start();
            await Task.Run(() => { process.StandardOutput.ReadToEnd(); process.WaitForExit(); });
            process.Dispose();
        }

        /// <summary>
        /// Pauses between stages without blocking the form's thread, so label text set just before
        /// the pause gets painted.
        /// </summary>
        private async Task Delay(int milliseconds)
        {
            await Task.Delay(milliseconds);
        }

        /// <summary>
        /// Is async void, so the click handler returns at the first await. Every failure must be
        /// caught inside this method, and the outer catch handles that.
        /// </summary>
        public async void Auto_set() //자동정보 설정
        {
            try
            {
                // Checks the installer before anything is deleted or changed. If the file is
                // missing, a message is shown and the form stays open for another try.
                string driverFilePath = System.IO.Path.Combine(Client.Program.programPathStudentFIX, "Drivers", "V3", "iDisplaySetupX64.msi");
                if (!File.Exists(driverFilePath))
                {
                    MessageBox.Show(System.IO.Path.Combine(Client.Program.programPathStudentFIX, "Drivers", "V3") + " 경로에 드라이버 파일이 없습니다. iDisplaySetupX64.msi 파일이 해당 경로에 있는지 확인 후 다시 시도해 주세요.");
                    return;
                }

                // The count from this query only feeds the confirmation prompt. Stage 3 runs the
                // same query again and gives each device it returns its own index.
                var searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE Name LIKE '%STATION%'");
                var devices = searcher.Get();

                int deviceCount = devices.Count; // <= 새로운 방식으로 연결된 단말기 개수를 확인
                if (deviceCount == 0)
                {
                    MessageBox.Show("클라우드 단말기를 찾을 수 없습니다.\n단말기 연결상태 확인 후 다시 시도해 주세요.", "장치 검색 오류");
                    Close(); // 현재 창 닫기
                    return;
                }

                // No closes the form. Yes continues with the mapping.
                var result = MessageBox.Show($"서버에 {deviceCount}개의 단말기가 연결돼 있습니다. 맵핑을 계속 진행하시겠습니까?", "확인", MessageBoxButtons.YesNo); 
                if (result == DialogResult.No)
                {
                    Close(); // 현재 창 닫기
                    return;
                }

                // The hub pair found here decides under which USB enum key stage 3 reads the hub's
                // Driver value. The first pair is tested first, so it wins if both are present.
                string getVid;
                string getPid;

                // 클라우드 단말 찾기
                if (FindUSBDevice("0424", "2517")) //서버와 단말기가 연결되어있을때
                {
                    getVid = "0424";
                    getPid = "2517";
                }
                else if (FindUSBDevice("1A40", "0201")) // 단말기끼리 연결되어있을때
                {
                    getVid = "1A40";
                    getPid = "0201";
                }
                else
                {
                    MessageBox.Show("클라우드 단말기를 찾을 수 없습니다.\n단말기 연결상태 확인 후 다시 시도해 주세요.", "장치 인식 오류");
                    Close(); // 현재 창 닫기
                    return;
                }

                // Deletes every .txt file in the temp folder under the startup path. If that
                // folder is missing, GetFiles throws into the outer catch before any system change
                // is made.
                string path = Application.StartupPath + @"\temp";
                string[] files = Directory.GetFiles(path, "*.txt");
                foreach (string file in files)
                {
                    File.Delete(file);
                }
                // Disables both buttons so the sequence can't start twice or the form be closed
                // mid-run. No path, including the catch, enables them again.
                BTN_CANCEL.Enabled = false;
                button1.Enabled = false;

                LBL_AUTOMAP_TITLE.Text = "1단계 설정중입니다";

                RunCommandAsync("/c for /f \"delims=\" %A in ('reg query HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum /s /v IdleInWorkingState') do reg add \"%A\" /v IdleInWorkingState /t REG_DWORD /d 0 /f");

                // Uninstalls the previous display package by its exact product name, then removes
                // its HKLM software tree. Passing false means no exception is thrown if the tree
                // is missing. Only after this is the new package installed.
                await RunCommandAsync(@"/c wmic product where name=""OSBASE iDisplay for Windows 10"" call uninstall");
                await Task.Run(() => Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\OSBASE", false));
                await Task.Run(() => Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\OSBASE", false));

                // Quotes the installer path so spaces in the program folder survive cmd parsing.
                // The /q switch runs the installer silently.
                await RunCommandAsync("/c \"" + driverFilePath + "\" /q");

                LBL_AUTOMAP_TITLE.Text = "1단계 설정을 마쳤습니다.";

                await Delay(1000);

                LBL_AUTOMAP_TITLE.Text = "2단계 설정중입니다.";

                await Delay(1000);

                //TWOSTEPS

                RegistryKey regKey = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Enum\SWD\OsBase\DirectDisplayDevice_Instance\Device Parameters");
                // VideoID names the adapter key under Control\Video. Every terminal, source and
                // flags value in stages 2 and 3 is written under that key's 0000 subkey.
                string varId = Convert.ToString(regKey.GetValue("VideoID"));
                // Counts the display entries the installer registered in the 64-bit view. The
                // count stays 0 if the key is absent.
                int displaycount = 0;

                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    regKey = key.OpenSubKey(@"SOFTWARE\OSBASE\iDisplay\DeviceMap", false);
                    if (regKey != null)
                    {
                        foreach (string part in regKey.GetSubKeyNames())
                        {
                            displaycount++;
                        }
                    }
                }

                // Clears terminal values 0000 to 0011. For example, i = 3 checks
                // "0003_mtxk_terminal". The default "off" marks a value that is absent, so only
                // existing values are deleted.
                for (int i = 0; i <= 11; i++)
                {
                    string mtxk_terminal = i.ToString("00"); //mtxk_terminal 00~11 (00)
                    regKey = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Control\\Video\\" + varId + "\\0000");
                    string check = regKey.GetValue("00" + mtxk_terminal + "_mtxk_terminal", "off").ToString();
                    regKey.Close();
                    if (check != "off")
                    {
                        regKey = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Control\\Video\\" + varId + "\\0000");
                        regKey.DeleteValue("00" + mtxk_terminal + "_mtxk_terminal");
                        regKey.Close();
                    }
                }

                LBL_AUTOMAP_TITLE.Text = "2단계 설정을 마무리 중입니다.";
                await Delay(1000);

                // t numbers the mapped terminals from 1. f is the value given to every unused
                // slot.
                int t = 1;
                int f = -1;
                // Gives display i the value i + 1. With displaycount = 3, this writes 0000 = 1,
                // 0001 = 2 and 0002 = 3.
                for (int i = 0; i < displaycount; i++)
                {
                    regKey = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Control\\Video\\" + varId + "\\0000");
                    regKey.SetValue("00" + (i.ToString("00")) + "_mtxk_terminal", t, RegistryValueKind.DWord);
                    regKey.Close();
                    t++;
                }
                // Fills the remaining slots from 0015 down to displaycount with -1, so slots 0000
                // to 0015 all end up set. With displaycount = 3, d runs from 15 down to 3. The two
                // branches only differ in padding: d = 12 gives "0012", and d = 7 gives "0007". If
                // displaycount is 16 or more, the loop writes nothing.
                for (int i = 1; i <= 16 - displaycount; i++)
                {
                    int d = 16 - i;
                    if (d > 9)
                    {
                        regKey = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Control\\Video\\" + varId + "\\0000");
                        regKey.SetValue("00" + d + "_mtxk_terminal", f, RegistryValueKind.DWord);
                    }
                    else
                    {
                        regKey = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Control\\Video\\" + varId + "\\0000");
                        regKey.SetValue("000" + d + "_mtxk_terminal", f, RegistryValueKind.DWord);
                    }
                    regKey.Close();
                }

                // Removes mtxk_nodebits from every instance key of every device class, so stage
                // 3's node bits are the only ones left. A failing class is skipped, so it doesn't
                // stop the others, and the outer catch covers a failure to open the root key.
                string rootPath = @"SYSTEM\CurrentControlSet\Control\Class";
                try
                {
                    using (RegistryKey classKey = Registry.LocalMachine.OpenSubKey(rootPath, true))
                    {
                        if (classKey != null)
                        {
                            string[] classKeyNames = classKey.GetSubKeyNames();

                            // Parallel.ForEach returns only after every class key has been
                            // handled, so the form's thread waits here.
                            Parallel.ForEach(classKeyNames, (string classKeyName) =>
                            {
                                string subKeyPath = rootPath + "\\" + classKeyName;
                                try
                                {
                                    using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(subKeyPath, true))
                                    {
                                        if (subKey != null)
                                        {
                                            string[] innerSubKeyNames = subKey.GetSubKeyNames();
                                            foreach (string innerSubKeyName in innerSubKeyNames)
                                            {
                                                string innerSubKeyPath = subKeyPath + "\\" + innerSubKeyName;
                                                using (RegistryKey innerSubKey = Registry.LocalMachine.OpenSubKey(innerSubKeyPath, true))
                                                {
                                                    if (innerSubKey?.GetValue("mtxk_nodebits") != null)
                                                    {
                                                        innerSubKey.DeleteValue("mtxk_nodebits");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            });
                        }
                    }
                }
                catch (Exception)
                {
                }

                LBL_AUTOMAP_TITLE.Text = "2단계 설정을 마쳤습니다.";

                await Delay(1000);

                LBL_AUTOMAP_TITLE.Text = "3단계 설정중입니다.";

                await Delay(1000);

                //THREESTEPS
                RegistryKey regKey2 = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\SWD\OsBase\DirectDisplayDevice_Instance\Device Parameters");
                // Reads VideoID again, this time read-only, after stage 2's changes.
                string varId2 = Convert.ToString(regKey2.GetValue("VideoID"));
                regKey2.Close();

                // displaycount is reused as the running index of station devices, starting at 0.
                // It no longer holds the DeviceMap count.
                displaycount = 0;
                using (RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (regKey = subKey.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\multiseatctx", true))
                    {
                        // Opened with write access in the 64-bit view. If the key is absent,
                        // OpenSubKey yields null and SetValue throws into the outer catch.
                        regKey.SetValue("startstations", 4095, RegistryValueKind.DWord);
                    }
                }

                // Devices get indices in the order WMI returns them, and no sorting is applied.
                ManagementObjectSearcher USBDevice = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE name LIKE '%STATION%'");
                if (USBDevice != null)
                {
                    foreach (ManagementObject Device in USBDevice.Get().Cast<ManagementObject>())
                    {
                        var deviceId = Device.GetPropertyValue("DeviceID");
                        // Keeps the text after the last backslash of DeviceID. For example,
                        // "USB\VID_3080&PID_2002\ABC" gives "ABC".
                        string USBDeviceId = deviceId.ToString().Substring(deviceId.ToString().LastIndexOf('\\') + 1);

                        regKey2 = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\VID_3080&PID_2002\" + USBDeviceId);
                        // The null-conditional calls make a missing device key give an empty
                        // string instead of an exception. That string is later stored as
                        // ComPorHub.
                        string USBCOMInfo = Convert.ToString(regKey2?.GetValue("LocationInformation"));
                        regKey2?.Close();

                        regKey2 = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\OSBASE\iDisplay\DeviceMap");
                        string USBVIDPID = Convert.ToString(regKey2.GetValue("USBVID_3080PID_2002" + USBDeviceId));
                        regKey2.Close();

                        // Builds two quoted arguments for the helper: the device's instance path
                        // and a ".*<pid>.*" pattern. With getPid "2517", the pattern is
                        // ".*2517.*". The helper runs to completion on the form's thread before
                        // its result is read.
                        string textforprocess2 = "\"USB\\VID_3080&PID_2002\\" + USBDeviceId + "\"" + "  " + "\".*" + getPid + ".*\"";

                        Process p2 = new Process();
                        p2.StartInfo.FileName = Path.Combine(Application.StartupPath, "Device_Search.exe");
                        p2.StartInfo.Arguments = textforprocess2;
                        p2.StartInfo.UseShellExecute = false;
                        p2.Start();
                        p2.WaitForExit();
                        p2.Dispose();

                        regKey2 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CloudHub");
                        // Reads the Hub_Number value that is present after the helper exits, and
                        // keeps only its last path segment as the hub instance ID.
                        USBDeviceId = Convert.ToString(regKey2.GetValue("Hub_Number"));
                        regKey2.Close();
                        USBDeviceId = USBDeviceId.Substring(USBDeviceId.LastIndexOf('\\') + 1);

                        // 주허브의 ID 값을 확인하여 종속되는 단말기나 장비에 할당해주는 과정 시작
                        regKey2 = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\VID_" + getVid + "&PID_" + getPid + "\\" + USBDeviceId);
                        // Driver has the form "<class>\<instance>". For example, "{guid}\0007"
                        // splits into DriverPath "{guid}" and DriverInstance "0007". Together they
                        // locate the Control\Class key that receives the node bit.
                        string PathInformation = Convert.ToString(regKey2.GetValue("Driver"));
                        string DriverPath = PathInformation.Substring(0, PathInformation.LastIndexOf('\\'));
                        string DriverInstance = PathInformation.Substring(PathInformation.LastIndexOf('\\') + 1);
                        regKey2.Close();
                        //end

                        string mtxk_flags = String.Format("{0:D4}_mtxk_flags", displaycount);
                        // For index 2, this gives mtxk_flags = "0002_mtxk_flags", displaylockbit =
                        // 2^3 = 8 and seat key "03". Bit and seat numbers are therefore one above
                        // the index.
                        int displaylockbit = (int)Math.Pow(2, displaycount + 1);
                        string displaycount2 = (displaycount + 1).ToString("D2");

                        regKey2 = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Control\\Video\\" + varId2 + "\\0000");
                        // Both branches store the index itself as the value. For index 10, the
                        // name is "0000010A_mtxk_source" and the value is Convert.ToInt32("A", 16)
                        // = 10. Below 10, D2 and X2 print the same digits, so names always follow
                        // two-digit hex.
                        if (displaycount < 10)
                        {
                            string mtxk_source = String.Format("000001{0:D2}_mtxk_source", displaycount);
                            regKey2.SetValue(mtxk_source, displaycount, RegistryValueKind.DWord);
                        }
                        else
                        {
                            string mtxk_source = String.Format("000001{0:X2}_mtxk_source", displaycount);
                            regKey2.SetValue(mtxk_source, Convert.ToInt32(displaycount.ToString("X1"), 16), RegistryValueKind.DWord);
                        }
                        regKey2.SetValue(mtxk_flags, 1, RegistryValueKind.DWord);
                        regKey2.Close();

                        // Writes the node bit to the hub's driver instance key, one of the keys
                        // stage 2 cleared. CreateSubKey creates the key if it is missing.
                        regKey2 = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Control\\Class\\" + DriverPath + "\\" + DriverInstance);
                        regKey2.SetValue("mtxk_nodebits", displaylockbit, RegistryValueKind.DWord);
                        regKey2.Close();

                        // The seat key numbered index + 1 records the hub instance ID and the
                        // device's location text.
                        regKey2 = Registry.LocalMachine.CreateSubKey("SOFTWARE\\IBIK\\MultiSeat\\" + displaycount2);
                        regKey2.SetValue("MotherHub", USBDeviceId);
                        regKey2.SetValue("ComPorHub", USBCOMInfo);
                        regKey2.Close();

                        // Advances the index, so the next device gets the next source name, node
                        // bit and seat key.
                        displaycount++;
                    }

                    // Sets seats 01 to 11. For example, i = 5 writes DefaultUserName "905" under
                    // key "05". The /reg:64 switch targets the 64-bit view.
                    for (int i = 1; i <= 11; i++)
                    {
                        string term = i.ToString("D2");
                        string termname = "9" + term;
                        string setusername = $@"/c reg add ""HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat\{term}"" /v DefaultUserName /t REG_SZ /d {termname} /f /reg:64";
                        await RunCommandAsync(setusername);
                    }

                    // Fixed settings are written in the order listed, each through reg.exe with
                    // /reg:64.
                    string[] commands = {
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat\volatile"" /v audProgress /t REG_DWORD /d 32768 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat\volatile"" /v canRunBits /t REG_DWORD /d 268304414 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat\volatile"" /v guiAutoProgress /t REG_DWORD /d 268369923 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat\volatile"" /v svcAutoSession /t REG_DWORD /d 1 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat\volatile"" /v svcAutoStarted /t REG_DWORD /d 2 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat"" /v AutoStartMode /t REG_DWORD /d 1 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SOFTWARE\IBIK\MultiSeat"" /v ForceAutoLogon /t REG_DWORD /d 4294967295 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTENX_SERVICE"" /v conMonNtfy /t REG_DWORD /d 2 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTENX_SERVICE"" /v chkLevel /t REG_DWORD /d 100 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTESV_SERVICE"" /v ignoreLastShutdown /t REG_DWORD /d 1 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTESV_SERVICE"" /v TransitionDueTime /t REG_DWORD /d 0 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\USB"" /v DisableSelectiveSuspend /t REG_DWORD /d 1 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTENX_SERVICE"" /v propFilters /t REG_DWORD /d 1 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTENX_SERVICE"" /v Start /t REG_DWORD /d 1 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTESV_SERVICE"" /v Start /t REG_DWORD /d 2 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\ROOT\MUTENX_DEVICE\0000"" /v ConfigFlags /t REG_DWORD /d 0 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\ROOT\MUTENX_DEVICE\0000"" /v Service /t REG_SZ /d MUTENX_SERVICE /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTESV_SERVICE\link"" /v AutoStartMode /t REG_DWORD /d 0 /f /reg:64",
                        @"/c reg add ""HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MUTESV_SERVICE\link\volatile"" /v svcAutoStarted /t REG_DWORD /d 0 /f /reg:64"
                    };

                    // Each command is awaited in turn. Exit codes are not read, so a failed write
                    // doesn't stop the later ones.
                    foreach (string command in commands)
                    {
                        await RunRegCommandAsync(command);
                    }    
                }

                // Restarts after a 3-second delay and force-closes running applications. The call
                // doesn't wait, and the form stays open until the restart.
                LBL_AUTOMAP_TITLE.Text = "모든설정이 완료되었습니다.\n시스템을 재부팅합니다.";
                Process.Start(new ProcessStartInfo
                {
                    FileName = "shutdown.exe",
                    Arguments = "-r -f -t 3",
                    CreateNoWindow = true,
                    UseShellExecute = false
                });
            }

            catch (Exception ex)
            {
                 // Shows only the exception message. Changes made before the failure stay in
                 // place, and if the failure came after the buttons were disabled, they stay
                 // disabled.
                 MessageBox.Show("오류가 발생했습니다.\n오류코드 :" + ex.Message);
            }
        }



        private void AutoMapInfo_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sets the flag first, then starts the sequence without waiting for it.
        /// </summary>
        private void Button1_Click(object sender, EventArgs e)
        {
            this.autosetupys = true;
            Auto_set();
        }
        
        private void BTN_CANCEL_Click(object sender, EventArgs e)
        {
            // Only reachable before mapping starts, because the button is disabled once it does.
            this.Close();
        }

        /// <summary>
        /// Returns true at the first USB hub whose DeviceID contains
        /// "VID_&lt;vid&gt;&amp;PID_&lt;pid&gt;". For example, "0424" and "2517" match
        /// "USB\VID_0424&amp;PID_2517\...". Contains is case-sensitive, so vid and pid must use the
        /// same letter case as the DeviceID text.
        /// </summary>
        public static bool FindUSBDevice(string vid, string pid)
        {
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBHub");
            foreach (ManagementObject device in searcher.Get().Cast<ManagementObject>())
            {
                string deviceID = (string)device["DeviceID"];
                if (deviceID.Contains("VID_" + vid + "&PID_" + pid))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
