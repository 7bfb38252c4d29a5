using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXLARIA
{
    /// <summary>
    /// The screen lock: a full-screen window over everything, showing the teacher's text.
    /// </summary>
    public class ScrLockForm : Form
    {
        private static ScrLockForm O;
        private readonly Label MSG;

        public ScrLockForm()
        {
            O = this;
            FormBorderStyle = FormBorderStyle.None;
            WindowState = FormWindowState.Maximized;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            TopMost = true;
            ShowInTaskbar = false;
            BackColor = Color.Black;
            BackgroundImageLayout = ImageLayout.Zoom;
            MSG = new Label
            {
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font("맑은 고딕", 28F),
                TextAlign = ContentAlignment.MiddleCenter
            };
            Controls.Add(MSG);
            CreateHandle();
        }

        /// <summary>
        /// Shows (lck) or takes away the lock screen with the text msg and an optional picture;
        /// callable from any thread.
        /// </summary>
        public static void InvokeLockSCR(bool lck, string msg, Image bg)
        {
            if (!lck) TGClient.SCRLOCK = false;
            if (O == null) return;
            O.BeginInvoke((MethodInvoker)delegate
            {
                if (lck)
                {
                    O.MSG.Text = msg ?? "";
                    O.BackgroundImage = bg;
                    O.Show();
                    O.Activate();
                }
                else
                {
                    O.Hide();
                }
            });
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!TGU.EXITAPP && !TGU.ENDSESSION) e.Cancel = true;
            base.OnFormClosing(e);
        }
    }
}
