using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Selneto.Framework.Common;
using Xunit;

namespace Selneto.Tests
{
    /// <summary>
    /// Mono keeps its emulated registry in files: HKCU under $HOME/.mono/registry, HKLM under
    /// $MONO_REGISTRY_PATH. Both are pointed at a fresh temp folder before the first registry access
    /// of the test process; test classes that reach the registry call Ensure() in their constructor.
    /// </summary>
    public static class RegistrySandbox
    {
        /// <summary>
        /// A static constructor runs once per process, before the first member of the class is
        /// used, so the environment is changed before any test has touched the registry.
        /// </summary>
        static RegistrySandbox()
        {
            // A new GUID in the folder name gives each test process its own registry, so values
            // left by an earlier run are not seen.
            string lRoot = Path.Combine(Path.GetTempPath(), "selneto-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(lRoot, "machine"));
            // HOME changes for the whole process, not only for registry code; anything else that
            // reads HOME after this also sees the temp root.
            Environment.SetEnvironmentVariable("HOME", lRoot);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(lRoot, "machine"));
        }

        /// <summary>
        /// The body is empty on purpose: calling it is enough to make the static constructor run
        /// before the caller's first registry access.
        /// </summary>
        public static void Ensure() { }

        /// <summary>
        /// Each call makes a new folder named with a GUID, so tests running in parallel never share
        /// a directory.
        /// </summary>
        public static string NewTempDir()
        {
            string lDir = Path.Combine(Path.GetTempPath(), "selneto-common-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lDir);
            return lDir;
        }
    }

    /// <summary>Settings: JSConfigManager in config-file mode and in registry mode.</summary>
    public class JSConfigManagerTests
    {
        /// <summary>
        /// Used as the default lines for both the app file and the user file; the corrupt-file test
        /// compares app.config with these exact lines.
        /// </summary>
        static readonly string[] CDefaults = {
            "<?xml version=\"1.0\" encoding=\"utf-8\" ?>", "<configuration>", "  <appSettings>",
            "    <add key=\"ColorTheme\" value=\"4\" />", "  </appSettings>", "</configuration>" };

        public JSConfigManagerTests() { RegistrySandbox.Ensure(); }

        static JSConfigManager FileMode(string sDir)
        {
            // Both instances built from the same folder use the same two file paths, which lets a
            // second instance read back what the first one wrote.
            return new JSConfigManager(Path.Combine(sDir, "app.config"), CDefaults, Path.Combine(sDir, "user.config"), CDefaults,
                @"Software\SelnetoTests\App", true, true, true, true, true, true, true);
        }

        [Fact]
        public void FileModePreferencesAreWrittenAndReadBackByANewInstance()
        {
            string lDir = RegistrySandbox.NewTempDir();
            JSConfigManager lWriter = FileMode(lDir);
            // Values set with the first argument true are expected in user.config, as the check on
            // its text further down shows for Count.
            Assert.True(lWriter.SetStringPreference(true, "Name", "v"));
            Assert.True(lWriter.SetIntPreference(true, "Count", 5));
            Assert.True(lWriter.SetBoolPreference(true, "Flag", true));
            // A long needs no default here, and it is stored with the first argument false; the
            // long value is read back unchanged.
            Assert.True(lWriter.SetLongPreference(false, "", "Ticks", 636503616000000000L));

            JSConfigManager lReader = FileMode(lDir);
            Assert.Equal("v", lReader.GetStringPreference(true, "Name", ""));
            Assert.Equal(5, lReader.GetIntPreference(true, "Count", -1));
            Assert.Equal(true, lReader.GetBoolPreference(true, "Flag", false));
            Assert.Equal(636503616000000000L, lReader.GetLongPreference(false, "", "Ticks"));
            // ColorTheme was never set, so the "4" can only come from the default lines written
            // into the new config file.
            Assert.Equal("4", lReader.GetStringPreference(false, "ColorTheme", ""));
            Assert.Contains("<add key=\"Count\" value=\"5\" />", File.ReadAllText(Path.Combine(lDir, "user.config")));

            // PrivPItems' timestamp pattern: deleting the key leaves no value (null, not a default).
            Assert.True(lReader.DeleteKeyInConfigFile(false, "Ticks"));
            // A fresh instance reads the files again, so the null shows the deletion reached the
            // file and was not only held in memory.
            Assert.Null(FileMode(lDir).GetLongPreference(false, "", "Ticks"));
        }

        [Fact]
        public void ACorruptConfigFileIsSetAsideAndRecreatedFromTheDefaults()
        {
            string lDir = RegistrySandbox.NewTempDir();
            string lPath = Path.Combine(lDir, "app.config");
            // The XML stops in the middle of an attribute, so it cannot be parsed.
            File.WriteAllText(lPath, "<configuration><appSettings><add key=");

            JSConfigManager lManager = FileMode(lDir);

            // The unreadable text is kept unchanged in a file with ".corrupted" added to the name.
            Assert.Equal("<configuration><appSettings><add key=", File.ReadAllText(lPath + ".corrupted"));
            // The recreated file holds exactly the default lines, one per line, in the same order.
            Assert.Equal(CDefaults, File.ReadAllLines(lPath));
            Assert.Equal("4", lManager.GetStringPreference(false, "ColorTheme", ""));
        }

        [Fact]
        public void RegistryModePreferencesAreWrittenAndReadBack()
        {
            // The constructor with only a key path is the registry mode; every value lands in the
            // sandboxed registry.
            JSConfigManager lManager = new JSConfigManager(@"Software\SelnetoTests\Registry");
            Assert.True(lManager.SetStringPreference(true, "Name", "v"));
            Assert.True(lManager.SetIntPreference(true, "Count", 7));
            Assert.True(lManager.SetBoolPreference(true, "Flag", true));

            Assert.Equal("v", lManager.GetStringPreference(true, "Name", ""));
            Assert.Equal(7, lManager.GetIntPreference(true, "Count", -1));
            Assert.Equal(true, lManager.GetBoolPreference(true, "Flag", false));
            // A value that was never written returns the supplied default, here "d", instead of
            // null.
            Assert.Equal("d", lManager.GetStringPreference(true, "Missing", "d"));
            Assert.True(JSConfigManager.RegistryEntryExists(true, @"Software\SelnetoTests\Registry", "Name", false));
        }

        [Fact]
        public void TheShortRegistryCallFormsOfTheInstallationManagerWork()
        {
            // As A0400 calls them: permissions ignored, "" as the default.
            const string lKey = @"Software\SelnetoTests\Migration";
            // The value is written with false, and the check on Registry.LocalMachine below shows
            // that false writes go under HKLM.
            Assert.True(JSConfigManager.SetStringRegistryKey(false, lKey, "InstallationDirectory", "m"));
            // A read with true still finds the value that was written with false.
            Assert.Equal("m", JSConfigManager.ReadStringRegistryKey(true, lKey, "InstallationDirectory"));
            // In this short form a missing value comes back as an empty string.
            Assert.Equal("", JSConfigManager.ReadStringRegistryKey(false, lKey, "Missing"));
            Assert.True(JSConfigManager.SetStringRegistryKey(false, lKey + @"\Sub", "Version", "1"));
            // Deletes the "Sub" key with all its values; the parent key and its
            // InstallationDirectory value are not part of the deletion.
            Assert.True(JSConfigManager.DeleteRegistrySubKeyTree(false, lKey, "Sub"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(lKey + @"\Sub"));
        }

        [Fact]
        public void TheLauncherAcceptsAnInstanceIdentifierOnlyWithItsInstallationDirectory()
        {
            // A0300 asks under the main key, which carries the "-<id>" suffix, as in its OnStartup.
            string lMainKey = @"Software\SelnetoTests\S-Drive-" + Guid.NewGuid().ToString("N");
            // A static, process-wide instance; RegistryEntryExists with an empty sub key resolves
            // against this instance's main key.
            JSConfigManager.PJSConfigManager = new JSConfigManager(lMainKey);
            Assert.False(JSConfigManager.RegistryEntryExists(sUseUserRelatedFirst: false, sSubKey: "", sValueKeyName: JSGItems.CKeyInstallationDirectory, sIgnoreRegistryPermissions: true));
            // The value is written straight under the full main key path; the second check then
            // finds it through the empty sub key.
            Assert.True(JSConfigManager.SetStringRegistryKey(false, lMainKey, JSGItems.CKeyInstallationDirectory, "dir"));
            Assert.True(JSConfigManager.RegistryEntryExists(sUseUserRelatedFirst: false, sSubKey: "", sValueKeyName: JSGItems.CKeyInstallationDirectory, sIgnoreRegistryPermissions: true));
        }
    }

    /// <summary>File helpers (JSFileHelper).</summary>
    public class JSFileHelperTests
    {
        [Fact]
        public void AFolderIsCopiedWithItsSubfoldersAndMeasured()
        {
            string lSource = RegistrySandbox.NewTempDir();
            Directory.CreateDirectory(Path.Combine(lSource, "sub"));
            File.WriteAllBytes(Path.Combine(lSource, "a.bin"), new byte[10]);
            File.WriteAllBytes(Path.Combine(lSource, "sub", "b.bin"), new byte[32]);
            // Neither "copy" nor "deeper" exists yet, so CreateDirectory has to create every
            // missing level.
            string lTarget = Path.Combine(RegistrySandbox.NewTempDir(), "copy", "deeper");

            Assert.True(JSFileHelper.CreateDirectory(lTarget));
            Assert.True(JSFileHelper.CopyDirectory(lSource, lTarget));

            Assert.True(File.Exists(Path.Combine(lTarget, "sub", "b.bin")));
            // Recursive size adds both files, 10 + 32 = 42 bytes; without recursion only a.bin at
            // the top counts, giving 10.
            Assert.Equal(42, JSFileHelper.GetDirectorySize(lTarget, true));
            Assert.Equal(10, JSFileHelper.GetDirectorySize(lTarget, false));
            // A folder that does not exist gives -1, not 0, so callers can tell it apart from an
            // empty folder.
            Assert.Equal(-1, JSFileHelper.GetDirectorySize(Path.Combine(lTarget, "missing"), true));
        }

        [Fact]
        public void ACopyThatFailsInASubfolderReportsFalse()
        {
            string lSource = RegistrySandbox.NewTempDir();
            Directory.CreateDirectory(Path.Combine(lSource, "sub"));
            File.WriteAllBytes(Path.Combine(lSource, "sub", "b.bin"), new byte[32]);
            string lTarget = RegistrySandbox.NewTempDir();
            // A file where the subfolder should go makes its copy fail.
            File.WriteAllBytes(Path.Combine(lTarget, "sub"), new byte[1]);

            // The copy of sub/b.bin cannot succeed, and the failure inside the subfolder reaches
            // the top-level result.
            Assert.False(JSFileHelper.CopyDirectory(lSource, lTarget));
        }

        [Fact]
        public void FilesAreRemovedByExtensionIncludingReadOnlyOnes()
        {
            string lDir = RegistrySandbox.NewTempDir();
            File.WriteAllText(Path.Combine(lDir, "a.txt"), "a");
            // A read-only file has to be deleted too, so the helper must clear or ignore that
            // attribute.
            File.SetAttributes(Path.Combine(lDir, "a.txt"), FileAttributes.ReadOnly);
            File.WriteAllText(Path.Combine(lDir, "b.log"), "b");
            // A folder whose name ends in .txt must survive; only files are removed.
            Directory.CreateDirectory(Path.Combine(lDir, "keep.txt"));

            // The extension is given in upper case with a dot, yet it matches a.txt, so matching
            // ignores case.
            Assert.True(JSFileHelper.RemoveFilesInDirectory(lDir, ".TXT"));

            Assert.False(File.Exists(Path.Combine(lDir, "a.txt")));
            Assert.True(File.Exists(Path.Combine(lDir, "b.log")));
            Assert.True(Directory.Exists(Path.Combine(lDir, "keep.txt")));
            // A missing folder returns false instead of throwing; the extension here has no dot.
            Assert.False(JSFileHelper.RemoveFilesInDirectory(Path.Combine(lDir, "missing"), "txt"));
        }
    }

    /// <summary>Internet check against a local HTTP server; NCSI and NTP stay off (no public host).</summary>
    public class InternetConnectivityTests
    {
        static int FreePort()
        {
            // Binding to port 0 lets the OS pick a free port; after Stop the port is free again
            // for the caller.
            TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            return lPort;
        }

        static InternetConnectivity.EConnectionState Check(string sUrl)
        {
            // Uses the HttpWebRequest test with a 3000 ms timeout.
            return InternetConnectivity.CheckInternetConnectivity(InternetConnectivity.EWhichConnectionTestLogic.TryHttpWebRequest, 3000, "", sUrl, false, false);
        }

        [Fact]
        public void ALocalCheckUrlCountsAsConnectedAndTheResultIsCached()
        {
            string lUrl = "http://127.0.0.1:" + FreePort() + "/DontDeleteForHealthCheck.txt";
            HttpListener lServer = new HttpListener();
            lServer.Prefixes.Add(lUrl.Substring(0, lUrl.LastIndexOf('/') + 1));
            lServer.Start();
            // Serves exactly one request; if the listener is closed before a request arrives,
            // GetContext throws HttpListenerException, which ends the thread quietly.
            Thread lServing = new Thread(() =>
            {
                try
                {
                    HttpListenerContext lContext = lServer.GetContext();
                    byte[] lBody = Encoding.ASCII.GetBytes("OK");
                    lContext.Response.OutputStream.Write(lBody, 0, lBody.Length);
                    lContext.Response.Close();
                }
                catch (HttpListenerException) { }
            });
            lServing.Start();

            // The last state is static and shared, so it is reset first or a result cached by
            // another test could answer the check.
            InternetConnectivity.PLastConnectionState = InternetConnectivity.EConnectionState.Unknown;
            Assert.Equal(InternetConnectivity.EConnectionState.Connected, Check(lUrl));
            // The server is closed and its thread joined before the second check, so that check
            // cannot reach the server.
            lServer.Close();
            Assert.True(lServing.Join(5000));
            // Within 30 s the same URL is answered from the cache, without the server.
            Assert.Equal(InternetConnectivity.EConnectionState.Connected, Check(lUrl));
        }

        [Fact]
        public void AClosedPortCountsAsNotConnected()
        {
            InternetConnectivity.PLastConnectionState = InternetConnectivity.EConnectionState.Unknown;
            // Nothing listens on the free port, so the connection is refused and the result is
            // NotConnected.
            Assert.Equal(InternetConnectivity.EConnectionState.NotConnected, Check("http://127.0.0.1:" + FreePort() + "/x.txt"));
        }

        [Fact]
        public void ATcpConnectThatDoesNotFinishEndsAtTheTimeout()
        {
            // A listener that never accepts: once its queue is full, further connects stay pending.
            TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
            // A backlog of 1 and no Accept calls: after the queue fills, later connection attempts
            // get no answer.
            lListener.Start(1);
            int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
            TcpClient[] lQueued = new TcpClient[4];
            for (int i = 0; i < lQueued.Length; i++)
            {
                lQueued[i] = new TcpClient();
                lQueued[i].BeginConnect(IPAddress.Loopback, lPort, null, null);
            }
            // Gives the four connection attempts time to fill the queue before the timed attempt
            // starts.
            Thread.Sleep(500);

            DateTime lStart = DateTime.UtcNow;
            // With a 500 ms timeout the call must give up and return false; the 10 s bound below
            // only proves it did not hang.
            Assert.False(InternetConnectivity.TryTCPClientConnect("127.0.0.1", lPort, 500));
            Assert.True(DateTime.UtcNow - lStart < TimeSpan.FromSeconds(10));
            foreach (TcpClient lClient in lQueued)
                lClient.Close();
            lListener.Stop();
        }
    }

    /// <summary>Network time from a UDP responder on 127.0.0.1:123 (never QueryInternetTime).</summary>
    public class JSTimeSyncTests
    {
        [Fact]
        public void TheTimeIsDecodedFromALocalNtpAnswer()
        {
            string lServer = JSTimeSync.CNtpOrgServer;
            // The responder binds UDP port 123 on loopback, the port the client is expected to ask
            // once the server name is 127.0.0.1.
            using (UdpClient lResponder = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123)))
            {
                Thread lAnswer = new Thread(() =>
                {
                    IPEndPoint lClient = new IPEndPoint(IPAddress.Any, 0);
                    byte[] lRequest = lResponder.Receive(ref lClient);
                    byte[] lReply = new byte[48];
                    lReply[0] = 0x1C;
                    // Seconds from 1900-01-01 to 2020-01-01, the whole-second part of the
                    // timestamp.
                    uint lSeconds = (uint)(new DateTime(2020, 1, 1) - new DateTime(1900, 1, 1)).TotalSeconds;
                    // Seconds go in the upper 32 bits and 0x80000000 in the lower 32; as a
                    // fraction that is 2^31 / 2^32 = 0.5 s, hence the 500 ms expected below.
                    byte[] lTransmit = BitConverter.GetBytes(((ulong)lSeconds << 32) | 0x80000000UL);
                    // BitConverter gives host byte order; reversing it yields big-endian bytes on
                    // a little-endian host.
                    Array.Reverse(lTransmit);
                    Array.Copy(lTransmit, 0, lReply, 40, 8);
                    // Only a 48-byte request whose first byte is 0x1B is answered, so a malformed
                    // request leaves the client to time out.
                    if (lRequest.Length == 48 && lRequest[0] == 0x1B) lResponder.Send(lReply, 48, lClient);
                });
                lAnswer.Start();
                try
                {
                    // The server name is static; it is restored in finally so later tests see the
                    // original value even if the assertion fails.
                    JSTimeSync.CNtpOrgServer = "127.0.0.1";
                    Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, 500), JSTimeSync.GetNetworkTimeUtcFromNtpOrg(2000));
                }
                finally
                {
                    JSTimeSync.CNtpOrgServer = lServer;
                }
                // Shows that the responder thread received the request and finished.
                Assert.True(lAnswer.Join(5000));
            }
        }

        [Fact]
        public void NoAnswerGivesNoTime()
        {
            string lServer = JSTimeSync.CNtpOrgServer;
            try
            {
                JSTimeSync.CNtpOrgServer = "127.0.0.1";
                Assert.Null(JSTimeSync.GetNetworkTimeUtcFromNtpOrg(1000));
            }
            finally
            {
                JSTimeSync.CNtpOrgServer = lServer;
            }
        }
    }

    /// <summary>Messages between programs (JSIPC).</summary>
    public class JSIPCTests
    {
        [Fact]
        public void AListenerReceivesAMessageSentToItsName()
        {
            // Eight hex digits from a GUID keep the listener name unique across test runs.
            string lName = "SelnetoTestIPC" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string lReceived = null;
            ManualResetEvent lArrived = new ManualResetEvent(false);
            // The event is static and can see any message, so the handler keeps only messages
            // addressed to this test's name.
            JSIPCRemoteMessageObject.DIPCMessageEventHandler lHandler = (sSender, sReceiver, sType, sMsgType, sPriority, sPosition, sTicks, sMessage) =>
            {
                if (sReceiver == lName) { lReceived = sSender + "|" + sMessage + "|" + sPriority; lArrived.Set(); }
            };
            // The handler is attached before the listener is created, so no message can arrive
            // before the test is listening.
            JSIPCRemoteMessageObject.EvIPCNewMessage += lHandler;
            JSIPC lListener = new JSIPC(lName, JSGItems.EVerboseType.Quiet);
            try
            {
                Assert.True(lListener.PMessageListenerCreated);
                Assert.True(JSIPC.SendMessage("me", lName, "Info", DateTime.Now.Ticks, "<T>", JSGItems.ELogMsgType.Info, JSGItems.ELogPriority.High, "hi", JSGItems.EVerboseType.Quiet));
                Assert.True(lArrived.WaitOne(5000));
                // The priority arrives as its numeric value, so the expected text uses the int of
                // ELogPriority.High.
                Assert.Equal("me|hi|" + (int)JSGItems.ELogPriority.High, lReceived);

                // A name that has no listener makes SendMessage return false.
                Assert.False(JSIPC.SendMessage("me", lName + "Absent", "Info", 0, "<T>", JSGItems.ELogMsgType.Info, JSGItems.ELogPriority.High, "hi", JSGItems.EVerboseType.Quiet));
            }
            finally
            {
                // Removing the handler from the static event keeps it from running during later
                // tests.
                JSIPCRemoteMessageObject.EvIPCNewMessage -= lHandler;
                lListener.RemoveMessageListener(JSGItems.EVerboseType.Quiet);
            }
        }
    }

    /// <summary>Cross-process lock (ProcessLock), inside one process as Mono allows.</summary>
    public class ProcessLockTests
    {
        [Fact]
        public void AHeldLockIsSeenAndASecondTakerDoesNotOwnIt()
        {
            string lName = "SelnetoTestLock" + Guid.NewGuid().ToString("N");
            // The GUID suffix makes the name new, so no mutex of that name exists yet.
            Assert.False(ProcessLock.MutexExists(lName));

            // The factory returns the base lock type; the cast to ProcessLock gives access to
            // OwningMutex.
            ProcessLock lLock = (ProcessLock)CrossProcessLockFactory.CreateCrossProcessLock(lName, false, 100);
            try
            {
                Assert.True(lLock.OwningMutex);
                Assert.True(ProcessLock.MutexExists(lName));

                // Starts as true so the assertion also fails if the thread never assigns it.
                bool lSecondOwns = true;
                // The second taker runs on its own thread, so the attempt does not come from the
                // thread that holds the lock.
                Thread lSecond = new Thread(() =>
                {
                    // It waits 100 ms for the held lock, gives up, and reports that it does not
                    // own it.
                    ProcessLock lOther = new ProcessLock(lName, false, TimeSpan.FromMilliseconds(100));
                    lSecondOwns = lOther.OwningMutex;
                    lOther.Dispose();
                });
                lSecond.Start();
                Assert.True(lSecond.Join(5000));
                Assert.False(lSecondOwns);
            }
            finally
            {
                // Disposing in finally releases the lock even when an assertion fails.
                lLock.Dispose();
            }
        }
    }

    /// <summary>Country data: CSV reading and the embedded country table.</summary>
    public class CountryDataTests
    {
        [Fact]
        public void QuotedCsvCellsKeepSeparatorsAndQuotesAndABlankLineEndsTheFile()
        {
            // One row "a;"b;c";"d""e"", then a blank line, then "x".
            byte[] lText = Encoding.UTF8.GetBytes("a;\"b;c\";\"d\"\"e\"\n\nx\n");
            using (CsvFileReader lReader = new CsvFileReader(new MemoryStream(lText), ';'))
            {
                CsvRow lRow = new CsvRow();
                Assert.True(lReader.ReadRow(lRow));
                // The quoted cell keeps its ';', and a doubled quote inside quotes turns into a
                // single quote.
                Assert.Equal(new[] { "a", "b;c", "d\"e" }, lRow.ToArray());
                // The blank line ends reading, so the row "x" after it is never returned.
                Assert.False(lReader.ReadRow(lRow));
            }
        }

        [Fact]
        public void ACountryIsFoundByItsTwoLetterCodeInTheEmbeddedTable()
        {
            // The true argument goes with reading the embedded table named here.
            CountryInfos lCountries = new CountryInfos("CountryInfos.txt", true);

            // The code is given in lower case and still matches, so the lookup ignores case.
            CountryInfo lNetherlands = lCountries.GetCountryInfoByTwoLetterCountryCode("nl");
            Assert.Equal("NLD", lNetherlands.ThreeLetterCountryCodeISO3166);
            Assert.Equal("528", lNetherlands.NumericIsoCountryCode);
            Assert.Equal("Netherlands", lNetherlands.CountryNameInEnglish);
            Assert.Equal(JSGItems.EContinent.OC, lCountries.GetContinentForByThreeLetterCountryCode("NZL"));
            // An unknown code gives null from the info lookup and Undefined from the continent
            // lookup.
            Assert.Null(lCountries.GetCountryInfoByTwoLetterCountryCode("xx"));
            Assert.Equal(JSGItems.EContinent.Undefined, lCountries.GetContinentForByTwoLetterCountryCode("xx"));
        }
    }

    /// <summary>.NET Framework detection from the NDP setup keys (sandboxed HKLM).</summary>
    public class FrameworkVersionDetectionTests
    {
        public FrameworkVersionDetectionTests() { RegistrySandbox.Ensure(); }

        [Fact]
        public void TheSetupKeysDecideWhatIsInstalled()
        {
            // The key is created in the sandboxed HKLM, so the detection reads these test values
            // and not the machine's own setup keys.
            using (RegistryKey lFull = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                lFull.SetValue("Install", 1, RegistryValueKind.DWord);
                lFull.SetValue("Release", 461808, RegistryValueKind.DWord);
                lFull.SetValue("Version", "4.7.03062");
            }

            Assert.True(FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx40FullVersion));
            Assert.True(FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx45OrHigher));
            Assert.True(FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx47));
            // The text "4.7.03062" is read as Version 4.7.3062; the leading zero does not survive
            // number parsing.
            Assert.Equal(new Version(4, 7, 3062), FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx45OrHigher));
            // No Client key was written, so that version counts as not installed.
            Assert.False(FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx40ClientVersion));
            Assert.Equal(new Version(0, 0, 0, 0), FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx35));
        }
    }
}
