// Stand-in for the teacher's program, which is not part of this project: a console program
// built on the client's own IXLARIA classes. It listens on 127.0.0.1 at TGSocket.DEFAULTPORT,
// prints each command a client sends (login fields, state flags, chat text), sends the
// commands typed on its standard input to every connected client, and announces the
// classrooms given as arguments ("label@password@type") to 127.0.0.1 on the client's
// announcement port.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IXLARIA;

class TeacherSocket : TGSocket
{
    public TeacherSocket(Socket sk) : base(sk) { }

    public override void OnReceiveCmd()
    {
        while (GetRC(out byte cmd, out CmdData o))
        {
            if (o is CmdLogin l)
                Console.WriteLine($"LOGIN type={l.TYPE} user={l.USER} machine={l.MACHINE} mac={TGSocket.ToMAC(l.MAC)} scrlock={l.SCRLOCK} inetlock={l.INETLOCK} searchlock={l.SEARCHLOCK} mydoc={l.MYDOC} desktop={l.DSKTOP}");
            else if (o is CmdState s)
                Console.WriteLine($"STATE scrlock={s.SCRLOCK} inetlock={s.INETLOCK} searchlock={s.SEARCHLOCK} sdisklock={s.SDISKLOCK}");
            else if (o is CmdString t)
                Console.WriteLine($"CHAT {t.S}");
            else
                Console.WriteLine($"CMD {cmd} {o?.GetType().Name}");
        }
    }

    public override void OnSRError(int en)
    {
        Console.WriteLine("DISCONNECTED");
    }
}

static class Teacher
{
    static readonly List<TeacherSocket> clients = new List<TeacherSocket>();

    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, TGSocket.DEFAULTPORT);
        listener.Start();
        Console.WriteLine("teacher listening on 127.0.0.1:" + TGSocket.DEFAULTPORT);
        new Thread(() =>
        {
            while (true)
            {
                var s = new TeacherSocket(listener.AcceptSocket());
                lock (clients) clients.Add(s);
                Console.WriteLine("CONNECTED " + s.SOCKET.RemoteEndPoint);
                s.BeginReceive();
            }
        }) { IsBackground = true }.Start();

        if (args.Length > 0)
        {
            new Thread(() =>
            {
                using (var udp = new UdpClient())
                {
                    while (true)
                    {
                        foreach (string a in args)
                        {
                            string[] f = a.Split('@');
                            byte[] ba = Encoding.UTF8.GetBytes("x@" + f[1] + "@" + f[0] + "@127.0.0.1|" + (f.Length > 2 ? f[2] : ""));
                            udp.Send(ba, ba.Length, new IPEndPoint(IPAddress.Loopback, User.ClientMainForm.BDPORT));
                        }
                        Thread.Sleep(2000);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        Console.WriteLine("commands: chat <text> | lock <text> | unlock | inetlock | inetunlock | searchlock | searchunlock | state");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string word = line.Split(' ')[0];
            string rest = line.Length > word.Length ? line.Substring(word.Length + 1) : "";
            byte cmd;
            switch (word)
            {
                case "chat": cmd = IxlaRiaType.HC_CHATMSG; break;
                case "lock": cmd = IxlaRiaType.HC_SCRLOCK; break;
                case "unlock": cmd = IxlaRiaType.HC_SCRUNLOCK; break;
                case "inetlock": cmd = IxlaRiaType.HC_INETLOCK; break;
                case "inetunlock": cmd = IxlaRiaType.HC_INETUNLOCK; break;
                case "searchlock": cmd = IxlaRiaType.HC_SEARCHLOCK; break;
                case "searchunlock": cmd = IxlaRiaType.HC_SEARCHUNLOCK; break;
                case "state": cmd = IxlaRiaType.HC_GETSTATE; break;
                default: Console.WriteLine("unknown command"); continue;
            }
            lock (clients)
            {
                foreach (var c in clients)
                    if (c.Connected()) c.SendCmd(cmd, rest.Length > 0 ? new CmdString(rest) : null);
            }
        }
    }
}
