using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The program as the start joins it, started once for the whole run: the app keeps its paths
    /// and managers in statics, so every test shares one data folder and one started app.
    /// </summary>
    public static class Harness
    {
        public static readonly string Data = Path.Combine(Path.GetTempPath(), "lorvevio-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        static bool started;

        /// <summary>Runs the start (paths, host activity, scene, frames until Main() ran) once.</summary>
        public static void App()
        {
            if (started) return;
            if (Directory.Exists(Data)) Directory.Delete(Data, true); // a reused process id leaves an old run's files
            Directory.CreateDirectory(Data);
            Assert.NotNull(Program.BuildScene(Data, null));
            Assert.True(Program.Start(), "Main() did not run");
            started = true;
        }

        public static bool Frames(Func<bool> done, int max = 2000) { return EngineHost.RunUntil(done, max); }

        /// <summary>A zip of (entry name, content) pairs.</summary>
        public static byte[] Zip(params string[] nameAndContent)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                for (int i = 0; i < nameAndContent.Length; i += 2)
                    using (var w = new StreamWriter(zip.CreateEntry(nameAndContent[i]).Open()))
                        w.Write(nameAndContent[i + 1]);
            return ms.ToArray();
        }
    }
}
