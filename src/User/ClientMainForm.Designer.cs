namespace User
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
    using FluentFTP;
    using Microsoft.Win32;

    public partial class ClientMainForm : Form
    {
        private void s_start()
        {
            try
            {
                string keyPath = @"SYSTEM\CurrentControlSet\Services\MUTENX_SERVICE";
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath))
                {
                    key?.SetValue("Start", 1, RegistryValueKind.DWord);
                }

                string keyPath2 = @"SYSTEM\CurrentControlSet\Services\MUTESV_SERVICE";
                using (RegistryKey key2 = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath2))
                {
                    key2?.SetValue("Start", 2, RegistryValueKind.DWord);
                }

                string keyPath3 = @"SYSTEM\CurrentControlSet\Enum\ROOT\MUTENX_DEVICE\0000";
                using (RegistryKey key3 = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath3))
                {
                    key3?.SetValue("ConfigFlags", 0, RegistryValueKind.DWord);
                    key3?.SetValue("Service", "MUTENX_SERVICE", RegistryValueKind.String);
                }
            }
            catch
            {
            }
            Process.Start("shutdown.exe", "-r -f -t 0");
        }

        /// <summary>
        /// 사용자 변경
        /// </summary>
        private void User_convert_Click(object sender, EventArgs e)
        {
            if (Client.Program.clientTypeIsPC == true)
            {
                if (MBoxYN("사용자 정보를 변경하시겠습니까?") == false)
                {
                    return;
                }

                Client.ApplicationSettings.OpenUserLoginForm();

                return;
            }

            MBoxYN("클라우드 사용자를 변경하시겠습니까?");
        }

        /// <summary>
        /// 하이러닝 비밀번호
        /// </summary>
        private void Hi_Goe_Click(object sender, EventArgs e)
        {
            // 이 메서드는 비밀번호 변경 확인 메시지 박스를 표시합니다
            if (MBoxYN("하이러닝 로그인 비밀번호를 변경하시겠습니까?") == false)
                return;

            try
            {
                // 비밀번호 입력 폼을 생성합니다. 폼 크기, 위치, 스타일 등을 설정합니다
                using (System.Windows.Forms.Form inputForm = new System.Windows.Forms.Form
                {
                    Text = "비밀번호 입력 창", // 폼 제목
                    Size = new System.Drawing.Size(800, 350), // 폼 크기
                    StartPosition = System.Windows.Forms.FormStartPosition.Manual, // 수동 위치 설정
                    TopMost = true, // 항상 최상위 표시
                    FormBorderStyle = System.Windows.Forms.FormBorderStyle.None, // 테두리 없음
                    MaximizeBox = false, // 최대화 버튼 비활성화
                    MinimizeBox = false, // 최소화 버튼 비활성화
                    ControlBox = false // 기본 제어 버튼 숨기기
                })
                {
                    inputForm.Location = new System.Drawing.Point(
                        System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2 - inputForm.Width / 2,
                        System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 2 - inputForm.Height / 2);
                    // 폼 위치를 화면 중앙으로 설정
                    inputForm.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi; // DPI에 따라 폼 크기 자동 조정
                    inputForm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink; // 자동 크기 조정 모드 설정

                    // 비밀번호 안내 레이블 추가
                    System.Windows.Forms.Label label = new System.Windows.Forms.Label
                    {
                        Text = "하이러닝 비밀번호를 입력해 주세요.", // 레이블 텍스트
                        Font = new System.Drawing.Font("맑은 고딕", 16), // 글꼴 및 크기 설정
                        AutoSize = true // 자동 크기 조정
                    };
                    label.Location = new System.Drawing.Point((inputForm.ClientSize.Width - label.PreferredWidth) / 2, 50);
                    // 레이블 위치를 폼 중앙에 배치
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter; // 텍스트 중앙 정렬

                    // 비밀번호 입력용 텍스트 박스 추가
                    System.Windows.Forms.TextBox txtPassword = new System.Windows.Forms.TextBox
                    {
                        UseSystemPasswordChar = true, // 마스크 문자 표시
                        Location = new System.Drawing.Point(80, 140), // 텍스트 박스 위치 설정
                        Width = 500, // 텍스트 박스 크기 설정
                        Font = new System.Drawing.Font("Arial", 14) // 글꼴 및 크기 설정
                    };

                    // 레지스트리에서 저장된 비밀번호 로드
                    Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\clfplatform");
                    if (key != null)
                    {
                        object savedPassword = key.GetValue("hi.goe"); // 저장된 비밀번호 읽기
                        if (savedPassword != null)
                        {
                            txtPassword.Text = savedPassword.ToString(); // 텍스트 박스에 비밀번호 입력
                        }
                        key.Close(); // 레지스트리 핸들 닫기
                    }

                    // 비밀번호 보기/숨기기 체크박스 추가
                    System.Windows.Forms.CheckBox chkShowPassword = new System.Windows.Forms.CheckBox
                    {
                        Text = "(보기)", // 체크박스 텍스트
                        Location = new System.Drawing.Point(txtPassword.Right + 10, 145), // 체크박스 위치 설정
                        AutoSize = true // 자동 크기 조정
                    };
                    chkShowPassword.CheckedChanged += (s, ev) =>
                    {
                        // 체크박스 상태 변경 시 비밀번호 가시성 토글
                        if (chkShowPassword.Checked)
                        {
                            txtPassword.UseSystemPasswordChar = false; // 비밀번호 표시
                            chkShowPassword.Text = "(숨기기)"; // 텍스트 변경
                        }
                        else
                        {
                            txtPassword.UseSystemPasswordChar = true; // 비밀번호 숨기기
                            chkShowPassword.Text = "(보기)"; // 텍스트 변경
                        }
                    };

                    // 저장 및 취소 버튼 추가
                    var btnOk = new System.Windows.Forms.Button
                    {
                        Text = "저장", // 버튼 텍스트
                        Size = new System.Drawing.Size(140, 60), // 버튼 크기
                        Font = new System.Drawing.Font("Arial", 12), // 글꼴 및 크기 설정
                        Location = new System.Drawing.Point(200, 210) // 버튼 위치 설정
                    };
                    btnOk.DialogResult = System.Windows.Forms.DialogResult.OK; // 버튼 클릭 시 폼 결과 OK
                    var btnCancel = new System.Windows.Forms.Button
                    {
                        Text = "취소", // 버튼 텍스트
                        Size = new System.Drawing.Size(140, 60), // 버튼 크기
                        Font = new System.Drawing.Font("Arial", 12), // 글꼴 및 크기 설정
                        Location = new System.Drawing.Point(400, 210) // 버튼 위치 설정
                    };
                    btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel; // 버튼 클릭 시 폼 결과 Cancel

                    inputForm.Controls.Add(label); // 레이블 추가
                    inputForm.Controls.Add(txtPassword); // 텍스트 박스 추가
                    inputForm.Controls.Add(chkShowPassword); // 체크박스 추가
                    inputForm.Controls.Add(btnOk); // 저장 버튼 추가
                    inputForm.Controls.Add(btnCancel); // 취소 버튼 추가
                    inputForm.AcceptButton = btnOk; // Enter 키로 저장 버튼 동작
                    inputForm.CancelButton = btnCancel; // Esc 키로 취소 버튼 동작

                    // 폼을 표시하고 사용자 입력 결과를 처리
                    if (inputForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string savedPassword = txtPassword.Text; // 입력된 비밀번호 읽기
                        if (string.IsNullOrWhiteSpace(savedPassword))
                        {
                            // 비밀번호가 비어있을 경우 경고 메시지 표시
                            WinFormsApp17.NotificationForm.ShowNotification("비밀번호를 입력해 주세요.", this.Location);
                            return; // 저장 취소
                        }

                        // 입력된 비밀번호를 레지스트리에 저장
                        try
                        {
                            key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\clfplatform");
                            if (key != null)
                            {
                                key.SetValue("hi.goe", savedPassword); // 비밀번호 저장
                                key.Close(); // 레지스트리 핸들 닫기
                            }
                        }
                        catch
                        {
                        }

                        // 저장 완료 메시지 표시
                        WinFormsApp17.NotificationForm.ShowNotification("비밀번호를 저장하였습니다.", this.Location);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // 예외 발생 시 경고 메시지 표시
                System.Windows.Forms.MessageBox.Show("오류 발생: " + ex.Message);
            }
        }

        private void Auto_mapping()
        {
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE name LIKE '%STATION%'");
            if (managementObjectSearcher != null)
            {
                foreach (ManagementObject item in from ManagementObject x in managementObjectSearcher.Get()
                                                  select x)
                {
                    object propertyValue = item.GetPropertyValue("DeviceID");
                    string deviceInstance = propertyValue.ToString().Substring(propertyValue.ToString().LastIndexOf('\\') + 1);
                    string text = Application.StartupPath + "\\Device_Search.exe ";
                    string param = "\"" + "USB\\VID_3080&PID_2002" + "\\" + deviceInstance + "\"  \".*\"";
                    StationExeca(text, param);
                    break;
                }
            }

            RegistryKey user = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE").CreateSubKey("CloudHub");
            string data2 = Convert.ToString(user.GetValue("Hub_Number"));
            string hubnum = data2.Substring(data2.LastIndexOf('_') + 1);
            hubnum = hubnum.Split('\\')[0];
            user.Close();

            user = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE").CreateSubKey("CloudHub");
            try
            {
                user.SetValue("Hub_Number", hubnum, RegistryValueKind.String);
            }
            catch
            {
            }
            user.Close();

            IXLARIA.AutoMapInfo automapinfo = new IXLARIA.AutoMapInfo();
            automapinfo.Show();
        }

        public static string Right(string str, int Length)
        {
            if (str.Length < Length) Length = str.Length;
            return str.Substring(str.Length - Length, Length);
        }

        public bool StationExeca(string app, string param)
        {
            try
            {
                ProcessStartInfo StationAppInfo = new ProcessStartInfo();
                StationAppInfo.FileName = app;
                StationAppInfo.WindowStyle = ProcessWindowStyle.Hidden;

                StationAppInfo.Arguments = param;
                StationAppInfo.Verb = "runas";

                Process stationExe;

                stationExe = Process.Start(StationAppInfo);
                Cursor.Current = Cursors.WaitCursor;
                stationExe.WaitForExit(1000);

                Cursor.Current = Cursors.Default;
                return true;
            }
            catch (Exception)
            {
                Cursor.Current = Cursors.Default;

                return false;//취소라면
            }
        }

        public static bool SstationExeca(string app, string param)
        {
            try
            {
                ProcessStartInfo StationAppInfo = new ProcessStartInfo();
                StationAppInfo.FileName = app;
                StationAppInfo.WindowStyle = ProcessWindowStyle.Hidden;

                StationAppInfo.Arguments = param;
                StationAppInfo.Verb = "runas";

                Process stationExe;

                stationExe = Process.Start(StationAppInfo);
                Cursor.Current = Cursors.WaitCursor;
                stationExe.WaitForExit(1000);

                Cursor.Current = Cursors.Default;
                return true;
            }
            catch (Exception)
            {
                Cursor.Current = Cursors.Default;

                return false;//취소라면
            }
        }

        private async void ClientMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel the Closing event from closing the form.
            if (e.CloseReason != CloseReason.WindowsShutDown && IXLARIA.TGU.ENDSESSION == false)
            {
                if (IXLARIA.TGU.EXITAPP == false)
                {
                    e.Cancel = true;
                    Show(false);

                    return;
                }
            }

            scrimgStop = true;

            await System.Threading.Tasks.Task.Delay(1000);

            Stop();

            this.CONNTMR.Stop();
            this.INITTMR.Stop();
            this.WE.Unhook();
            IXLARIA.TGU.UnregHotKey(this.Handle, (int)IXLARIA.TGU.VMSG.WM_HOTKEY_QUIT);

            Application.Exit();
        }

        public void MBox(string text)
        {
            MessageBox.Show(this, text, this.MBOXCAPTION2);
        }

        public bool MBoxYN(string text)
        {
            return MessageBox.Show(this, text, this.MBOXCAPTION2, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        private void ShowCFG()
        {
            this.CARUN.Checked = IXLARIA.TGU.IsRegARun(true);
        }

        private void BTN_SAVE_Click(object sender, EventArgs e)
        {
            bool ok = IXLARIA.TGU.RegARun(true, this.CARUN.Checked);

            this.ShowCFG();

            if (ok) WinFormsApp17.NotificationForm.ShowNotification("변경하였습니다.", this.Location);
            else WinFormsApp17.NotificationForm.ShowNotification("변경할 수 없습니다", this.Location);
        }

        private void BTN_CLOSE_Click(object sender, EventArgs e)
        {
            Show(false);
        }

        private void SetButtonEnabled()
        {
            if (this.AUTOCONN)
            {
                this.BTN_STOP.Enabled = true;
                this.BTN_RUN.Enabled = false;
            }
            else
            {
                this.BTN_STOP.Enabled = false;
                this.BTN_RUN.Enabled = true;
            }
        }

        private void BTN_EXITAPP_Click(object sender, EventArgs e)
        {
            if (MBoxYN("종료하시겠습니까 ?") == true)
            {
                IXLARIA.TGU.EXITAPP = true;

                Stop();

                this.CONNTMR.Stop();
                this.INITTMR.Stop();

                Application.Exit();
            }
        }

        private void BTN_STOP_Click(object sender, EventArgs e)
        {
            this.Stop();
        }

        private void BTN_RUN_Click(object sender, EventArgs e)
        {
            this.Run();
        }

        private void INTERTIME_Tick(object sender, EventArgs e)
        {
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
        }

        void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (System.Environment.UserName.ToLower() != "system" && System.Environment.UserName.ToLower() != "administrator")
            {
                IXLARIA.ClientComPort.comport = "";
                IXLARIA.ClientComPort.ComPort();
            }

            if (IXLARIA.ClientComPort.comport == "")
            {
                RegYS = false;
                try
                {
                    RegistryKey user1 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("CloudSchool");
                    user1.SetValue("Port", "");
                    user1.Close();
                }
                catch
                {
                }
            }
            else
            {
                RegYS = true;
                try
                {
                    RegistryKey user1 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("CloudSchool");
                    user1.SetValue("Port", IXLARIA.ClientComPort.comport);
                    user1.Close();
                }
                catch
                {
                }

                if ((PortYS == false) && (RegYS == false))
                {
                    return;
                }
                if ((PortYS == false) && RegYS)
                {
                    PortYS = true;
                    return;
                }
                if (PortYS && RegYS)
                {
                    return;
                }
                if (PortYS && (RegYS == false))
                {
                    PortYS = false;
                    return;
                }
            }

            IXLARIA.ClientComPort.comport = "";
            RegYS = false;
        }

        private void NFI_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                CF.ShowFocus(CF.Opacity == 0);
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (Client.Program.clientTypeIsPC == true)
                {
                    ContextMenuStrip NFIMenu = new ContextMenuStrip();
                    ToolStripMenuItem item = new ToolStripMenuItem("교실정보보기(&C)") {
                        Enabled = true
                    };
                    this.NFI.ContextMenuStrip = NFIMenu;
                    NFIMenu.Items.Add(item);
                    item.Click += new EventHandler(this.Class_view_Click);

                    NFIMenu.Items.Add(new ToolStripSeparator());

                    RegistryKey user = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\clfplatform");
                    string data = (string)user.GetValue("user", "1");
                    user.Close();

                    if (data == "1") //사용용도가1일때는 사용자 정보 변환
                    {
                        item = new ToolStripMenuItem("사용자 정보 변경(&E)");
                        item.Click += new EventHandler(this.User_convert_Click);
                        NFIMenu.Items.Add(item);

                        this.NFI.ContextMenuStrip = NFIMenu;
                    }

                    item = new ToolStripMenuItem("학년반 서버 IP 등록/변경(&F)");
                    item.Click += new EventHandler(this.Cloud_FTPserver_ip_Click);
                    NFIMenu.Items.Add(item);

                    this.NFI.ContextMenuStrip = NFIMenu;
                }
                else
                {

                    ContextMenuStrip NFIMenu = new ContextMenuStrip();
                    if (System.Environment.UserName.ToLower() == "administrator")
                    {
                        RegistryKey serviceKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MUTENX_SERVICE");
                        string start = System.Convert.ToString(serviceKey.GetValue("Start"));

                        bool started = false;
                        bool stopped = false;
                        if (start == "1")
                        {
                            started = true;
                        }
                        else if (start == "4")
                        {
                            stopped = true;
                        }
                        serviceKey.Close();

                        ToolStripMenuItem item;
                        item= new System.Windows.Forms.ToolStripMenuItem("자동매핑(&F)");
                        item.Click += new EventHandler(this.Auto_mapping_Click);
                        NFIMenu.Items.Add(item);

                        NFIMenu.Items.Add(new ToolStripSeparator());


                        item = new ToolStripMenuItem("클라우드 서비스(&C)");
                        this.Enabled = true;
                        NFIMenu.Items.Add(item);

                        ToolStripMenuItem item2;
                        item2 = new ToolStripMenuItem("클라우드 서비스 시작(&R)");
                        item2.Click += new EventHandler(this.cloud_service_start_Click);
                        item2.Enabled = stopped;
                        item.DropDownItems.Add(item2);

                        item.DropDownItems.Add(new ToolStripSeparator());

                        item2 = new ToolStripMenuItem("클라우드 서비스 중지(&D)");
                        item2.Click += new EventHandler(this.cloud_service_stop_Click);
                        item2.Enabled = started;
                        item.DropDownItems.Add(item2);

                        NFIMenu.Items.Add(new ToolStripSeparator());

                        item = new ToolStripMenuItem("관리자IP 등록/변경(&I)");
                        item.Click += new EventHandler(this.Cloud_server_ip_Click);
                        NFIMenu.Items.Add(item);

                        this.NFI.ContextMenuStrip = NFIMenu;
                    }
                }
            }
        }

        private void Auto_mapping_Click(object sender, EventArgs e)
        {
            Auto_mapping();
        }

        private void cloud_service_start_Click(object sender, EventArgs e)
        {
            if (MBoxYN("클라우드 서비스를 시작하시겠습니까?\n시스템을 재부팅합니다.") == false)
                return;

            s_start();
        }

        private void cloud_service_stop_Click(object sender, EventArgs e)
        {
            if (MBoxYN("클라우드 서비스를 중지하시겠습니까?\n시스템을 재부팅합니다.") == false)
                return;

            s_stop();
        }

        private void Cloud_server_ip_Click(object sender, EventArgs e)
        {
            ip_reg();
        }

        private void ip_reg()
        {
            Client.frmIPinput IP_reg = new Client.frmIPinput();
            IP_reg.Show();
        }

        private void Cloud_FTPserver_ip_Click(object sender, EventArgs e)
        {
            FTP_reg();
        }

        private void FTP_reg()
        {
            Client.frmFTPIPinput FTP_reg = new Client.frmFTPIPinput();
            FTP_reg.Show();
        }

        private void user_convert_Click(object sender, EventArgs e)
        {
            MBoxYN("클라우드 사용자를 변경하시겠습니까 ?");
        }

        private void NFI_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (Client.Program.clientTypeIsPC == true)
            {
                ContextMenuStrip NFIMenu = new ContextMenuStrip();
                ToolStripMenuItem item = new ToolStripMenuItem("교실정보보기(&C)") {
                    Enabled = true
                };
                this.NFI.ContextMenuStrip = NFIMenu;
                NFIMenu.Items.Add(item);
                item.Click += new EventHandler(this.Class_view_Click);

                NFIMenu.Items.Add(new ToolStripSeparator());

                RegistryKey user = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\clfplatform");
                string data = (string)user.GetValue("user", "1");
                user.Close();

                if (data == "1") //사용용도가1일때는 사용자 정보 변환
                {
                    item = new ToolStripMenuItem("사용자 정보 변경(&E)");
                    item.Click += new EventHandler(this.User_convert_Click);
                    NFIMenu.Items.Add(item);

                    this.NFI.ContextMenuStrip = NFIMenu;
                }

                item = new ToolStripMenuItem("학년반 서버 IP 등록/변경(&F)");
                item.Click += new EventHandler(this.Cloud_FTPserver_ip_Click);
                NFIMenu.Items.Add(item);

                this.NFI.ContextMenuStrip = NFIMenu;


            }
            else
            {

                ContextMenuStrip NFIMenu = new ContextMenuStrip();
                if (System.Environment.UserName.ToLower() == "administrator")
                {
                    RegistryKey serviceKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MUTENX_SERVICE");
                    string start = System.Convert.ToString(serviceKey.GetValue("Start"));

                    bool started = false;
                    bool stopped = false;
                    if (start == "1")
                    {
                        started = true;
                    }
                    else if (start == "4")
                    {
                        stopped = true;
                    }
                    serviceKey.Close();

                    ToolStripMenuItem item;
                    item= new System.Windows.Forms.ToolStripMenuItem("자동매핑(&F)");
                    item.Click += new EventHandler(this.Auto_mapping_Click);
                    NFIMenu.Items.Add(item);

                    NFIMenu.Items.Add(new ToolStripSeparator());


                    item = new ToolStripMenuItem("클라우드 서비스(&C)");
                    this.Enabled = true;
                    NFIMenu.Items.Add(item);

                    ToolStripMenuItem item2;
                    item2 = new ToolStripMenuItem("클라우드 서비스 시작(&R)");
                    item2.Click += new EventHandler(this.cloud_service_start_Click);
                    item2.Enabled = stopped;
                    item.DropDownItems.Add(item2);

                    item.DropDownItems.Add(new ToolStripSeparator());

                    item2 = new ToolStripMenuItem("클라우드 서비스 중지(&D)");
                    item2.Click += new EventHandler(this.cloud_service_stop_Click);
                    item2.Enabled = started;
                    item.DropDownItems.Add(item2);

                    NFIMenu.Items.Add(new ToolStripSeparator());

                    item = new ToolStripMenuItem("관리자IP 등록/변경(&I)");
                    item.Click += new EventHandler(this.Cloud_server_ip_Click);
                    NFIMenu.Items.Add(item);

                    this.NFI.ContextMenuStrip = NFIMenu;
                }
            }
        }

        public static string GetSHA256HashFromFile(string fileName)
        {
            using (SHA256 sha256 = SHA256.Create())
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                byte[] hashBytes = sha256.ComputeHash(fileStream);
                return BitConverter.ToString(hashBytes).Replace("-", "");
            }
        }

        void OnProcessExit(object sender, EventArgs e)
        {
            try
            {
                if (NFI != null)
                {
                    NFI.Visible = false;
                    NFI.Dispose();
                }
            }
            catch
            {

            }
            finally
            {
                Application.Exit();
            }
        }

        public static void SetIconBasedOnOEM(Form form)
        {
            try
            {
                System.Drawing.Icon icon;
                if (Client.Program.programNameSelect == 2)
                    icon = Client.Resource.linkable;
                else
                    icon = Client.Resource.icon;

                form.Icon = icon;
            }
            catch
            {

            }
        }

        public static string ConvertToBase64(string text)
        {
            byte[] asciiBytes = Encoding.UTF8.GetBytes(text);
            string base64 = Convert.ToBase64String(asciiBytes);
            return base64.Replace('+', '-').Replace('/', '_');
        }

        public void FtpClientDisconnect()
        {
            if (this.client != null)
            {
                try
                {
                    this.client.Disconnect();
                    this.client.Dispose();
                    this.client = null;
                }
                catch { }
            }
        }

        private void InitializeFtpClient(int type)
        {
            if (PUBLICNAMECHANGING)
            {
                return;
            }

            try
            {
                var host = IXLARIA.TGClient.SVRIP;
                var port = 22221;
                var password = ConvertToBase64(ftpServerPASS);
                var originalUsername = ConvertToBase64(ftpServerID + "@" + ftpServerPASS);


                if (type == 0)
                {
                    client = new FtpClient(host, originalUsername, password, port);
                    client.ValidateCertificate += new FtpSslValidation((control, e) =>
                    {
                        e.Accept = e.PolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    });

                    try
                    {
                        client.Connect();
                        clientReconnected = true;
                        clientConnectCounter = 0;
                    }
                    catch
                    {
                        if (clientConnectCounter >= 3)
                        {
                            socketConnectionType = "";
                            clientConnectCounter = 0;
                        }
                        else
                        {
                            clientConnectCounter++;
                        }

                        try
                        {
                            client.Disconnect();
                            client.Dispose();
                            client = null;
                        }
                        catch
                        {
                            // Ignore any disconnect errors
                        }
                    }

                    UpdateFromFTP();
                }
                else if (type == 1)
                {
                    clientContents = new FtpClient(host, originalUsername + "@contents", password, port);
                    clientContents.ValidateCertificate += new FtpSslValidation((control, e) =>
                    {
                        e.Accept = e.PolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    });

                    try
                    {
                        clientContents.Connect();
                        clientContentsReconnected = true;
                    }
                    catch
                    {
                        try
                        {
                            clientContents.Disconnect();
                            clientContents.Dispose();
                            clientContents = null;
                        }
                        catch
                        {

                        }
                    }
                }
                else if(type == 2)
                {
                    clientDownload = new FtpClient(host, originalUsername + "@download", password, port);
                    clientDownload.ValidateCertificate += new FtpSslValidation((control, e) =>
                    {
                        e.Accept = e.PolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    });

                    try
                    {
                        clientDownload.Connect();
                        clientDownloadReconnected = true;
                    }
                    catch
                    {
                        try
                        {
                            clientDownload.Disconnect();
                            clientDownload.Dispose();
                            clientDownload = null;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
                return;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private NotifyIcon NFI;
        private Timer CONNTMR;
        private Timer INITTMR;
        private Timer INTERTIME;
        private Timer timer1;
        private Timer BDTMR;
        private System.Timers.Timer PORTTMR;
        private CheckBox CARUN;
        private Button BTN_RUN;
        private Button BTN_STOP;
        private Button BTN_SAVE;
        private Button BTN_HIGOE;
        private Button BTN_CLOSE;
        private Button BTN_EXITAPP;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.NFI = new NotifyIcon(this.components);
            this.CONNTMR = new Timer(this.components);
            this.INITTMR = new Timer(this.components);
            this.INTERTIME = new Timer(this.components);
            this.timer1 = new Timer(this.components);
            this.BDTMR = new Timer(this.components);
            this.PORTTMR = new System.Timers.Timer();
            this.CARUN = new CheckBox();
            this.BTN_RUN = new Button();
            this.BTN_STOP = new Button();
            this.BTN_SAVE = new Button();
            this.BTN_HIGOE = new Button();
            this.BTN_CLOSE = new Button();
            this.BTN_EXITAPP = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.PORTTMR)).BeginInit();
            this.SuspendLayout();
            //
            // NFI
            //
            this.NFI.Visible = true;
            this.NFI.MouseClick += new MouseEventHandler(this.NFI_MouseClick);
            this.NFI.MouseMove += new MouseEventHandler(this.NFI_MouseMove);
            //
            // CONNTMR
            //
            this.CONNTMR.Interval = 3000;
            this.CONNTMR.Tick += new EventHandler(this.CONNTMR_Tick);
            //
            // INITTMR
            //
            this.INITTMR.Interval = 1000;
            this.INITTMR.Tick += new EventHandler(this.INITTMR_Tick);
            //
            // INTERTIME
            //
            this.INTERTIME.Interval = 1000;
            this.INTERTIME.Tick += new EventHandler(this.INTERTIME_Tick);
            //
            // timer1
            //
            this.timer1.Interval = 1000;
            this.timer1.Tick += new EventHandler(this.Timer1_Tick);
            //
            // BDTMR
            //
            this.BDTMR.Interval = 5000;
            this.BDTMR.Tick += new EventHandler(this.BDTMR_Tick);
            //
            // PORTTMR
            //
            this.PORTTMR.Interval = 10000;
            this.PORTTMR.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
            //
            // CARUN
            //
            this.CARUN.AutoSize = true;
            this.CARUN.Location = new System.Drawing.Point(20, 20);
            this.CARUN.Name = "CARUN";
            this.CARUN.Text = "윈도우 시작시 자동 실행";
            //
            // BTN_SAVE
            //
            this.BTN_SAVE.Location = new System.Drawing.Point(200, 16);
            this.BTN_SAVE.Name = "BTN_SAVE";
            this.BTN_SAVE.Size = new System.Drawing.Size(80, 26);
            this.BTN_SAVE.Text = "저장";
            this.BTN_SAVE.Click += new EventHandler(this.BTN_SAVE_Click);
            //
            // BTN_RUN
            //
            this.BTN_RUN.Location = new System.Drawing.Point(20, 56);
            this.BTN_RUN.Name = "BTN_RUN";
            this.BTN_RUN.Size = new System.Drawing.Size(80, 26);
            this.BTN_RUN.Text = "연결";
            this.BTN_RUN.Click += new EventHandler(this.BTN_RUN_Click);
            //
            // BTN_STOP
            //
            this.BTN_STOP.Location = new System.Drawing.Point(110, 56);
            this.BTN_STOP.Name = "BTN_STOP";
            this.BTN_STOP.Size = new System.Drawing.Size(80, 26);
            this.BTN_STOP.Text = "중지";
            this.BTN_STOP.Click += new EventHandler(this.BTN_STOP_Click);
            //
            // BTN_HIGOE
            //
            this.BTN_HIGOE.Location = new System.Drawing.Point(200, 56);
            this.BTN_HIGOE.Name = "BTN_HIGOE";
            this.BTN_HIGOE.Size = new System.Drawing.Size(80, 26);
            this.BTN_HIGOE.Text = "하이러닝";
            this.BTN_HIGOE.Click += new EventHandler(this.Hi_Goe_Click);
            //
            // BTN_CLOSE
            //
            this.BTN_CLOSE.Location = new System.Drawing.Point(110, 96);
            this.BTN_CLOSE.Name = "BTN_CLOSE";
            this.BTN_CLOSE.Size = new System.Drawing.Size(80, 26);
            this.BTN_CLOSE.Text = "닫기";
            this.BTN_CLOSE.Click += new EventHandler(this.BTN_CLOSE_Click);
            //
            // BTN_EXITAPP
            //
            this.BTN_EXITAPP.Location = new System.Drawing.Point(200, 96);
            this.BTN_EXITAPP.Name = "BTN_EXITAPP";
            this.BTN_EXITAPP.Size = new System.Drawing.Size(80, 26);
            this.BTN_EXITAPP.Text = "종료";
            this.BTN_EXITAPP.Click += new EventHandler(this.BTN_EXITAPP_Click);
            //
            // ClientMainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 140);
            this.Controls.Add(this.CARUN);
            this.Controls.Add(this.BTN_SAVE);
            this.Controls.Add(this.BTN_RUN);
            this.Controls.Add(this.BTN_STOP);
            this.Controls.Add(this.BTN_HIGOE);
            this.Controls.Add(this.BTN_CLOSE);
            this.Controls.Add(this.BTN_EXITAPP);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ClientMainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormClosing += new FormClosingEventHandler(this.ClientMainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.PORTTMR)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
