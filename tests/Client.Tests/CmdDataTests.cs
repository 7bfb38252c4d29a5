/*
 * Sends each payload class through its byte form and back. cmddata_getData serializes an object,
 * and the static cmddata_toCmdData must rebuild one of the same class, so the class has to be
 * recoverable from the bytes alone. The tests also cover null byte arrays, an empty file list, an
 * unknown class byte and a truncated payload.
 */
using System.Linq;
using IXLARIA;
using Xunit;

namespace Client.Tests
{
    public class CmdDataTests
    {
        private static T RoundTrip<T>(T o) where T : CmdData
        {
            // Assert.IsType checks the exact class and also returns the cast object, so a payload
            // decoded as any other CmdData subclass fails here.
            return Assert.IsType<T>(CmdData.cmddata_toCmdData(o.cmddata_getData()));
        }

        [Fact]
        public void EveryMessageComesBackAsItsOwnClassWithItsFields()
        {
            Assert.Equal("안녕 hello", RoundTrip(new CmdString("안녕 hello")).S);

            var si = RoundTrip(new CmdScrImg { W = 1920, H = 1080, Q = 70 });
            // Q is cast to int so that the tuple compares against int literals.
            Assert.Equal((1920, 1080, 70), (si.W, si.H, (int)si.Q));

            var st = RoundTrip(new CmdState { SCRLOCK = true, SEARCHLOCK = true, CLFUPDATE = true, CSFHash = "a", CLFHash = "c", SENDSTATETABLIST = "t" });
            // SCHOOLUPDATE is not set on the sent object but is expected true on the one read
            // back. INETLOCK and SDISKLOCK, also unset, must come back false.
            Assert.True(st.SCRLOCK && st.SEARCHLOCK && st.SCHOOLUPDATE && st.CLFUPDATE && !st.INETLOCK && !st.SDISKLOCK);
            // SCFHash was never assigned, yet it is expected back as "" rather than null.
            Assert.Equal(("a", "", "c", "t"), (st.CSFHash, st.SCFHash, st.CLFHash, st.SENDSTATETABLIST));

            // The negative KEYSTATE here, and DELTA = -120 below, check that signed values keep
            // their sign.
            var k = RoundTrip(new CmdRCKEY { CMD = 1, CHAR = 65, KEYSTATE = -2, REPCNT = 3, FLAGS = 4 });
            Assert.Equal((1, 65, -2, 3, 4), (k.CMD, k.CHAR, k.KEYSTATE, k.REPCNT, k.FLAGS));

            var m = RoundTrip(new CmdRCMOUSE { CMD = 5, W = 6, H = 7, X = 8, Y = 9, DELTA = -120 });
            Assert.Equal((5, 6, 7, 8, 9, -120), (m.CMD, m.W, m.H, m.X, m.Y, m.DELTA));

            var b = RoundTrip(new CmdRCRBM { FW = 8, FH = 9, X = 10, Y = 11, BM = new byte[] { 1, 2, 3 } });
            Assert.Equal((8, 9, 10, 11), (b.FW, b.FH, b.X, b.Y));
            Assert.Equal(new byte[] { 1, 2, 3 }, b.BM);
            // A null byte array must round-trip as null, not as an empty array.
            Assert.Null(RoundTrip(new CmdRCRBM()).BM);

            var c = RoundTrip(new CmdRCCAP { W = 800, H = 600, B = 16, Q = 50, C = 1 });
            Assert.Equal((800, 600, 16, 50, 1), (c.W, c.H, c.B, (int)c.Q, (int)c.C));

            var f = RoundTrip(new CmdFInfo { PATH = @"C:\a\b.txt", DIR = true, CTM = 1, WTM = long.MaxValue, FSZ = 3 });
            // long.MaxValue here, and ulong.MaxValue in the login below, check that the full
            // 64-bit range survives.
            Assert.Equal((@"C:\a\b.txt", true, 1L, long.MaxValue, 3L), (f.PATH, f.DIR, f.CTM, f.WTM, f.FSZ));

            var login = RoundTrip(new CmdLogin { TYPE = CmdLogin.TYPE_REMOTECONTROL, SYS = true, USER = "7번-홍길동", MACHINE = "3학년2반", MAC = ulong.MaxValue, INETLOCK = true, MYDOC = "d", DSKTOP = "k", SEARCHLOCK = true, SCFHash = "s" });
            Assert.Equal((CmdLogin.TYPE_REMOTECONTROL, "7번-홍길동", "3학년2반", ulong.MaxValue, "d", "k", "s"), (login.TYPE, login.USER, login.MACHINE, login.MAC, login.MYDOC, login.DSKTOP, login.SCFHash));
            Assert.True(login.SYS && login.INETLOCK && login.SEARCHLOCK && !login.SCRLOCK && !login.SDISKLOCK);
        }

        [Fact]
        public void AListOfFileInfosKeepsItsOrderAndAnEmptyListReadsBackEmpty()
        {
            var a = RoundTrip(new CmdFInfoA(new[] { new CmdFInfo { PATH = "x", FSZ = 1 }, new CmdFInfo { PATH = "y", DIR = true } }));
            Assert.Equal(new[] { "x", "y" }, new[] { a.FA[0].PATH, a.FA[1].PATH });
            Assert.True(a.FA[0].FSZ == 1 && a.FA[1].DIR);
            // An empty list must come back as a non-null empty FA; Assert.Empty would fail on
            // null.
            Assert.Empty(RoundTrip(new CmdFInfoA()).FA);
        }

        [Fact]
        public void UnknownTypeOrCutPayloadGivesNull()
        {
            // The test treats 200 as a leading byte that no payload class claims, so decoding it
            // must give null instead of throwing.
            Assert.Null(CmdData.cmddata_toCmdData(new byte[] { 200, 1, 2 }));
            byte[] ba = new CmdString("abcdef").cmddata_getData();
            // Dropping the last two bytes cuts into the string's text. The decoder must then give
            // null, not a shorter string and not an exception.
            Assert.Null(CmdData.cmddata_toCmdData(ba.Take(ba.Length - 2).ToArray()));
        }
    }
}
