/*
 * Plays the teacher with a TcpListener on TGSocket.DEFAULTPORT. LogIn lets the client connect and
 * returns the teacher's raw side, so frames can be read and written by hand. The tests check the
 * login payload, that lock commands change the client's state and are answered with HC_STATE, that
 * a chat line sent while the window shows a received one still reaches the teacher, that the close
 * box only hides the main window, and that ConnectLogin returns false when nothing listens.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IXLARIA;
using User;
using Xunit;

namespace Client.Tests
{
    public class TGClientTests
    {
        /// <summary>
        /// Listens as the teacher, lets sk log in, and gives the teacher's side of the connection.
        /// </summary>
        static TGSocket LogIn(TGClient sk)
        {
            // The port is fixed because the client connects there. Setup turns off parallel tests,
            // so only one listener holds it at a time.
            var l = new TcpListener(IPAddress.Loopback, TGSocket.DEFAULTPORT);
            l.Start();
            try
            {
                // The connection waits in the listener's backlog, so ConnectLogin can finish
                // before AcceptSocket runs. Stopping the listener in finally frees the port even
                // if this assert fails, and the accepted socket stays open.
                Assert.True(sk.ConnectLogin());
                return new TGSocket(l.AcceptSocket());
            }
            finally
            {
                l.Stop();
            }
        }

        [Fact]
        public void LoginCarriesTheUserAndALockCommandIsCarriedOutAndReported()
        {
            // The first line points the client at the local listener.
            Setup.Folder("127.0.0.1", "", "3", "2", "7", "홍길동");
            CmdLogin.CLASSIMSINAME = "";
            TGClient.SCRLOCK = false;
            // Search and internet are enabled before connecting, so the login reports INETLOCK
            // false.
            TGU.SetSearch(true);
            TGU.SetINet(true);
            var sk = new TGClient(null);
            var server = LogIn(sk);

            Assert.True(server.ReadCmd(out byte cmd, out CmdData o));
            Assert.Equal(IxlaRiaType.HC_LOGIN, cmd);
            var login = Assert.IsType<CmdLogin>(o);
            Assert.Equal(("7번-홍길동", "3학년2반", false), (login.USER, login.MACHINE, login.INETLOCK));

            // HC_INETLOCK carries no payload. The client must answer with an HC_STATE in which
            // only INETLOCK is set, and must also set ClientMainForm.internetLocked.
            Assert.True(server.WriteCmd(IxlaRiaType.HC_INETLOCK, null));
            Assert.True(server.ReadCmd(out cmd, out o));
            Assert.Equal(IxlaRiaType.HC_STATE, cmd);
            var state = Assert.IsType<CmdState>(o);
            Assert.True(state.INETLOCK && !state.SCRLOCK && !state.SEARCHLOCK);
            Assert.True(User.ClientMainForm.internetLocked);

            Assert.True(server.WriteCmd(IxlaRiaType.HC_INETUNLOCK, null));
            Assert.True(server.ReadCmd(out cmd, out o));
            // The unlock must clear both the reported flag and the static field.
            Assert.False(Assert.IsType<CmdState>(o).INETLOCK || User.ClientMainForm.internetLocked);
            sk.Close();
            server.Close();
        }

        [Fact]
        public void ALineSentWhileTheWindowShowsAReceivedOneReachesTheTeacher()
        {
            Setup.OnUIThread(() =>
            {
                Setup.Folder("127.0.0.1", "", "3", "2", "7", "홍길동");
                var mf = new ClientMainForm();
                var server = LogIn(mf.SK);
                // This first read consumes the login, so the next frame read is the chat line.
                Assert.True(server.ReadCmd(out byte cmd, out CmdData o));
                const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
                var mbx = (RichTextBox)typeof(ChatForm).GetField("MBX", Private).GetValue(mf.CF);
                mf.CF.Show();
                ((TextBox)typeof(ChatForm).GetField("CINPUT", Private).GetValue(mf.CF)).Text = "질문 있어요";

                // The send path waits for the window, which then shows a received line while the
                // send path goes on to show the sent one.
                typeof(ChatForm).GetMethod("BTN_SEND_Click", Private).Invoke(mf.CF, new object[] { null, EventArgs.Empty });
                Thread.Sleep(300);
                // The received line is queued on the UI thread and runs only when PumpUntil pumps.
                // Both lines must then be in MBX within 5 s.
                mf.CF.BeginInvoke(new Action(() => { Thread.Sleep(500); mf.CF.Invoke_ShowChatMsg("선생님 말씀"); }));
                Assert.True(Setup.PumpUntil(() => mbx.Text.Contains("질문 있어요") && mbx.Text.Contains("선생님 말씀"), 5));
                Assert.True(server.ReadCmd(out cmd, out o));
                Assert.Equal("질문 있어요", Assert.IsType<CmdString>(o).S);

                mf.Show();
                mf.Close(); // the close box only hides the window; the program stays connected
                // Pumps for one second so the close request is processed before the checks.
                Setup.PumpUntil(() => false, 1);
                Assert.False(mf.IsDisposed, "disposed");
                Assert.False(mf.Visible, "visible");
                Assert.True(mf.SK.Connected());
                server.Close();
                // Setup.Close sets EXITAPP so this close really ends the form, unlike the hide
                // above.
                Setup.Close(mf);
            });
        }

        [Fact]
        public void NoTeacherMeansNoConnectionAndNoError()
        {
            Setup.Folder("127.0.0.1", "", "3", "2", "7", "홍길동");
            // Nothing listens on DEFAULTPORT, so ConnectLogin must return false instead of
            // throwing.
            Assert.False(new TGClient(null).ConnectLogin());
        }
    }
}
