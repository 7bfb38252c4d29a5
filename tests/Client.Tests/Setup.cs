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
        /// Runs a test body that uses the program's windows on a thread of its own, as the
        /// program's UI thread, and passes on its failure.
        /// </summary>
        public static void OnUIThread(Action body)
        {
            Exception failure = null;
            var t = new System.Threading.Thread(() => { try { body(); } catch (Exception e) { failure = e; } });
            t.SetApartmentState(System.Threading.ApartmentState.STA);
            t.Start();
            if (!t.Join(TimeSpan.FromMinutes(2))) throw new TimeoutException();
            if (failure != null) throw new Exception(failure.Message, failure);
        }
    }
}
