using System.Net;
using System.Net.Sockets;
using IXLARIA;
using Xunit;

namespace Client.Tests
{
    public class TGSocketTests
    {
        /// <summary>
        /// A connected pair on 127.0.0.1: the client side and the accepted server side.
        /// </summary>
        internal static (TGSocket client, TGSocket server) Pair()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var c = new TGSocket();
            Assert.True(c.Connect("127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port));
            var s = new TGSocket(l.AcceptSocket());
            l.Stop();
            return (c, s);
        }

        [Fact]
        public void ACommandWrittenByOneSocketIsReadByTheOther()
        {
            var (c, s) = Pair();
            Assert.True(c.WriteCmd(IxlaRiaType.HC_SENDCHATMSG, new CmdString("질문 있어요")));
            Assert.True(c.WriteCmd(IxlaRiaType.HC_GETSTATE, null));
            Assert.True(s.ReadCmd(out byte cmd, out CmdData o));
            Assert.Equal(IxlaRiaType.HC_SENDCHATMSG, cmd);
            Assert.Equal("질문 있어요", Assert.IsType<CmdString>(o).S);
            Assert.True(s.ReadCmd(out cmd, out o));
            Assert.Equal((IxlaRiaType.HC_GETSTATE, null), (cmd, o));
            c.Close();
            s.Close();
        }

        [Fact]
        public void AFrameWithAWrongChecksumIsRefused()
        {
            var (c, s) = Pair();
            byte[] head = { 0, 0, 0, 0, IxlaRiaType.HC_GETSTATE, 0 };
            head[5] = (byte)((head[4] + 1) % 100);
            c.SOCKET.Send(head);
            Assert.False(s.ReadCmd(out byte cmd, out CmdData o));
            Assert.Equal(0, cmd);
            c.Close();
            s.Close();
        }
    }
}
