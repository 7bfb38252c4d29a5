using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    internal static class Setup
    {
        /// <summary>
        /// A fresh program folder whose server-address file holds the given lines.
        /// </summary>
        public static string Folder(params string[] serveraddr)
        {
            string dir = Path.Combine(Path.GetTempPath(), "client-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Program.Init(dir);
            if (serveraddr.Length > 0) File.WriteAllLines(Program.serveraddrPath, serveraddr);
            return dir;
        }

        /// <summary>
        /// Ends a main window as 종료 does. Its seat timer (System.Timers) would outlive it and
        /// keep writing the seat's port, which the program's end stops, so it is stopped here.
        /// </summary>
        public static void Close(User.ClientMainForm mf)
        {
            IXLARIA.TGU.EXITAPP = true;
            mf.Stop();
            mf.Close();
            IXLARIA.TGU.EXITAPP = false;
            ((System.Timers.Timer)typeof(User.ClientMainForm).GetField("PORTTMR", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mf)).Stop();
        }

        /// <summary>
        /// Lets the UI thread's messages run until done holds or the seconds pass; gives done.
        /// </summary>
        public static bool PumpUntil(Func<bool> done, int seconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds)
            {
                if (done()) return true;
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return done();
        }

        private static System.Windows.Forms.Control ui;

        /// <summary>
        /// Runs a test body that uses the program's windows on the one UI thread that all such
        /// tests share, as the program has one, and passes on its failure. (Mono's Windows Forms
        /// hands awaited work back to the first UI thread, so a second one would wait forever.)
        /// </summary>
        public static void OnUIThread(Action body)
        {
            if (ui == null)
            {
                var ready = new System.Threading.ManualResetEventSlim();
                var t = new System.Threading.Thread(() =>
                {
                    ui = new System.Windows.Forms.Control();
                    IntPtr handle = ui.Handle;
                    ready.Set();
                    System.Windows.Forms.Application.Run();
                }) { IsBackground = true };
                t.SetApartmentState(System.Threading.ApartmentState.STA);
                t.Start();
                ready.Wait();
            }
            Exception failure = null;
            IAsyncResult run = ui.BeginInvoke(new Action(() => { try { body(); } catch (Exception e) { failure = e; } }));
            if (!run.AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(2))) throw new TimeoutException();
            if (failure != null) throw new Exception(failure.Message, failure);
        }
    }
}
