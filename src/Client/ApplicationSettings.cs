using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Client
{
    /// <summary>
    /// The student's own settings: grade, class, number and name, kept in lines 2 to 5 of the
    /// server-address file, where CmdLogin.GetInfo reads them.
    /// </summary>
    public static class ApplicationSettings
    {
        /// <summary>
        /// The control whose thread runs the program's windows.
        /// </summary>
        public static Control UI;

        private static Form userLoginForm;

        public static bool IsUserLoginFormOpened()
        {
            return userLoginForm != null && !userLoginForm.IsDisposed;
        }

        /// <summary>
        /// Opens the user form, or brings it forward when it is open; callable from any thread.
        /// </summary>
        public static void OpenUserLoginForm()
        {
            if (UI != null && UI.InvokeRequired)
            {
                UI.BeginInvoke((MethodInvoker)OpenUserLoginForm);
                return;
            }
            if (!IsUserLoginFormOpened())
                userLoginForm = CreateUserLoginForm();
            userLoginForm.Show();
            userLoginForm.Activate();
        }

        /// <summary>
        /// Writes the user's lines into the server-address file, keeping lines 0 and 1.
        /// </summary>
        public static void SaveUser(string grade, string cls, string number, string name)
        {
            string[] old = File.Exists(Program.serveraddrPath) ? File.ReadAllLines(Program.serveraddrPath) : new string[0];
            string[] lines = new string[Math.Max(6, old.Length)];
            for (int i = 0; i < lines.Length; i++) lines[i] = i < old.Length ? old[i] : "";
            lines[2] = grade.Trim();
            lines[3] = cls.Trim();
            lines[4] = number.Trim();
            lines[5] = name.Trim();
            File.WriteAllLines(Program.serveraddrPath, lines);
        }

        /// <summary>
        /// Writes the teacher's address into line 0 of the server-address file.
        /// </summary>
        public static void SaveServerIP(string ip)
        {
            string[] lines = File.Exists(Program.serveraddrPath) ? File.ReadAllLines(Program.serveraddrPath) : new string[0];
            if (lines.Length == 0) lines = new string[1];
            lines[0] = ip.Trim();
            File.WriteAllLines(Program.serveraddrPath, lines);
            IXLARIA.TGClient.SVRIP = ip.Trim();
        }

        private static Form CreateUserLoginForm()
        {
            string[] cur = File.Exists(Program.serveraddrPath) ? File.ReadAllLines(Program.serveraddrPath) : new string[0];
            Form f = new Form { Text = Program.programName + " - 사용자 정보", ClientSize = new Size(260, 170), FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterScreen, TopMost = true };
            string[] captions = { "학년", "반", "번호", "이름" };
            TextBox[] boxes = new TextBox[4];
            for (int i = 0; i < 4; i++)
            {
                f.Controls.Add(new Label { Text = captions[i], Location = new Point(15, 18 + i * 28), AutoSize = true });
                boxes[i] = new TextBox { Name = "TXT" + i, Location = new Point(70, 15 + i * 28), Width = 170, Text = cur.Length > i + 2 ? cur[i + 2].Trim() : "" };
                f.Controls.Add(boxes[i]);
            }
            Button ok = new Button { Text = "저장", Location = new Point(165, 130) };
            ok.Click += (s, e) =>
            {
                SaveUser(boxes[0].Text, boxes[1].Text, boxes[2].Text, boxes[3].Text);
                f.Close();
            };
            f.Controls.Add(ok);
            f.AcceptButton = ok;
            return f;
        }
    }
}
