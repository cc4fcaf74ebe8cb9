/*
 * Exercises the static JSGItems helpers: version formatting, parsing and packing into comparable
 * numbers, one-based field extraction, path joining, the Int64 range check, and finding and ending
 * processes. The process tests start a real child process, wait until it can be seen by name, then
 * end it by name while making sure the calling process is spared.
 */
using System;
using System.Diagnostics;
using System.IO;
using Selneto.Framework.Common;
using Xunit;

namespace Selneto.Tests
{
    /// <summary>JSGItems, part 2: version, string, path and process helpers.</summary>
    public class JSGItemsHelperTests
    {
        [Theory]
        [InlineData(2, "04.10.205.00")]
        public void VersionToStringPadsEveryPart(int sDigits, string sExpected)
        {
            Assert.Equal(sExpected, JSGItems.VersionToString(new Version(4, 10, 205, 0), sDigits));
        }

        [Fact]
        public void GetVersionNumberPacksTheLeadingPartsInFourDigitFields()
        {
            // Each part after the first takes four decimal digits: 4.10 gives 4*10^4+10 = 40010,
            // and 4.10.205 gives 4 0010 0205 = 400100205.
            Assert.Equal(40010UL, JSGItems.GetVersionNumber("4.10.205.0", 2));
            Assert.Equal(400100205UL, JSGItems.GetVersionNumber("4.10.205.0", 3));
            Assert.Equal(4001002050000UL, JSGItems.GetVersionNumber("4.10.205.0", 4));
            // Because the fields are fixed-width, 6.31.100 packs to 600310100 and 6.30.2280 to
            // 600302280, so the larger minor number wins even though the third part is smaller.
            Assert.True(JSGItems.GetVersionNumber("6.31.100.1", 3) > JSGItems.GetVersionNumber("6.30.2280.504", 3));
        }

        [Theory]
        [InlineData("")]
        [InlineData("abc")]
        public void StringToVersionGivesZeroForBadText(string sText)
        {
            Assert.Equal(new Version(0, 0, 0, 0), JSGItems.StringToVersion(sText, 2));
            Assert.Equal(new Version(0, 0, 0, 0), JSGItems.ValidateVersion(sText));
        }

        [Fact]
        public void StringToVersionFillsMissingPartsSoComparisonsHold()
        {
            // A two-part version must not rank below the same version with four parts.
            Assert.Equal(new Version(4, 10, 0, 0), JSGItems.StringToVersion("4.10"));
            // Surrounding spaces and leading zeros in each part are accepted.
            Assert.Equal(new Version(1, 0, 0, 0), JSGItems.StringToVersion(" 0001.0000.0000.0000 ", 4));
        }

        [Theory]
        [InlineData("80,443", ",", 2, "443")]
        [InlineData("80,443", ",", 3, "")]
        [InlineData("a#b", "#", 0, "")]
        public void GiveStringElementIsOneBasedAndEmptyPastTheEnd(string sText, string sSeparator, int sNumber, string sExpected)
        {
            Assert.Equal(sExpected, JSGItems.GiveStringElement(sText, sSeparator, sNumber));
        }

        [Fact]
        public void CombinePathSkipsEmptyPartsAndLeadingSeparators()
        {
            Assert.Equal(Path.Combine("inst", "Database"), JSGItems.CombinePath("inst", "Database", ""));
            Assert.Equal(Path.Combine("tmp", "a.cfg"), JSGItems.CombinePath("tmp", "", "a.cfg"));
            Assert.Equal("a.cfg", JSGItems.CombinePath("", "a.cfg"));
            // Leading backslashes of a part are dropped and inner ones become the platform
            // separator, since the expected value is built with Path.Combine.
            Assert.Equal(Path.Combine("backup", "Resources", "Images", "x.png"), JSGItems.CombinePath("backup", "\\Resources\\Images", "x.png"));
        }

        [Theory]
        [InlineData("9223372036854775807", true)]
        [InlineData("9223372036854775808", false)]
        [InlineData("12a", false)]
        public void IsIntAcceptsTheInt64Range(string sText, bool sExpected)
        {
            Assert.Equal(sExpected, JSGItems.IsInt(sText));
        }

        [Fact]
        public void KillProcessSparesTheCallingProcess()
        {
            Process lOwn = Process.GetCurrentProcess();
            // Empty names and the caller's own id must leave the caller running, checked by its
            // name with ".exe" plus its id.
            JSGItems.KillProcess(lOwn.Id, "", "");
            Assert.True(JSGItems.IsProcessRunning(lOwn.ProcessName + ".exe", lOwn.Id.ToString()));
        }

        [Fact]
        public void KillProcessByNameEndsTheOtherProcess()
        {
            // A copy of a long-running system program under a name no other process has.
            bool lWindows = Path.DirectorySeparatorChar == '\\';
            // Eight hex characters from a Guid give a process name no other process has; the
            // copied program runs about thirty seconds with the given arguments.
            string lName = "jsgk" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string lDir = Path.Combine(Path.GetTempPath(), lName);
            Directory.CreateDirectory(lDir);
            string lExe = Path.Combine(lDir, lWindows ? lName + ".exe" : lName);
            File.Copy(lWindows ? Path.Combine(Environment.SystemDirectory, "PING.EXE") : "/bin/sleep", lExe);
            using (Process lChild = Process.Start(new ProcessStartInfo(lExe, lWindows ? "-n 30 127.0.0.1" : "30") { UseShellExecute = false, CreateNoWindow = true }))
            {
                DateTime lTimeout = DateTime.Now.AddSeconds(5);
                // The child may not be visible by name at once, so this polls every 50 ms for up
                // to five seconds; the ".exe" suffix is passed even where the file has none.
                while (!JSGItems.IsProcessRunning(lName + ".exe", "") && DateTime.Now < lTimeout)
                {
                    JSGItems.Sleep(50, 10, false);
                }
                Assert.True(JSGItems.IsOtherProcessWithSameNameRunning(lName));
                JSGItems.KillProcess(0, lName + ".exe");
                // HasExited is read right after the call, so KillProcess must have ended the child
                // before returning.
                Assert.True(lChild.HasExited);
            }
            Directory.Delete(lDir, true);
        }
    }
}
