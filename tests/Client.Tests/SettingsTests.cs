using System.IO;
using IXLARIA;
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
            Assert.True(TGU.RegARun(true, true));
            Assert.True(TGU.IsRegARun(true));
            Assert.True(TGU.RegARun(true, false));
            Assert.False(TGU.IsRegARun(true));
        }

        [Fact]
        public void UserInfoAndServerAddressAreWrittenWhereTheLoginReadsThem()
        {
            Setup.Folder("", "keep");
            CmdLogin.CLASSIMSINAME = "";
            ApplicationSettings.SaveServerIP("127.0.0.1");
            ApplicationSettings.SaveUser("4", "1", "12", "김철수");
            var login = new CmdLogin(CmdLogin.TYPE_CONNECTION);
            Assert.Equal(("12번-김철수", "4학년1반"), (login.USER, login.MACHINE));
            Assert.Equal(("12번-김철수", "4학년1반"), (User.ClientMainForm.ftpServerID, User.ClientMainForm.ftpServerPASS));
            Assert.Equal(new[] { "127.0.0.1", "keep" }, new[] { TGClient.ReadSVRIP(), File.ReadAllLines(Program.serveraddrPath)[1] });
        }
    }
}
