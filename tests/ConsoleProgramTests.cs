/*
 * Runs the built A9004 executables as separate mono processes and checks the files they leave,
 * their output and their exit codes. Exe locates an executable under the solution directory
 * recorded in the test assembly's metadata. Run starts it with TMPDIR pointed at a fresh directory
 * from RegistrySandbox.NewTempDir, so the files the program writes to its temp path can be counted
 * afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Selneto.Tests
{
    /// <summary>The two A9004 console programs, run as processes under mono.</summary>
    public class ConsoleProgramTests
    {
        static string Exe(string sPartFolder)
        {
            // First throws if the test assembly carries no SolutionDir metadata, so every test
            // then fails before any process starts.
            string lRoot = typeof(ConsoleProgramTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "SolutionDir").Value;
            // Searches every folder below bin and takes the first A9004.exe found. If several
            // builds are present, the pick depends on the order GetFiles returns.
            return Directory.GetFiles(Path.Combine(lRoot, sPartFolder, "bin"), "A9004.exe", SearchOption.AllDirectories).First();
        }

        static string Run(string sExe, string sArgs, string sTempDir, out int sExitCode)
        {
            ProcessStartInfo lInfo = new ProcessStartInfo("mono", "\"" + sExe + "\" " + sArgs);
            lInfo.UseShellExecute = false;
            lInfo.RedirectStandardOutput = true;
            lInfo.EnvironmentVariables["TMPDIR"] = sTempDir;
            using (Process lProcess = Process.Start(lInfo))
            {
                // Output is read to the end before waiting, so a program that writes more than the
                // pipe buffer holds cannot stall on a full pipe while the test waits for it to
                // exit.
                string lOutput = lProcess.StandardOutput.ReadToEnd();
                // Waits at most 60 seconds. On timeout the assertion fails and the process is not
                // killed here.
                Assert.True(lProcess.WaitForExit(60000));
                sExitCode = lProcess.ExitCode;
                return lOutput;
            }
        }

        [Fact]
        public void OpenPortsWritesOneNetshCommandPerPort()
        {
            string lTemp = RegistrySandbox.NewTempDir();
            int lExitCode;
            // The arguments are the rule prefix, the protocol and a comma-separated port list;
            // this test does not check the exit code.
            Run(Exe("001_SelnetoApplicatiosA9004"), "MyApp Tcp 80,443", lTemp, out lExitCode);

            // Starting the .bat fails here (no Windows shell), so the program's catch ends it and the file stays.
            string[] lFiles = Directory.GetFiles(lTemp, "MyApp*.bat");
            Assert.Single(lFiles);
            string[] lLines = File.ReadAllLines(lFiles[0]).Where(l => l.Length > 0).ToArray();
            Assert.Equal(2, lLines.Length);
            // Each rule name joins prefix, port and protocol, so MyApp, 443 and Tcp give
            // MyApp443Tcp.
            Assert.Contains("firewall add rule name=\"MyApp80Tcp\" dir=in action=allow protocol=Tcp localport=80 ", lLines[0]);
            Assert.Contains("firewall add rule name=\"MyApp443Tcp\" dir=in action=allow protocol=Tcp localport=443 ", lLines[1]);
            Assert.All(lLines, l => Assert.StartsWith("netsh ", l));
        }

        /// <summary>
        /// One case puts an ampersand in the name and the other gives a port list with no ports.
        /// For both, the program must leave the temp directory empty and end with 0.
        /// </summary>
        [Theory]
        [InlineData("My&App Tcp 80")]
        [InlineData("MyApp Tcp ,,,")]
        public void OpenPortsWritesNothingForBadArguments(string sArgs)
        {
            string lTemp = RegistrySandbox.NewTempDir();
            int lExitCode;
            Run(Exe("001_SelnetoApplicatiosA9004"), sArgs, lTemp, out lExitCode);
            // Any file counts, not only .bat files, because the directory is new for this run.
            Assert.Empty(Directory.GetFiles(lTemp));
            Assert.Equal(0, lExitCode);
        }

        [Fact]
        public void VerifyCertificatePrintsAndEndsWithZero()
        {
            int lExitCode;
            // No arguments are passed; only the banner text and the exit code are checked.
            string lOutput = Run(Exe("003_SelnetoApplicatiosA9004"), "", RegistrySandbox.NewTempDir(), out lExitCode);
            Assert.Contains("Verifying Code Certificate...", lOutput);
            Assert.Equal(0, lExitCode);
        }
    }
}
