/*
 * Runs the client against ftpserver.py under the stubs folder, which serves a temporary root over
 * FTP. The test writes the teacher's entries as plain files into that root. Most entries go in the
 * student's folder, which is named by the Base64 of ID@PASS: fs fetches a file, cs carries chat,
 * sd and id lock the screen and the internet, fr uploads 보낼파일, to writes a page address into t.bin
 * and cc receives the student's chat. The hash in u/i.txt decides whether u/Client.zip gets
 * unpacked into temp. The user's own cloudplatform folder is moved aside and put back in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using IXLARIA;
using User;
using Xunit;

namespace Client.Tests
{
    public class FtpTests
    {
        /// <summary>
        /// These are also the FTP login handed to the server. They match the student and class that
        /// the Folder lines below produce, as SettingsTests checks for ftpServerID and
        /// ftpServerPASS.
        /// </summary>
        const string ID = "7번-홍길동", PASS = "3학년2반";

        internal static Process StartFtp(string root)
        {
            string dir = Path.GetDirectoryName(typeof(FtpTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
            // The arguments are the root to serve, then the user and password. Output and error
            // are redirected and read asynchronously, so a full pipe cannot stall the server.
            var p = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"\"{Path.Combine(dir, "stubs", "ftp", "ftpserver.py")}\" \"{root}\" {ID} {PASS}") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            // Tries port 22221 up to 100 times, 100 ms apart, so the server has about ten seconds
            // to start accepting.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", 22221)) return p; } catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            throw new Exception("FTP stand-in did not start");
        }

        [Fact]
        public void ThePollerCarriesOutTheTeachersEntriesAndUpdates()
        {
            Setup.OnUIThread(PollerBody);
        }

        private void PollerBody()
        {
            string home = Setup.Folder("127.0.0.2", "", "3", "2", "7", "홍길동");
            Program.programName = "ClientTest";
            string root = Path.Combine(home, "ftp");
            // The student's folder on the server is the Base64 of "7번-홍길동@3학년2반".
            string folder = Path.Combine(root, ClientMainForm.ConvertToBase64(ID + "@" + PASS));
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The share folder's name comes from programName, which is set just above, so that
            // line must stay first.
            string share = Path.Combine(docs, Program.programName + " 공유폴더");
            string cloud = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "cloudplatform");
            string cloudBefore = cloud + "-before-test"; // a user's own folder, set aside meanwhile
            if (Directory.Exists(cloud)) Directory.Move(cloud, cloudBefore);
            Directory.CreateDirectory(Path.Combine(share, "보낼파일"));
            File.WriteAllText(Path.Combine(share, "보낼파일", "b.txt"), "숙제");
            Directory.CreateDirectory(cloud);
            File.WriteAllText(Path.Combine(cloud, "cloudplatform.xml"), "<Books/>");
            Directory.CreateDirectory(Path.Combine(root, "u"));
            using (var zip = ZipFile.Open(Path.Combine(root, "u", "Client.zip"), ZipArchiveMode.Create))
                using (var w = new StreamWriter(zip.CreateEntry("new.txt").Open())) w.Write("v2");
            File.WriteAllText(Path.Combine(home, "Client.exe"), "v1");
            File.WriteAllText(Path.Combine(root, "u", "i.txt"), ClientMainForm.GetSHA256HashFromFile(Path.Combine(home, "Client.exe")) + ";;");
            var ftp = StartFtp(root);
            try
            {
                Directory.CreateDirectory(Path.Combine(folder, "fs"));
                // An empty file named "f" plus Base64("a.txt") asks for a.txt. The server holds
                // its content under f/s (next lines), and the client is expected to save it as
                // 받은파일/a.txt in the share folder.
                File.WriteAllText(Path.Combine(folder, "fs", "f" + ClientMainForm.ConvertToBase64("a.txt")), "");
                Directory.CreateDirectory(Path.Combine(root, "f", "s"));
                File.WriteAllText(Path.Combine(root, "f", "s", ClientMainForm.ConvertToBase64("a.txt")), "받은 내용");
                Directory.CreateDirectory(Path.Combine(folder, "cs"));
                File.WriteAllText(Path.Combine(folder, "cs", "1"), "선생님 말씀");
                File.WriteAllText(Path.Combine(root, "s", "s.txt"), "잠금 화면");
                // Empty sd and id entries are expected to lock the screen and the internet, and to
                // be answered with sd1 and id1.
                foreach (string e in new[] { "sd", "id" }) File.WriteAllText(Path.Combine(folder, e), "");
                // Both flags start unlocked, so any lock seen later has to come from the entries.
                TGClient.SCRLOCK = false;
                TGU.SetINet(true);

                // This is set before the form is created, so the form starts on the FTP path.
                ClientMainForm.socketConnectionType = ClientMainForm.FTPTYPE;
                var mf = new ClientMainForm();
                string[] lines = File.ReadAllLines(Program.serveraddrPath);
                lines[0] = "127.0.0.1"; // the teacher chosen in the classroom list after the start
                File.WriteAllLines(Program.serveraddrPath, lines);
                var mbx = (RichTextBox)typeof(ChatForm).GetField("MBX", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mf.CF);
                string got = Path.Combine(share, "받은파일", "a.txt");
                string sent = Path.Combine(root, "f", "r", ID + "@" + PASS + "_b.txt");
                string tbin = Path.Combine(cloud, "t.bin");
                // Waits up to 30 s for all four effects. The asserts that follow then name the
                // entry that failed.
                Setup.PumpUntil(() => File.Exists(got) && mbx.Text.Contains("선생님 말씀")
                    && TGClient.SCRLOCK && ClientMainForm.internetLocked, 30);
                Assert.True(File.Exists(got), "fs");
                Assert.Contains("선생님 말씀", mbx.Text);
                Assert.True(TGClient.SCRLOCK, "sd");
                Assert.True(ClientMainForm.internetLocked, "id");
                Assert.False(File.Exists(Path.Combine(home, "temp", "new.txt")), "same hash: nothing downloaded");
                Assert.Equal("받은 내용", File.ReadAllText(got));
                Assert.True(Setup.PumpUntil(() => File.Exists(Path.Combine(folder, "sd1")) && File.Exists(Path.Combine(folder, "id1"))
                    && !File.Exists(Path.Combine(folder, "cs", "1")), 10));
                Assert.True(mf.IsFTPClientConnected().Result);
                ClientMainForm.receivedMessages.Add(Tuple.Create("x@1@과학실@127.0.0.1", "ftp"));
                ClientMainForm.CHECKTM = 0;
                typeof(ClientMainForm).GetMethod("BDTMR_Tick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(mf, new object[] { mf, EventArgs.Empty });
                // Ticking the classroom timer by hand with an announcement pending checks that an
                // FTP connection keeps the list closed.
                Assert.Empty(Application.OpenForms.OfType<BroadCastReceive>()); // connected over FTP: the classroom list stays closed
                ClientMainForm.receivedMessages.Clear();

                File.WriteAllText(Path.Combine(folder, "fr"), "");
                Assert.True(Setup.PumpUntil(() => File.Exists(sent) && File.Exists(Path.Combine(folder, "fr1")), 30), "fr");
                Assert.Equal("숙제", File.ReadAllText(sent));

                // The entry is an empty file whose name is the Base64 of the page address. The
                // client is expected to write the address into t.bin and then remove the emptied
                // to folder.
                string to = Path.Combine(folder, "to"), page = Path.Combine(to, ClientMainForm.ConvertToBase64("https://example.org/page"));
                Directory.CreateDirectory(to);
                File.WriteAllText(page, "");
                Assert.True(Setup.PumpUntil(() => File.Exists(tbin), 10), "to");
                Assert.Equal("https://example.org/page", File.ReadAllText(tbin).Trim());
                Assert.True(Setup.PumpUntil(() => !Directory.Exists(to), 10), "to: emptied folder removed");
                Directory.CreateDirectory(to);
                File.WriteAllText(page, ""); // the same page again: already listed, the entry still goes
                Assert.True(Setup.PumpUntil(() => !File.Exists(page), 10), "to again");
                Assert.Equal("https://example.org/page", File.ReadAllText(tbin).Trim());

                // SendChatMessage runs on a worker task while PumpUntil keeps the UI thread's
                // messages going. The message is expected to land as cc/1.
                var chat = System.Threading.Tasks.Task.Run(() => mf.SendChatMessage("질문 있어요"));
                Assert.True(Setup.PumpUntil(() => chat.IsCompleted, 30) && chat.Result, "chat");
                Assert.Equal("질문 있어요", File.ReadAllText(Path.Combine(folder, "cc", "1")));

                // With 보낼파일 emptied, a new fr request is expected to raise a notification that the
                // folder has no files.
                File.Delete(Path.Combine(share, "보낼파일", "b.txt"));
                File.WriteAllText(Path.Combine(folder, "fr"), "");
                Assert.True(Setup.PumpUntil(() => WinFormsApp17.NotificationForm.LastMessage.Contains("[보낼파일] 폴더에 파일이 없습니다"), 10));

                // The hash no longer matches Client.exe, so the client, restarted by Stop and Run,
                // is expected to download Client.zip and unpack new.txt into temp.
                File.WriteAllText(Path.Combine(root, "u", "i.txt"), "newhash;;");
                mf.Stop();
                mf.Run();
                Assert.True(Setup.PumpUntil(() => File.Exists(Path.Combine(home, "temp", "new.txt")), 10), "update");
                Setup.Close(mf);
            }
            finally
            {
                // This runs even when an assert fails: it kills the server, removes the test
                // folders and moves the user's cloudplatform folder back.
                ftp.Kill();
                Directory.Delete(share, true);
                Directory.Delete(cloud, true);
                if (Directory.Exists(cloudBefore)) Directory.Move(cloudBefore, cloud);
                ClientMainForm.socketConnectionType = "";
            }
        }
    }
}
