/*
 * Shows a borderless list of rooms taken from the shared broadcast message list and lets the user
 * pick one; picking one rewrites the first line of the server-address file to that room's address
 * and closes the form. Load and a five-second timer each take the message lock, parse every
 * message as prefix@password@room@address, and list rooms that contain neither "학년" nor any
 * publicClass entry. A room matching the grade and class on lines three and four of that file is
 * applied at once, with no list entry. Whether line three is "1" to "6" picks one of two variants.
 * Only that variant sets the shared CHECKTM, openfrmys and closeys flags, hides end-request rooms
 * and closes on an empty list. Double-click applies a choice, after a password prompt when one is
 * set.
 */
using System;

using System.Collections.Generic;


using System.Drawing;

using System.IO;

using System.Linq;

using System.Windows.Forms;

using IXLARIA;



using Client;



namespace User

{
    public partial class BroadCastReceive : System.Windows.Forms.Form

    {

        /// <summary>
        /// Static and shared with other code: set to true when a room is applied or the form is
        /// closed by the user, and to false when the list turns out empty. Only the "1" to "6"
        /// variant sets it; the other variant closes without touching it.
        /// </summary>
        public static bool closeys = false;
        /// <summary>
        /// Read once at construction, so a later change to Program.programName does not reach this
        /// form's message boxes or title.
        /// </summary>
        String MBOXCAPTION = Program.programName; // MessageBox title

        /// <summary>
        /// Static, so every instance and every timer pass overwrite it. It holds the password field
        /// of the last message parsed; an empty value means rooms are applied without a prompt.
        /// </summary>
        public static string TXT_PW = "";



        public BroadCastReceive()

        {

            // The icon is set after InitializeComponent because the designer code replaces the
            // form's properties.
            this.InitializeComponent();
            ClientMainForm.SetIconBasedOnOEM(this);

        }

        /// <summary>
        /// The file check below is the same in Load, the timer and double-click. A missing file,
        /// fewer than three lines or a read error leave isClassroomName false, which selects the
        /// "1" to "6" variant.
        /// </summary>
        private async void BroadCastReceive_Load(object sender, EventArgs e)
        {
            bool isClassroomName = false;

            try
            {
                if (System.IO.File.Exists(Program.serveraddrPath))
                {
                    string[] serverAddrLines = System.IO.File.ReadAllLines(Program.serveraddrPath);

                    if (serverAddrLines.Length >= 3)
                    {
                        string value = serverAddrLines[2];

                        string[] validValues = { "1", "2", "3", "4", "5", "6" };

                        // Exact comparison with no trimming, so a third line of " 3" or "3 "
                        // counts as a classroom name and switches to the other variant.
                        if (!validValues.Contains(value))
                        {
                            isClassroomName = true;
                        }
                    }
                }
            }
            catch { }

            // The single column is built here instead of in the designer; ResizeColumns later
            // sizes it.
            LV_BD.View = View.Details;
            System.Windows.Forms.ColumnHeader header = new System.Windows.Forms.ColumnHeader();
            header.Text = "교실 정보";
            header.TextAlign = HorizontalAlignment.Center;
            header.Width = 130;
            LV_BD.Columns.Add(header);
            this.Text = MBOXCAPTION + " - 관리자 아이피 확인정보";

            LV_BD.Items.Clear();

            // The lock is awaited so that the message list does not change during the loop; the
            // finally at the end releases it even when parsing throws.
            await ClientMainForm._receivedMessages.WaitAsync();
            try
            {
                if (isClassroomName)
                {
                    foreach (var message in ClientMainForm.receivedMessages)
                    {
                        // Example: Item1 "P@pw@3학년2반@A1" gives afterPrefix "pw@3학년2반@A1", TXT_PW
                        // "pw", roomAndAddress "3학년2반@A1", address "A1" and roomName "3학년2반". A
                        // message with fewer than three '@' makes IndexOf return -1 and Substring
                        // throw. The outer empty catch then ends the whole loop, and later
                        // messages are not listed.
                        string afterPrefix = message.Item1.Substring(message.Item1.IndexOf('@') + 1);

                        TXT_PW = afterPrefix.Substring(0, afterPrefix.IndexOf('@'));

                        string roomAndAddress = afterPrefix.Substring(afterPrefix.IndexOf('@') + 1);
                        string address = roomAndAddress.Substring(roomAndAddress.IndexOf('@') + 1);
                        string roomName = roomAndAddress.Substring(0, roomAndAddress.IndexOf('@'));


                        // The Tag keeps the address and the message's second item joined by '@',
                        // which double-click splits back into the IP and the connection type.
                        ListViewItem item = new ListViewItem(roomName) { Tag = address + "@" + message.Item2 };

                        // Rooms carrying "학년" or any publicClass text are never listed. They are
                        // only checked against this client's own grade and class.
                        if (roomName.IndexOf("학년", StringComparison.CurrentCultureIgnoreCase) < 0 && !ClientMainForm.publicClass.Any(roomName.Contains))
                        {
                            LV_BD.Items.Add(item);
                        }
                        else
                        {
                            string str = IXLARIA.TGU.ReadFile(Program.serveraddrPath);

                            // Splitting on '\n' and trimming each token drops a trailing '\r'. A
                            // file with fewer than four lines makes token[3] throw into the outer
                            // catch, which ends the loop.
                            string[] token = str.Split('\n');                                                                    // \n을 기준으로 짜른다

                            string tk0 = token[2].Trim();

                            string tk1 = token[3].Trim();

                            string str_class = tk0 + "학년" + tk1 + "반";

                            // Example: lines three and four "3" and "2" match a room named "3학년2반"
                            // or "32".
                            if (roomName == str_class || roomName == tk0 + tk1)
                            {
                                string[] lin = File.ReadAllLines(Program.serveraddrPath);

                                if (lin.Length != 0)
                                {
                                    // Only line zero changes; the rest of the file is written back
                                    // as read. The loop keeps running after Close, so a later
                                    // matching message overwrites this address again, and the last
                                    // match wins.
                                    lin[0] = address;
                                    CmdLogin.CLASSIMSINAME = "";
                                }

                                try
                                {
                                    File.WriteAllLines(Program.serveraddrPath, lin);

                                }
                                catch { }

                                this.Close();

                            }
                        }
                    }

                }
                else
                {
                    foreach (var message in ClientMainForm.receivedMessages)
                    {
                        string afterPrefix = message.Item1.Substring(message.Item1.IndexOf('@') + 1);

                        BroadCastReceive.TXT_PW = afterPrefix.Substring(0, afterPrefix.IndexOf('@'));

                        string roomAndAddress = afterPrefix.Substring(afterPrefix.IndexOf('@') + 1);
                        string address = roomAndAddress.Substring(roomAndAddress.IndexOf('@') + 1);
                        string roomName = roomAndAddress.Substring(0, roomAndAddress.IndexOf('@'));
                        string request = "";
                        try
                        {
                            // With no '/' IndexOf gives -1 and Substring(0) returns the whole
                            // name, so only a name whose part after the first '/' equals "종료요청" is
                            // treated as an end request.
                            request = roomName.Substring(roomName.IndexOf('/') + 1);
                        }
                        catch { }

                        ListViewItem item = new ListViewItem(roomName) { Tag = address + "@" + message.Item2 };

                        if (roomName.IndexOf("학년", StringComparison.CurrentCultureIgnoreCase) < 0 && !ClientMainForm.publicClass.Any(roomName.Contains))
                        {
                            try
                            {
                                // End-request rooms are skipped without a list entry, and continue
                                // skips the grade and class check for every listed room.
                                if (request != "종료요청")
                                {
                                    LV_BD.Items.Add(item);
                                }
                                continue;
                            }
                            catch
                            {
                                LV_BD.Items.Add(item);
                                continue;
                            }
                        }
                        string str = IXLARIA.TGU.ReadFile(Program.serveraddrPath);

                        string[] token = str.Split('\n');                                                                    // \n을 기준으로 짜른다

                        string tk0 = token[2].Trim();

                        string tk1 = token[3].Trim();

                        string str_class = tk0 + "학년" + tk1 + "반";

                        if (roomName == str_class || roomName == tk0 + tk1)
                        {
                            string[] lin = File.ReadAllLines(Program.serveraddrPath);

                            if (lin.Length != 0)
                            {
                                lin[0] = address;
                                CmdLogin.CLASSIMSINAME = "";
                            }

                            // Records when the address was switched. The same ticks stamp is set
                            // wherever a room is applied in this variant.
                            ClientMainForm.CHECKTM = DateTime.Now.Ticks;

                            try
                            {
                                File.WriteAllLines(Program.serveraddrPath, lin);

                            }
                            catch { }

                            // Clears the shared open flag and marks this close as one where a room
                            // was applied.
                            ClientMainForm.openfrmys = false;
                            closeys = true;

                            this.Close();

                        }
                    }

                    // An empty list closes the form with closeys false, unlike the branches that
                    // applied a room.
                    if (LV_BD.Items.Count == 0)
                    {
                        closeys = false;
                        this.Close();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                ClientMainForm._receivedMessages.Release();
            }

            // The timer is started only after the first pass, and ResizeColumns runs after
            // positioning, so the column width uses the list's laid-out width.
            timer1.Interval = 5000;

            timer1.Start();



            CallFormOnRightBottom();

            ResizeColumns();
        }

        /// <summary>
        /// The 253 by 275 size repeats the designer's ClientSize. The form is placed in the
        /// bottom-right corner of the primary screen's working area and shown; any exception is
        /// swallowed.
        /// </summary>
        async void CallFormOnRightBottom()
        {
            try
            {
                int width = 253;

                int height = 275;

                int areaWidth = Screen.PrimaryScreen.WorkingArea.Width;

                int areaHeight = Screen.PrimaryScreen.WorkingArea.Height;

                int xpos = areaWidth - width;

                int ypos = areaHeight - height;

                SetBounds(xpos, ypos, width, height);

                StartPosition = FormStartPosition.Manual;

                Show();
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the list every five seconds from the current messages, with the same variant
        /// choice and filtering as Load. The list is cleared before the lock is awaited, so it
        /// stays empty until this pass refills it.
        /// </summary>
        private async void Timer1_Tick(object sender, EventArgs e)
        {
            bool isClassroomName = false;

            try
            {
                if (System.IO.File.Exists(Program.serveraddrPath))
                {
                    string[] serverAddrLines = System.IO.File.ReadAllLines(Program.serveraddrPath);

                    if (serverAddrLines.Length >= 3)
                    {
                        string value = serverAddrLines[2];

                        string[] validValues = { "1", "2", "3", "4", "5", "6" };

                        if (!validValues.Contains(value))
                        {
                            isClassroomName = true;
                        }
                    }
                }
            }
            catch { }

            LV_BD.Items.Clear();

            if (!isClassroomName)
            {
                await ClientMainForm._receivedMessages.WaitAsync();
                try
                {
                    foreach (var message in ClientMainForm.receivedMessages)
                    {
                        string afterPrefix = message.Item1.Substring(message.Item1.IndexOf('@') + 1);

                        TXT_PW = afterPrefix.Substring(0, afterPrefix.IndexOf('@'));

                        string roomAndAddress = afterPrefix.Substring(afterPrefix.IndexOf('@') + 1);
                        string address = roomAndAddress.Substring(roomAndAddress.IndexOf('@') + 1);
                        string roomName = roomAndAddress.Substring(0, roomAndAddress.IndexOf('@'));
                        string request = "";
                        try
                        {
                            request = roomName.Substring(roomName.IndexOf('/') + 1);
                        }
                        catch { }


                        ListViewItem item = new ListViewItem(roomName) { Tag = address + "@" + message.Item2 };

                        if (roomName.IndexOf("학년", StringComparison.CurrentCultureIgnoreCase) < 0 && !ClientMainForm.publicClass.Any(roomName.Contains))
                        {
                            try
                            {
                                if (request != "종료요청")
                                {
                                    LV_BD.Items.Add(item);
                                }
                                continue;
                            }
                            catch
                            {
                                LV_BD.Items.Add(item);
                                continue;
                            }
                        }
                        string str = IXLARIA.TGU.ReadFile(Program.serveraddrPath);

                        string[] token = str.Split('\n');                                                                    // \n을 기준으로 짜른다

                        string tk0 = token[2].Trim();

                        string tk1 = token[3].Trim();

                        string str_class = tk0 + "학년" + tk1 + "반";

                        if (roomName == str_class || roomName == tk0 + tk1)
                        {
                            string[] lin = File.ReadAllLines(Program.serveraddrPath);

                            if (lin.Length != 0)
                            {
                                lin[0] = address;
                                CmdLogin.CLASSIMSINAME = "";
                            }

                            ClientMainForm.CHECKTM = DateTime.Now.Ticks;

                            // Unlike Load, this write has no inner catch; a failure goes to the
                            // outer catch and skips the flag updates and Close.
                            File.WriteAllLines(Program.serveraddrPath, lin);

                            ClientMainForm.openfrmys = false;
                            closeys = true;

                            this.Close();

                        }
                    }
                    // An empty list after a pass closes the form with closeys false, the same as
                    // on load.
                    if (LV_BD.Items.Count == 0)
                    {
                        closeys = false;
                        this.Close();
                    }
                }
                catch
                {
                }
                finally
                {
                    ClientMainForm._receivedMessages.Release();
                }
            }
            else
            {
                // The classroom-name variant shows every eligible room, including end requests,
                // and applies a match without setting the shared flags.
                await ClientMainForm._receivedMessages.WaitAsync();
                try
                {
                    foreach (var message in ClientMainForm.receivedMessages)
                    {
                        string afterPrefix = message.Item1.Substring(message.Item1.IndexOf('@') + 1);

                        BroadCastReceive.TXT_PW = afterPrefix.Substring(0, afterPrefix.IndexOf('@'));

                        string roomAndAddress = afterPrefix.Substring(afterPrefix.IndexOf('@') + 1);
                        string address = roomAndAddress.Substring(roomAndAddress.IndexOf('@') + 1);
                        string roomName = roomAndAddress.Substring(0, roomAndAddress.IndexOf('@'));

                        ListViewItem item = new ListViewItem(roomName) { Tag = address + "@" + message.Item2 };

                        if (roomName.IndexOf("학년", StringComparison.CurrentCultureIgnoreCase) < 0 && !ClientMainForm.publicClass.Any(roomName.Contains))
                        {
                            LV_BD.Items.Add(item);
                        }
                        else
                        {
                            string str = IXLARIA.TGU.ReadFile(Program.serveraddrPath);

                            string[] token = str.Split('\n');                                                                    // \n을 기준으로 짜른다

                            string tk0 = token[2].Trim();

                            string tk1 = token[3].Trim();

                            string str_class = tk0 + "학년" + tk1 + "반";

                            if (roomName == str_class || roomName == tk0 + tk1)
                            {
                                string[] lin = File.ReadAllLines(Program.serveraddrPath);

                                if (lin.Length != 0)
                                {
                                    lin[0] = address;
                                    CmdLogin.CLASSIMSINAME = "";
                                }

                                File.WriteAllLines(Program.serveraddrPath, lin);

                                this.Close();

                            }
                        }
                    }
                }
                catch { }
                finally
                {
                    ClientMainForm._receivedMessages.Release();
                }
            }
        }

        /// <summary>
        /// Only the last column is stretched to fill. Every earlier column is sized to its header
        /// text, and the last one gets the list width minus their total minus 25. Example with the
        /// single column: nn is 1, the loop runs zero times, and the width becomes 199 - 0 - 25 =
        /// 174.
        /// </summary>
        async void ResizeColumns()
        {
            try
            {
                // 컬럼들의 지금까지의 Width를 누적할 변수
                int tmp = 0;
                // 남아있는 Width 공간
                int remainSpace = 0;

                int nn = LV_BD.Columns.Count;

                for (int i = 0; i < nn - 1; i++)
                {
                    // Header 문자열의 Width만큼씩 변경
                    LV_BD.Columns[i].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                    // 컬럼별로 tmp에 누적
                    tmp += LV_BD.Columns[i].Width;
                }

                // 전체 공간에서 tmp로 지금까지 채워진 공간을 빼서 남은 공간 계산
                remainSpace = LV_BD.Width - tmp - 25;

                // With no columns nn - 1 is -1, the indexer throws, and the empty catch leaves the
                // list unchanged.
                LV_BD.Columns[nn - 1].Width = remainSpace;
            }
            catch
            { }
        }

        /// <summary>
        /// Applies the selected room. The Tag gives the IP before the first '@' and the connection
        /// type after it; the password comes from the message list, since the timer may have
        /// overwritten TXT_PW.
        /// </summary>
        private async void LV_BD_DoubleClick(object sender, EventArgs e)
        {
            if (LV_BD.SelectedItems.Count < 1)
            {
                MBox("다시 선택해 주세요.");
                return;
            }

            string str_ip = LV_BD.SelectedItems[0].Tag.ToString().Split('@')[0];
            string str_type = LV_BD.SelectedItems[0].Tag.ToString().Split('@')[1];
            String str_item = LV_BD.SelectedItems[0].Text;
            // Kept aside: the list's refresh rewrites TXT_PW while the password box is open.
            string pw;
            await ClientMainForm._receivedMessages.WaitAsync();
            // Takes the last message ending in "@room@ip", so with repeated broadcasts the newest
            // password is used. Last throws when nothing matches, and the finally still releases
            // the lock.
            try { pw = TXT_PW = ClientMainForm.receivedMessages.Last(m => m.Item1.EndsWith("@" + str_item + "@" + str_ip)).Item1.Split('@')[1]; }
            finally { ClientMainForm._receivedMessages.Release(); }

            // Same file check as in Load. It decides whether the applied choice also sets the
            // connection type, CHECKTM and the shared close flags.
            bool isClassroomName = false;
            try
            {
                if (System.IO.File.Exists(Program.serveraddrPath))
                {
                    string[] serverAddrLines = System.IO.File.ReadAllLines(Program.serveraddrPath);

                    if (serverAddrLines.Length >= 3)
                    {
                        string value = serverAddrLines[2];

                        string[] validValues = { "1", "2", "3", "4", "5", "6" };

                        if (!validValues.Contains(value))
                        {
                            isClassroomName = true;
                        }
                    }
                }
            }
            catch { }

            if (!isClassroomName)
            {
                // No await lies between the lookup above and this test, so TXT_PW still equals pw
                // here; an empty password applies the room with no prompt.
                if (TXT_PW != "")
                {
                    // The prompt text is pre-filled into the text box, so pressing OK without
                    // editing compares that text itself with pw.
                    string password = "비밀번호를 입력해주세요.";
                    if (InputBox(Program.programName, "비밀번호 입력", ref password) == DialogResult.OK)
                    {
                        // Exact, case-sensitive match. A wrong password shows a message and leaves
                        // the form open; Cancel does nothing.
                        if (password == pw)
                        {
                            try
                            {
                                // Stores the type taken from the Tag's second part for use by the
                                // rest of the client, before the file is rewritten.
                                ClientMainForm.socketConnectionType = str_type;
                                string[] lines = File.ReadAllLines(Program.serveraddrPath);

                                if (lines.Length != 0)
                                {
                                    lines[0] = str_ip;
                                    CmdLogin.CLASSIMSINAME = str_item;
                                }

                                // Any exception from reading or writing the file is swallowed, and
                                // the form then stays open with the flags unchanged.
                                ClientMainForm.CHECKTM = DateTime.Now.Ticks;

                                File.WriteAllLines(Program.serveraddrPath, lines);

                                ClientMainForm.openfrmys = false;
                                closeys = true;
                                this.Close();
                            }
                            catch { }
                        }
                        else
                        {
                            MessageBox.Show("비밀번호가 틀립니다.", Program.programName);
                        }
                    }
                }
                else
                {
                    // Same steps as the password branch, without the prompt.
                    try
                    {
                        ClientMainForm.socketConnectionType = str_type;
                        string[] lines = File.ReadAllLines(Program.serveraddrPath);

                        if (lines.Length != 0)
                        {
                            lines[0] = str_ip;
                            CmdLogin.CLASSIMSINAME = str_item;
                        }

                        ClientMainForm.CHECKTM = DateTime.Now.Ticks;

                        File.WriteAllLines(Program.serveraddrPath, lines);

                        ClientMainForm.openfrmys = false;
                        closeys = true;
                        this.Close();
                    }
                    catch { }
                }
            }
            else if (TXT_PW != "")
            {
                // The classroom-name variant prompts the same way but only rewrites the address
                // and room name. The connection type, CHECKTM and the shared flags are left as
                // they were.
                string password = "비밀번호를 입력해주세요.";
                if (InputBox(Program.programName, "비밀번호 입력", ref password) == DialogResult.OK)
                {
                    if (password == pw)
                    {
                        try
                        {
                            string[] lines = File.ReadAllLines(Program.serveraddrPath);

                            if (lines.Length != 0)
                            {
                                lines[0] = str_ip;
                                CmdLogin.CLASSIMSINAME = str_item;
                            }

                            File.WriteAllLines(Program.serveraddrPath, lines);

                            this.Close();
                        }
                        catch { }
                    }
                    else
                    {
                        MessageBox.Show("비밀번호가 틀립니다.", Program.programName);
                    }
                }
            }
            else
            {
                try
                {
                    // Re-reads the IP and name from the current selection, which give the same
                    // values as the ones read at the top.
                    str_ip = LV_BD.SelectedItems[0].Tag.ToString().Split('@')[0];
                    str_item = LV_BD.SelectedItems[0].Text;
                    string[] lines = File.ReadAllLines(Program.serveraddrPath);

                    if (lines.Length != 0)
                    {
                        lines[0] = str_ip;
                        CmdLogin.CLASSIMSINAME = str_item;
                    }

                    File.WriteAllLines(Program.serveraddrPath, lines);

                    this.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Applies the selection like double-click but never prompts for a password. Unlike the
        /// other paths, it clears conWhile first, and it saves the room name in the current user's
        /// registry.
        /// </summary>
        private void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                // conWhile is cleared even when no item is selected and the method returns early.
                ClientMainForm.conWhile = false;

                String str_ip = "";
                if (LV_BD.SelectedItems.Count < 1)
                {
                    MBox("연결할 사용자를 선택하십시오 !");
                    return;
                }

                str_ip = LV_BD.SelectedItems[0].Tag.ToString().Split('@')[0];
                String str_item = LV_BD.SelectedItems[0].Text;
                string[] lines = File.ReadAllLines(Program.serveraddrPath);

                // The registry value is written only when the file has at least one line, in the
                // same step that sets the room name.
                if (lines.Length != 0)
                {
                    lines[0] = str_ip;  // 서버 주소를 생성한 주소로 변경함
                    CmdLogin.CLASSIMSINAME = str_item;

                    Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\clfplatform");
                    key2.SetValue(@"classname_boardform_click", CmdLogin.CLASSIMSINAME);
                    key2.Close();
                }

                bool isClassroomName = false;
                try
                {
                    if (System.IO.File.Exists(Program.serveraddrPath))
                    {
                        string[] serverAddrLines = System.IO.File.ReadAllLines(Program.serveraddrPath);

                        if (serverAddrLines.Length >= 3)
                        {
                            string value = serverAddrLines[2];

                            string[] validValues = { "1", "2", "3", "4", "5", "6" };

                            if (!validValues.Contains(value))
                            {
                                isClassroomName = true;
                            }
                        }
                    }
                }
                catch { }

                // Both branches write the same lines; only the "1" to "6" variant also sets the
                // shared flags before closing.
                if (!isClassroomName)
                {
                    File.WriteAllLines(Program.serveraddrPath, lines);

                    ClientMainForm.openfrmys = false;
                    closeys = true;
                    this.Close();
                }
                else
                {
                    File.WriteAllLines(Program.serveraddrPath, lines);

                    this.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Closing by hand disables this form on the main form and restarts its timer there, then
        /// clears the open flag. closeys is still set true, the same as when a room was applied.
        /// </summary>
        private void BTN_CLOSE_Click(object sender, EventArgs e)
        {
            ClientMainForm.broadCastReceiveFormDisabled = true;
            ClientMainForm.StartBdFormTimer();

            ClientMainForm.openfrmys = false;
            closeys = true;

            this.Close();
        }

        /// <summary>
        /// Shows the message modally, owned by this form, with the program name as caption.
        /// </summary>
        public async void MBox(string text)
        {
            MessageBox.Show(this, text, MBOXCAPTION);
        }

        /// <summary>
        /// Returns true only for Yes; closing the box counts as No.
        /// </summary>
        public bool MBoxYN(string text)
        {
            return MessageBox.Show(this, text, MBOXCAPTION, MessageBoxButtons.YesNo) == DialogResult.Yes; // Show MessageBox
        }

        // 비밀번호 입력창
        public static DialogResult InputBox(string title, string content, ref string value)
        {
            // Builds a throwaway modal dialog on every call; it is disposed before returning, so
            // no control outlives the call.
            Form form = new Form();
            PictureBox icon = new PictureBox();
            Label label = new Label();
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.ClientSize = new System.Drawing.Size(300, 100);
            form.Controls.AddRange(new Control[] { label, icon, textBox, buttonOk, buttonCancel });
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            // Enter presses OK and Escape presses Cancel, and both buttons' DialogResult closes
            // the modal dialog.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;
            form.Text = title;

            icon.SizeMode = PictureBoxSizeMode.StretchImage;

            label.Text = content;
            // The incoming value is pre-filled, which is why callers pass their prompt text
            // through the ref parameter.
            textBox.Text = value;
            buttonOk.Text = "확인";
            buttonCancel.Text = "취소";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            icon.SetBounds(10, 10, 50, 50);
            label.SetBounds(65, 17, 100, 20);
            textBox.SetBounds(65, 40, 220, 20);
            buttonOk.SetBounds(135, 70, 70, 20);
            buttonCancel.SetBounds(215, 70, 70, 20);

            // ShowDialog blocks this call until a button is pressed, but the message loop keeps
            // running, so this form's timer can still tick meanwhile.
            DialogResult dr = form.ShowDialog();
            // The typed text is copied back whatever the result, including Cancel; callers check
            // the returned DialogResult before using it.
            value = textBox.Text;
            form.Dispose();

            return dr;
        }
    }
}
