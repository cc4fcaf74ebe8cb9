/*
 * Checks each file listed in an update manifest against the installation on disk, works out where
 * an identical copy can be taken from, and, when asked, repairs the installation by copying those
 * copies into place. VerifyAgainstManifest reads the manifest and resolves the application and
 * data root directories. For each CREATE or EXTRACT file entry it looks for an identical copy in
 * the updates folder under the application root, then the given staging path, then the DVD setup
 * path. It then compares the entry with its destination file, records the outcome on the entry and
 * in the class's count and size totals, which it resets at the start, and may copy a staged file
 * over a missing or differing destination. IsPathInsideDirectory guards each such copy so that
 * both source and target resolve inside their allowed directories, and the method returns
 * _ManifestVerified, which becomes true only after every entry has been walked.
 */
using System;
using System.IO;

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {
        /// <summary>
        /// Returns true only when the manifest was found and read, both root directories exist and
        /// the loop over all entries ran to its end without an exception escaping the per-entry
        /// handling; failures inside a single entry are logged and do not make it false. Empty path
        /// arguments fall back to configured directories. Side effects are the totals being reset
        /// and refilled, fields set on each UpdateItemInfo and, when sRepairIfPossible is true,
        /// files copied into the application or data directory.
        /// </summary>
        public bool VerifyAgainstManifest(string sFilePathToManifest, string sApplicationRootPath, string sApplicationDataRootPath, string sStagingSourcePath,
                                          bool sRepairIfPossible, EOptionalUpdatesDownloadStatus sOptionalUpdatesDownloadStatus)
        {
            // sMsg names the method in the entry log line and in the outer catch log line.
            string sMsg = "VerifyAgainstManifest";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, sMsg, "");

            // Set false before anything else, so each early return and the outer catch leave the
            // flag false.
            _ManifestVerified = false;
            string sApplicationRootDir = "";
            string sApplicationDataRootDir = "";
            string sFilePathToManifestLocal = sFilePathToManifest;

            try
            {
                // Messages are added to this list only by the early-return checks below;
                // exceptions go to the log, not to this list.
                PErrorMessage.Clear();

                // The totals are zeroed on each call because the loop only adds to them; without
                // this a second verification would add on top of the first. Sizes are summed from
                // the manifest's Filesize values, not from the files found on disk.
                _PCountOfAllFiles = 0;
                _PSizeOfAllFiles = 0;
                _PCountOfFilesInDestination = 0;
                _PSizeOfFilesInDestination = 0;
                _PCountOfFilesInUpdatesDirectory = 0;
                _PSizeOfFilesInUpdatesDirectory = 0;
                _PCountOfFilesInStagingDirectory = 0;
                _PSizeOfFilesInStagingDirectory = 0;
                _PCountOfFilesNotAvailable = 0;
                _PSizeOfFilesNotAvailable = 0;

                // The Client1 transfer and install figures are cleared as well, so the counts
                // computed by this pass start from zero.
                _PClient1ErrorMessage = "";
                _Client1SourcePath = "";
                _Client1DestionationFilePath = "";
                _Client1UserToken = "";
                _PClient1CountOfFilesToBeTransfered = 0;
                _PClient1SizeOfFilesToBeTransfered = 0;
                _PClient1CountOfFilesAlreadyTransfered = 0;
                _PClient1SizeOfFilesAlreadyTransfered = 0;
                _PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile = 0;
                _PClient1CountOfFilesToBeInstalled = 0;
                _PClient1SizeOfFilesToBeInstalled = 0;
                _PClient1CurrentlyInFileOperation = false;

                // When this global flag is set, every CREATE or EXTRACT entry passes the version
                // filter below, whatever its ValidUntilVersion says.
                bool sUpdateAnyway = JSGItems.PJSGItems.PJSUpdateAnyway;
                // The installed version goes through VersionToString and GetVersionNumber with the
                // same second argument that is later used for each entry's ValidUntilVersion, so
                // both sides of the version comparison have the same form.
                ulong sCurrentVersion = JSGItems.GetVersionNumber(JSGItems.VersionToString(PCurrentlyInstalledVersion, 2), 2);

                // An empty manifest path means the configured manifest file name in the app config
                // directory. A null path throws on Equals and ends in the outer catch.
                if (sFilePathToManifestLocal.Equals(""))
                {
                    sFilePathToManifestLocal = JSGItems.CombinePath(JSGItems.PJSGItems.PAppConfigDirPath, "", JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);
                }

                // A missing manifest stops the run before any entry is examined; the caller gets
                // false and this message in PErrorMessage.
                if (!File.Exists(sFilePathToManifestLocal))
                {
                    PErrorMessage.Add("Manifest file could not be found in given location");
                    return false;
                }

                // The manifest has to be read before PUpdateItemInfos is walked below; a failed
                // read returns false with its own message.
                if (!ReadManifestFile(sFilePathToManifestLocal))
                {
                    PErrorMessage.Add("Manifest file could not be read");
                    return false;
                }


                // An empty root argument falls back to the configured application directory; it
                // must exist, since destination paths are built from it and repairs may write only
                // inside it or the data root.
                sApplicationRootDir = sApplicationRootPath;
                if (sApplicationRootDir.Equals(""))
                {
                    sApplicationRootDir = JSGItems.PJSGItems.PAppDirPath;
                }

                // Returning here leaves the totals at the zeros set above.
                if (!Directory.Exists(sApplicationRootDir))
                {
                    PErrorMessage.Add("Application root directory does not exist");
                    return false;
                }

                // The data root follows the same rule: empty means the configured data directory,
                // and a missing directory ends the run with false.
                sApplicationDataRootDir = sApplicationDataRootPath;
                if (sApplicationDataRootDir.Equals(""))
                {
                    sApplicationDataRootDir = JSGItems.PJSGItems.PAppDataDirectory;
                }

                if (!Directory.Exists(sApplicationDataRootDir))
                {
                    PErrorMessage.Add("Application data root directory does not exist");
                    return false;
                }

                // The DVD path is blanked when its directory is missing, but this local copy feeds
                // only the log line below; the DVD lookup inside the loop reads _PDVDSetupRootPath
                // and checks that it exists on its own.
                string sLocalStagingSourcePath = sStagingSourcePath;
                string sLocalDVDSetupSourcePath = PDVDSetupRootPath;
                if (!Directory.Exists(PDVDSetupRootPath))
                {
                    sLocalDVDSetupSourcePath = "";
                }

                // The version logged here is taken from a manifest path built from the config
                // directory and the configured manifest name, not from the manifest that was read;
                // the closing log line reports the version of the one that was read.
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Currently Installed Version                : " + DetermineCurrentVersion(JSGItems.CombinePath(JSGItems.PJSGItems.PAppConfigDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, "")));
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Installation Directory                     : " + sApplicationRootDir);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "FilePath to Manifest                       : " + sFilePathToManifestLocal);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Data Directory                             : " + sApplicationDataRootDir);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Staging SourcePath                         : " + sLocalStagingSourcePath);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "DVD-Setup RootPath                         : " + sLocalDVDSetupSourcePath);


                string sMessage = "";
                // Each entry is examined on its own; an exception inside one entry's checks is
                // caught per entry, so the remaining entries are still processed.
                foreach (UpdateItemInfo iwInfo in PUpdateItemInfos)
                {
                    // Only CREATE and EXTRACT entries are considered, matched without regard to
                    // case; entries with any other action are skipped and never counted.
                    if (iwInfo.Action.ToUpperInvariant().Equals("CREATE") || iwInfo.Action.ToUpperInvariant().Equals("EXTRACT"))
                    {
                        // An entry passes when it has no ValidUntilVersion, when update-anyway is
                        // set, or when the installed version is not above its limit. Example: an
                        // installed version converting to 5 with a limit converting to 4 skips the
                        // entry, while a limit converting to 5 or more keeps it. A limit made only
                        // of spaces counts as empty because of Trim.
                        if (iwInfo.ValidUntilVersion.Trim().Equals("") || sUpdateAnyway ||
                            (!iwInfo.ValidUntilVersion.Trim().Equals("") &&
                            (sCurrentVersion <= JSGItems.GetVersionNumber(iwInfo.ValidUntilVersion.Trim(), 2)))
                           )
                        {
                            // Only the six file entry types are handled; an entry of any other
                            // type is ignored here and not counted, even when it passes the
                            // filters above.
                            if (iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFile) ||
                                iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemCompressedFile) ||
                                iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFileOptional) ||
                                iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile) ||
                                iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserCompressedFile) ||
                                iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional)
                               )
                            {
                                sMessage = "File '" + iwInfo.SourceName + "' (";
                                if (iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFile))
                                {
                                    sMessage = sMessage + "System), staging(";
                                }
                                else if (iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemCompressedFile))
                                {
                                    sMessage = sMessage + "System-zip), staging(";
                                }
                                else if (iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFileOptional))
                                {
                                    sMessage = sMessage + "System-opt), staging(";
                                }
                                else if (iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile))
                                {
                                    sMessage = sMessage + "User), staging(";
                                }
                                else if (iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserCompressedFile))
                                {
                                    sMessage = sMessage + "User-zip), staging(";
                                }
                                else if (iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional))
                                {
                                    sMessage = sMessage + "User-opt), staging(";
                                }
                                // Each entry that reaches this point is counted in the all-files
                                // totals whatever its later outcome, which makes them the baseline
                                // the summary subtracts from.
                                _PCountOfAllFiles += 1;
                                _PSizeOfAllFiles += iwInfo.Filesize;
                                // Per-entry results are reset before the lookups so values left
                                // from an earlier verification cannot make a file look staged or
                                // present. InstallInUpdatesFolder starts true and is cleared only
                                // when the updates folder already holds an identical copy.
                                iwInfo.StagingDestDir = "";
                                iwInfo.StagingDestFileDatetime = DateTime.MinValue;
                                iwInfo.StagingSourceDir = "";
                                iwInfo.StagingSourceDirFileDatetime = DateTime.MinValue;
                                iwInfo.InstallInUpdatesFolder = true;
                                iwInfo.DestinationExists = false;

                                try
                                {
                                    iwInfo.StagingExits = false;
                                    iwInfo.InstallInUpdatesFolder = true;


                                    // Lookup order is the updates folder under the application
                                    // root, then sStagingSourcePath, then the DVD setup path. Each
                                    // later lookup runs only while no identical copy has been
                                    // found, so the first match decides StagingSourceDir.
                                    if (Directory.Exists(Path.Combine(sApplicationRootDir, JSGItems.CAppUpdatesDirName)))
                                    {
                                        try
                                        {
                                            // First check in already downloaded updates directory
                                            FileInfo fInfo = null;
                                            try
                                            {
                                                // Building a FileInfo throws for a malformed path;
                                                // the empty catch leaves fInfo null and the entry is
                                                // treated as not present in this place.
                                                fInfo = new FileInfo(JSGItems.CombinePath(sApplicationRootDir, JSGItems.CAppUpdatesDirName, iwInfo.SourceName));
                                            }
                                            catch
                                            {
                                            }
                                            // An existing but non-identical file is never used as
                                            // a source; it only produces a warning when PAtSelneto
                                            // is set, and the search goes on to the next place.
                                            if (fInfo != null && fInfo.Exists && IsFileIdentical(fInfo, iwInfo, 5))
                                            {
                                                // File already exists in updates, will only be copied to application dir
                                                sMessage = sMessage + "yes[updates]), destination(";
                                                // This branch alone clears InstallInUpdatesFolder,
                                                // since the copy already sits in the updates folder;
                                                // the match is counted under the updates-directory
                                                // totals, not the staging totals.
                                                iwInfo.InstallInUpdatesFolder = false;
                                                iwInfo.StagingExits = true;
                                                iwInfo.StagingSourceDir = Path.Combine(sApplicationRootDir, JSGItems.CAppUpdatesDirName);
                                                iwInfo.StagingSourceDirFileDatetime = fInfo.LastWriteTimeUtc;
                                                _PCountOfFilesInUpdatesDirectory += 1;
                                                _PSizeOfFilesInUpdatesDirectory += iwInfo.Filesize;
                                            }
                                            else if (fInfo != null && fInfo.Exists)
                                            {
                                                sMessage = sMessage + "yes[updates-different]), destination(";
                                                if (JSGItems.PAtSelneto)
                                                {
                                                    _Log(JSGItems.ELogMsgType.Warning, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest",
                                                            "File '" + iwInfo.SourceName + "' exists in the application's updates directory but is different, Size : " + iwInfo.Filesize.ToString() + "/" + fInfo.Length.ToString() +
                                                            ", Timestamp : " + iwInfo.ExpectedFileDatetime.ToLongTimeString() + "/" + fInfo.LastWriteTimeUtc.ToLongTimeString());
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure while checking the updates folder is
                                            // logged and the search continues with the staging
                                            // path, because StagingExits is still false.
                                            _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(1)", ex.Message);
                                        }
                                    }

                                    // These totals are taken right after the updates-folder check,
                                    // before staging and DVD are searched, so an entry later found
                                    // in staging or on the DVD is still counted here.
                                    if (!iwInfo.StagingExits)
                                    {
                                        _PClient1CountOfFilesToBeTransfered += 1;
                                        _PClient1SizeOfFilesToBeTransfered += iwInfo.Filesize;
                                    }

                                    if (!iwInfo.StagingExits)
                                    {
                                        // Skipped when the staging path is empty or does not
                                        // exist; Directory.Exists returns false for an empty or
                                        // null string.
                                        if (Directory.Exists(sLocalStagingSourcePath))
                                        {
                                            try
                                            {
                                                // Check in already downloaded temporary staging directory
                                                FileInfo fInfo = null;
                                                try
                                                {
                                                    fInfo = new FileInfo(Path.Combine(sLocalStagingSourcePath, iwInfo.SourceName));
                                                }
                                                catch
                                                {
                                                }

                                                // A match here sets StagingExits but leaves
                                                // InstallInUpdatesFolder true, and is counted in the
                                                // staging totals.
                                                if (fInfo != null && fInfo.Exists && IsFileIdentical(fInfo, iwInfo, 5))
                                                {
                                                    sMessage = sMessage + "yes]), destination(";
                                                    iwInfo.StagingExits = true;
                                                    iwInfo.StagingSourceDir = sLocalStagingSourcePath;
                                                    iwInfo.StagingSourceDirFileDatetime = fInfo.LastWriteTimeUtc;
                                                    _PCountOfFilesInStagingDirectory += 1;
                                                    _PSizeOfFilesInStagingDirectory += iwInfo.Filesize;
                                                }
                                                else if (fInfo != null && fInfo.Exists)
                                                {
                                                    sMessage = sMessage + "yes[different]), destination(";
                                                    if (JSGItems.PAtSelneto)
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Warning, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest",
                                                                "File '" + iwInfo.SourceName + "' exists in the staging directory but is different, Size : " + iwInfo.Filesize.ToString() + "/" + fInfo.Length.ToString() +
                                                                ", Timestamp : " + iwInfo.ExpectedFileDatetime.ToLongTimeString() + "/" + fInfo.LastWriteTimeUtc.ToLongTimeString());
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // As with the updates folder, an error here is
                                                // logged and the DVD lookup still runs, since
                                                // StagingExits stays false.
                                                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(2)", ex.Message);
                                            }
                                        }

                                    }

                                    if (!iwInfo.StagingExits)
                                    {
                                        // The DVD setup directory is searched last; a match there
                                        // is added to the same staging totals as a match in the
                                        // staging path.
                                        if (Directory.Exists(_PDVDSetupRootPath))
                                        {
                                            try
                                            {
                                                // Check in DVD staging directory
                                                FileInfo fInfo = null;
                                                try
                                                {
                                                    fInfo = new FileInfo(Path.Combine(_PDVDSetupRootPath, iwInfo.SourceName));
                                                }
                                                catch
                                                {
                                                }

                                                if (fInfo != null && fInfo.Exists && IsFileIdentical(fInfo, iwInfo, 5))
                                                {
                                                    sMessage = sMessage + "yes[DVD]), destination(";
                                                    iwInfo.StagingExits = true;
                                                    iwInfo.StagingSourceDir = _PDVDSetupRootPath;
                                                    iwInfo.StagingSourceDirFileDatetime = fInfo.LastWriteTimeUtc;
                                                    _PCountOfFilesInStagingDirectory += 1;
                                                    _PSizeOfFilesInStagingDirectory += iwInfo.Filesize;
                                                }
                                                else if (fInfo != null && fInfo.Exists)
                                                {
                                                    sMessage = sMessage + "yes[DVD-different]), destination(";
                                                    if (JSGItems.PAtSelneto)
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Warning, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest",
                                                                "File '" + iwInfo.SourceName + "' exists in the DVD staging directory but is different, Size : " + iwInfo.Filesize.ToString() + "/" + fInfo.Length.ToString() +
                                                                ", Timestamp : " + iwInfo.ExpectedFileDatetime.ToLongTimeString() + "/" + fInfo.LastWriteTimeUtc.ToLongTimeString());
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(3)", ex.Message);
                                            }
                                        }
                                    }

                                    // No identical copy was found in any of the three places, so
                                    // the entry stays marked as needing download; the
                                    // not-available check after the try block relies on
                                    // StagingExits staying false.
                                    if (!iwInfo.StagingExits)
                                    {
                                        sMessage = sMessage + "no), destination(";
                                        iwInfo.InstallInUpdatesFolder = true;
                                    }


                                    // Check in Destination
                                    string sDestDir = iwInfo.DestinationDir.Replace("/", "\\");
                                    // Forward slashes become backslashes and the whole string is
                                    // lowercased so that placeholder matching ignores case; the
                                    // parts of the path that are not a placeholder stay lowercase
                                    // in the result.
                                    sDestDir = sDestDir.ToLowerInvariant();

                                    // Only the first matching rule applies: installation
                                    // placeholder, then data placeholder, then empty or '.'
                                    // meaning the application root, otherwise a path relative to
                                    // the application root. Example: 'Bin/Plugins' becomes
                                    // 'bin\plugins' and then the root joined with it. An absolute
                                    // DestinationDir comes back unchanged from Path.Combine, which
                                    // is why the repairs check containment separately.
                                    if (sDestDir.Contains(CPlaceholderInstallationDirectory.ToLowerInvariant()))
                                    {
                                        sDestDir = sDestDir.Replace(CPlaceholderInstallationDirectory.ToLowerInvariant(), sApplicationRootDir);
                                    }
                                    else if (sDestDir.Contains(CPlaceholderDataDirectory.ToLowerInvariant()))
                                    {
                                        sDestDir = sDestDir.Replace(CPlaceholderDataDirectory.ToLowerInvariant(), sApplicationDataRootDir);
                                    }
                                    else if (sDestDir.Equals("") || sDestDir.Equals("."))
                                    {
                                        sDestDir = sApplicationRootDir;
                                    }
                                    else
                                    {
                                        sDestDir = Path.Combine(sApplicationRootDir, sDestDir);
                                    }

                                    FileInfo fDestinationInfo = null;
                                    try
                                    {
                                        // As with the source lookups, a malformed destination path
                                        // leaves fDestinationInfo null, which sends the entry down
                                        // the not-present branch.
                                        fDestinationInfo = new FileInfo(Path.Combine(sDestDir, iwInfo.DestinationName));
                                    }
                                    catch
                                    {
                                    }

                                    // When the destination exists, identical files are counted as
                                    // present and differing user files are kept. Other differing
                                    // files are left alone when they are protected newer tools,
                                    // repaired from a staged copy, or queued for installation.
                                    if (fDestinationInfo != null && fDestinationInfo.Exists)
                                    {
                                        // An identical destination is recorded as present, and the
                                        // destination folder with its write time becomes the
                                        // entry's StagingSourceDir, so that location counts as a
                                        // usable source for this entry.
                                        if (IsFileIdentical(fDestinationInfo, iwInfo, 5))
                                        {
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "VerifyAgainstManifest", "File '" + iwInfo.DestinationName + "' already exists in the destination directory.");
                                            sMessage = sMessage + "yes)";
                                            _PCountOfFilesInDestination += 1;
                                            _PSizeOfFilesInDestination += iwInfo.Filesize;
                                            iwInfo.DestinationExists = true;
                                            iwInfo.DestinationFileDatetime = fDestinationInfo.LastWriteTimeUtc;
                                            iwInfo.StagingSourceDir = sDestDir;
                                            iwInfo.StagingSourceDirFileDatetime = fDestinationInfo.LastWriteTimeUtc;

                                            fDestinationInfo = null;
                                            try
                                            {
                                                fDestinationInfo = new FileInfo(JSGItems.CombinePath(sApplicationRootDir, JSGItems.CAppUpdatesDirName, iwInfo.SourceName));
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else
                                        {
                                            // If we are dealing with a user's file, copy-only-if-missing
                                            if (iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile) ||
                                                iwInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional)
                                               )
                                            {
                                                if (JSGItems.PAtSelneto)
                                                {
                                                    _Log(JSGItems.ELogMsgType.Warning, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest",
                                                            "File '" + iwInfo.DestinationName + "' (User) already exists in the destination directory (different), Size : " + iwInfo.Filesize.ToString()
                                                            + "/" + fDestinationInfo.Length.ToString() + ", Timestamp : " + iwInfo.ExpectedFileDatetime.ToLongTimeString() + "/" + fDestinationInfo.LastWriteTimeUtc.ToLongTimeString());
                                                }
                                                // The differing user file is counted as present and
                                                // is not added to the install totals, so this pass
                                                // never replaces it; only the message text depends
                                                // on where a staged copy was found.
                                                _PCountOfFilesInDestination += 1;
                                                _PSizeOfFilesInDestination += iwInfo.Filesize;
                                                iwInfo.DestinationExists = true;
                                                iwInfo.DestinationFileDatetime = fDestinationInfo.LastWriteTimeUtc;
                                                if (!iwInfo.StagingExits)
                                                {
                                                    sMessage = sMessage + "yes-different) download current file.";
                                                }
                                                else if (iwInfo.InstallInUpdatesFolder)
                                                {
                                                    sMessage = sMessage + "yes-different) will be copied to updates directory.";
                                                }
                                                else
                                                {
                                                    sMessage = sMessage + "yes-different).";
                                                }
                                            }
                                            else
                                            {
                                                // Here we have to deal with those files, where we have a newer version in the destination directory
                                                // We do not want to down-date important files
                                                if (fDestinationInfo != null && fDestinationInfo.Exists)
                                                {
                                                    // Only the three tool executables, compared by name
                                                    // without regard to case, are protected: when the
                                                    // destination's write time equals or follows the
                                                    // manifest's expected time, the file is kept.
                                                    // Example: expected 10:00 UTC with the destination
                                                    // written at 10:05 keeps it, while 09:55 falls
                                                    // through to repair or install. All other names fall
                                                    // through whatever their age.
                                                    if (fDestinationInfo.LastWriteTimeUtc.Ticks >= iwInfo.ExpectedFileDatetime.Ticks)
                                                    {
                                                        if (iwInfo.DestinationName.ToUpperInvariant().Equals(JSGItems.PJSGItems.PFileNameOfLoggerApplication.ToUpperInvariant()) ||
                                                            iwInfo.DestinationName.ToUpperInvariant().Equals(JSGItems.PJSGItems.PFileNameOfSetupApplication.ToUpperInvariant()) ||
                                                            iwInfo.DestinationName.ToUpperInvariant().Equals(JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication.ToUpperInvariant())
                                                           )
                                                        {
                                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + iwInfo.DestinationName + "' with newer version already exists in the destination directory.");
                                                            sMessage = sMessage + "yes)-newer version already in the destination directory.";
                                                            _PCountOfFilesInDestination += 1;
                                                            _PSizeOfFilesInDestination += iwInfo.Filesize;
                                                            iwInfo.InstallInUpdatesFolder = true;
                                                            iwInfo.DestinationExists = true;
                                                            iwInfo.DestinationFileDatetime = fDestinationInfo.LastWriteTimeUtc;
                                                            iwInfo.StagingSourceDir = sDestDir;
                                                            iwInfo.StagingSourceDirFileDatetime = fDestinationInfo.LastWriteTimeUtc;
                                                            // This continue skips the not-available check after
                                                            // the try block, which cannot matter here because
                                                            // DestinationExists has just been set.
                                                            continue;
                                                        }
                                                    }
                                                }

                                                // A repair happens only with an identical staged
                                                // copy and with repair requested. The source must
                                                // resolve inside its staging folder and the
                                                // destination inside the application or data root;
                                                // any failure leaves sRepairSucceeded false.
                                                bool sRepairSucceeded = false;
                                                if (iwInfo.StagingExits)
                                                {
                                                    if (sRepairIfPossible &&
                                                        IsPathInsideDirectory(Path.Combine(iwInfo.StagingSourceDir, iwInfo.SourceName), iwInfo.StagingSourceDir) &&
                                                        (IsPathInsideDirectory(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""), sApplicationRootDir) ||
                                                         IsPathInsideDirectory(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""), sApplicationDataRootDir)))
                                                    {
                                                        try
                                                        {
                                                            try
                                                            {
                                                                fDestinationInfo = null;
                                                                try
                                                                {
                                                                    // Assigning Archive replaces all other attributes,
                                                                    // which clears read-only or hidden flags before the
                                                                    // delete; failures of both steps are swallowed and
                                                                    // the copy is still attempted.
                                                                    fDestinationInfo = new FileInfo(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""));
                                                                    fDestinationInfo.Attributes = FileAttributes.Archive;
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                File.Delete(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            // Overwriting is allowed; if this copy throws, the
                                                            // catch below swallows it and the entry falls
                                                            // through to the install totals.
                                                            File.Copy(Path.Combine(iwInfo.StagingSourceDir, iwInfo.SourceName), JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""), true);

                                                            fDestinationInfo = null;
                                                            try
                                                            {
                                                                fDestinationInfo = new FileInfo(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            // Success is judged by the destination existing
                                                            // after the copy. Its times are then set to the
                                                            // manifest's expected time, so it carries that
                                                            // timestamp rather than the copy time; each UTC
                                                            // setter follows the local one with the same value,
                                                            // so the UTC assignment is the one left in effect.
                                                            if (fDestinationInfo != null && fDestinationInfo.Exists)
                                                            {
                                                                fDestinationInfo.Attributes = FileAttributes.Archive;
                                                                fDestinationInfo.CreationTime = iwInfo.ExpectedFileDatetime;
                                                                fDestinationInfo.CreationTimeUtc = iwInfo.ExpectedFileDatetime;
                                                                fDestinationInfo.LastAccessTime = iwInfo.ExpectedFileDatetime;
                                                                fDestinationInfo.LastAccessTimeUtc = iwInfo.ExpectedFileDatetime;
                                                                fDestinationInfo.LastWriteTime = iwInfo.ExpectedFileDatetime;
                                                                fDestinationInfo.LastWriteTimeUtc = iwInfo.ExpectedFileDatetime;
                                                                _PCountOfFilesInDestination += 1;
                                                                _PSizeOfFilesInDestination += iwInfo.Filesize;
                                                                iwInfo.DestinationExists = true;
                                                                iwInfo.DestinationFileDatetime = iwInfo.ExpectedFileDatetime;
                                                                sRepairSucceeded = true;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                                // When the repair did not run or failed, the entry
                                                // is queued for installation instead.
                                                if (sRepairSucceeded)
                                                {
                                                    sMessage = sMessage + "yes-repaired).";
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + iwInfo.DestinationName + "' has been repaired in the destination directory.");
                                                }
                                                else
                                                {
                                                    sMessage = sMessage + "yes-different).";
                                                    _PClient1CountOfFilesToBeInstalled += 1;
                                                    _PClient1SizeOfFilesToBeInstalled += iwInfo.Filesize;
                                                    // A failed repair may already have deleted the
                                                    // destination, and fDestinationInfo may be null, so
                                                    // length and time are read only while the file still
                                                    // exists; otherwise '-' is logged.
                                                    bool sDestStillExists = fDestinationInfo != null && File.Exists(fDestinationInfo.FullName);
                                                    _Log(JSGItems.ELogMsgType.Warning, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest",
                                                            "File '" + iwInfo.DestinationName + "' in Destination is different, Size : " + iwInfo.Filesize.ToString()
                                                            + "/" + (sDestStillExists ? fDestinationInfo.Length.ToString() : "-") + ", Timestamp : " + iwInfo.ExpectedFileDatetime.ToLongTimeString() + "/" + (sDestStillExists ? fDestinationInfo.LastWriteTimeUtc.ToLongTimeString() : "-"));
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // The destination is missing. A compressed entry with
                                        // EXTRACT goes to the install totals and is never repaired
                                        // here, whether or not a staged copy exists; only the log
                                        // text differs.
                                        if (iwInfo.Action.ToUpperInvariant().Equals("EXTRACT") &&
                                            (
                                             (iwInfo.Type == UpdateItemInfo.EUpdateEntryType.SystemCompressedFile) ||
                                             (iwInfo.Type == UpdateItemInfo.EUpdateEntryType.UserCompressedFile)
                                            )
                                           )
                                        {
                                            if (iwInfo.StagingExits)
                                            {
                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "VerifyAgainstManifest", "File '" + iwInfo.DestinationName + "' (compressed) exists in the staging directory");
                                            }
                                            else
                                            {
                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + iwInfo.DestinationName + "' (compressed) needs to be downloaded");
                                            }

                                            _PClient1CountOfFilesToBeInstalled += 1;
                                            _PClient1SizeOfFilesToBeInstalled += iwInfo.Filesize;
                                        }
                                        else
                                        {
                                            if (iwInfo.StagingExits)
                                            {
                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + iwInfo.DestinationName + "' does not exists in the destination directory but in the staging directory");
                                            }
                                            else
                                            {
                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + iwInfo.DestinationName + "' needs to be downloaded");
                                            }

                                            // Other missing files are restored from a staged copy
                                            // under the same containment checks as the repair
                                            // above, with the application root checked once more.
                                            if (iwInfo.StagingExits)
                                            {
                                                // Repair file only when we want to repair and there is an application directory to repair
                                                if (sRepairIfPossible && Directory.Exists(sApplicationRootDir) &&
                                                    IsPathInsideDirectory(Path.Combine(iwInfo.StagingSourceDir, iwInfo.SourceName), iwInfo.StagingSourceDir) &&
                                                    (IsPathInsideDirectory(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""), sApplicationRootDir) ||
                                                     IsPathInsideDirectory(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""), sApplicationDataRootDir)))
                                                {
                                                    try
                                                    {
                                                        try
                                                        {
                                                            fDestinationInfo = null;
                                                            try
                                                            {
                                                                fDestinationInfo = new FileInfo(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""));
                                                                // The same attribute reset as in the repair branch
                                                                // above, so a leftover read-only file does not block
                                                                // the delete.
                                                                fDestinationInfo.Attributes = FileAttributes.Archive;
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            // File.Delete does not throw for a file that is not
                                                            // there, so a missing destination goes straight on
                                                            // to the copy; a missing destination folder throws
                                                            // and is swallowed here.
                                                            File.Delete(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""));
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        // File.Copy does not create folders, so a missing
                                                        // destination folder makes this throw and the catch
                                                        // below counts the entry for installation.
                                                        File.Copy(Path.Combine(iwInfo.StagingSourceDir, iwInfo.SourceName), JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""), true);

                                                        fDestinationInfo = null;
                                                        try
                                                        {
                                                            fDestinationInfo = new FileInfo(JSGItems.CombinePath(sDestDir, iwInfo.DestinationName, ""));
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        // The copied file existing marks success, and it is
                                                        // stamped with the expected time as in the repair
                                                        // above; a copy that returned but left no file is
                                                        // still counted as to be installed.
                                                        if (fDestinationInfo != null && fDestinationInfo.Exists)
                                                        {
                                                            sMessage = sMessage + "yes-repaired).";
                                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + iwInfo.DestinationName + "' repaired from staging directory");
                                                            fDestinationInfo.Attributes = FileAttributes.Archive;
                                                            fDestinationInfo.CreationTime = iwInfo.ExpectedFileDatetime;
                                                            fDestinationInfo.CreationTimeUtc = iwInfo.ExpectedFileDatetime;
                                                            fDestinationInfo.LastAccessTime = iwInfo.ExpectedFileDatetime;
                                                            fDestinationInfo.LastAccessTimeUtc = iwInfo.ExpectedFileDatetime;
                                                            fDestinationInfo.LastWriteTime = iwInfo.ExpectedFileDatetime;
                                                            fDestinationInfo.LastWriteTimeUtc = iwInfo.ExpectedFileDatetime;
                                                            _PCountOfFilesInDestination += 1;
                                                            _PSizeOfFilesInDestination += iwInfo.Filesize;
                                                            iwInfo.DestinationExists = true;
                                                            iwInfo.DestinationFileDatetime = fDestinationInfo.LastWriteTimeUtc;
                                                        }
                                                        else
                                                        {
                                                            sMessage = sMessage + "no).";
                                                            _PClient1CountOfFilesToBeInstalled += 1;
                                                            _PClient1SizeOfFilesToBeInstalled += iwInfo.Filesize;
                                                        }
                                                        // This continue skips the shared fallthrough below
                                                        // so the entry is not counted for installation
                                                        // twice; the not-available check is skipped as well,
                                                        // which cannot matter because StagingExits is true
                                                        // on this path.
                                                        continue;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // When the copy throws, the error is logged and the
                                                        // item is counted as to be installed.
                                                        _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(5)", ex.Message);
                                                        sMessage = sMessage + "no).";
                                                        _PClient1CountOfFilesToBeInstalled += 1;
                                                        _PClient1SizeOfFilesToBeInstalled += iwInfo.Filesize;
                                                        continue;
                                                    }
                                                }
                                            }

                                            // Reached when there is no staged copy, repair is off,
                                            // or a containment check failed: the entry goes to the
                                            // install totals.
                                            sMessage = sMessage + "no).";
                                            _PClient1CountOfFilesToBeInstalled += 1;
                                            _PClient1SizeOfFilesToBeInstalled += iwInfo.Filesize;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception inside one entry is logged and the loop moves
                                    // to the next entry; totals already added for this entry stay
                                    // as they are.
                                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(4)", ex.Message);
                                }

                                // An entry with neither an identical staged copy nor a destination
                                // counted as present adds to the not-available totals. Example: an
                                // entry missing from the destination and from all three lookup
                                // places adds its Filesize here.
                                if (!iwInfo.StagingExits && !iwInfo.DestinationExists)
                                {
                                    PCountOfFilesNotAvailable += 1;
                                    PSizeOfFilesNotAvailable += iwInfo.Filesize;
                                }
                            }
                        }
                    }

                }

                // Summary of the pass for the log; the figures are the totals left by the loop.
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of all files                        : " + _PCountOfAllFiles.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of all files                          : " + _PSizeOfAllFiles.ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files already in destination     : " + _PCountOfFilesInDestination.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files already in destination       : " + _PSizeOfFilesInDestination.ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files to be installed            : " + _PClient1CountOfFilesToBeInstalled.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files to be installed              : " + _PClient1SizeOfFilesToBeInstalled.ToString().PadLeft(15, ' ') + " Bytes");
                // Files not in destination means all files minus files counted as present.
                // Example: 120 entries with 100 present gives 20, and the size line subtracts the
                // same way. Differing user files and protected newer tools count as present, so
                // they are not in this figure.
                _Log(JSGItems.ELogMsgType.Warning, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files not in destination         : " + (_PCountOfAllFiles - _PCountOfFilesInDestination).ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Warning, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files not in destination           : " + (_PSizeOfAllFiles - _PSizeOfFilesInDestination).ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files in updates directory       : " + _PCountOfFilesInUpdatesDirectory.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files in updates directory         : " + _PSizeOfFilesInUpdatesDirectory.ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files in staging directory       : " + _PCountOfFilesInStagingDirectory.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files in staging directory         : " + _PSizeOfFilesInStagingDirectory.ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files that need to be transfered : " + _PClient1CountOfFilesToBeTransfered.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files that need to be transfered   : " + _PClient1SizeOfFilesToBeTransfered.ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files unavailable                : " + _PCountOfFilesNotAvailable.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files unavailable                  : " + _PSizeOfFilesNotAvailable.ToString().PadLeft(15, ' ') + " Bytes");

                // Reached only when the loop has finished; this is the one place the result
                // becomes true.
                _ManifestVerified = true;
            }
            catch (Exception ex)
            {
                // An exception outside the per-entry handling resets the totals so callers do not
                // read a half-counted pass; _ManifestVerified stays false.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, sMsg, "(3)" + ex.Message);
                _PCountOfAllFiles = 0;
                _PSizeOfAllFiles = 0;
                _PCountOfFilesInDestination = 0;
                _PSizeOfFilesInDestination = 0;
                _PCountOfFilesInUpdatesDirectory = 0;
                _PSizeOfFilesInUpdatesDirectory = 0;
                _PCountOfFilesInStagingDirectory = 0;
                _PSizeOfFilesInStagingDirectory = 0;
                _Client1SourcePath = "";
                _Client1DestionationFilePath = "";
                _Client1UserToken = "";
                _PClient1CountOfFilesToBeTransfered = 0;
                _PClient1SizeOfFilesToBeTransfered = 0;
                _PClient1CountOfFilesAlreadyTransfered = 0;
                _PClient1SizeOfFilesAlreadyTransfered = 0;
                _PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile = 0;
                _PClient1CountOfFilesToBeInstalled = 0;
                _PClient1SizeOfFilesToBeInstalled = 0;
                _PClient1CurrentlyInFileOperation = false;
            }

            // Runs on every path past the early returns, including after the outer catch, and
            // reports the result with the version of the manifest path that was used.
            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Verify against Manifest                    : " + _ManifestVerified.ToString() + " (" + DetermineCurrentVersion(sFilePathToManifestLocal) + ")");
            return _ManifestVerified;
        }

        /// <summary>
        /// Checks whether sPath resolves to a location strictly inside sBaseDir. Both are made
        /// absolute with Path.GetFullPath, which folds '..' segments, and a separator is appended
        /// to the base so a sibling folder sharing a prefix does not match. Example: base 'C:\App'
        /// with path 'C:\AppData\x' compares against 'C:\App\' and gives false; 'C:\App\..\Win\x'
        /// resolves outside and gives false as well.
        /// </summary>
        private static bool IsPathInsideDirectory(string sPath, string sBaseDir)
        {
            try
            {
                // Null or empty input gives false, so a blank staging or root directory never
                // allows a copy.
                if (string.IsNullOrEmpty(sPath) || string.IsNullOrEmpty(sBaseDir))
                {
                    return false;
                }
                // Trailing separators are trimmed before one is added, so 'C:\App\' and 'C:\App'
                // give the same base. The base folder itself is not counted as inside: 'C:\App' as
                // sPath lacks the trailing separator and gives false.
                string sFullBase = Path.GetFullPath(sBaseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string sFullPath = Path.GetFullPath(sPath);
                // Case is ignored in the comparison, matching how Windows resolves paths, so a
                // lowercased tail from the destination rules still matches its base.
                return sFullPath.StartsWith(sFullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                // GetFullPath throws for malformed paths; such input counts as outside, which
                // blocks the copy.
                return false;
            }
        }
    }
}
