using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinFormsApp17
{
    /// <summary>
    /// A short message in a small window that closes by itself after a few seconds.
    /// </summary>
    public class NotificationForm : Form
    {
        public static string LastMessage = "";

        private NotificationForm(string msg, Point location)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            Text = Client.Program.programName;
            Size = new Size(320, 110);
            Rectangle wa = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(Math.Max(wa.Left, Math.Min(location.X, wa.Right - Width)), Math.Max(wa.Top, Math.Min(location.Y, wa.Bottom - Height)));
            Controls.Add(new Label { Text = msg, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            Timer t = new Timer { Interval = 3000 };
            t.Tick += (s, e) => { t.Stop(); Close(); };
            t.Start();
        }

        /// <summary>
        /// Shows msg near location; callable from any thread.
        /// </summary>
        public static void ShowNotification(string msg, Point location)
        {
            LastMessage = msg;
            Control ui = Client.ApplicationSettings.UI;
            if (ui != null && ui.InvokeRequired)
                ui.BeginInvoke((MethodInvoker)delegate { new NotificationForm(msg, location).Show(); });
            else
                new NotificationForm(msg, location).Show();
        }
    }
}
