using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Taldaren.Tests
{
    /// <summary>
    /// Points Mono's registry (machine hive and user hive) at a scratch folder before any test
    /// touches it, and starts the built programs of bin/ with the same registry.
    /// </summary>
    public abstract class ScratchTest
    {
        protected static readonly string Scratch;
        protected static readonly string Bin;

        static ScratchTest()
        {
            Scratch = Path.Combine(Path.GetTempPath(), "taldaren-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Scratch, "home"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Scratch, "registry"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Scratch, "home"));
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Taldaren.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            Bin = Path.Combine(dir, "bin");
        }

        /// <summary>A fresh folder under the scratch folder.</summary>
        protected static string NewFolder()
        {
            string folder = Path.Combine(Scratch, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs a program under Mono as a user starts it and returns its exit code.</summary>
        protected static int RunProgram(string exe, string arguments = "")
        {
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(120000), exe + " did not end");
                return process.ExitCode;
            }
        }
    }
}
