/*
 * Tests the classroom list. Announcements sent by UDP to ClientMainForm.BDPORT are expected to
 * build up in the static ClientMainForm.receivedMessages. A BroadCastReceive window lists them,
 * and double-clicking an entry and answering its password prompt writes the chosen address to the
 * first line of the server-address file. Choose answers the prompts with a Windows Forms timer,
 * because the double-click handler blocks in its own modal loops. Both tests run on Setup's shared
 * UI thread and reset the static fields they change, so later tests start clean.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using IXLARIA;
using User;
using Xunit;

namespace Client.Tests
{
    public class BroadCastTests
    {
        /// <summary>
        /// The window's list field, its double-click handler and the message box text are all
        /// non-public instance members, so every reflection lookup here needs these flags.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Double-clicks the selected classroom, answering its password box with password, and
        /// gives the text of the message box that followed ("" for none). The box is answered
        /// after wait milliseconds, so a longer wait lets the list refresh while it is open.
        /// </summary>
        static string Choose(BroadCastReceive br, string password, int wait = 200)
        {
            string message = "";
            // This is a Windows Forms timer, so it ticks on the UI thread's message loop. While
            // the handler invoked below sits in a modal dialog, that dialog's loop keeps these
            // ticks running, and that is how the dialogs get answered.
            var t = new Timer { Interval = wait };
            t.Tick += (s, e) =>
            {
                // ToArray copies the open forms first, because closing a box inside the loop would
                // change Application.OpenForms while it is being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    var box = f.Controls.OfType<TextBox>().FirstOrDefault();
                    // Any modal form with a text box is taken to be the password prompt. Its first
                    // text box gets the password, and the button whose DialogResult is OK is
                    // clicked.
                    if (f.Modal && box != null)
                    {
                        box.Text = password;
                        f.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.OK).PerformClick();
                    }
                    else if (f.GetType().Name == "MessageBoxForm")
                    {
                        // The text is read from the box's private msgbox_text field before the box
                        // is closed. If several boxes appear, only the last one's text is kept.
                        message = (string)f.GetType().GetField("msgbox_text", Private).GetValue(f);
                        f.Close();
                    }
                }
            };
            t.Start();
            // Invoke runs the handler on this thread and returns only after every dialog it opened
            // has closed.
            typeof(BroadCastReceive).GetMethod("LV_BD_DoubleClick", Private).Invoke(br, new object[] { br, System.EventArgs.Empty });
            // The timer is stopped so it cannot answer dialogs opened by later code.
            t.Stop();
            return message;
        }

        [Fact]
        public void AnnouncedClassroomsAreListedAndOnlyTheChosenOnesPasswordConnects()
        {
            Setup.OnUIThread(() =>
            {
                Setup.Folder("", "", "3", "2", "7", "홍길동");
                ClientMainForm.receivedMessages.Clear();
                var mf = new ClientMainForm();
                using (var udp = new UdpClient())
                {
                    // Each announcement reads x@password@label@address|type, the same order the
                    // teacher program builds. Two of them share the label 과학실, with the passwords
                    // 0000 and 1111.
                    foreach (string a in new[] { "x@0000@과학실@127.0.0.1|ftp", "x@1111@과학실@127.0.0.1|ftp", "x@2222@음악실@127.0.0.1|" })
                    {
                        byte[] ba = Encoding.UTF8.GetBytes(a);
                        udp.Send(ba, ba.Length, new IPEndPoint(IPAddress.Loopback, ClientMainForm.BDPORT));
                    }
                }
                // Three announcements are expected to leave two entries, with 1111's first. The
                // later 과학실 announcement takes the earlier one's slot instead of adding a third
                // entry.
                Assert.True(Setup.PumpUntil(() => ClientMainForm.receivedMessages.Count == 2 && ClientMainForm.receivedMessages[0].Item1.Contains("1111"), 10));

                var br = new BroadCastReceive();
                br.Show();
                // The condition is never true, so this just runs the window's messages for one
                // second while it fills its list.
                Setup.PumpUntil(() => false, 1);
                var lv = (ListView)typeof(BroadCastReceive).GetField("LV_BD", Private).GetValue(br);
                Assert.Equal(new[] { "과학실", "음악실" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));

                lv.Items[0].Selected = true;
                // 2222 is 음악실's password, not 과학실's. The choice is refused with a message, and the
                // next line checks that no address was saved.
                Assert.Contains("비밀번호가 틀립니다", Choose(br, "2222"));
                Assert.Equal("", File.ReadAllLines(Program.serveraddrPath)[0]);

                lv.Items[0].Selected = true;
                // The 6000 ms wait lets the list refresh while the prompt is open. The right
                // password must still connect: no message box, the address saved, the type taken
                // from the |ftp suffix and the label stored as CLASSIMSINAME.
                Assert.Equal("", Choose(br, "1111", 6000));
                Assert.Equal("127.0.0.1", File.ReadAllLines(Program.serveraddrPath)[0]);
                Assert.Equal("ftp", ClientMainForm.socketConnectionType);
                Assert.Equal("과학실", CmdLogin.CLASSIMSINAME);
                // These are static fields, and resetting them stops this test's choice from
                // leaking into other tests.
                ClientMainForm.socketConnectionType = "";
                CmdLogin.CLASSIMSINAME = "";
                Setup.Close(mf);
            });
        }

        [Fact]
        public void InClassroomNameModeAnotherClassLeavesTheListOpenAndTheChosenAddressIsSavedAlone()
        {
            Setup.OnUIThread(() =>
            {
                // The third line holds a classroom name, 과학실, where the first test had a grade
                // number.
                Setup.Folder("", "", "과학실", "", "7", "홍길동");
                ClientMainForm.receivedMessages.Clear();
                // The entries are put straight into the shared list, so no UDP traffic is needed.
                // Only the 음악실 entry, whose password field is empty, is expected to be listed.
                ClientMainForm.receivedMessages.Add(System.Tuple.Create("x@@음악실@127.0.0.1", ""));
                ClientMainForm.receivedMessages.Add(System.Tuple.Create("x@1111@1학년3반@127.0.0.2", ""));
                var br = new BroadCastReceive();
                br.Show();
                Setup.PumpUntil(() => false, 1);
                var lv = (ListView)typeof(BroadCastReceive).GetField("LV_BD", Private).GetValue(br);
                Assert.True(br.Visible);
                Assert.Equal(new[] { "음악실" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));

                lv.Items[0].Selected = true;
                // 음악실 was announced with an empty password, so an empty answer must connect
                // without any message box.
                Assert.Equal("", Choose(br, ""));
                Assert.Equal("127.0.0.1", File.ReadAllLines(Program.serveraddrPath)[0]);
                ClientMainForm.receivedMessages.Clear();
                CmdLogin.CLASSIMSINAME = "";
            });
        }
    }
}
