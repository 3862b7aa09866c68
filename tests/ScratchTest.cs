using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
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
            // A child process (RunChild) keeps the scratch folder of the test that started it.
            Scratch = Environment.GetEnvironmentVariable("TALDAREN_TEST_SCRATCH")
                ?? Path.Combine(Path.GetTempPath(), "taldaren-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALDAREN_TEST_SCRATCH", Scratch);
            Directory.CreateDirectory(Path.Combine(Scratch, "home"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Scratch, "registry"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Scratch, "home"));
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Taldaren.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            Bin = Path.Combine(dir, "bin");
        }

        protected const string ProductKey = @"SOFTWARE\TALDAREN Products\v4.0\BounceBack";

        /// <summary>Writes a fresh installed state, as README's start commands do.</summary>
        protected static void Install()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\TALDAREN Products", false);
            Assert.Equal(0, RunProgram(Path.Combine(Bin, "InstallState.exe")));
        }

        /// <summary>
        /// Writes a program that stands in for one a job starts: it appends its arguments to the
        /// file "name.ran" beside it and exits with exitCode.
        /// </summary>
        protected static string WriteProgram(string folder, string name, int exitCode = 0)
        {
            string file = Path.Combine(folder, name);
            File.WriteAllText(file, "#!/bin/sh\necho \"$@\" >> \"$0.ran\"\nexit " + exitCode + "\n");
            Process.Start("chmod", "+x \"" + file + "\"").WaitForExit();
            return file + ".ran";
        }

        /// <summary>What the program that WriteProgram wrote was started with, once it has run, or null.</summary>
        protected static string WaitForRun(string ranFile, int milliseconds = 10000)
        {
            for (int waited = 0; waited < milliseconds && !File.Exists(ranFile); waited += 100)
                System.Threading.Thread.Sleep(100);
            return File.Exists(ranFile) ? File.ReadAllText(ranFile) : null;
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
            return RunProgram(exe, arguments, out string errors);
        }

        protected static int RunProgram(string exe, string arguments, out string errors)
        {
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                errors = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(120000), exe + " did not end");
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Runs a public static method of this test class in a process of its own, started from
        /// tests/bin the way a program starts from its folder: a fresh ResourceLoader and
        /// CRegistryAccess, and Application.StartupPath where the resource files are.
        /// </summary>
        protected void RunChild(string method)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.exe");
            int exitCode = RunProgram(exe, GetType().FullName + "." + method, out string errors);
            Assert.True(exitCode == 0, errors);
        }
    }

    static class ChildProcess
    {
        [STAThread]
        static int Main(string[] args)
        {
            int dot = args[0].LastIndexOf('.');
            try
            {
                Type.GetType(args[0].Substring(0, dot), true).GetMethod(args[0].Substring(dot + 1)).Invoke(null, null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }
    }
}
