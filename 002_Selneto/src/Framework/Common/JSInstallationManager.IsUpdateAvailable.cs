/*
 * Checks whether an update applies to a given installed version and, on request, provides and
 * launches the installation manager that update requires. The method clears leftovers from the
 * temp folders and fetches an update control file, either by internet or from a local source
 * folder. It then scans the file's fixed-column lines for one whose language and version range
 * fit. Its findings go into the shared update-check item statuses and the PAvailable and PRequired
 * properties, which callers read after it returns. It returns true when an update is reported,
 * false when none is found, and null otherwise, for example after an exception.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Selneto.Framework.Common;

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {
        /// <summary>
        /// Is an update for the currently installed version available ?
        /// </summary>
        /// <param name="sUseServer1">If set to false the backup server(s) is used</param>
        /// <param name="sLocalSourceDirectoryPath">If an local source directory path (which does not have to ba a DVD) is given the files are alos copied from that dir</param>
        /// <param name="sControlFilePrefix">Prefix to put to the name of the control file</param>
        /// <param name="sDownloadRequiredInstallationManager">Should the required installationmanager file also be provided</param>
        public bool? IsUpdateAvailable(bool sShowErrors, Version sAlreadyInstalledVersion, bool sUseInternet, bool sUseServer1, string sLocalSourceDirectoryPath, string sControlFilePrefix, bool sDownloadRequiredInstallationManager, bool sStartDownloadedInstallationManager, bool sDownloadUpdateManifest, string sLastIPCCommand, string sIPCMessageResponseReceiver, string sActionArgumentForNewStartedInstManager = "", JSGItems.EWhichUpdateSource sWhichUpdateSource = JSGItems.EWhichUpdateSource.Default)
        {
            #region Variable definition
            // Method name passed to every _Log call here, so the log entries of this method can be
            // told apart.
            string CMethodName     = "IsUpdateAvailable";
            // The result returned at the end starts as null and stays null unless a branch assigns
            // it. A branch that reports an update sets it to true. EXIT_CHECK sets it to false
            // when the UpdateAvailable item is not true. The caller therefore gets null after an
            // exception, or when a matching update was found but the required manager could not be
            // started or provided.
            bool? PUpdateAvailable = null;
            // Outcome of each TransferFile call. Only FileDownloaded and FileCopied are treated as
            // success; every other value counts as a failed transfer.
            EFileResultStatus LResult = EFileResultStatus.UnkownError;

            // Name under which the control file is requested. It can differ from the standard name
            // under which the file is saved in the user temp folder.
            string LJSUpdateControlFileNameWithoutPath = "";

            // Upper-cased folder of the executing assembly. It is empty when that assembly is not
            // the installation manager executable, and empty disables the running-copy test
            // further down.
            string LCurrentInstallationManagerCopyLocation = "";

            // Operator from columns 1-2 of a control line that applies to the lower (From) bound.
            // Only '', '=' and '>' are acted on, so a two-character operator such as '>=' never
            // matches.
            string LVersionText1 = "";

            // Lower and upper bound of a control line as numbers from JSGItems.GetVersionNumber. A
            // value of 0 means the field failed to parse, and the range tests treat 0 as no bound
            // at all.
            ulong LFrom_1 = 0;
            ulong LTo_2 = 0;

            // Operator from columns 31-32 that applies to the upper (To) bound. Only '', '=' and
            // '<' are acted on.
            string LLeftComparingOperator_2 = "";
            // Language code from columns 14-15, upper-cased and trimmed.
            string LLanguage = "";

            // Trimmed copy location used to decide which location flag a freshly transferred
            // manager sets.
            string LInstallationDirPathUpperCase = "";

            // Installed version in the same numeric form as LFrom_1 and LTo_2, so the range tests
            // compare like with like.
            ulong LCurrentlyInstalledVersion = 0;

            // Set when the current control line applies to the installed version. It is reset for
            // every line before the tests run.
            Boolean LWeAreOnTheUpgrade = false;
            // Set in the two-bound case once the lower bound is satisfied. The upper bound is
            // tested only when this flag is set.
            Boolean LInstManagerInBinArea = false;

            // Last write time of the running manager's file, used only for the log output.
            long LPCurrentInstallationManagerFileTimeInTicks;
            string LVersionStr1;
            ProcessStartInfo LProcessInfo;
            Process LProcess;
            // Subscribed IPC status message names joined into one command line argument for a
            // started manager.
            string LSubscribedStatusMessagesViaIPCAnded;

            #endregion

            // Logs the inputs that decide which control file is fetched and from where.
            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Current Version : " + JSGItems.VersionToString(sAlreadyInstalledVersion) +
                ", UseInternet=" + sUseInternet.ToString() + ", UsePrimaryServer=" + sUseServer1.ToString() + ", Prefix=" + sControlFilePrefix +
                ", WhichUpdateSource=" + sWhichUpdateSource.ToString());

            // Passes the All item with null before any other status of this run is set. Every
            // later status call in this method passes false as its last argument.
            SetUpdateCheckItemStatus(EUpdateCheckItems.All, null, true);

            // The InternetAvailable item only records connectivity. Whether internet or the local
            // source is used below still follows sUseInternet, not this test.
            if (JSGItems.IsInternetAvailable(InternetConnectivity.EWhichConnectionTestLogic.Default, -1, "", "", true, true))
            {
                SetUpdateCheckItemStatus(EUpdateCheckItems.InternetAvailable, true, false);
            }
            else
            {
                SetUpdateCheckItemStatus(EUpdateCheckItems.InternetAvailable, false, false);
            }

            // UsingServer1 mirrors sUseServer1 only for internet checks. A local source run leaves
            // it null because no server is involved.
            if (sUseInternet)
            {
                if (sUseServer1)
                    SetUpdateCheckItemStatus(EUpdateCheckItems.UsingServer1, true, false);
                else
                    SetUpdateCheckItemStatus(EUpdateCheckItems.UsingServer1, false, false);
            }
            else
            {
                SetUpdateCheckItemStatus(EUpdateCheckItems.UsingServer1, null, false);
            }

            // Message lists and result properties are reset before any early exit, so values from
            // an earlier call are not reported after this one returns.
            PDownloadMessages.Clear();
            PInstallationMessages.Clear();

            // Stays null unless an internet update is taken. It then records whether the first
            // server or a backup supplied it.
            PUseInternetServer1 = null;

            PAvailableUpdateVersion = new Version(0, 0, 0, 0);
            PAvailableInternetUpdateVersion = new Version(0, 0, 0, 0);
            PAvailableLocalSourceDirUpdateVersion = new Version(0, 0, 0, 0);

            PRequiredInstallationManagerVersion = new Version(0, 0, 0, 0);

            PRequiredInstallationManagerFileSize = -1;
            PRequiredInstallationManagerTimeStamp = -1;
            PRequiredInstallationManagerIsRunning = false;
            PRequiredInstallationManagerInTempDir = false;
            PRequiredInstallationManagerInUpdatesDir = false;
            PRequiredInstallationManagerInBinDir = false;
            PRequiredInstallationManagerIsInLocalSourceDir = false;
            PRequiredInstallationManagerDownloadLocation = "";

            // Folder of the running assembly, upper-cased so it can be compared by text with the
            // upper-cased temp paths used when choosing a download target. GetDirectoryName drops
            // the file name.
            LCurrentInstallationManagerCopyLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location.ToUpperInvariant().TrimEnd('\\'));

            // The folder counts as a copy location only when the assembly file itself is the
            // installation manager executable, compared without case. For any other host the
            // location is cleared.
            if (!System.IO.Path.GetFileName(System.Reflection.Assembly.GetExecutingAssembly().Location.ToLowerInvariant()).Equals(JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication.ToLowerInvariant()))
            {
                LCurrentInstallationManagerCopyLocation = "";
            }

            // Logs the copy location, which is empty when the running assembly is not the
            // installation manager.
            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "StartupPathOfInstallationManager : " + LCurrentInstallationManagerCopyLocation);

            // Any unhandled exception ends in the log entry of the outer catch. The finally block
            // removes temp files on every exit, including the early returns below.
            try
            {
                // Each deletion sits in its own try, so one locked or missing file does not stop
                // the rest. A file that cannot be deleted, such as a running executable, stays in
                // place and can still pass the location tests later.
                try
                {
                    try
                    {
                        // Removes files in the application temp folder that carry the control
                        // file's extension. Path.GetExtension keeps the leading dot, so it is
                        // trimmed to get a plain extension filter.
                        JSGItems.RemoveFilesInDirectory(JSGItems.PJSGItems.PAppTempDirPath, System.IO.Path.GetExtension(JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile).TrimStart('.'));
                    }
                    catch
                    {
                    }

                    try
                    {
                        JSGItems.RemoveFilesInDirectory(JSGItems.PJSGItems.PAppTempDirPath, "tkn");
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Removes every exe file in the application temp folder, not only the
                        // installation manager.
                        JSGItems.RemoveFilesInDirectory(JSGItems.PJSGItems.PAppTempDirPath, "exe");
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Deletes the manifest from the application temp folder.
                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PJSGItems.PAppTempDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
                    }
                    catch
                    {
                    }

                    try
                    {
                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PJSGItems.PAppTempDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                    }
                    catch
                    {
                    }

                    try
                    {
                        // The same cleanup runs for the user temp folder, where this method later
                        // saves the control file, the manifest and possibly the manager. Stale
                        // copies there would otherwise be read as fresh ones.
                        JSGItems.RemoveFilesInDirectory(JSGItems.PUserTempPath, System.IO.Path.GetExtension(JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile).TrimStart('.'));
                    }
                    catch
                    {
                    }

                    try
                    {
                        JSGItems.RemoveFilesInDirectory(JSGItems.PUserTempPath, "tkn");
                    }
                    catch
                    {
                    }

                    try
                    {
                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
                    }
                    catch
                    {
                    }

                    try
                    {
                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                    }
                    catch
                    {
                    }

                    try
                    {
                        // From the system temp folder only the installation manager executable is
                        // removed.
                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PSystemTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                    }
                    catch
                    {
                    }

                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Deleted update related files from temp directories");

                }
                catch
                {
                }

                // With internet, a non-empty prefix is placed before the standard control file
                // name; otherwise DetermineNameOfCurrentUpdateControlFile picks the name. A local
                // source always uses the standard name. Example: prefix 'Beta' and standard name X
                // give 'BetaX'.
                LJSUpdateControlFileNameWithoutPath = "";
                if (sUseInternet)
                {
                    if (sControlFilePrefix != "")
                    {
                        LJSUpdateControlFileNameWithoutPath = sControlFilePrefix + JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile;
                    }
                    else
                    {
                        LJSUpdateControlFileNameWithoutPath = DetermineNameOfCurrentUpdateControlFile(sUseServer1, sLocalSourceDirectoryPath);
                    }
                }
                else
                {
                    LJSUpdateControlFileNameWithoutPath = JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile;
                }

                // Logs the chosen control file name.
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Name of update control file : " + LJSUpdateControlFileNameWithoutPath);

                // An empty name means no control file could be determined. TokenFileNotFound is
                // flagged and the method returns false at once; only the finally cleanup still
                // runs.
                if (LJSUpdateControlFileNameWithoutPath.Equals(""))
                {
                    SetUpdateCheckItemStatus(EUpdateCheckItems.TokenFileNotFound, true, false);
                    return (bool?)false;
                }

                // The user temp folder is the destination of every transfer. Without it the method
                // shows a message box, whatever sShowErrors says, and returns false.
                if (!System.IO.Directory.Exists(JSGItems.PUserTempPath))
                {
                    System.Windows.Forms.MessageBox.Show("The users temp directory does not exist, cant continue !");

                    return (bool?)false;
                }

                // The control file is always stored in user temp under the standard name, whatever
                // name was requested, so the reading below does not depend on the prefix used.
                LResult = TransferFile(sUseInternet, sUseServer1, true, sLocalSourceDirectoryPath, LJSUpdateControlFileNameWithoutPath, "", "", "", "",
                    System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile), true, 10, false, false, false, "UCF");

                // CancelBackgroundWorker is called after the control file transfer and again after
                // the manifest transfer, but not after the manager transfer.
                CancelBackgroundWorker(true, true);

                // Success needs both a download-or-copy result and the file at its destination.
                // Otherwise control falls through to the UpdateControlFileFileNotFound status.
                if (LResult == EFileResultStatus.FileDownloaded || LResult == EFileResultStatus.FileCopied)
                {
                    if (System.IO.File.Exists(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile)))
                    {
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Update control file transfered to the temp directory.");
                        // UpdateAvailable is set to false before the scan. If no line matches,
                        // EXIT_CHECK finds false and reports no update.
                        SetUpdateCheckItemStatus(EUpdateCheckItems.UpdateAvailable, false, false);

                        #region Reading of token file
                        // All lines are read at once. Each line is a fixed-width record whose
                        // fields are found by column position.
                        string[] LDownloadControlEntries = System.IO.File.ReadAllLines(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile));
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Reading of update control file finished.");

                        // Converts the installed version through its string form with the same
                        // GetVersionNumber that is applied to the control lines.
                        LCurrentlyInstalledVersion = JSGItems.GetVersionNumber(JSGItems.VersionToString(sAlreadyInstalledVersion));

                        // Lines are scanned in file order. A matching line normally ends the scan
                        // through goto EXIT_CHECK. The loop moves on only when a line did not
                        // match, threw an exception, or its manager transfer failed.
                        for (int LIdx = 0; LIdx < LDownloadControlEntries.Length; LIdx++)
                        {
                            // A usable line has at least 170 characters and does not start with
                            // ';'. That length keeps every field up to column 143 inside the line;
                            // only the timestamp field at column 153 needs clipping.
                            if (LDownloadControlEntries[LIdx].Length >= 170 && LDownloadControlEntries[LIdx][0] != ';')
                            {
                                // A record must have a '.' at column 5 or column 35, the third
                                // character of the From or To version field; a line with neither
                                // is skipped. The single '|' evaluates both tests, which cannot
                                // run out of range on a line of 170 characters or more.
                                if (LDownloadControlEntries[LIdx].Substring(5, 1).Equals(".") | LDownloadControlEntries[LIdx].Substring(35, 1).Equals("."))
                                {
                                    // Any exception while handling this line is swallowed by the
                                    // matching catch, and the scan continues with the next line.
                                    try
                                    {
                                        // Trimming turns a blank language field into '', and the
                                        // test below accepts '' for every language. Any other
                                        // value must equal the current language's abbreviation,
                                        // upper-cased.
                                        LLanguage = LDownloadControlEntries[LIdx].Substring(14, 2).ToUpperInvariant().Trim();

                                        // Trimming lets a single-character operator be padded with
                                        // a space and still compare equal to '=' or '>'.
                                        LVersionText1 = LDownloadControlEntries[LIdx].Substring(1, 2).Trim();

                                        try
                                        {
                                            // Columns 3-13 hold the From version. A parse failure
                                            // gives 0, which the tests treat as no lower bound, so
                                            // a garbled version widens the match rather than
                                            // narrowing it.
                                            LFrom_1 = JSGItems.GetVersionNumber(LDownloadControlEntries[LIdx].Substring(3, 11));
                                        }
                                        catch
                                        {
                                            LFrom_1 = 0;
                                        }

                                        // Columns 31-32 hold the operator for the To bound, read
                                        // independently of the From operator.
                                        LLeftComparingOperator_2 = LDownloadControlEntries[LIdx].Substring(31, 2).Trim();

                                        try
                                        {
                                            // Columns 33-43 hold the To version. A parse failure
                                            // gives 0, which the tests treat as no upper bound.
                                            LTo_2 = JSGItems.GetVersionNumber(LDownloadControlEntries[LIdx].Substring(33, 11));
                                        }
                                        catch
                                        {
                                            LTo_2 = 0;
                                        }

                                        // Both flags are reset for each line, so a result from an
                                        // earlier line cannot carry over.
                                        LWeAreOnTheUpgrade = false;
                                        LInstManagerInBinArea = false;

                                        //We found a matching language or a matching entry without language as well
                                        if (LLanguage.Equals("") || LLanguage.Equals(JSGItems.LanguageToStrAbbreviation(JSGItems.PJSGItems.PCurrentLanguage, "en", true).ToUpperInvariant()))
                                        {
                                            // No bounds: the line applies to an installation
                                            // without a version (number 0) when the From operator
                                            // is '' or '='. It applies to any versioned
                                            // installation when the operator is '>'.
                                            if (LFrom_1.Equals((ulong)0) && LTo_2.Equals((ulong)0)) //No check necessary, we upgrade all
                                            {
                                                if (LCurrentlyInstalledVersion.Equals((ulong)0))
                                                {
                                                    if (LVersionText1.Equals("") || LVersionText1.Equals("="))
                                                    {
                                                        LWeAreOnTheUpgrade = true;

                                                        goto PERFORM;
                                                    }
                                                }

                                                // Example: installed number 5 with operator '>'
                                                // matches here; with '=' it fails both tests.
                                                if (LCurrentlyInstalledVersion > 0 && LVersionText1.Equals(">"))
                                                {
                                                    LWeAreOnTheUpgrade = true;
                                                }
                                            }
                                            else if (LFrom_1 > 0 && LTo_2.Equals((ulong)0))
                                            {
                                                // Lower bound only: '' or '=' needs the installed
                                                // number to equal From, and '>' needs it to be
                                                // greater. Example: with From 100, installed 100
                                                // matches under '=', while 101 matches only under
                                                // '>'.
                                                if (LCurrentlyInstalledVersion.Equals(LFrom_1))
                                                {
                                                    if (LVersionText1.Equals("") || LVersionText1.Equals("="))
                                                    {
                                                        LWeAreOnTheUpgrade = true;

                                                        goto PERFORM;
                                                    }
                                                }


                                                if (LCurrentlyInstalledVersion > LFrom_1 && LVersionText1.Equals(">"))
                                                {
                                                    LWeAreOnTheUpgrade = true;
                                                }
                                            }
                                            else if (LFrom_1.Equals((ulong)0) && LTo_2 > 0)
                                            {
                                                // Upper bound only, decided by the To operator: ''
                                                // or '=' needs equality with To, and '<' needs the
                                                // installed number to be smaller. Example: with To
                                                // 200, installed 199 matches only under '<'.
                                                if (LCurrentlyInstalledVersion.Equals(LTo_2))
                                                {
                                                    if (LLeftComparingOperator_2.Equals("") || LLeftComparingOperator_2.Equals("="))
                                                    {
                                                        LWeAreOnTheUpgrade = true;

                                                        goto PERFORM;
                                                    }
                                                }


                                                if (LCurrentlyInstalledVersion < LTo_2 && LLeftComparingOperator_2.Equals("<"))
                                                {
                                                    LWeAreOnTheUpgrade = true;
                                                }
                                            }
                                            else if (LFrom_1 > 0 && LTo_2 > 0)
                                            {
                                                // Both bounds: under '' or '=' the lower test is
                                                // installed >= From, not equality as in the
                                                // one-bound cases. Under '>' it is installed > From.
                                                // Passing it sets LInstManagerInBinArea and leads on
                                                // to the upper test.
                                                if (LCurrentlyInstalledVersion >= LFrom_1)
                                                {
                                                    if (LVersionText1.Equals("") || LVersionText1.Equals("="))
                                                    {
                                                        LInstManagerInBinArea = true;

                                                        goto VERCHECK;
                                                    }
                                                }


                                                if (LCurrentlyInstalledVersion > LFrom_1 && LVersionText1.Equals(">"))
                                                {
                                                    LInstManagerInBinArea = true;
                                                }

                                            VERCHECK:
                                                if (LInstManagerInBinArea)
                                                {
                                                    // Upper test: '' or '=' accepts installed <= To, and
                                                    // '<' accepts installed < To. Example: with From 100
                                                    // and To 200, both operators '=', installed 150 and
                                                    // 200 match while 99 and 201 do not; under '<', 200
                                                    // fails.
                                                    if (LCurrentlyInstalledVersion <= LTo_2)
                                                    {
                                                        if (LLeftComparingOperator_2.Equals("") || LLeftComparingOperator_2.Equals("="))
                                                        {
                                                            LWeAreOnTheUpgrade = true;

                                                            goto PERFORM;
                                                        }
                                                    }

                                                    if (LCurrentlyInstalledVersion < LTo_2 && LLeftComparingOperator_2.Equals("<"))
                                                    {
                                                        LWeAreOnTheUpgrade = true;
                                                    }
                                                }
                                            }
                                        }

                                    // Reached by a goto from a match, by falling out of the tests,
                                    // or straight away when the language differs. Only a set
                                    // LWeAreOnTheUpgrade leads into the work below.
                                    PERFORM:
                                        if (LWeAreOnTheUpgrade)
                                        {
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Entry found for currently installed version " + JSGItems.VersionToString(sAlreadyInstalledVersion));
                                            // UpdateAvailable stays true for the rest of this
                                            // call, even if the manager steps below fail. That
                                            // lets EXIT_CHECK tell an update found from none
                                            // found.
                                            SetUpdateCheckItemStatus(EUpdateCheckItems.UpdateAvailable, true, false);

                                            try
                                            {
                                                // Columns 93-103 give the version the installation
                                                // manager must have. On a parse failure the previous
                                                // value stays.
                                                PRequiredInstallationManagerVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(93, 11));
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                // Columns 123-142 give the expected file size in
                                                // bytes as text. Convert.ToInt32 fails on
                                                // non-numeric text or values outside the int range,
                                                // and the previous value then stays.
                                                PRequiredInstallationManagerFileSize = Convert.ToInt32(LDownloadControlEntries[LIdx].Substring(123, 20).Trim());
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                // The timestamp field starts at column 153 and is up
                                                // to 22 characters long, clipped to the line end. A
                                                // 170-character line yields 17 characters and a
                                                // 180-character line the full 22. The value is used
                                                // as UTC DateTime ticks.
                                                PRequiredInstallationManagerTimeStamp = Convert.ToInt64(LDownloadControlEntries[LIdx].Substring(153, Math.Min(22, LDownloadControlEntries[LIdx].Length - 153)).Trim());
                                            }
                                            catch
                                            {
                                            }

                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName,
                                                "Required InstallationManager Version   : " + JSGItems.VersionToString(PRequiredInstallationManagerVersion));
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName,
                                                "Required InstallationManager Size      : " + PRequiredInstallationManagerFileSize.ToString() + " Bytes");
                                            // If the timestamp still holds -1, the DateTime
                                            // constructor throws here, and the per-line catch
                                            // drops this line without further work.
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName,
                                                "Required InstallationManager Timestamp : " +
                                                    new DateTime(PRequiredInstallationManagerTimeStamp, DateTimeKind.Utc).ToShortDateString() + " " +
                                                    new DateTime(PRequiredInstallationManagerTimeStamp, DateTimeKind.Utc).ToLongTimeString() + " (" +
                                                    PRequiredInstallationManagerTimeStamp.ToString() + ")");

                                            // Location flags and the download location are cleared
                                            // for each matching line, so a line reached after a
                                            // failed transfer does not inherit them.
                                            PRequiredInstallationManagerIsRunning = false;
                                            PRequiredInstallationManagerInTempDir = false;
                                            PRequiredInstallationManagerInUpdatesDir = false;
                                            PRequiredInstallationManagerInBinDir = false;
                                            PRequiredInstallationManagerDownloadLocation = "";
                                            PRequiredInstallationManagerIsInLocalSourceDir = false;

                                            // Tests whether the running executable is the required
                                            // manager. Its size must match (compared as text) and
                                            // its write time must lie within 50,000,000 ticks
                                            // (five seconds) of the required timestamp. The
                                            // required version must also equal CVersionStr of the
                                            // running code. A pass makes its folder the download
                                            // location.
                                            if (!LCurrentInstallationManagerCopyLocation.Equals(""))
                                            {
                                                if (System.IO.File.Exists(System.IO.Path.Combine(LCurrentInstallationManagerCopyLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)))
                                                {
                                                    if (JSGItems.GetFileSize(System.IO.Path.Combine(LCurrentInstallationManagerCopyLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)).ToString().Equals(PRequiredInstallationManagerFileSize.ToString()) &&
                                                        Math.Abs(JSGItems.GetFileLastWriteTimeUTCInTicks(System.IO.Path.Combine(LCurrentInstallationManagerCopyLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)) - PRequiredInstallationManagerTimeStamp) < 50000000 &&
                                                        PRequiredInstallationManagerVersion.Equals(JSGItems.StringToVersion(CVersionStr)))
                                                    {
                                                        PRequiredInstallationManagerDownloadLocation = LCurrentInstallationManagerCopyLocation;

                                                        PRequiredInstallationManagerIsRunning = true;

                                                        SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true, false);
                                                        SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerRunning, true, false);

                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager is currently running . (" + PRequiredInstallationManagerDownloadLocation + ")");
                                                    }
                                                }
                                            }

                                            // This branch only logs details of the running copy,
                                            // to show why it did not pass the test.
                                            if (PRequiredInstallationManagerIsRunning == false)
                                            {
                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager is not running.");

                                                if (!LCurrentInstallationManagerCopyLocation.Equals(""))
                                                {
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "StartupPathOfInstallationManager      : " + LCurrentInstallationManagerCopyLocation);
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Current InstallationManager Version   : " + JSGItems.StringToVersion(CVersionStr));
                                                    if (System.IO.File.Exists(System.IO.Path.Combine(LCurrentInstallationManagerCopyLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)))
                                                    {
                                                        LPCurrentInstallationManagerFileTimeInTicks = JSGItems.GetFileLastWriteTimeUTCInTicks(System.IO.Path.Combine(LCurrentInstallationManagerCopyLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Current InstallationManager Size      : " + JSGItems.GetFileSize(System.IO.Path.Combine(LCurrentInstallationManagerCopyLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)).ToString() + " Bytes");
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Current InstallationManager Timestamp : " +
                                                            new DateTime(LPCurrentInstallationManagerFileTimeInTicks, DateTimeKind.Utc).ToShortDateString() + " " +
                                                            new DateTime(LPCurrentInstallationManagerFileTimeInTicks, DateTimeKind.Utc).ToLongTimeString() + " (" + LPCurrentInstallationManagerFileTimeInTicks.ToString() + ")");
                                                    }
                                                }
                                            }

                                            // The same three-part test is applied to the user
                                            // temp, updates, bin and local source folders in turn.
                                            // Each pass sets its own flag, but only the first pass
                                            // fills an empty download location. The download
                                            // priority is therefore running copy, user temp,
                                            // updates, bin, local source.
                                            if (JSGItems.GetFileSize(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)).ToString().Equals(PRequiredInstallationManagerFileSize.ToString()) &&
                                                Math.Abs(JSGItems.GetFileLastWriteTimeUTCInTicks(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)) - PRequiredInstallationManagerTimeStamp) < 50000000 &&
                                                PRequiredInstallationManagerVersion.Equals(JSGItems.StringToVersion(CVersionStr)))
                                            {
                                                if (PRequiredInstallationManagerDownloadLocation.Equals(""))
                                                {
                                                    PRequiredInstallationManagerDownloadLocation = JSGItems.PUserTempPath;
                                                }

                                                PRequiredInstallationManagerInTempDir = true;

                                                SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true, false);

                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager is in the users temp directory.");
                                            }

                                            // The version part of every test compares with
                                            // CVersionStr, not with a version read from the file.
                                            // When the required version differs from the running
                                            // code's version, no folder passes, and a transfer
                                            // follows if one was requested.
                                            if (JSGItems.GetFileSize(System.IO.Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)).ToString().Equals(PRequiredInstallationManagerFileSize.ToString()) &&
                                                Math.Abs(JSGItems.GetFileLastWriteTimeUTCInTicks(System.IO.Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)) - PRequiredInstallationManagerTimeStamp) < 50000000 &&
                                                PRequiredInstallationManagerVersion.Equals(JSGItems.StringToVersion(CVersionStr)))
                                            {
                                                if (PRequiredInstallationManagerDownloadLocation.Equals(""))
                                                {
                                                    PRequiredInstallationManagerDownloadLocation = JSGItems.PJSGItems.PAppUpdatesDirPath;
                                                }

                                                PRequiredInstallationManagerInUpdatesDir = true;

                                                SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true, false);

                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager is in the applications updates directory.");
                                            }

                                            // A passing copy in the bin folder also makes the bin
                                            // folder a start-path candidate later on.
                                            if (JSGItems.GetFileSize(System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)).ToString().Equals(PRequiredInstallationManagerFileSize.ToString()) &&
                                                Math.Abs(JSGItems.GetFileLastWriteTimeUTCInTicks(System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)) - PRequiredInstallationManagerTimeStamp) < 50000000 &&
                                                PRequiredInstallationManagerVersion.Equals(JSGItems.StringToVersion(CVersionStr)))
                                            {
                                                if (PRequiredInstallationManagerDownloadLocation.Equals(""))
                                                {
                                                    PRequiredInstallationManagerDownloadLocation = JSGItems.PJSGItems.PAppBinDirPath;
                                                }

                                                PRequiredInstallationManagerInBinDir = true;

                                                SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true, false);

                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager is in the applications bin directory.");
                                            }

                                            // With an empty sLocalSourceDirectoryPath,
                                            // Path.Combine yields just the file name, so this test
                                            // then looks in the process's current directory.
                                            if (JSGItems.GetFileSize(System.IO.Path.Combine(sLocalSourceDirectoryPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)).ToString().Equals(PRequiredInstallationManagerFileSize.ToString()) &&
                                                Math.Abs(JSGItems.GetFileLastWriteTimeUTCInTicks(System.IO.Path.Combine(sLocalSourceDirectoryPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)) - PRequiredInstallationManagerTimeStamp) < 50000000 &&
                                                PRequiredInstallationManagerVersion.Equals(JSGItems.StringToVersion(CVersionStr)))
                                            {
                                                if (PRequiredInstallationManagerDownloadLocation.Equals(""))
                                                {
                                                    PRequiredInstallationManagerDownloadLocation = sLocalSourceDirectoryPath;
                                                }

                                                PRequiredInstallationManagerIsInLocalSourceDir = true;

                                                SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true, false);

                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager is in the local source directory (DVD).");
                                            }

                                            #region Transfer of the InstallationManager

                                            // A transfer happens only when one was requested and
                                            // no location passed the tests. The chain of flag
                                            // checks expresses that the manager was not found
                                            // anywhere.
                                            if (sDownloadRequiredInstallationManager == true && PRequiredInstallationManagerIsRunning == false &&
                                                PRequiredInstallationManagerInTempDir == false && PRequiredInstallationManagerInUpdatesDir == false && PRequiredInstallationManagerInBinDir == false &&
                                                PRequiredInstallationManagerIsInLocalSourceDir == false)
                                            {
                                                // The status message and progress bar appear only
                                                // for internet transfers; a local copy runs without
                                                // them.
                                                if (sUseInternet)
                                                {
                                                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0159"));
                                                    if (EvSetProgressbarVisibilty != null)
                                                        EvSetProgressbarVisibilty(true);
                                                }

                                                // The target folder depends on where the running
                                                // manager lives: if it was started from the user
                                                // temp folder it transfers into the bin folder,
                                                // otherwise into user temp. Both sides are
                                                // upper-cased and trimmed of a trailing backslash so
                                                // the text comparison holds.
                                                if (LCurrentInstallationManagerCopyLocation.TrimEnd('\\').Equals(JSGItems.PUserTempPath.TrimEnd('\\').ToUpperInvariant()))
                                                {
                                                    //When started from the users temp folder the installation manager is transfered into the bin dir
                                                    PRequiredInstallationManagerDownloadLocation = JSGItems.PJSGItems.PAppBinDirPath.ToUpperInvariant().TrimEnd('\\');

                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager needs to be transferd in the bin directory.");
                                                }
                                                else
                                                {
                                                    PRequiredInstallationManagerDownloadLocation = JSGItems.PUserTempPath.ToUpperInvariant();

                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager needs to be transfered in the temp directory.");
                                                }

                                                // The transfer progress counters are zeroed, so
                                                // progress for this file starts from nothing.
                                                _PClient1SizeOfFilesToBeTransfered = 0;
                                                _PClient1SizeOfFilesAlreadyTransfered = 0;
                                                _PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile = 0;
                                                _PClient1CountOfFilesAlreadyTransfered = 0;

                                                try
                                                {
                                                    // Old copies under the final name and the
                                                    // 'Temp'-prefixed name are removed first, so the
                                                    // transfer and the rename below start from an empty
                                                    // slot.
                                                    System.IO.File.Delete(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    System.IO.File.Delete(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, "Temp" + JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                }
                                                catch
                                                {
                                                }

                                                LResult = TransferFile(sUseInternet, sUseServer1, true, sLocalSourceDirectoryPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication, "",
                                                    LDownloadControlEntries[LIdx].Substring(63, 11).Trim().Replace(".", "_"), "", "", System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, "Temp" + JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication),
                                                    true, 360, true, false, false, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication);

                                                if (sUseInternet)
                                                {
                                                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0160"));
                                                    if (EvSetProgressbarVisibilty != null)
                                                        EvSetProgressbarVisibilty(false);
                                                }

                                                try
                                                {
                                                    // The final name is deleted again and the temp file
                                                    // moved onto it whether or not the transfer
                                                    // succeeded. Success is judged afterwards from
                                                    // LResult and the file's existence.
                                                    System.IO.File.Delete(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    System.IO.File.Move(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, "Temp" + JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication),
                                                    System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                }
                                                catch
                                                {
                                                }

                                                if (LResult == EFileResultStatus.FileDownloaded || LResult == EFileResultStatus.FileCopied)
                                                {
                                                    if (System.IO.File.Exists(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)))
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager has been successfully transfered to " + System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName,
                                                            "Now setting timestamp to " + new DateTime(PRequiredInstallationManagerTimeStamp, DateTimeKind.Utc).ToShortDateString() + " " +
                                                                                   new DateTime(PRequiredInstallationManagerTimeStamp, DateTimeKind.Utc).ToLongTimeString());

                                                        // After a two-second pause, the write time is set to
                                                        // the required timestamp. The copy then passes the
                                                        // size-and-timestamp tests whenever they run again.
                                                        System.Threading.Thread.Sleep(2000);

                                                        JSGItems.SetLastWriteTimeUTC(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication), new DateTime(PRequiredInstallationManagerTimeStamp, DateTimeKind.Utc));

                                                        // The flag set mirrors the target chosen before the
                                                        // transfer: bin when the running copy lives in user
                                                        // temp, otherwise user temp. An empty copy location
                                                        // never equals the temp path, so it yields the temp
                                                        // flag.
                                                        LInstallationDirPathUpperCase = LCurrentInstallationManagerCopyLocation.TrimEnd('\\');

                                                        if (LInstallationDirPathUpperCase.Equals(JSGItems.PUserTempPath.TrimEnd('\\').ToUpperInvariant()))
                                                        {
                                                            PRequiredInstallationManagerInBinDir = true;
                                                        }
                                                        else
                                                        {
                                                            PRequiredInstallationManagerInTempDir = true;
                                                        }

                                                        SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true, false);

                                                        // Skips the failure handling and continues with the
                                                        // reporting below.
                                                        goto PROCEED;
                                                    }
                                                }

                                                // On failure the download location is cleared and
                                                // continue moves to the next control line, which may
                                                // match and try again. UpdateAvailable stays true
                                                // from this line.
                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager could not be transfered.");
                                                SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, false, false);
                                                PRequiredInstallationManagerDownloadLocation = "";

                                                continue;
                                            }

                                        PROCEED:
                                            #endregion

                                            if (sDownloadRequiredInstallationManager == false)
                                            {
                                                if (sUseInternet)
                                                {
                                                    // The same version goes to the internet or
                                                    // local-source property and, in both cases, to
                                                    // PAvailableUpdateVersion. PUseInternetServer1
                                                    // records which server supplied an internet update.
                                                    PAvailableInternetUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                    if (sUseServer1)
                                                        PUseInternetServer1 = true;
                                                    else
                                                        PUseInternetServer1 = false;
                                                }
                                                else
                                                {
                                                    PAvailableLocalSourceDirUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                }

                                                PAvailableUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));

                                                SetUpdateCheckItemStatus(EUpdateCheckItems.UpdateAvailable, true, false);
                                                PUpdateAvailable = true;
                                                goto EXIT_CHECK;
                                            }
                                            else if (GetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true).Value == true)
                                            {
                                                #region Copying - The Installation Manager in the right directory
                                                // With a manager available, copies go from the
                                                // download location to the updates, bin and user
                                                // temp folders. A folder whose flag shows a passing
                                                // copy is skipped. When the download location is one
                                                // of these folders its flag is already true, so the
                                                // source is not deleted or copied onto itself.
                                                if (PRequiredInstallationManagerInUpdatesDir == false)
                                                {
                                                    try
                                                    {
                                                        // The existing file is deleted first and File.Exists
                                                        // then checks the result. If the file is still
                                                        // there, the copy is skipped and only a log entry is
                                                        // written.
                                                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    if (System.IO.File.Exists(System.IO.Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)))
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager could not be deleted in the updates directory.");
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            // After copying, the write time is set to the
                                                            // required timestamp so the copy passes the
                                                            // timestamp test. This updates-folder copy sets no
                                                            // flag and records no version, unlike the bin and
                                                            // temp copies below.
                                                            System.IO.File.Copy(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication), System.IO.Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                            JSGItems.SetLastWriteTimeUTC(System.IO.Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication), new DateTime(PRequiredInstallationManagerTimeStamp, DateTimeKind.Utc));
                                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager has been copied in the updates directory.");
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }

                                                if (PRequiredInstallationManagerInBinDir == false)
                                                {
                                                    try
                                                    {
                                                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    if (System.IO.File.Exists(System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)))
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager could not be deleted in the bin directory.");
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication), System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                            JSGItems.SetLastWriteTimeUTC(System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication), new DateTime(PRequiredInstallationManagerTimeStamp, DateTimeKind.Utc));
                                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager has been copied in the bin directory.");

                                                            // A bin copy sets InBinDir, which makes the bin
                                                            // folder a start-path candidate, and records the
                                                            // update version.
                                                            PRequiredInstallationManagerInBinDir = true;

                                                            if (sUseInternet)
                                                            {
                                                                PAvailableInternetUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                                PUseInternetServer1 = sUseServer1;
                                                            }
                                                            else
                                                            {
                                                                PAvailableLocalSourceDirUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                            }

                                                            PAvailableUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }

                                                if (PRequiredInstallationManagerInTempDir == false)
                                                {
                                                    try
                                                    {
                                                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    if (System.IO.File.Exists(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication)))
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager could not be deleted in the Temp directory.");
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            System.IO.File.Copy(System.IO.Path.Combine(PRequiredInstallationManagerDownloadLocation, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication), System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication));
                                                            JSGItems.SetLastWriteTimeUTC(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication), new DateTime(PRequiredInstallationManagerTimeStamp, DateTimeKind.Utc));
                                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager has been copied in the temp directory.");

                                                            // A temp copy sets InTempDir, which makes user temp
                                                            // the first start-path choice, and records the
                                                            // update version.
                                                            PRequiredInstallationManagerInTempDir = true;

                                                            if (sUseInternet)
                                                            {
                                                                PAvailableInternetUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                                PUseInternetServer1 = sUseServer1;
                                                            }
                                                            else
                                                            {
                                                                PAvailableLocalSourceDirUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                            }

                                                            PAvailableUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                                #endregion

                                                // A launch is considered only when the required
                                                // manager is not the running one and the caller
                                                // asked for it.
                                                if (PRequiredInstallationManagerIsRunning == false)
                                                {
                                                    if (sStartDownloadedInstallationManager == true)
                                                    {
                                                        if (GetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true).Value == true)
                                                        {
                                                            //Try starting the installation manager from the Temp directory 
                                                            string LRequiredInstallationManagerStartPath = "";

                                                            // The start path priority is user temp, bin, local
                                                            // source, updates, which differs from the download
                                                            // priority above. With no flag set the path stays
                                                            // empty and the File.Exists test below fails.
                                                            if (PRequiredInstallationManagerInTempDir == true)
                                                            {
                                                                LRequiredInstallationManagerStartPath = System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication);
                                                            }
                                                            else if (PRequiredInstallationManagerInBinDir == true)
                                                            {
                                                                LRequiredInstallationManagerStartPath = System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication);
                                                            }
                                                            else if (PRequiredInstallationManagerIsInLocalSourceDir == true)
                                                            {
                                                                LRequiredInstallationManagerStartPath = System.IO.Path.Combine(sLocalSourceDirectoryPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication);
                                                            }
                                                            else if (PRequiredInstallationManagerInUpdatesDir == true)
                                                            {
                                                                LRequiredInstallationManagerStartPath = System.IO.Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication);
                                                            }

                                                            if (System.IO.File.Exists(LRequiredInstallationManagerStartPath))
                                                            {
                                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager will now be started from : " + LRequiredInstallationManagerStartPath);
                                                            }
                                                            else
                                                            {
                                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager could not be found in : " + LRequiredInstallationManagerStartPath);
                                                                // A missing file is reported in a modal dialog
                                                                // whatever sShowErrors says, and the check ends with
                                                                // PUpdateAvailable still null.
                                                                Selneto.Framework.WPF.GenericDialog.ShowModalDialog("Required InstallationManager could not found in : " + LRequiredInstallationManagerStartPath, Selneto.Framework.WPF.GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK);
                                                                goto EXIT_CHECK;
                                                            }

                                                            // For internet runs a status message is logged and a
                                                            // one-second JSGItems.Sleep follows before the
                                                            // version is recorded.
                                                            if (sUseInternet)
                                                            {
                                                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0160"));
                                                                JSGItems.Sleep(1000, 50);

                                                                PAvailableInternetUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                                PUseInternetServer1 = sUseServer1;
                                                            }
                                                            else
                                                            {
                                                                PAvailableLocalSourceDirUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                            }
                                                            PAvailableUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));

                                                            // This instance's IPC handler is detached and its
                                                            // listener removed before the new manager starts.
                                                            if (PJSIPC != null)
                                                            {
                                                                JSIPCRemoteMessageObject.EvIPCNewMessage -= IPCMessageReceivedHandler;
                                                                PJSIPC.RemoveMessageListener(JSGItems.EVerboseType.Quiet);
                                                                PJSIPC = null;
                                                            }

                                                            // Waits half a second and calls KillProcess each
                                                            // round until IsOtherProcessWithSameNameRunning
                                                            // returns false. The loop has no other exit.
                                                            while (JSGItems.IsOtherProcessWithSameNameRunning() == true)
                                                            {
                                                                System.Threading.Thread.Sleep(500);

                                                                JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication);
                                                            }

                                                            // The working directory is the manager's own folder,
                                                            // so relative paths in the started process resolve
                                                            // there.
                                                            LProcessInfo = new ProcessStartInfo(LRequiredInstallationManagerStartPath);
                                                            LProcessInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(LRequiredInstallationManagerStartPath);

                                                            // Empty values become 'dummy' because the arguments
                                                            // are joined with single spaces. An empty value
                                                            // would leave nothing between two spaces, and every
                                                            // later argument would move one position.
                                                            if (sIPCMessageResponseReceiver.Equals(""))
                                                            {
                                                                sIPCMessageResponseReceiver = "dummy";
                                                            }

                                                            LSubscribedStatusMessagesViaIPCAnded = "";
                                                            // Joins the subscriptions with
                                                            // JSGItems.CParameterSeperator into a single
                                                            // argument; subscriptions A and B give A, then the
                                                            // separator, then B.
                                                            foreach (string LIter in PSubscribedStatusMessagesViaIPC)
                                                            {
                                                                if (!LSubscribedStatusMessagesViaIPCAnded.Equals(""))
                                                                {
                                                                    LSubscribedStatusMessagesViaIPCAnded = LSubscribedStatusMessagesViaIPCAnded + JSGItems.CParameterSeperator + LIter;
                                                                }
                                                                else
                                                                {
                                                                    LSubscribedStatusMessagesViaIPCAnded = LIter;
                                                                }
                                                            }

                                                            // With no subscriptions the joined value is empty,
                                                            // so it becomes 'dummy' for the same reason as the
                                                            // receiver above.
                                                            if (LSubscribedStatusMessagesViaIPCAnded.Equals(""))
                                                            {
                                                                LSubscribedStatusMessagesViaIPCAnded = "dummy";
                                                            }

                                                            // The update source is passed as its enum number.
                                                            int LWhichLetter = (int)sWhichUpdateSource;

                                                            // Argument order: window visibility and window
                                                            // state, both upper-cased; the action argument; this
                                                            // process's id; the update source number; the IPC
                                                            // response receiver; the joined subscriptions; and
                                                            // JSGItems.PInstanceIdentifier. All are separated by
                                                            // single spaces.
                                                            LProcessInfo.Arguments = PMainWindowVisible.ToString().ToUpperInvariant() + " " +
                                                                                      PMainWindowState.ToString().ToUpperInvariant() + " " + sActionArgumentForNewStartedInstManager + " " +
                                                                                        System.Diagnostics.Process.GetCurrentProcess().Id.ToString() + " " + LWhichLetter.ToString() + " " +
                                                                                        sIPCMessageResponseReceiver + " " +
                                                                                        LSubscribedStatusMessagesViaIPCAnded + " " +
                                                                                        JSGItems.PInstanceIdentifier;

                                                            // Process.Start returns null when no new process was
                                                            // started. On success the status is set,
                                                            // StartCloseTimer is called and the thread then
                                                            // sleeps in an endless loop, so this call does not
                                                            // return on that path.
                                                            LProcess = Process.Start(LProcessInfo);
                                                            if (LProcess != null)
                                                            {
                                                                SetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerStarted, true, false);
                                                                StartCloseTimer();

                                                                while (true)
                                                                {
                                                                    JSGItems.Sleep(100, 100);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Selneto.Framework.WPF.GenericDialog.ShowModalDialog("Required InstallationManager could not be started in : " + LRequiredInstallationManagerStartPath, Selneto.Framework.WPF.GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK);
                                                            }

                                                            // Reached only after the dialog for a failed start;
                                                            // PUpdateAvailable stays null.
                                                            goto EXIT_CHECK;
                                                        }
                                                    }
                                                }

                                                // A running manager gets an IPC reply only when the
                                                // last IPC command, compared without case, was
                                                // CheckForAnInternetUpdate. The reply is that
                                                // command text followed by '<->True', for example
                                                // 'CheckForAnInternetUpdate<->True'.
                                                if (PRequiredInstallationManagerIsRunning == true)
                                                {
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager is already running.");

                                                    //Send IPC message that Update is available for the running Installation Manager

                                                    if (sLastIPCCommand.ToUpperInvariant() == EA0400IPCRequestMessage.CheckForAnInternetUpdate.ToString().ToUpperInvariant())
                                                    {
                                                        LVersionStr1 = sLastIPCCommand + "<->" + "True";
                                                        JSIPC.SendMessage(JSGItems.PJSGItems.PInternalNameOfMainApplication + "IPCListener", JSGItems.PJSGItems.PA0400IPCListenerName,
                                                            "A0400Message", DateTime.Now.Ticks, "<ClientAdd_Execute>",
                                                            JSGItems.ELogMsgType.Info, JSGItems.ELogPriority.Normal, LVersionStr1,
                                                            JSGItems.EVerboseType.AllMessages);
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when the manager is available but the
                                                    // caller did not ask for it to be started.
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Required InstallationManager is now available but should not be started.");
                                                }

                                                // The version is reported as in the case without a
                                                // manager, and the method returns true through
                                                // EXIT_CHECK.
                                                if (sUseInternet)
                                                {
                                                    PAvailableInternetUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                    if (sUseServer1)
                                                        PUseInternetServer1 = true;
                                                    else
                                                        PUseInternetServer1 = false;
                                                }
                                                else
                                                {
                                                    PAvailableLocalSourceDirUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));
                                                }

                                                PAvailableUpdateVersion = JSGItems.StringToVersion(LDownloadControlEntries[LIdx].Substring(63, 11));

                                                PUpdateAvailable = true;
                                                goto EXIT_CHECK;
                                            }
                                            else if (GetUpdateCheckItemStatus(EUpdateCheckItems.UpdateAvailable, true).Value == true)
                                            {
                                                // Stops the scan when the manager is not marked
                                                // available. PUpdateAvailable is not set on this
                                                // path, so the caller receives null.
                                                goto EXIT_CHECK;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }

                        // The control file was read, so the scan end jumps past the not-found
                        // status.
                        goto EXIT_CHECK;
                        #endregion
                    }
                }

                // Reached only when the control file transfer failed or the file was missing
                // afterwards.
                SetUpdateCheckItemStatus(EUpdateCheckItems.UpdateControlFileFileNotFound, true, false);

            // When UpdateAvailable is not true the result becomes false. When it is true, the
            // result keeps whatever a branch assigned, and the found version is logged only if the
            // manager is available or was not required.
            EXIT_CHECK:
                if (GetUpdateCheckItemStatus(EUpdateCheckItems.UpdateAvailable, true).Value == true)
                {
                    if (GetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true).Value == true || sDownloadRequiredInstallationManager == false)
                    {
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Found an update with version : " + JSGItems.VersionToString(PAvailableUpdateVersion));
                    }
                }
                else
                {
                    PUpdateAvailable = false;
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "No update available, Status : " + PUpdateAvailable);
                }

                #region Copying the manifest file (in the version info window)
                // The manifest is fetched only on request, and only under the same condition that
                // logs the found version above.
                if (sDownloadUpdateManifest == true)
                {
                    if (GetUpdateCheckItemStatus(EUpdateCheckItems.UpdateAvailable, true).Value == true)
                    {
                        if (GetUpdateCheckItemStatus(EUpdateCheckItems.RequiredInstallationManagerAvailable, true).Value == true || sDownloadRequiredInstallationManager == false)
                        {
                            try
                            {
                                // Any old manifest is deleted and File.Exists checks the result.
                                // If it is still there, ManifestFileExistingDeleted becomes false
                                // and no transfer is tried.
                                System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
                            }
                            catch
                            {
                            }

                            if (!System.IO.File.Exists(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest)))
                            {
                                SetUpdateCheckItemStatus(EUpdateCheckItems.ManifestFileExistingDeleted, true, false);

                                LResult = TransferFile(sUseInternet, sUseServer1, true, sLocalSourceDirectoryPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, "",
                                    JSGItems.VersionToString(PAvailableUpdateVersion).Replace(".", "_"), "", "", System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest),
                                    true, 60, false, false, false, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);

                                CancelBackgroundWorker(true, true);

                                // Success needs a download-or-copy result and the file at its
                                // destination; otherwise ManifestTransfered is false. Neither
                                // outcome changes the return value.
                                if (LResult == EFileResultStatus.FileDownloaded || LResult == EFileResultStatus.FileCopied)
                                {
                                    if (System.IO.File.Exists(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest)))
                                    {
                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Manifest file for update transfered to the temp directory.");
                                        SetUpdateCheckItemStatus(EUpdateCheckItems.ManifestTransfered, true, false);
                                        goto EXIT_CHECK2;
                                    }
                                }

                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Manifest file could not be transfered.");
                                SetUpdateCheckItemStatus(EUpdateCheckItems.ManifestTransfered, false, false);
                            }
                            else
                            {
                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethodName, "Existing Manifest file could not be deleted.");
                                SetUpdateCheckItemStatus(EUpdateCheckItems.ManifestFileExistingDeleted, false, false);
                            }
                        }
                    }
                }

            // A C# label must precede a statement, so the empty statement after the region end
            // gives EXIT_CHECK2 something to label.
            EXIT_CHECK2:
                #endregion
                ;
            }
            catch (Exception LEx)
            {
                // Exceptions are swallowed. They are logged as Error at highest priority when
                // sShowErrors is set, and otherwise as a Methodcall entry. The method then returns
                // PUpdateAvailable as it stood, null unless a branch assigned it.
                if (sShowErrors)
                {
                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CMethodName, LEx.Message);
                }
                else
                {
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CMethodName, LEx.Message);
                }
            }
            finally
            {
                try
                {
                    // Runs on every exit, including the early returns, and removes files with the
                    // upd and tkn extensions from user temp. Any failure is ignored.
                    JSGItems.RemoveFilesInDirectory(JSGItems.PUserTempPath, "upd");
                    JSGItems.RemoveFilesInDirectory(JSGItems.PUserTempPath, "tkn");
                }
                catch
                {
                }
            }
            // The result has three states: true for a reported update, false for none, and null
            // when neither was established.
            return PUpdateAvailable;
        }

    }
}
