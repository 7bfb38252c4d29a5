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
    }
}
