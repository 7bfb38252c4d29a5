/*
 * A chat window stays on top of other windows and appends timestamped sent and received lines to a
 * rich text log whose key handlers block editing. Send runs on a thread-pool task when the button
 * is clicked or Enter is pressed. It sends the typed text through MF when IsFTPClientConnected is
 * true and through MF.SK otherwise. It then returns to the window thread through LockShowChatMsg
 * to write the log. Received lines come in through Invoke_ShowChatMsg, which also shows the
 * window. Closing only hides the form unless TGU reports that the session or the application is
 * ending.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading.Tasks;
using System.IO;
using WinFormsApp17;
using IXLARIA;
using System.Diagnostics;

namespace User
{
    public partial class ChatForm : Form
    {
        private const int WM_PARENTNOTIFY = 0x0210;
        private const int WM_LBUTTONDOWN = 0x0201;

        private static ChatForm O;
        public ClientMainForm MF;

        private readonly string CHATMSG_SENDCH = " 보냄 ▶ ";
        private readonly string CHATMSG_RECVCH = " 받음 ◁ ";

        /// <summary>
        /// Guards ShowChatMsg, whose callers all reach it on the window thread.
        /// </summary>
        private readonly object CHATLOCK = new object();
        public ChatForm(ClientMainForm mf)
        {
            MF = mf;
            O = this;
            // Zero opacity keeps the window unseen until Show(true) sets it to 1, and Load hides
            // it again with Show(false).
            this.Opacity = 0;
            InitializeComponent();

            ClientMainForm.SetIconBasedOnOEM(this);

            ContextMenu rtbCM = new ContextMenu();

            rtbCM.Popup += new EventHandler(ContextMenu_Popup);
            MenuItem rtbCMcopy = new MenuItem("복사(&C)");
            rtbCMcopy.Click += new EventHandler(CopyMenuItem_Click);

            rtbCM.MenuItems.Add(rtbCMcopy);
            MBX.ContextMenu = rtbCM;

            MBX.DetectUrls = true;
            MBX.LinkClicked += MBX_LinkClicked;

            // KeyPreview lets the form see Escape whichever child has focus, so Escape hides the
            // window from any control.
            KeyPreview = true;
            KeyDown += ChatForm_KeyDown;
        }

        private void ChatForm_Load(object sender, EventArgs e)
        {
            Text = MF.MBOXCAPTION + " - 문자 보내기            " + "창열기 : ALT+? 키";
            var r = Screen.PrimaryScreen.Bounds;
            var s = this.Size;
            // Puts the window at the bottom-right of the primary screen, 2 pixels from the right
            // edge and 40 from the bottom. For example, on a 1920x1080 screen a 439x204 window
            // lands at (1479, 836).
            Location = new Point(r.Right - s.Width - 2, r.Bottom - s.Height - 40);
            FitSize();
            Show(false);
        }

        public void Show(bool sw)
        {
            // Both opacity and Visible are set, so a window left at the constructor's zero opacity
            // becomes visible again.
            Opacity = sw ? 1 : 0;
            Visible = sw;
        }

        public void ShowFocus(bool sw)
        {
            Opacity = sw ? 1 : 0;
            Visible = sw;

            if (sw)
            {
                IFocus();
            }
        }

        protected override void WndProc(ref Message m)
        {
            // WM_PARENTNOTIFY with WM_LBUTTONDOWN arrives when a child control is clicked, and the
            // form then takes focus if it lacks it. Every message is also given to
            // TGU.CheckEndSession before default handling.
            if (m.Msg == WM_PARENTNOTIFY && (int)m.WParam == WM_LBUTTONDOWN)
            {
                if (!this.Focused && !this.ContainsFocus)
                {
                    this.Focus();
                }
            }
            TGU.CheckEndSession(m.Msg);
            base.WndProc(ref m);
        }

        private void ChatForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (TGU.ENDSESSION || TGU.EXITAPP)
            {
                return;
            }
            // Outside session end or exit, the close is cancelled and the form is only hidden, so
            // this instance keeps receiving messages.
            Show(false);
            e.Cancel = true;
            return;
        }

        private void FitSize()
        {
            var r = this.ClientRectangle;
            // With a 423x165 client area and a 61x22 button, the button goes to (361, 142). The
            // panel then sits at (0, 142) and is 359 wide and 22 high, and the log fills (0, 0) at
            // 423x140.
            BTN_SEND.Location = new Point(r.Right - BTN_SEND.Width - 1, r.Bottom - BTN_SEND.Height - 1);
            CINPUTPANEL.Location = new Point(r.Left, BTN_SEND.Top);
            CINPUTPANEL.Width = BTN_SEND.Location.X - 2;
            CINPUTPANEL.Height = BTN_SEND.Height;
            CINPUT.Width = CINPUTPANEL.ClientRectangle.Right - 1 - CINPUT.Left;
            MBX.Location = new Point(r.Left, r.Top);
            MBX.Size = new Size(r.Width, CINPUTPANEL.Top - 2 - MBX.Top);
        }

        private void BTN_SEND_Click(object sender, EventArgs e)
        {
            // Send awaits network calls, so it runs off the window thread, and its Invoke branches
            // move control access back to that thread.
            _ = Task.Run(() => { Send(); });
        }

        private void CINPUT_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                _ = Task.Run(() => { Send(); });
                // Marking Enter both handled and suppressed stops the text box from also
                // processing it as a key press.
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void MBX_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C copies the selection here. The check below still marks the key handled, since
            // C is not in the pass-through list.
            if (e.Control && e.KeyCode == Keys.C)
            {
                if (!string.IsNullOrEmpty(MBX.SelectedText))
                {
                    Clipboard.SetText(MBX.SelectedText);
                }
                e.SuppressKeyPress = true;
            }
            // Navigation keys, Insert, Shift and Control pass through so the caret can move and
            // selections can grow. All other keys are marked handled, which together with
            // MBX_KeyPress keeps the log from being edited.
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Home || e.KeyCode == Keys.End
                || e.KeyCode == Keys.Insert || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.ControlKey)
            {
                return;
            }
            e.Handled = true;
        }

        private void MBX_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every character is swallowed, so typing never inserts text into the log.
            e.Handled = true;
        }

        private void MBX_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Home || e.KeyCode == Keys.End
                   || e.KeyCode == Keys.Insert || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.ControlKey)
            {
                return;
            }
            e.Handled = true;
        }

        private void ChatForm_Resize(object sender, EventArgs e)
        {
            FitSize();
        }
        private async void Send()
        {
            // The text is read and the box is cleared before the empty check, so whitespace-only
            // input is simply dropped.
            string msg = CINPUT.Text.Trim();
            if (CINPUT.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    CINPUT.Text = "";
                });
            }
            else
            {
                CINPUT.Text = "";
            }
            if (msg.Length == 0)
            {
                return;
            }
            // A line is added to the log only when the chosen send returns true. On both sending
            // paths focus goes back to the input either way, but a disconnected SK shows a
            // notification near the form and returns early.
            bool sw = await MF.IsFTPClientConnected();
            if (sw)
            {
                bool sw2 = await MF.SendChatMessage(msg);
                if (sw2)
                {
                    LockShowChatMsg(true, msg);
                }
                if (CINPUT.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        CINPUT.Focus();
                    });
                }
                else
                {
                    CINPUT.Focus();
                }
            }
            else
            {
                if (!MF.SK.Connected())
                {
                    NotificationForm.ShowNotification("관리자 컴퓨터와 연결되지 않았습니다.", this.Location);
                    return;
                }
                if (MF.SK.SendCmd(IxlaRiaType.HC_SENDCHATMSG, new CmdString(msg)))
                {
                    LockShowChatMsg(true, msg);
                }
                if (CINPUT.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        CINPUT.Focus();
                    });
                }
                else
                {
                    CINPUT.Focus();
                }
            }
        }
        public void IFocus()
        {
            this.Activate();
            CINPUT.Focus();
        }
        static string TimeStr()
        {
            return DateTime.Now.ToString("HH:mm:ss");
        }

        private void LockShowChatMsg(bool send, string msg)
        {
            // The lock is taken on the window's thread only: held while waiting for that thread,
            // it would stop a received line that the thread is showing meanwhile.
            if (InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    LockShowChatMsg(send, msg);
                });
            }
            else
            {
                lock (CHATLOCK)
                {
                    ShowChatMsg(send, msg);
                    Visible = true;
                }
            }
        }

        /// <summary>
        /// May be called from any thread; it blocks until the received line is logged and the form
        /// is shown. Inside this Invoke, LockShowChatMsg runs directly on the window thread.
        /// </summary>
        public void Invoke_ShowChatMsg(string msg)
        {
            this.Invoke((MethodInvoker)delegate
            {
                LockShowChatMsg(false, msg);
                Show(true);
            });
        }

        private void ShowChatMsg(bool send, string msg)
        {
            int max = 2000;
            if (MBX.Lines.Length > max)
            {
                int i1 = MBX.GetFirstCharIndexFromLine(0);
                int i2 = MBX.GetFirstCharIndexFromLine(MBX.Lines.Length - max);
                MBX.Select(i1, i2 - i1);
                MBX.SelectedText = "";
            }
            // Each entry begins and ends with a newline, so consecutive entries are separated by
            // an empty line. An entry reads: space, time, direction marker, space, message.
            string s = Environment.NewLine + " " + TimeStr();
            s += send ? CHATMSG_SENDCH : CHATMSG_RECVCH;
            s += " " + msg + Environment.NewLine;

            MBX.AppendText(s);
            MBX.ScrollToCaret();
        }

        private void CopyMenuItem_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(MBX.SelectedText))
            {
                Clipboard.SetText(MBX.SelectedText);
            }
        }

        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            // Re-evaluated each time the menu opens, so Copy is enabled only while text is
            // selected.
            MBX.ContextMenu.MenuItems[0].Enabled = !string.IsNullOrEmpty(MBX.SelectedText);
        }

        private void ChatForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Close passes through ChatForm_FormClosing, which normally turns it into a hide.
                Close();
            }
        }

        private void MBX_LinkClicked(object sender,  LinkClickedEventArgs e)
        {
            // Existing file or folder paths are started directly. Any other link text, such as a
            // URL, is started with UseShellExecute true so the shell chooses the handler.
            if (File.Exists(e.LinkText) || Directory.Exists(e.LinkText))
            {
                Process.Start(e.LinkText);
            }
            else
            {
                Process.Start(new ProcessStartInfo(e.LinkText) { UseShellExecute = true });
            }
        }
    }
}
