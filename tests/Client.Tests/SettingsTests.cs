/*
 * Checks that settings are stored where the program reads them back. The tests cover autorun
 * registration, the CloudHub hub number copied from the current user's registry to the local
 * machine's, and the user and server address written to the lines of the server-address file that
 * CmdLogin and the FTP login read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IXLARIA;
using Microsoft.Win32;
using Xunit;

namespace Client.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AutorunIsSavedAndReadBackAndTakenAway()
        {
            Setup.Folder();
            Program.programName = "ClientAutorunTest";
            // Each RegARun call must succeed, and IsRegARun must then report what it did: true
            // after adding, false after removing.
            Assert.True(TGU.RegARun(true, true));
            Assert.True(TGU.IsRegARun(true));
            Assert.True(TGU.RegARun(true, false));
            Assert.False(TGU.IsRegARun(true));
        }

        [Fact]
        public void AutoMappingSavesTheHubNumberAndOpensTheMappingWindow()
        {
            Setup.OnUIThread(() =>
            {
                Setup.Folder("", "", "3", "2", "7", "홍길동");
                var mf = new User.ClientMainForm();
                // null runs the round with no CloudHub key at all, which is expected to give "".
                // "USB_HUB_7" is expected to come out as "7".
                foreach (string hub in new[] { null, "USB_HUB_7" })
                {
                    // With false, DeleteSubKeyTree does not throw when the key is already missing,
                    // so every round starts from no key.
                    Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\CloudHub", false);
                    if (hub != null) Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CloudHub").SetValue("Hub_Number", hub);
                    typeof(User.ClientMainForm).GetMethod("Auto_mapping_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mf, new object[] { null, EventArgs.Empty });
                    Assert.Equal(hub == null ? "" : "7", Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CloudHub").GetValue("Hub_Number"));
                    // Exactly one AutoMapInfo must open each round. Closing it lets the second
                    // round count one again.
                    Assert.Single(Application.OpenForms.OfType<AutoMapInfo>()).Close();
                }
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\CloudHub", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\CloudHub", false);
                Setup.Close(mf);
            });
        }

        [Fact]
        public void UserInfoAndServerAddressAreWrittenWhereTheLoginReadsThem()
        {
            Setup.Folder("", "keep");
            // CLASSIMSINAME is static and may be left set by another test, so it is cleared before
            // the login is built.
            CmdLogin.CLASSIMSINAME = "";
            ApplicationSettings.SaveServerIP("127.0.0.1");
            ApplicationSettings.SaveUser("4", "1", "12", "김철수");
            var login = new CmdLogin(CmdLogin.TYPE_CONNECTION);
            // The inputs "4", "1", "12", "김철수" become USER 12번-김철수 and MACHINE 4학년1반. The same two
            // strings serve as the FTP id and password.
            Assert.Equal(("12번-김철수", "4학년1반"), (login.USER, login.MACHINE));
            Assert.Equal(("12번-김철수", "4학년1반"), (User.ClientMainForm.ftpServerID, User.ClientMainForm.ftpServerPASS));
            Assert.Equal(new[] { "127.0.0.1", "keep" }, new[] { TGClient.ReadSVRIP(), File.ReadAllLines(Program.serveraddrPath)[1] });
        }
    }
}
