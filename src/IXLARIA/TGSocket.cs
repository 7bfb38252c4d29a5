/*
 * Frames commands over a TCP socket and carries them either with blocking calls or with the
 * asynchronous Begin/End socket pattern. Each frame is a 6-byte header followed by a body that
 * CmdData serializes. The header holds the body length, a command byte and a sum checksum. ReadCmd
 * and WriteCmd read or write one frame in place through Read and Write. SendCmd instead queues
 * header and body in a SendPack that BeginSend and SendCallback drain one buffer at a time, and
 * BeginReceive starts a RecvCallback chain that alternates header and body reads through a
 * RecvPack, storing finished frames in paired lists read back with GetRC. Socket errors on these
 * paths close the socket and report through the virtual OnSRError, while static helpers pack MAC
 * addresses into 64-bit values and look them up from network interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;

namespace IXLARIA
{
    /// <summary>
    /// Meant to be subclassed, since the OnSRError and OnReceiveCmd hooks are empty here. One
    /// instance holds one socket together with its send queue, receive state and received-command
    /// lists, so an instance serves a single connection at a time.
    /// </summary>
    public class TGSocket
    {
        public static string client_ip = "";

        // Disconnect
        public static volatile bool socketDisconnect = false;

        public const int DEFAULTPORT = 20211;

        // The largest body a frame may announce (a full screen image fits); a larger length is
        // refused as a broken frame instead of being allocated.
        public const uint MAXCMDSIZE = 64 * 1024 * 1024;

        //////////////////////////////////
        // Common I/O

        public long SRTM;
        /// <summary>
        /// The one socket every method works on; Attach, Create and Connect replace it, and most
        /// methods copy it into a local first so they keep working on the same object throughout
        /// the call.
        /// </summary>
        public Socket SOCKET;

        /// <summary>
        /// When true, a TimedOut socket error ends the read, write or callback as a failure; when
        /// false the same operation is retried, so with a receive timeout set and this false a
        /// blocking Read keeps waiting in timeout-sized steps.
        /// </summary>
        public bool TMOUTSTOP = false;

        // Client Connection Counter
        private int connectCounter = 0;

        //////////////////////////////
        // Asynchronous IO

        // SEND
        private class SendData
        {
            /// <summary>
            /// Whole buffer for one queued piece, either a 6-byte header or a serialized body;
            /// SendPack sends it from index 0 to its length.
            /// </summary>
            public byte[] data;

            public SendData()
            {

            }
        }

        /// <summary>
        /// Send queue for the asynchronous path: list holds buffers waiting to go, data is the one
        /// buffer being sent, and offset..offset2 is the part of it still unsent. A null data means
        /// nothing is in flight, which is how _Send decides whether it must start a send itself.
        /// </summary>
        private class SendPack
        {
            public List<SendData> list;

            public SendData data;
            /// <summary>
            /// Index of the next byte of data to send; SendCallback advances it by the count each
            /// completed BeginSend reports.
            /// </summary>
            public int offset;
            /// <summary>
            /// End of the range to send, set to the buffer length by Load; the current buffer is
            /// finished when offset reaches it.
            /// </summary>
            public int offset2;

            public SendPack()
            {
                list = new List<SendData>();
                ClearCur();
            }

            public void ClearCur()
            {
                data = null;
                offset = 0;
                offset2 = 0;
            }

            /// <summary>
            /// Moves the oldest queued buffer into data and sets the range to cover all of it, so
            /// buffers go out in the order Add queued them. Returns false with nothing in flight
            /// when the list is empty or if anything throws.
            /// </summary>
            public bool Load()
            {
                try
                {
                    if (list.Count == 0)
                    {
                        data = null;
                        offset = 0;
                        offset2 = 0;

                        return false;
                    }
                    data = list[0];
                    list.RemoveAt(0);
                    offset = 0;
                    offset2 = data.data.Length;
                    return true;
                }
                catch
                {
                }
                return false;
            }

            /// <summary>
            /// Only appends; no I/O starts here, _Send starts sending when nothing is in flight.
            /// </summary>
            public void Add(byte[] v)
            {
                SendData d = new SendData();

                d.data = v;

                list.Add(d);
            }

            /// <summary>
            /// Drops both the waiting buffers and the one in flight, so after a send error every
            /// queued command is lost.
            /// </summary>
            public void Clear()
            {
                list.Clear();
                data = null;
                offset = 0;
                offset2 = 0;
            }
        }

        /// <summary>
        /// Shared by SendCmd and SendCallback, which both lock this object while they touch the
        /// queue.
        /// </summary>
        private SendPack SENDP = new SendPack();

        // RECEIVE
        private class RecvPack
        {
            /// <summary>
            /// Receive state for the asynchronous path, filled by RecvCallback: type says whether
            /// data is the 6-byte header or the body, and offset..offset2 is the part of data still
            /// to fill. cmd keeps the command byte from the header while the body is read.
            /// </summary>
            public byte type;   // 0: read Head(6 바이트), 1: read Body(가변)
            public byte cmd;
            public byte[] data;
            /// <summary>
            /// Body length taken from the header; 6 while a header is being read.
            /// </summary>
            public int size;
            /// <summary>
            /// Next byte of data to fill; RecvCallback adds each received count to it.
            /// </summary>
            public int offset;
            public int offset2;

            public RecvPack()
            {
                cmd = 0;
                Clear();
            }

            /// <summary>
            /// Leaves no buffer at all, so the public BeginReceive calls SetType0 before any read
            /// is issued.
            /// </summary>
            public void Clear()
            {
                type = 0;
                data = null;
                offset = 0;
                size = 0;
                offset2 = 0;
            }

            // offset --> offset2
            public void SetType0()
            {
                // A new 6-byte array each time, so the body buffer just handed to CmdData is not
                // overwritten by the next header.
                type = 0;
                data = new byte[6];
                size = 6;
                offset = 0;
                offset2 = size;
            }

            /// <summary>
            /// Turns a fully received header into a body read. It succeeds only when the header
            /// stage is complete, the buffer is 6 bytes, the checksum matches and the announced
            /// length is at most MAXCMDSIZE; then it keeps the command byte, sets size and
            /// allocates the body buffer. RecvCallback treats false as a broken frame and closes
            /// the connection.
            /// </summary>
            public bool SetType1()
            {
                if (type == 0)
                {
                    if (offset == offset2)
                    {
                        if (data != null)
                        {
                            if (data.Length == 6)
                            {
                                if (Checksum(data, true))
                                {
                                    try
                                    {
                                        cmd = data[4];
                                        // The length is read with the CmdData helper that WriteCmd
                                        // and SendCmd use to write it, so both directions agree on
                                        // its layout.
                                        uint sz = CmdData.cmddata_getUInt(data, 0);
                                        // A length above the limit returns false before anything
                                        // is allocated, leaving size and the header buffer as they
                                        // were.
                                        if (sz > MAXCMDSIZE)
                                        {
                                            return false;
                                        }

                                        // The cast cannot overflow here: MAXCMDSIZE, 67,108,864,
                                        // is below int.MaxValue.
                                        size = (int)sz;

                                        offset = 0;
                                        offset2 = size;
                                        type = 1;

                                        // A zero-length frame gets no buffer and leaves offset and
                                        // offset2 both at 0; RecvCallback checks size for this and
                                        // completes the command without a body read.
                                        if (size == 0)
                                        {
                                            data = null;
                                        }
                                        else
                                        {
                                            data = new byte[size];
                                        }

                                        return true;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached on every failed check except the size limit, so such a rejected header
                // leaves cmd at 0.
                cmd = 0;

                return false;
            }
        }

        /// <summary>
        /// Header-or-body state of the single receive chain that BeginReceive starts.
        /// </summary>
        private RecvPack RECVP = new RecvPack();

        // Cmds Buffer for Client
        private List<byte> RECVCMD = new List<byte>();
        /// <summary>
        /// Parallel to RECVCMD: entry i here is the body for command byte i there, null for a frame
        /// with no body. AddRC and GetRC keep the two lists the same length.
        /// </summary>
        private List<CmdData> RECVOBJ = new List<CmdData>();

        ///////////////////////////////////////////////////////////
        // constructor

        public TGSocket()
        {

        }

        /// <summary>
        /// Takes over a socket created elsewhere and starts with empty queues.
        /// </summary>
        public TGSocket(Socket sk)
        {
            Attach(sk);
        }

        ////////////////////////////////////////////////////////////
        // Socket Control

        // Clear, Close후
        public void ClearData()
        {
            // Run on attach and detach so no half-sent buffer, partial frame or stale command from
            // an earlier connection carries over.
            SendClear();
            RecvClear();
            ClearRC();
        }

        // TCP 세션 붙이기
        public bool Attach(Socket sk)
        {
            // Replaces the socket without closing the previous one, then clears all queued state.
            SOCKET = sk;
            ClearData();
            return true;
        }

        // TCP 세션 떼기
        public Socket Detach()
        {
            // Hands the socket back without closing it; this object is left with no socket, so
            // later reads and sends return false.
            Socket sk = SOCKET;
            SOCKET = null;
            ClearData();
            return sk;
        }

        ////////////////////////////
        // 클라이언트 연결 끊김 체크

        public bool Connected()
        {
            // Reports the socket's Connected property, which reflects the last completed operation
            // rather than a live probe; no socket, or any exception, gives false.
            try
            {
                Socket sk = SOCKET;
                if (sk != null && sk.Connected)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        // TCP/IP 소켓을 생성한다.
        public bool Create()
        {
            try
            {
                // Closes any current socket first, then makes a fresh, unconnected TCP socket that
                // is always IPv4, whereas Connect picks the family of the resolved address.
                Close();
                SOCKET = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            catch (System.Exception e)
            {
                return false;
            }
            return true;
        }

        // 웹 IP확인
        public IPAddress GetIPAddress(string host)
        {
            IPAddress addr;

            // A literal IPv4 or IPv6 address string is returned as parsed, without a DNS lookup.
            if (IPAddress.TryParse(host, out addr))
            {
                return addr;
            }
            else
            {
                try
                {
                    IPAddress[] iplist = System.Net.Dns.GetHostAddresses(host);

                    // Among the resolved addresses an IPv4 one wins, even if an IPv6 one comes
                    // earlier in the list.
                    foreach (IPAddress ip in iplist)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            return ip;
                        }
                    }

                    foreach (IPAddress ip in iplist)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            return ip;
                        }
                    }
                }
                catch (System.Exception e)
                {
                }
            }

            // Null means the lookup threw or gave no IPv4 or IPv6 address; Connect returns false
            // for it without counting a failed attempt.
            return null;
        }

        // TCP로 서버에 접속한다.
        public bool Connect(string host, int port)
        {
            try
            {
                // The old socket is closed before resolving, so even a failed connect leaves the
                // previous connection closed.
                if (SOCKET != null)
                {
                    SOCKET.Close();
                }

                IPAddress ip = GetIPAddress(host);
                if (ip == null)
                {
                    return false;
                }

                // The socket is built for the resolved address's family, so IPv6 hosts can be
                // reached here.
                SOCKET = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                SOCKET.Connect(new System.Net.IPEndPoint(ip, port));

                // 연결 성공시 연결시도 카운터 초기화
                connectCounter = 0;
                return SOCKET.Connected;
            }
            catch (System.Exception e)
            {
                // Counts consecutive connect exceptions, and a success resets it. Example: three
                // failures in a row bring it to 3, which clears
                // User.ClientMainForm.socketConnectionType and restarts the count at 0, so a
                // fourth failure counts as 1.
                connectCounter++;
                // 3번 이상 접속 실패시
                if(connectCounter >= 3)
                {
                    // Client ConnectionType 초기화
                    connectCounter = 0;
                    User.ClientMainForm.socketConnectionType = "";
                }
                return false;
            }
        }

        // TCP/IP Address
        public System.Net.IPAddress GetAddr(bool local)
        {
            try
            {
                // Returns the local or remote address of a connected socket, or null when there is
                // no socket, it is not connected, or the endpoint cast throws.
                Socket sk = SOCKET;
                if (sk == null || !sk.Connected)
                {
                    return null;
                }

                IPEndPoint ep;
                if (local)
                {
                    ep = (IPEndPoint)sk.LocalEndPoint;
                }
                else
                {
                    ep = (IPEndPoint)sk.RemoteEndPoint;
                }

                return ep.Address;
            }
            catch (System.Exception e)
            {
            }
			return null;
		}

        // SOCKET read/write timeout help
        public void SetSRTM()
        {
            // Stores the current local time in ticks in SRTM; Read, Write and both callbacks call
            // it after each successful transfer, so SRTM marks the last I/O progress.
            SRTM = DateTime.Now.Ticks;
        }

        // Nagle 알고리즘 off
        public bool SetNoDelay(bool nodelay)
        {
            try
            {
                Socket sk = SOCKET;
                // True turns off Nagle coalescing so small frames such as the 6-byte header go out
                // at once; a missing socket throws here and is reported as false.
                sk.NoDelay = nodelay;
                return true;
            }
            catch (System.Exception e)
            {
            }
            return false;
        }

        // Disconnect
        public bool Disconnect()
        {
            try
            {
                Socket sk = SOCKET;
                if (sk != null)
                {
                    // Disconnect(true) shuts the connection down while letting the Socket object
                    // be reused; no socket still counts as success.
                    sk.Disconnect(true);
                }

                return true;
            }
            catch (System.Exception e)
            {
            }
            return false;
        }

        // Socket IO Timeout Sec
        // rtm: receive timeout sec, 0: infinite
        // stm: send timeout sec, 0: infinite
        public bool SetTimeout(int rtm, int stm)
        {
            try
            {
                Socket sk = SOCKET;

#pragma warning disable CS0618
                // The values go straight to the SendTimeout and ReceiveTimeout options, with 0
                // meaning no timeout; when one expires, blocking Read and Write see TimedOut and
                // retry unless TMOUTSTOP is set.
                sk.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                    System.Net.Sockets.SocketOptionName.SendTimeout, stm);

                sk.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                    System.Net.Sockets.SocketOptionName.ReceiveTimeout, rtm);
#pragma warning restore CS0618
                return true;
            }
            catch (System.Exception e)
            {
            }
            return false;
        }

        // Socket Buffers
        public bool SetBuffer(int rsize, int ssize)
        {
            try
            {
                Socket sk = SOCKET;
                // Sets the socket's send and receive buffer sizes; a missing socket or a rejected
                // size returns false, and the receive size is not applied if setting the send size
                // throws.
                sk.SendBufferSize = ssize;
                sk.ReceiveBufferSize = rsize;
                return true;
            }
            catch (System.Exception e)
            {
            }
            return false;
        }

        // 연결을 종료한다.
        public void Close()
        {
            try
            {
                // Closes but keeps the reference in SOCKET, so Connected() then reports false and
                // Connect or Create can replace it.
                Socket sk = SOCKET;
                if(sk != null)
                {
                    sk.Close();
                }
            }
            catch (System.Exception e)
            {
            }
        }

        // 블록킹 데이터 읽기
        private bool Read(byte[] data, int offset, int size)
        {
            int size2;
            // Blocks until exactly size bytes arrive into data from offset, looping because
            // Receive may return fewer bytes than asked. Example: for a 6-byte header Receive
            // might give 4 bytes and then 2, after which offset reaches end and the call returns
            // true. With a socket present, any failure closes it, raises OnReadError and returns
            // false.
            int end = offset + size;
            Socket sk = SOCKET;

            if (sk == null)
            {
                return false;
            }

            while (true)
            {
                try
                {
                    if (offset >= end)
                    {
                        return true;
                    }

                    size2 = sk.Receive(data, offset, end - offset, SocketFlags.None);
                    if (size2 < 1)
                    {
                        break;  // the peer closed the connection
                    }

                    offset += size2;
                    SetSRTM();
                }
                catch (SocketException e)
                {
                    // Transient errors sleep 1 ms and retry the same remaining range, keeping the
                    // bytes already read.
                    if (e.SocketErrorCode == System.Net.Sockets.SocketError.WouldBlock ||
                        e.SocketErrorCode == System.Net.Sockets.SocketError.IOPending ||
                        e.SocketErrorCode == System.Net.Sockets.SocketError.NoBufferSpaceAvailable)
                    {   // 10035, 997, 10055
                        // 프로세서 양보 retry
                        System.Threading.Thread.Sleep(1);
                        continue;
                    }
                    else if (e.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut)
                    {   // 10060
                        if (TMOUTSTOP)
                        {
                            break;  // silly error
                        }
                        else
                        {
                            continue;   // retry
                        }
                    }
                    else
                    {   // 기타: 10054
                        // Other socket errors, such as a reset connection, end the read at once.
                        sk.Close();

                        OnReadError();

                        return false;
                    }
                }
                catch (System.Exception e)
                {
                    // Non-socket exceptions, for instance from a socket already closed, fall
                    // through to the same close-and-report path as a peer close.
                    break;
                }
            }

            sk.Close();

            OnReadError();

            return false;
        }

        // 블록킹 데이터 쓰기
        private bool Write(byte[] data, int offset, int size)
        {
            int size2;
            // Mirror of Read for sending: loops until all size bytes from offset are handed to
            // Send, with the same retry and failure rules.
            int end = offset + size;
            Socket sk = SOCKET;

            if (sk == null)
            {
                return false;
            }

            while (true)
            {
                try
                {
                    if (offset >= end)
                    {
                        return true;
                    }

                    size2 = sk.Send(data, offset, end - offset, SocketFlags.None);
                    if (size2 < 1)
                    {
                        // Unlike Read, a zero-byte result is not taken as a close: it retries for
                        // as long as the socket still reports connected.
                        if (sk.Connected)
                        {
                            continue;   // retry
                        }
                        else
                        {
                            break;
                        }
                    }

                    offset += size2;
                    SetSRTM();
                }
                catch (SocketException e)
                {
                    if (e.SocketErrorCode == System.Net.Sockets.SocketError.WouldBlock ||
                        e.SocketErrorCode == System.Net.Sockets.SocketError.IOPending ||
                        e.SocketErrorCode == System.Net.Sockets.SocketError.NoBufferSpaceAvailable)
                    {   // 10035, 997, 10055
                        // 프로세서 양보 retry
                        System.Threading.Thread.Sleep(1);
                        continue;
                    }
                    else if (e.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut)
                    {
                        if (TMOUTSTOP)
                        {
                            break;  // silly error
                        }
                        else
                        {
                            continue;   // retry
                        }
                    }
                    else
                    {   // 기타
                        sk.Close();

                        OnWriteError();

                        return false;
                    }
                }
                catch (System.Exception e)
                {
                    break;
                }
            }

            sk.Close();

            OnWriteError();

            return false;
        }

        // ------------------------
        // 18/12/22(토) v1.0.1

        // 명령, 객체를 읽는다.
        public bool ReadCmd(out byte cmd, out CmdData obj)
        {
            //////////////////////////
            // Client disconnect

            if (socketDisconnect)
            {
                // socketDisconnect is static, so a request raised anywhere is acted on by
                // whichever instance reaches ReadCmd or Send first; that instance drops its
                // connection, clears the flag and then goes on with the call.
                Disconnect();
                socketDisconnect = false;
            }

            // Reads one whole frame on the caller's thread, blocking until header and body are in;
            // obj stays null for a frame with no body.
            byte[] rbuf = new byte[6];
            UInt32 size;
            byte cmd2 = 0;

            cmd = 0;
            obj = null;

            if (!Read(rbuf, 0, 6))
            {
                return false;
            }

            // A bad checksum returns false with cmd 0 and obj null, without closing the socket or
            // raising OnReadError.
            if (!Checksum(rbuf, true))
            {
                return false;
            }

            cmd2 = rbuf[4];

            try
            {
                size = CmdData.cmddata_getUInt(rbuf, 0);

                // An oversized length goes through the catch below, which closes the socket and
                // raises OnReadError before any body is allocated.
                if (size > MAXCMDSIZE)
                {
                    throw new InvalidDataException();
                }
                else if (size == 0)
                {
                    // Commands with no body finish here with obj still null.
                    cmd = cmd2;
                    return true;
                }
                else
                {
                    rbuf = new byte[size];
                }
            }
            catch (Exception e)
            {
                cmd = 0;
                SOCKET.Close();

                OnReadError();

                return false;
            }

            // Read has already closed the socket and raised OnReadError when it fails.
            if (!Read(rbuf, 0, (int)size))
            {
                cmd = 0;

                return false;
            }

            cmd = cmd2;
            obj = CmdData.cmddata_toCmdData(rbuf);

            return true;
        }

        // 명령, 객체를 쓴다.
        public bool WriteCmd(byte cmd, CmdData o)
        {
            // Blocking counterpart of SendCmd: writes the header and then the body straight to the
            // socket on the caller's thread, bypassing the send queue. A null o sends a header
            // with length 0 and no body.
            byte[] wbuf = new byte[6];
            byte[] data = null;
            UInt32 size = 0;

            try
            {
                if (o != null)
                {
                    data = o.cmddata_getData();
                    size = (UInt32)data.Length;
                }

                CmdData.cmddata_putUInt(wbuf, 0, size);
                wbuf[4] = cmd;

                // Fills the last header byte from the bytes before it, so it must run after the
                // length and command are in place.
                Checksum(wbuf, false);

                if (!Write(wbuf, 0, 6))
                {
                    return false;
                }

                if (data != null)
                {
                    return Write(data, 0, data.Length);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // An exception from building the header or serializing o closes the connection and
                // reports a write error.
                SOCKET.Close();

                OnWriteError();

                return false;
            }
        }

        // ------------------------
        // 18/12/24(월) v1.0.2: checksum

        public static bool Checksum(byte[] ba, bool getv)
        {
            // Sums every byte except the last and reduces the sum modulo 100, so the check byte is
            // always 0 to 99. With getv true it compares that value to the last byte; with getv
            // false it stores it there and returns true. Example: bytes 10, 0, 0, 0, 7 sum to 17,
            // giving 17; a sum of 250 gives 50. The array must hold at least one byte.
            int i, v = 0;
            for (i = 0; i < ba.Length - 1; i++)
            {
                v += ba[i];
            }
            byte b = (byte)(v % 100);
            if (getv)
            {
                return b == ba[ba.Length - 1];
            }
            else
            {
                ba[ba.Length - 1] = b;
                return true;
            }
        }

        ///////////////////////////

        private void SendClear()
        {
            SENDP.Clear();
        }

        // 명령, 객체를 쓴다.
        private bool _Send(byte[] data)
        {
            // Queues data and, if no buffer is in flight, loads the oldest one and starts
            // BeginSend; otherwise the running SendCallback chain picks it up later. A missing or
            // unconnected socket drops the whole queue and raises OnSendError. SendCmd calls this
            // under the SENDP lock, which the callback also takes before touching the queue.
            Socket sk = SOCKET;
            if (sk == null || !sk.Connected)
            {
                SENDP.Clear();

                OnSendError();

                return false;
            }

            if (data != null)
            {
                SENDP.Add(data);
            }

            if (SENDP.data == null)
            {
                if (SENDP.Load())
                {
                    return BeginSend(sk);
                }
            }
            return true;
        }

        /// <summary>
        /// Entry point for queued sends: acts on a pending socketDisconnect request first, as
        /// ReadCmd does, then hands the buffer to _Send.
        /// </summary>
        private bool Send(byte[] data, bool sendplock)
        {
            //////////////////////////
            // Client disconnect

            if (socketDisconnect)
            {
                Disconnect();
                socketDisconnect = false;
            }

            return _Send(data);
        }

        // 명령, 객체를 쓴다.
        private bool BeginSend(Socket sk)
        {
            // Issues one asynchronous send for the unsent part of the current buffer, and
            // SendCallback continues from where it ends. With no buffer in flight or nothing left
            // of it, nothing starts and the result is still true.
            try
            {
                if (sk == null)
                {
                    return false;
                }

                if (!sk.Connected)
                {
                    return false;
                }

                if (SENDP.data != null)
                {
                    if (SENDP.offset < SENDP.offset2)
                    {
                        sk.BeginSend(SENDP.data.data, SENDP.offset, SENDP.offset2 - SENDP.offset, SocketFlags.None, new AsyncCallback(SendCallback), sk);
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                // A synchronous throw from BeginSend loses every queued buffer, closes the socket
                // and raises OnSendError.
                SENDP.Clear();
                sk.Close();

                OnSendError();

                return false;
            }
        }

        // 명령, 객체를 쓴다.
        private void SendCallback(IAsyncResult ar)
        {
            // Completion for BeginSend. It records how many bytes went out, then, under the SENDP
            // lock, resends the rest of the current buffer, moves on to the next queued one, or
            // stops when the queue is empty; a later _Send restarts the chain because data is null
            // again. Any error empties the queue, closes the socket and raises OnSendError.
            bool b = true;
            Socket sk = null;
            int count = 0;

            try
            {
                sk = (Socket)ar.AsyncState;
                count = sk.EndSend(ar);
                if (count < 0)
                {
                    b = false;
                }

                if(!sk.Connected)
                {
                    b = false;
                }

                if (b)
                {
                    SetSRTM();
                }
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == System.Net.Sockets.SocketError.WouldBlock ||
                    e.SocketErrorCode == System.Net.Sockets.SocketError.IOPending ||
                    e.SocketErrorCode == System.Net.Sockets.SocketError.NoBufferSpaceAvailable)
                {   // 10035, 997, 10055
                    // These codes keep the chain going: count stays 0, so the same unsent range is
                    // issued again.
                    b = true;   // continue
                }
                else if (e.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut)
                {   // 10060

                    if (TMOUTSTOP)
                    {                               
                        b = false;
                    }
                    else
                    {
                        b = true;   // continue
                    }
                }
                else
                {
                    b = false;
                }
            }
            catch (Exception ex)
            {
                b = false;
            }

            lock (SENDP)
            {
                if (!b)
                {   // error
                    SENDP.Clear();

                    sk.Close();

                    OnSendError();
                    return;
                }

                // Example: a 6-byte header with 4 bytes sent moves offset from 0 to 4, and the
                // next BeginSend covers the remaining 2.
                SENDP.offset += count;

                if (SENDP.offset < SENDP.offset2)
                {   // 이어서 보낸다.
                    BeginSend(sk);
                    return;
                }

                // Clearing data before Load matters: if the queue is empty, data stays null, which
                // tells _Send to start the next send itself.
                SENDP.ClearCur();
                if (SENDP.Load())
                {
                    BeginSend(sk);
                }
            }
        }

        // ------------------------
        // 18/12/22(토) v1.0.1
        // 명령, 객체를 쓴다.
        public bool SendCmd(byte cmd, CmdData o)
        {
            // Builds the same 6-byte header as WriteCmd and queues header and body for
            // asynchronous sending; true means queued, not delivered. It refuses at once when
            // Connected() is false, and a null o queues a header alone.
            byte[] wbuf = new byte[6];
            byte[] data = null;
            UInt32 size = 0;

            try
            {
                // 접속 체크
                if (!Connected())
                {
                    return false;
                }

                if (o != null)
                {
                    data = o.cmddata_getData();
                    size = (UInt32)data.Length;
                }

                CmdData.cmddata_putUInt(wbuf, 0, size);
                wbuf[4] = cmd;

                // 18/12/24(월) v1.0.2: checksum
                Checksum(wbuf, false);

                // One command at a time: the queue is shared with the send callback, and a
                // command's head and body must not be split by another's.
                lock (SENDP)
                {
                    // If the header could not be queued the body is not queued either.
                    if (!Send(wbuf, false))
                    {
                        return false;
                    }

                    if (data != null)
                    {
                        return Send(data, false);
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                SOCKET.Close();

                OnSendError();

                return false;
            }
        }

        // RECEIVE

        public void RecvClear()
        {
            RECVP.Clear();
        }

        // 명령, 객체를 읽는다.
        public bool BeginReceive()
        {
            // Starts the receive chain with a fresh header read; RecvCallback then keeps reissuing
            // reads by itself, so it needs calling only once per connection. A missing or
            // unconnected socket returns false with no event.
            Socket sk = SOCKET;
            if (sk == null || !sk.Connected)
            {
                return false;
            }

            RECVP.SetType0();

            return BeginReceive(sk);
        }

        private bool BeginReceive(Socket sk)
        {
            try
            {
                // Reads only into the unfilled part of the current buffer, at most offset2 minus
                // offset bytes, so a header read never runs on into the body.
                sk.BeginReceive(RECVP.data,
                    RECVP.offset, RECVP.offset2 - RECVP.offset,
                    SocketFlags.None, new AsyncCallback(RecvCallback), sk);
                return true;
            }
            catch (System.Exception e)
            {
                sk.Close();
                RECVP.Clear();

                OnReceiveError();

                return false;
            }
        }

        // 명령, 객체를 읽는다.
        private void RecvCallback(IAsyncResult ar)
        {
            // Completion for every asynchronous read. It adds the received count and reissues the
            // read until the current header or body buffer is full. A full header then becomes a
            // body read, and a full body goes to AddRC and OnReceiveCmd before the chain returns
            // to reading a header. A zero count, a hard socket error or a header that fails
            // SetType1 closes the socket, resets the state and raises OnReceiveError.
            Socket sk = null;
            int count = 0;
            bool b = true;

            try
            {
                sk = (Socket)ar.AsyncState;
                count = sk.EndReceive(ar);
                // Zero bytes means the peer closed its side.
                if (count <= 0)
                {
                    b = false;
                }

                if (b)
                {
                    SetSRTM();
                }
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == System.Net.Sockets.SocketError.WouldBlock ||
                    e.SocketErrorCode == System.Net.Sockets.SocketError.IOPending ||
                    e.SocketErrorCode == System.Net.Sockets.SocketError.NoBufferSpaceAvailable)
                {   // 10035, 997, 10055
                    // 프로세서 양보
                    System.Threading.Thread.Sleep(1);
                    // count is still 0 here, so the same range is read again after the 1 ms pause.
                    b = true;   // try
                }
                else if (e.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut)
                {   // 10060
                    if (TMOUTSTOP)
                    {
                        b = false;
                    }
                    else
                    {
                        b = true;   // try
                    }
                }
                else
                {
                    b = false;
                }
            }
            catch (Exception ex)
            {
                b = false;
            }

            if (!b)
            {
                // Close
                sk.Close();
                RECVP.Clear();

                OnReceiveError();

                return;
            }

            // 계속
            RECVP.offset += count;

            // 오프셋 다 채워졌나?
            if (RECVP.offset < RECVP.offset2)
            {
                BeginReceive(sk);
                return;
            }

            // 규격 점검
            if (RECVP.type == 0)
            {
                if (RECVP.SetType1())
                {
                    // With no body there is nothing more to read for this frame, so the command is
                    // queued with a null object and the state goes straight back to a header read.
                    if (RECVP.size == 0)
                    {
                        AddRC(RECVP.cmd, null);
                        OnReceiveCmd();
                        RECVP.SetType0();
                    }

                    // Starts either the body read set up by SetType1 or, after a bodiless frame,
                    // the next header read.
                    BeginReceive(sk);
                    return;
                }
                else
                {
                    sk.Close();
                    RECVP.Clear();

                    OnReceiveError();

                    return;
                }
            }
            else
            {
                // The full body is turned into a CmdData before the command is queued;
                // OnReceiveCmd runs on this callback's thread, so a handler that blocks delays the
                // next read.
                CmdData cd = CmdData.cmddata_toCmdData(RECVP.data);

                AddRC(RECVP.cmd, cd);

                OnReceiveCmd();

                RECVP.SetType0();

                BeginReceive(sk);
                return;
            }
        }

        ///////////////////////
        // Server OnXXX EVENTS

        // 01: 읽기 오류
        public void OnReadError()
        {
            // Codes passed to OnSRError: 1 blocking read, 2 blocking write, 3 asynchronous send, 4
            // asynchronous receive.
            OnSRError(1);
        }

        // 02: 쓰기 오류
        public void OnWriteError()
        {
            OnSRError(2);
        }

        // 03: 전송 오류
        public void OnSendError()
        {
            OnSRError(3);
        }

        // 04: 수신 오류
        public void OnReceiveError()
        {
            OnSRError(4);
        }

        // 이벤트 핸들러
        public virtual void OnSRError(int en)
        {

        }

        // 이벤트 핸들러
        public virtual void OnReceiveCmd()
        {

        }

        /////////////////////
        // Client RECVOBJECT

        // 초기화
        public void ClearRC()
        {
            // Empties both lists together so they stay paired.
            RECVOBJ.Clear();
            RECVCMD.Clear();
        }

        // 비지있는 갯수 확인
        public int CountRC()
        {
            // Number of received commands waiting for GetRC; RECVOBJ stands for both lists since
            // they share a length.
            return RECVOBJ.Count;
        }

        // 객체 추가
        public void AddRC(byte cmd, CmdData o)
        {
            // Appends at the tail while GetRC takes from the head, so commands come out in arrival
            // order.
            RECVCMD.Add(cmd);
            RECVOBJ.Add(o);
        }

        // 객체 얻기
        public bool GetRC(out byte cmd, out CmdData o)
        {
            // Removes index 0 of each List, shifting the remaining entries; returns false with cmd
            // 0 and o null when nothing is waiting.
            if (RECVOBJ.Count > 0)
            {
                cmd = RECVCMD[0];
                o = RECVOBJ[0];

                RECVCMD.RemoveAt(0);
                RECVOBJ.RemoveAt(0);

                return true;
            }
            else
            {
                cmd = 0;
                o = null;

                return false;
            }
        }

        // bit value
        public static byte SetBit(byte b, int bitnum, bool value)
        {
            // Returns a copy of b with one bit set or cleared, bitnum 0 being the lowest. Example:
            // b 0x05 with bitnum 1 and true gives 0x07; b 0x05 with bitnum 0 and false gives 0x04.
            if (value)
            {
                return (byte)(b | (1 << bitnum));
            }
            else
            {
                return (byte)(b & (~(1 << bitnum)));
            }
        }

        // true if bit is set
        public static bool IsSet(byte b, int bitnum)
        {
            // Example: IsSet(0x04, 2) is true and IsSet(0x04, 1) is false.
            return (b & (1 << bitnum)) != 0;
        }

        // uint64(48bits -> 64bits)
        public static ulong ToMAC(PhysicalAddress pa)
        {
            // Copies the address bytes to the start of an 8-byte array and reads it as one ulong
            // in BitConverter's byte order, which ToMAC(ulong) reverses. A null address, or one
            // longer than 8 bytes that CopyTo cannot fit, yields 0.
            try
            {
                if (pa == null)
                {
                    return 0;
                }
                byte[] addr = pa.GetAddressBytes();
                byte[] mac = new byte[8];

                addr.CopyTo(mac, 0);
                mac[6] = 0;
                mac[7] = 0;

                return BitConverter.ToUInt64(mac, 0);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        // uint64(48bits -> 64bits)
        public static ulong ToMAC(string macs)
        {
            string s;
            char[] delimiterChars = { '-' };
            string[] darr;
            byte[] mac = new byte[8];

            try
            {
                // Accepts only six dash-separated groups of hex digits; a group that is not valid
                // hex becomes 0 while the others are kept, and any other number of groups returns
                // 0.
                s = macs.Trim();
                darr = s.Split(delimiterChars);
                if (darr != null)
                {
                    if (darr.Count() == 6)
                    {
                        int i;
                        for (i = 0; i < darr.Count(); i++)
                        {
                            s = darr[i].Trim();
                            try
                            {
                                mac[i] = (byte)Convert.ToInt32(s, 16);
                            }
                            catch (Exception e)
                            {
                                mac[i] = 0;
                            }
                        }
                        mac[6] = 0;
                        mac[7] = 0;

                        return BitConverter.ToUInt64(mac, 0);
                    }
                }
            }
            catch (Exception e)
            {
            }
            return 0;
        }

        // string("FF-FF-FF-FF-FF-FF")
        public static string ToMAC(ulong macv)
        {
            string s = "";

            // Zero, which the other ToMAC overloads and GetMAC return on failure, gives an empty
            // string.
            if (macv == 0)
            {
                return "";
            }

            try
            {
                // Writes the first six bytes of the value's BitConverter form as two-digit
                // uppercase hex joined by dashes, undoing the other two ToMAC overloads on the
                // same machine.
                byte[] mac = BitConverter.GetBytes(macv);
                int i;

                for (i = 0; i < 6; i++)
                {
                    if (i > 0)
                    {
                        s += "-";
                    }
                    s += mac[i].ToString("X2");
                }
                return s;
            }
            catch (Exception e)
            {
            }
            return "";
        }

        // MAC(Physical) Address
        public static ulong GetMAC()
        {
            try
            {
                // Returns the address of the first interface, in the order the system lists them,
                // that is up and of Ethernet type; other interface types are passed over, and 0
                // means none matched or the query threw.
                foreach (NetworkInterface myInter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (myInter.OperationalStatus == OperationalStatus.Up &&
                        myInter.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        myInter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        PhysicalAddress pa = myInter.GetPhysicalAddress();
                        if (pa != null)
                        {
                            return ToMAC(pa);
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return 0;
        }


        // addr와 일치하는 MAC Address
        public static ulong GetMAC(IPAddress addr)
        {
            try
            {
                if (addr == null)
                {
                    return 0;
                }

                // Finds the first up interface that has addr among its unicast addresses and
                // returns that interface's address packed as ToMAC does; a null addr, no match or
                // an exception gives 0.
                foreach (NetworkInterface myInter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (myInter.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }

                    IPInterfaceProperties prop = myInter.GetIPProperties();
                    UnicastIPAddressInformationCollection unaddrs = prop.UnicastAddresses;

                    foreach (UnicastIPAddressInformation unaddr in unaddrs)
                    {
                        if (addr.Equals(unaddr.Address))
                        {
                            PhysicalAddress pa = myInter.GetPhysicalAddress();
                            if (pa != null)
                            {
                                return ToMAC(pa);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return 0;
        }
    }
}
