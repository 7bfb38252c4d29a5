/*
 * Checks that a TaskbarForm strip shows the registry "Port" value, or the lock text while
 * ClientMainForm.internetLocked is set, and fades to opacity 0 when neither applies. It fakes a
 * taskbar by overwriting Screen's private work area, writes under HKCU\Software\CloudSchool, and
 * drives the form on the UI thread.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using User;
using Xunit;

namespace Client.Tests
{
    public class TaskbarTests
    {
        [Fact]
        public void TheStripShowsTheSeatPortAndTheInternetLockAndGoesWithoutThem()
        {
            Setup.Folder();
            Screen screen = Screen.PrimaryScreen;
            FieldInfo workarea = typeof(Screen).GetField("workarea", BindingFlags.NonPublic | BindingFlags.Instance);
            object before = workarea.GetValue(screen);
            // A desktop with a 40-pixel taskbar at the bottom, which bare Xvfb lacks.
            workarea.SetValue(screen, new Rectangle(0, 0, screen.Bounds.Width, screen.Bounds.Height - 40));
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\CloudSchool");
            try
            {
                Setup.OnUIThread(() =>
                {
                    var strip = new TaskbarForm { ShowInTaskbar = false };
                    strip.Show();
                    var label = (Label)typeof(TaskbarForm).GetField("label", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(strip);
                    void Expect(string text, double opacity)
                    {
                        // Pumps messages until the label and opacity match or the limit of 10 runs
                        // out; the assert then reports the actual pair on a timeout.
                        Setup.PumpUntil(() => label.Text == text && strip.Opacity == opacity, 10);
                        Assert.Equal((text, opacity), (label.Text, strip.Opacity));
                    }

                    key.SetValue("Port", "COM7");
                    Expect("COM7", 1);
                    // Port is blanked rather than deleted, so the next expectation shows only the
                    // lock text.
                    key.SetValue("Port", "");
                    ClientMainForm.internetLocked = true;
                    Expect("A.I. 수업모드", 1);
                    ClientMainForm.internetLocked = false;
                    Expect("", 0);
                    strip.Close();
                });
            }
            finally
            {
                // The static flag, registry value and work area are restored even when an
                // assertion throws; DeleteValue with false tolerates an absent value.
                ClientMainForm.internetLocked = false;
                key.DeleteValue("Port", false);
                key.Close();
                workarea.SetValue(screen, before);
            }
        }
    }
}
