/*
 * Tests TGSocket framing over a loopback pair. Commands written by one side must read back in
 * order with their payloads. A header with a bad checksum must be refused. An oversized length or
 * a closed peer must end both blocking and background reads. SendCmd calls from many threads must
 * not interleave their frames. As used here, a header is six bytes: a little-endian length, the
 * command, then a checksum.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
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
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var c = new TGSocket();
            Assert.True(c.Connect("127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port));
            var s = new TGSocket(l.AcceptSocket());
            // Only the listener stops; the accepted socket stays connected.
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
            // A command sent with a null payload must read back as null.
            Assert.Equal((IxlaRiaType.HC_GETSTATE, null), (cmd, o));
            c.Close();
            s.Close();
        }

        [Fact]
        public void AFrameWithAWrongChecksumIsRefused()
        {
            var (c, s) = Pair();
            byte[] head = { 0, 0, 0, 0, IxlaRiaType.HC_GETSTATE, 0 };
            // The checksum byte is set to (HC_GETSTATE + 1) % 100, which the test treats as wrong.
            // ReadCmd must then return false and leave cmd at 0.
            head[5] = (byte)((head[4] + 1) % 100);
            c.SOCKET.Send(head);
            Assert.False(s.ReadCmd(out byte cmd, out CmdData o));
            Assert.Equal(0, cmd);
            c.Close();
            s.Close();
        }

        [Fact]
        public async Task AnOversizedLengthOrAClosedPeerEndsTheRead()
        {
            byte[] head = { 0, 0, 0, 0x40, IxlaRiaType.HC_GETSTATE, 0 }; // a 1 GiB body
            // After Checksum, the test expects the refusal to come from the length alone: 0x40 in
            // the fourth little-endian byte makes 0x40000000, which is 1 GiB.
            TGSocket.Checksum(head, false);

            var (c, s) = Pair();
            c.SOCKET.Send(head);
            var read = Task.Run(() => s.ReadCmd(out byte cmd, out CmdData o));
            // If the read hangs, the 5 s delay wins WhenAny and Assert.Same fails.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000))); // blocking read of an oversized length
            Assert.False(await read);
            c.Close();

            (c, s) = Pair();
            Assert.True(s.BeginReceive());
            c.SOCKET.Send(head);
            c.SOCKET.ReceiveTimeout = 5000;
            // A Receive of 0 bytes means the peer shut the connection, which shows that the
            // background receiver dropped it.
            Assert.Equal(0, c.SOCKET.Receive(new byte[1])); // the receiver closed the connection
            c.Close();

            (c, s) = Pair();
            read = Task.Run(() => s.ReadCmd(out byte cmd, out CmdData o));
            // The client closes before sending anything, so the server's blocking read must end
            // with false.
            c.Close();
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000))); // blocking read when the peer closes
            Assert.False(await read);
        }

        [Fact]
        public void CommandsSentFromSeveralThreadsArriveWhole()
        {
            var (c, s) = Pair();
            // 400 sends come from up to 8 threads at once, and each one must succeed.
            Parallel.For(0, 400, new ParallelOptions { MaxDegreeOfParallelism = 8 }, i => Assert.True(c.SendCmd(IxlaRiaType.HC_SENDCHATMSG, new CmdString("줄 " + i))));
            s.TMOUTSTOP = true;
            s.SetTimeout(5000, 5000);
            // Each of the 400 reads must yield a whole CmdString; a failed read shows up as null.
            var got = Enumerable.Range(0, 400).Select(i => s.ReadCmd(out byte cmd, out CmdData o) ? (o as CmdString)?.S : null).ToList();
            // Both sides are sorted because the threads finish in any order, so only whole,
            // unmixed frames are checked, not their order.
            Assert.Equal(Enumerable.Range(0, 400).Select(i => "줄 " + i).OrderBy(x => x), got.OrderBy(x => x));
            c.Close();
            s.Close();
        }
    }
}
