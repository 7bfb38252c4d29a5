using System.Net;
using System.Net.Sockets;
using IXLARIA;
using Xunit;

namespace Client.Tests
{
    public class TGClientTests
    {
        [Fact]
        public void LoginCarriesTheUserAndALockCommandIsCarriedOutAndReported()
        {
            Setup.Folder("127.0.0.1", "", "3", "2", "7", "홍길동");
            CmdLogin.CLASSIMSINAME = "";
            TGClient.SCRLOCK = false;
            TGU.SetSearch(true);
            TGU.SetINet(true);
            var l = new TcpListener(IPAddress.Loopback, TGSocket.DEFAULTPORT);
            l.Start();
            var sk = new TGClient(null);
            Assert.True(sk.ConnectLogin());
            var server = new TGSocket(l.AcceptSocket());
            l.Stop();

            Assert.True(server.ReadCmd(out byte cmd, out CmdData o));
            Assert.Equal(IxlaRiaType.HC_LOGIN, cmd);
            var login = Assert.IsType<CmdLogin>(o);
            Assert.Equal(("7번-홍길동", "3학년2반", false), (login.USER, login.MACHINE, login.INETLOCK));

            Assert.True(server.WriteCmd(IxlaRiaType.HC_INETLOCK, null));
            Assert.True(server.ReadCmd(out cmd, out o));
            Assert.Equal(IxlaRiaType.HC_STATE, cmd);
            var state = Assert.IsType<CmdState>(o);
            Assert.True(state.INETLOCK && !state.SCRLOCK && !state.SEARCHLOCK);
            Assert.True(User.ClientMainForm.internetLocked);

            Assert.True(server.WriteCmd(IxlaRiaType.HC_INETUNLOCK, null));
            Assert.True(server.ReadCmd(out cmd, out o));
            Assert.False(Assert.IsType<CmdState>(o).INETLOCK || User.ClientMainForm.internetLocked);
            sk.Close();
            server.Close();
        }

        [Fact]
        public void NoTeacherMeansNoConnectionAndNoError()
        {
            Setup.Folder("127.0.0.1", "", "3", "2", "7", "홍길동");
            Assert.False(new TGClient(null).ConnectLogin());
        }
    }
}
