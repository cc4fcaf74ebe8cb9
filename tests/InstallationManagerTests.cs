/*
 * Checks how JSInstallationManager reads a manifest, reports the installed version, and verifies
 * and repairs an installation folder, using files in a folder tree created for each test. The
 * constructor builds an app folder with its config subfolder and a data folder, points the shared
 * JSGItems.PJSGItems at them and creates the manager; Dispose deletes the whole tree. Entry,
 * WriteManifest and WritePayload write manifest XML and payload files whose sizes and last-write
 * times match the entries, so each test changes a single detail and checks the return value and
 * counters. The named collection keeps these tests from running in parallel with other classes in
 * that collection, which matters because the constructor rewrites the static PJSGItems.
 */
using System;
using System.Globalization;
using System.IO;
using Selneto.Framework.Common;
using Xunit;

namespace Selneto.Tests
{
    /// <summary>
    /// Update manifest (JSInstallationManager): installed version, reading the manifest, verifying
    /// and repairing an installation folder. Files live in a fresh temp folder per test.
    /// </summary>
    [Collection("JSGItems.PJSGItems")]
    public class InstallationManagerTests : IDisposable
    {
        private const string CTimestamp = "15.03.2023 10:20:30";
        /// <summary>
        /// The manifest datetime text is day-first, so it is parsed with an exact format and
        /// invariant culture, then marked UTC so it compares directly with File.GetLastWriteTimeUtc
        /// and with the parsed ExpectedFileDatetime.
        /// </summary>
        private static readonly DateTime CTimestampUtc = DateTime.SpecifyKind(DateTime.ParseExact(CTimestamp, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture), DateTimeKind.Utc);

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own root; the "N"
        /// format leaves the Guid without hyphens.
        /// </summary>
        private readonly string _Root = Path.Combine(Path.GetTempPath(), "instmgr-" + Guid.NewGuid().ToString("N"));
        private readonly string _AppDir;
        private readonly string _DataDir;
        private readonly string _ManifestPath;
        private readonly JSInstallationManager _IM;

        public InstallationManagerTests()
        {
            _AppDir = Path.Combine(_Root, "app");
            _DataDir = Path.Combine(_Root, "data");
            // Creating the config subfolder here lets WriteManifest write _ManifestPath without
            // creating directories itself.
            Directory.CreateDirectory(Path.Combine(_AppDir, JSGItems.CAppConfigDirName));
            Directory.CreateDirectory(_DataDir);
            // The shared instance is created once, with an identity translator, and then reused;
            // its paths are set again on every construction so they point at this instance's
            // folders.
            if (JSGItems.PJSGItems == null)
            {
                JSGItems.PJSGItems = new JSGItems(s => s);
            }
            JSGItems.PJSGItems.PAppDirPath = _AppDir;
            JSGItems.PJSGItems.PAppDataDirectory = _DataDir;
            JSGItems.PJSGItems.PInternalNameOfMainApplication = "A1600C2000.exe";
            JSGItems.PJSGItems.PJSUpdateFileNameOfManifest = "A1600-C2000-01.cfg";
            _ManifestPath = Path.Combine(_AppDir, JSGItems.CAppConfigDirName, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);
            // Every test passes explicit manifest and folder paths to the method it calls, so only
            // the manifest file name and zero versions are given here.
            _IM = new JSInstallationManager("", null, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, new Version(0, 0, 0, 0), new Version(0, 0, 0, 0));
        }

        public void Dispose()
        {
            Directory.Delete(_Root, true);
        }

        /// <summary>One manifest entry, its children in the order the reader expects.</summary>
        private static string Entry(string sName, long sSize, string sTail = "<validuntilversion></validuntilversion>")
        {
            // Every entry uses CTimestamp and an empty destname, and the read test expects
            // DestinationName to fall back to the sourcename. sTail replaces the closing
            // validuntilversion element, so tests can drop it or put a comment before it.
            return "<entry><type>SystemFile</type><plattform>ALL</plattform><developmentpath>bin/" + sName + "</developmentpath>" +
                   "<sourcename>" + sName + "</sourcename><sourcedir>.</sourcedir><destname></destname><destdir>(InstallationDirectory)</destdir>" +
                   "<version>04.02.00.00</version><language>all</language><size>" + sSize + "</size><datetime>" + CTimestamp + "</datetime>" +
                   "<action>CREATE</action><existing>REPLACE</existing><message></message>" + sTail + "</entry>";
        }

        private void WriteManifest(string sApplication, params string[] sEntries)
        {
            File.WriteAllText(_ManifestPath, "<manifest><version>1.0.0.1</version><application>" + sApplication + "</application>" +
                "<applicationversion>04.02.00.00</applicationversion><developmentrootpath>/dev/A1600/</developmentrootpath>" +
                "<entries>" + string.Join("", sEntries) + "</entries></manifest>");
        }

        /// <summary>A payload file of sSize bytes stamped with the manifest's time.</summary>
        private static void WritePayload(string sPath, int sSize)
        {
            // Payloads also go into the updates and staging folders, which do not exist yet. The
            // content is zero bytes because only the length and the timestamp are compared.
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllBytes(sPath, new byte[sSize]);
            // Matching the entry's datetime makes the file count as identical; moving it by one
            // minute, as one verify case does, makes it count as different.
            File.SetLastWriteTimeUtc(sPath, CTimestampUtc);
        }

        [Fact]
        public void DetermineCurrentVersionReadsTheApplicationVersion()
        {
            WriteManifest("A1600C2000", Entry("a.dll", 10));
            Assert.Equal(new Version(4, 2, 0, 0), _IM.DetermineCurrentVersion(_ManifestPath));
            Assert.Equal(new Version(0, 0, 0, 0), _IM.DetermineCurrentVersion(Path.Combine(_Root, "missing.cfg")));
        }

        [Fact]
        public void ReadManifestFileGivesItsEntries()
        {
            // The application name is written in lower case here but accepted, whereas "A0300" is
            // refused below.
            WriteManifest("a1600c2000", Entry("a.dll", 10), Entry("b.exe", 20));

            Assert.True(_IM.ReadManifestFile(_ManifestPath));
            Assert.Equal(new Version(4, 2, 0, 0), _IM.PAvailableUpdateVersion);
            Assert.Equal(2, _IM.PUpdateItemInfos.Count);
            // Index 1 is b.exe, the second entry written, so entries are expected in file order.
            UpdateItemInfo lEntry = (UpdateItemInfo)_IM.PUpdateItemInfos[1];
            Assert.Equal(UpdateItemInfo.EUpdateEntryType.SystemFile, lEntry.Type);
            Assert.Equal("ALL", lEntry.Plattform);
            Assert.Equal("dev/A1600/bin/b.exe", lEntry.DevelopmentPath);
            // The "." sourcedir is expected to be read as an empty string.
            Assert.Equal("", lEntry.SourceDir);
            Assert.Equal("b.exe", lEntry.DestinationName);
            Assert.Equal(20, lEntry.Filesize);
            Assert.Equal(CTimestampUtc.Ticks, lEntry.ExpectedFileDatetime.Ticks);
            Assert.Equal("CREATE", lEntry.Action);
        }

        /// <summary>
        /// Each case breaks only the second entry or the application name, so the valid first entry
        /// must not rescue the manifest: the whole read returns false.
        /// </summary>
        [Theory]
        [InlineData("A1600C2000", "")]                                                          // trailing validuntilversion missing
        [InlineData("A1600C2000", "<!-- note --><validuntilversion></validuntilversion>")]     // a comment shifts the children
        [InlineData("A0300", "<validuntilversion></validuntilversion>")]                         // manifest of another application
        public void ReadManifestFileRefusesAMalformedManifest(string sApplication, string sTail)
        {
            WriteManifest(sApplication, Entry("a.dll", 10), Entry("b.dll", 10, sTail));
            Assert.False(_IM.ReadManifestFile(_ManifestPath));
        }

        [Fact]
        public void ReadManifestFileRefusesAFileEntryWithoutSize()
        {
            // A size of 0 in a SystemFile entry is enough to make ReadManifestFile return false.
            WriteManifest("A1600C2000", Entry("a.dll", 0));
            Assert.False(_IM.ReadManifestFile(_ManifestPath));
        }

        [Fact]
        public void VerifyAgainstManifestPassesIdenticalFiles()
        {
            WriteManifest("A1600C2000", Entry("a.dll", 10), Entry("b.exe", 20));
            WritePayload(Path.Combine(_AppDir, "a.dll"), 10);
            WritePayload(Path.Combine(_AppDir, "b.exe"), 20);

            // With repair off and no staging folder, both files match in size and time, so all of
            // them count as present.
            Assert.True(_IM.VerifyAgainstManifest(_ManifestPath, _AppDir, _DataDir, "", false, JSInstallationManager.EOptionalUpdatesDownloadStatus.Unknown));
            Assert.Equal(2, _IM.PCountOfAllFiles);
            Assert.Equal(2, _IM.PCountOfFilesInDestination);
            Assert.Equal(0, _IM.PCountOfFilesNotAvailable);
        }

        [Theory]
        [InlineData(false)]   // missing
        [InlineData(true)]    // present, but with another timestamp
        public void VerifyAgainstManifestCountsAFileWithoutIdenticalCopyAsNotAvailable(bool sPresentButDifferent)
        {
            WriteManifest("A1600C2000", Entry("a.dll", 10), Entry("b.exe", 20));
            WritePayload(Path.Combine(_AppDir, "a.dll"), 10);
            // In both cases b.exe has no identical copy, and no copy exists elsewhere either, so
            // its 20 bytes go into PSizeOfFilesNotAvailable even with repair on.
            if (sPresentButDifferent)
            {
                WritePayload(Path.Combine(_AppDir, "b.exe"), 20);
                File.SetLastWriteTimeUtc(Path.Combine(_AppDir, "b.exe"), CTimestampUtc.AddMinutes(-1));
            }

            Assert.True(_IM.VerifyAgainstManifest(_ManifestPath, _AppDir, _DataDir, "", true, JSInstallationManager.EOptionalUpdatesDownloadStatus.Unknown));
            Assert.Equal(1, _IM.PCountOfFilesInDestination);
            Assert.Equal(1, _IM.PCountOfFilesNotAvailable);
            Assert.Equal(20, _IM.PSizeOfFilesNotAvailable);
        }

        [Theory]
        [InlineData(true, true)]     // copy in the updates folder, repair on
        [InlineData(false, true)]    // copy in the staging folder, repair on
        [InlineData(true, false)]    // repair off: nothing is copied
        public void VerifyAgainstManifestRepairsAMissingFileFromALocalCopy(bool sCopyInUpdates, bool sRepair)
        {
            string lStaging = Path.Combine(_Root, "staging");
            WriteManifest("A1600C2000", Entry("a.dll", 10), Entry("b.exe", 20));
            WritePayload(Path.Combine(_AppDir, "a.dll"), 10);
            // b.exe is never placed in the app folder itself, only in the updates subfolder or in
            // staging, which exists only when written here.
            WritePayload(Path.Combine(sCopyInUpdates ? Path.Combine(_AppDir, JSGItems.CAppUpdatesDirName) : lStaging, "b.exe"), 20);

            Assert.True(_IM.VerifyAgainstManifest(_ManifestPath, _AppDir, _DataDir, lStaging, sRepair, JSInstallationManager.EOptionalUpdatesDownloadStatus.Unknown));
            string lRepaired = Path.Combine(_AppDir, "b.exe");
            Assert.Equal(sRepair, File.Exists(lRepaired));
            Assert.Equal(sRepair ? 2 : 1, _IM.PCountOfFilesInDestination);
            // A file that has a local copy is expected not to count as unavailable, even when
            // repair is off and the file stays missing.
            Assert.Equal(0, _IM.PCountOfFilesNotAvailable);
            if (sRepair)
            {
                Assert.Equal(20, new FileInfo(lRepaired).Length);
                // The repaired file is expected to keep the copy's timestamp, which equals the
                // manifest time.
                Assert.Equal(CTimestampUtc, File.GetLastWriteTimeUtc(lRepaired));
            }
        }

        [Fact]
        public void VerifyAgainstManifestDoesNotRepairOutsideTheInstallation()
        {
            string lStaging = Path.Combine(_Root, "staging");
            // "../evil.dll" as destname would resolve to _Root, outside the app folder; the method
            // still returns true, but nothing is written there and nothing is counted as present.
            WriteManifest("A1600C2000", Entry("a.dll", 10).Replace("<destname></destname>", "<destname>../evil.dll</destname>"));
            WritePayload(Path.Combine(lStaging, "a.dll"), 10);

            Assert.True(_IM.VerifyAgainstManifest(_ManifestPath, _AppDir, _DataDir, lStaging, true, JSInstallationManager.EOptionalUpdatesDownloadStatus.Unknown));
            Assert.False(File.Exists(Path.Combine(_Root, "evil.dll")));
            Assert.Equal(0, _IM.PCountOfFilesInDestination);
        }
    }
}
