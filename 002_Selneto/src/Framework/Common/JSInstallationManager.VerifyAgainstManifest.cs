/*
 * Checks each CREATE or EXTRACT entry of an update manifest against the files on disk and fills
 * counters for what is present, what must be transferred and what must be installed. It first
 * resets the counters and resolves the manifest path and the root directories, either from the
 * parameters or from global defaults. It then reads the manifest and returns false early if any of
 * these steps fails. For each entry still valid for the installed version, it looks for an
 * identical source copy in the installation's updates folder, then in the staging directory, then
 * in the DVD setup root, and records the first match on the item. It then compares the destination
 * file, optionally repairs it by copying from the source it found, and adds the item to the
 * counters. The result is also stored in _ManifestVerified and is true only when the whole loop
 * completes without an exception escaping it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Selneto.Framework.Common;

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {

        /* 1-P3: verify against manifest */
        public bool VerifyAgainstManifest(string sFilePathToManifest, string sApplicationRootPath, string sApplicationDataRootPath, string sStagingSourcePath, bool sRepairIfPossible, EOptionalUpdatesDownloadStatus sOptionalUpdatesDownloadStatus)
        {
            string logTitle = "VerifyAgainstManifest";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, logTitle, "");
            // _ManifestVerified is cleared first, so every exit before the end of the loop reports
            // false, including the early returns and the outer catch.
            _ManifestVerified = false;

            string sManifestFileName = sFilePathToManifest, sInstallationDir, sDataDir, sStagingDir, mDVDStagingDir;
            FileInfo fi;
            bool skipExpiryCheck, doInstall;
            ulong curVerNum;

            try
            {
                #region parameter checking
                /* parameter checking */
                PErrorMessage.Clear();

                /* clear verification result values */
                _PCountOfAllFiles = 0;
                // Resetting happens before the manifest and directory checks, so an early false
                // return leaves these counters at zero rather than holding values from an earlier
                // run.
                _PSizeOfAllFiles = 0;
                _PCountOfFilesInDestination = 0;
                _PSizeOfFilesInDestination = 0;
                _PCountOfFilesInUpdatesDirectory = 0;
                _PSizeOfFilesInUpdatesDirectory = 0;
                _PCountOfFilesInStagingDirectory = 0;
                _PSizeOfFilesInStagingDirectory = 0;
                _PCountOfFilesNotAvailable = 0;
                _PSizeOfFilesNotAvailable = 0;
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

                // When PJSUpdateAnyway is set, every entry passes the ValidUntilVersion test
                // below, whatever its expiry version.
                skipExpiryCheck = JSGItems.PJSGItems.PJSUpdateAnyway;
                // The installed version is formatted with two components and parsed back with the
                // same count of two. That puts it on the same scale as the ValidUntilVersion
                // numbers compared below, which also go through GetVersionNumber with 2.
                curVerNum = JSGItems.GetVersionNumber(JSGItems.VersionToString(PCurrentlyInstalledVersion, 2), 2);

                if (sManifestFileName.Equals(""))
                {
                    // An empty manifest argument falls back to the manifest file name inside the
                    // application config directory; any other value is used as given.
                    sManifestFileName = JSGItems.CombinePath(JSGItems.PJSGItems.PAppConfigDirPath, "", JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);
                }

                // Each failure below adds one message to PErrorMessage and returns false at once.
                // That leaves _ManifestVerified false and skips the result line logged at the end
                // of the method.
                if (!File.Exists(sManifestFileName))
                {
                    PErrorMessage.Add("Manifest file could not be found in given location");
                    return false;
                }

                /* read manifest first */
                if (!ReadManifestFile(sManifestFileName))
                {
                    PErrorMessage.Add("Manifest file could not be read");
                    return false;
                }

                /* determine installation directory for the application */
                /* this should be done when verifying the manifest and actually when copying the files - standardized */
                sInstallationDir = sApplicationRootPath;
                // An empty application root or data root argument falls back to the global
                // directory. The resolved directory must exist, or the method stops with an error.
                if (sInstallationDir.Equals(""))
                {
                    sInstallationDir = JSGItems.PJSGItems.PAppDirPath;
                }

                if (!Directory.Exists(sInstallationDir))
                {
                    PErrorMessage.Add("Application root directory does not exist");
                    return false;
                }

                sDataDir = sApplicationDataRootPath;
                if (sDataDir.Equals(""))
                {
                    sDataDir = JSGItems.PJSGItems.PAppDataDirectory;
                }
                if (!Directory.Exists(sDataDir))
                {
                    PErrorMessage.Add("Application data root directory does not exist");
                    return false;
                }
                // The staging path is not checked here. Each per-file lookup calls
                // Directory.Exists on it, and an empty path makes that test false, so a missing
                // staging directory only removes it as a source.
                sStagingDir = sStagingSourcePath;
                // mDVDStagingDir is only written to the log below, where an empty value shows that
                // the DVD root is absent; the per-file DVD lookup tests _PDVDSetupRootPath itself.
                mDVDStagingDir = PDVDSetupRootPath;
                if (!Directory.Exists(PDVDSetupRootPath))
                {
                    mDVDStagingDir = "";
                }
                #endregion
                #region root information logging
                // The logged installed version is read from the manifest built from the config
                // directory and the manifest file name, which can differ from sManifestFileName
                // when a manifest path was passed in.
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Currently Installed Version                : " + DetermineCurrentVersion(JSGItems.CombinePath(JSGItems.PJSGItems.PAppConfigDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, "")));
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Installation Directory                     : " + sInstallationDir);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "FilePath to Manifest                       : " + sManifestFileName);

                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Data Directory                             : " + sDataDir);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Staging SourcePath                         : " + sStagingDir);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "DVD-Setup RootPath                         : " + mDVDStagingDir);
                #endregion

                #region verify files
                string mLog = "";
                // for each file : try to find a copy of this file first in the installation directory, then in the local staging directory
                foreach (UpdateItemInfo fileToVerify in PUpdateItemInfos)
                {
                    // Only entries whose Action is CREATE or EXTRACT, in any letter case, are
                    // examined; all other entries are skipped and appear in none of the counters.
                    if (fileToVerify.Action.ToUpperInvariant().Equals("CREATE") || fileToVerify.Action.ToUpperInvariant().Equals("EXTRACT"))
                    {
                        // An entry is kept when it has no ValidUntilVersion, when the expiry check
                        // is skipped, or when the installed version number is at most its
                        // ValidUntilVersion number. The test is less-than-or-equal, so an entry
                        // whose number equals the installed one is still kept.
                        if ((fileToVerify.ValidUntilVersion.Trim().Equals("")) || (skipExpiryCheck) ||
                            ((!fileToVerify.ValidUntilVersion.Trim().Equals("")) && (curVerNum <= JSGItems.GetVersionNumber(fileToVerify.ValidUntilVersion.Trim(), 2))))
                        {
                            // Only the six system and user file types (plain, compressed or
                            // optional) are verified; an entry of any other type is passed over
                            // without being counted.
                            if ((fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFile)) ||
                                (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemCompressedFile)) ||
                                (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFileOptional)) ||
                                (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile)) ||
                                (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserCompressedFile)) ||
                                (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional)))
                            {
                                // mLog builds a one-line summary for each entry and is restarted
                                // here, for example File 'a.dll' (System), staging(yes[updates]),
                                // destination(yes).
                                mLog = "File '" +
                                       fileToVerify.SourceName + "' (";
                                if (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFile))
                                {
                                    mLog += "System), staging(";
                                }
                                else if (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemCompressedFile))
                                {
                                    mLog += "System-zip), staging(";
                                }
                                else if (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFileOptional))
                                {
                                    mLog += "System-opt), staging(";
                                }
                                else if (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile))
                                {
                                    mLog += "User), staging(";
                                }
                                else if (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserCompressedFile))
                                {
                                    mLog += "User-zip), staging(";
                                }
                                else if (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional))
                                {
                                    mLog += "User-opt), staging(";
                                }
                                // Each file counted here is also counted under exactly one of: in
                                // destination, to be installed, or neither (for instance after an
                                // exception in the per-file checks).
                                _PCountOfAllFiles += 1;
                                _PSizeOfAllFiles += fileToVerify.Filesize;
                                // Staging and destination state on the item is reset before the
                                // lookups, so every entry starts with no source and no destination
                                // recorded.
                                fileToVerify.StagingDestDir = "";
                                fileToVerify.StagingDestFileDatetime = DateTime.MinValue;
                                fileToVerify.StagingSourceDir = "";
                                fileToVerify.StagingSourceDirFileDatetime = DateTime.MinValue;
                                fileToVerify.InstallInUpdatesFolder = true;
                                fileToVerify.DestinationExists = false;

                                try
                                {
                                    // The three source lookups run in a fixed order: updates
                                    // folder, staging directory, DVD root. Each later lookup runs
                                    // only while StagingExits is still false, so the first
                                    // identical copy found becomes the source.
                                    fileToVerify.StagingExits = false;
                                    fileToVerify.InstallInUpdatesFolder = true;

                                    #region first check whether an equivalent file already exists in the update-folder of the installation
                                    // The updates folder is looked for directly under the resolved
                                    // installation directory, and the copy is searched by
                                    // SourceName.
                                    if (Directory.Exists(Path.Combine(sInstallationDir, JSGItems.CAppUpdatesDirName)))
                                    {
                                        try
                                        {
                                            fi = null;
                                            // Creating a FileInfo can throw for a name with
                                            // invalid path characters. The empty catch leaves fi
                                            // null, which makes both conditions below false, so
                                            // the file counts as not found here.
                                            try { fi = new FileInfo(JSGItems.CombinePath(sInstallationDir, JSGItems.CAppUpdatesDirName, fileToVerify.SourceName)); }
                                            catch
                                            { }

                                            // IsFileIdentical is called with the same third
                                            // argument, 5, at every comparison in this method.
                                            if ((fi != null) && (fi.Exists) && IsFileIdentical(fi, fileToVerify, 5))
                                            {
                                                mLog += "yes[updates]), destination(";
                                                // This is the only place InstallInUpdatesFolder is
                                                // set to false, because the identical copy already
                                                // sits in the updates folder; every other path in
                                                // the loop leaves it or sets it to true.
                                                fileToVerify.InstallInUpdatesFolder = false;
                                                fileToVerify.StagingExits = true;
                                                // StagingSourceDir is the folder that the repair
                                                // steps below copy SourceName from, so it must be
                                                // set together with StagingExits.
                                                fileToVerify.StagingSourceDir = Path.Combine(sInstallationDir, JSGItems.CAppUpdatesDirName);
                                                fileToVerify.StagingSourceDirFileDatetime = fi.LastWriteTimeUtc;
                                                _PCountOfFilesInUpdatesDirectory += 1;
                                                _PSizeOfFilesInUpdatesDirectory += fileToVerify.Filesize;
                                            }
                                            else if ((fi != null) && (fi.Exists))
                                            {
                                                // A differing copy is reported but not taken as a
                                                // source, so the lookup goes on to the staging
                                                // directory.
                                                mLog += "yes[updates-different]), destination(";
                                                // Detailed mismatch logging (expected vs. actual
                                                // size and time) is written only when
                                                // JSGItems.PAtSelneto is set.
                                                if (JSGItems.PAtSelneto)
                                                {
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.SourceName + "' exists in the application's updates directory but is different, Size : " + fileToVerify.Filesize.ToString() + "/" + fi.Length.ToString() + ", Timestamp : " + fileToVerify.ExpectedFileDatetime.ToLongTimeString() + "/" + fi.LastWriteTimeUtc.ToLongTimeString());
                                                }
                                            }
                                        }
                                        catch (Exception E)
                                        {
                                            // An error here is logged with tag (1) and does not
                                            // stop the lookup; the staging and DVD checks still
                                            // run.
                                            _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(1)", E.Message);
                                        }
                                    }
                                    #endregion
                                    #region then check whether exists - if required - in staging directory as well

                                    // This transfer count is taken right after the updates-folder
                                    // check, before the staging and DVD lookups, so it also
                                    // includes files found in either of those places afterwards.
                                    // Example: a file missing from updates but present in staging
                                    // is counted both as to be transferred and as in the staging
                                    // directory.
                                    if (!fileToVerify.StagingExits)
                                    {
                                        _PClient1CountOfFilesToBeTransfered += 1;
                                        _PClient1SizeOfFilesToBeTransfered += fileToVerify.Filesize;
                                    }
                                    if ((!fileToVerify.StagingExits) && Directory.Exists(sStagingDir))
                                    {
                                        try
                                        {
                                            fi = null;
                                            try { fi = new FileInfo(Path.Combine(sStagingDir, fileToVerify.SourceName)); }
                                            catch { }
                                            if ((fi != null) && (fi.Exists) && IsFileIdentical(fi, fileToVerify, 5))
                                            {
                                                mLog += "yes]), destination(";
                                                fileToVerify.StagingExits = true;
                                                fileToVerify.StagingSourceDir = sStagingDir;
                                                fileToVerify.StagingSourceDirFileDatetime = fi.LastWriteTimeUtc;
                                                // The DVD lookup below adds its matches to these
                                                // same two counters, so the staging totals cover
                                                // both the staging directory and the DVD root.
                                                _PCountOfFilesInStagingDirectory += 1;
                                                _PSizeOfFilesInStagingDirectory += fileToVerify.Filesize;
                                            }
                                            else if ((fi != null) && (fi.Exists))
                                            {
                                                mLog += "yes[different]), destination(";
                                                if (JSGItems.PAtSelneto)
                                                {
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.SourceName + "' exists in the staging directory but is different, Size : " + fileToVerify.Filesize.ToString() + "/" + fi.Length.ToString() + ", Timestamp : " + fileToVerify.ExpectedFileDatetime.ToLongTimeString() + "/" + fi.LastWriteTimeUtc.ToLongTimeString());
                                                }
                                            }
                                        }
                                        catch (Exception E)
                                        {
                                            _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(2)", E.Message);
                                        }
                                    }
                                    // The DVD root is searched last and only for files still
                                    // without a source; a match records _PDVDSetupRootPath as
                                    // StagingSourceDir.
                                    if ((!fileToVerify.StagingExits) && (Directory.Exists(_PDVDSetupRootPath)))
                                    {
                                        try
                                        {
                                            fi = null;
                                            try { fi = new FileInfo(Path.Combine(_PDVDSetupRootPath, fileToVerify.SourceName)); }
                                            catch { }
                                            if ((fi != null) && (fi.Exists) && IsFileIdentical(fi, fileToVerify, 5))
                                            {
                                                mLog += "yes[DVD]), destination(";
                                                fileToVerify.StagingExits = true;
                                                fileToVerify.StagingSourceDir = _PDVDSetupRootPath;
                                                fileToVerify.StagingSourceDirFileDatetime = fi.LastWriteTimeUtc;
                                                _PCountOfFilesInStagingDirectory += 1;
                                                _PSizeOfFilesInStagingDirectory += fileToVerify.Filesize;
                                            }
                                            else if ((fi != null) && (fi.Exists))
                                            {
                                                mLog += "yes[DVD-different]), destination(";
                                                if (JSGItems.PAtSelneto)
                                                {
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.SourceName + "' exists in the DVD staging directory but is different, Size : " + fileToVerify.Filesize.ToString() + "/" + fi.Length.ToString() + ", Timestamp : " + fileToVerify.ExpectedFileDatetime.ToLongTimeString() + "/" + fi.LastWriteTimeUtc.ToLongTimeString());
                                                }
                                            }
                                        }
                                        catch (Exception E)
                                        {
                                            // Errors are tagged (1), (2) and (3) by lookup, so the
                                            // log shows which source failed.
                                            _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(3)", E.Message);
                                        }
                                    }
                                    #endregion
                                    #region finally check whether exists in actual destination directory

                                    // With no identical copy in any of the three places, the entry
                                    // has no local source. InstallInUpdatesFolder is forced back
                                    // to true, and any repair below is skipped because repair
                                    // needs StagingExits.
                                    if (!fileToVerify.StagingExits)
                                    {
                                        mLog += "no), destination(";
                                        fileToVerify.InstallInUpdatesFolder = true;
                                    }

                                    // The destination folder is normalised to backslashes and
                                    // lower case, so the placeholder tests match in any case and
                                    // with either slash. A plain relative folder such as 'Sub/Dir'
                                    // becomes 'sub\dir' and is then combined with the installation
                                    // directory.
                                    string mTempDestinationDir = fileToVerify.DestinationDir.Replace("/", "\\").ToLowerInvariant();
                                    // The installation placeholder is tested first, so if a value
                                    // holds both placeholders, only the installation one is
                                    // replaced. The replacement inserts the resolved directory in
                                    // its own case, while the rest of the path stays lower case.
                                    if (mTempDestinationDir.Contains(CPlaceholderInstallationDirectory.ToLowerInvariant()))
                                    {
                                        mTempDestinationDir = mTempDestinationDir.Replace(CPlaceholderInstallationDirectory.ToLowerInvariant(), sInstallationDir);
                                    }
                                    else if (mTempDestinationDir.Contains(CPlaceholderDataDirectory.ToLowerInvariant()))
                                    {
                                        mTempDestinationDir = mTempDestinationDir.Replace(CPlaceholderDataDirectory.ToLowerInvariant(), sDataDir);
                                    }
                                    else if ((mTempDestinationDir.Equals("")) || (mTempDestinationDir.Equals(".")))
                                    {
                                        // An empty folder or '.' means the installation directory
                                        // itself.
                                        mTempDestinationDir = sInstallationDir;
                                    }
                                    else
                                    {
                                        // Path.Combine returns its second argument unchanged when
                                        // that argument is rooted. An absolute destination folder
                                        // such as 'c:\data' is therefore used as it is rather than
                                        // placed under the installation directory.
                                        mTempDestinationDir = Path.Combine(sInstallationDir, mTempDestinationDir);
                                    }

                                    fi = null;
                                    // The destination is looked up by DestinationName, which may
                                    // differ from the SourceName used by the source lookups above.
                                    try { fi = new FileInfo(Path.Combine(mTempDestinationDir, fileToVerify.DestinationName)); }
                                    catch
                                    { }
                                    if ((fi != null) && (fi.Exists))
                                    {
                                        // An identical destination counts as already in place
                                        // whether or not a source was found.
                                        if (IsFileIdentical(fi, fileToVerify, 5))
                                        {
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' already exists in the destination directory.");
                                            mLog += "yes)";
                                            _PCountOfFilesInDestination += 1;
                                            _PSizeOfFilesInDestination += fileToVerify.Filesize;
                                            fileToVerify.DestinationExists = true;
                                            fileToVerify.DestinationFileDatetime = fi.LastWriteTimeUtc;

                                            // StagingSourceDir is pointed at the destination
                                            // directory, replacing any source found earlier, while
                                            // StagingExits keeps the value from the lookups.
                                            fileToVerify.StagingSourceDir = mTempDestinationDir;
                                            fileToVerify.StagingSourceDirFileDatetime = fi.LastWriteTimeUtc;

                                            fi = null;
                                            try { fi = new FileInfo(JSGItems.CombinePath(sInstallationDir, JSGItems.CAppUpdatesDirName, fileToVerify.SourceName)); }
                                            catch { }
                                        }
                                        else
                                        {
                                            // not sure whether this is a proper use-case
                                            if ((fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile)) || (fileToVerify.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional)))
                                            {
                                                if (JSGItems.PAtSelneto)
                                                {
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' (User) already exists in the destination directory (different), Size : " + fileToVerify.Filesize.ToString() + "/" + fi.Length.ToString() + ", Timestamp : " + fileToVerify.ExpectedFileDatetime.ToLongTimeString() + "/" + fi.LastWriteTimeUtc.ToLongTimeString());
                                                }

                                                // A differing user file is still counted as in
                                                // destination and DestinationExists is set. The file
                                                // on disk is not replaced or repaired by this
                                                // method, and it is not counted as to be installed.
                                                _PCountOfFilesInDestination += 1;
                                                _PSizeOfFilesInDestination += fileToVerify.Filesize;
                                                fileToVerify.DestinationExists = true;
                                                fileToVerify.DestinationFileDatetime = fi.LastWriteTimeUtc;

                                                // The message reflects only the source state: no
                                                // source found, a source found outside the updates
                                                // folder, or the identical copy already in the
                                                // updates folder.
                                                if (!fileToVerify.StagingExits)
                                                {
                                                    mLog += "yes-different) download current file.";
                                                }
                                                else if (fileToVerify.InstallInUpdatesFolder)
                                                {
                                                    mLog += "yes-different) will be copied to updates directory.";
                                                }
                                                else
                                                {
                                                    mLog += "yes-different).";
                                                }
                                            }
                                            else
                                            {
                                                if (fi != null && fi.Exists)
                                                {
                                                    // For a differing non-user file, a destination
                                                    // written at or after the expected time is kept as a
                                                    // newer version when its name matches the logger,
                                                    // setup or installation manager application,
                                                    // ignoring case. Example: expected 10:00, file on
                                                    // disk at 10:05 UTC and named like the setup
                                                    // application, so it is counted as in destination
                                                    // and left alone.
                                                    if (fi.LastWriteTimeUtc.Ticks >= fileToVerify.ExpectedFileDatetime.Ticks)
                                                    {
                                                        if (fileToVerify.DestinationName.ToUpperInvariant().Equals(JSGItems.PJSGItems.PFileNameOfLoggerApplication.ToUpperInvariant()) || fileToVerify.DestinationName.ToUpperInvariant().Equals(JSGItems.PJSGItems.PFileNameOfSetupApplication.ToUpperInvariant()) || fileToVerify.DestinationName.ToUpperInvariant().Equals(JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication.ToUpperInvariant()))
                                                        {
                                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' with newer version already exists in the destination directory.");
                                                            mLog += "yes)-newer version already in the destination directory.";
                                                            _PCountOfFilesInDestination += 1;
                                                            _PSizeOfFilesInDestination += fileToVerify.Filesize;
                                                            fileToVerify.InstallInUpdatesFolder = true;
                                                            fileToVerify.DestinationExists = true;
                                                            fileToVerify.DestinationFileDatetime = fi.LastWriteTimeUtc;

                                                            fileToVerify.StagingSourceDir = mTempDestinationDir;
                                                            fileToVerify.StagingSourceDirFileDatetime = fi.LastWriteTimeUtc;
                                                            // continue skips the repair code and the
                                                            // not-available check at the end of the loop body;
                                                            // DestinationExists is already true, so that check
                                                            // would not count the file anyway.
                                                            continue;
                                                        }
                                                    }
                                                }

                                                // doInstall becomes true only when the repair copy
                                                // succeeds and the copied file can be seen; any
                                                // other outcome leaves the file counted as to be
                                                // installed below.
                                                doInstall = false;
                                                if (fileToVerify.StagingExits)
                                                {
                                                    // Repair needs both a found source and the caller's
                                                    // sRepairIfPossible; without either, the differing
                                                    // destination file is left unchanged.
                                                    if (sRepairIfPossible)
                                                    {
                                                        // why do we set the wrong attributes ? - setting the attributes allows to delete the file
                                                        try
                                                        {
                                                            try
                                                            {
                                                                // has to be the 'Archive-Attribute' otherwise it can't be deleted
                                                                try
                                                                {
                                                                    fi = null;
                                                                    try { fi = new FileInfo(JSGItems.CombinePath(mTempDestinationDir, fileToVerify.DestinationName, "")); }
                                                                    catch
                                                                    { }
                                                                    // Setting Attributes to Archive replaces every other
                                                                    // attribute, including ReadOnly, which would make
                                                                    // File.Delete refuse the file. If fi stayed null,
                                                                    // the assignment throws and the empty catch swallows
                                                                    // the error.
                                                                    fi.Attributes = FileAttributes.Archive;
                                                                }
                                                                catch
                                                                { }
                                                                // A failed delete is swallowed; File.Copy below
                                                                // overwrites the file anyway because its overwrite
                                                                // flag is true.
                                                                File.Delete(JSGItems.CombinePath(mTempDestinationDir, fileToVerify.DestinationName, ""));
                                                            }
                                                            catch
                                                            { }
                                                            // The copy reads SourceName from the source folder
                                                            // chosen by the lookups and writes it under
                                                            // DestinationName. If it throws, the enclosing empty
                                                            // catch ends the repair without a log entry and
                                                            // doInstall stays false.
                                                            File.Copy(Path.Combine(fileToVerify.StagingSourceDir, fileToVerify.SourceName), JSGItems.CombinePath(mTempDestinationDir, fileToVerify.DestinationName, ""), true);
                                                            // Repair the File Attributes etc
                                                            fi = null;
                                                            try { fi = new FileInfo(JSGItems.CombinePath(mTempDestinationDir, fileToVerify.DestinationName, "")); }
                                                            catch { }
                                                            if ((fi != null) && (fi.Exists))
                                                            {
                                                                // All three time pairs are set to
                                                                // ExpectedFileDatetime. In each pair the UTC setter
                                                                // runs after the local one, so the UTC assignment is
                                                                // the value that remains on the file.
                                                                fi.Attributes = FileAttributes.Archive;
                                                                fi.CreationTime = fileToVerify.ExpectedFileDatetime;
                                                                fi.CreationTimeUtc = fileToVerify.ExpectedFileDatetime;
                                                                fi.LastAccessTime = fileToVerify.ExpectedFileDatetime;
                                                                fi.LastAccessTimeUtc = fileToVerify.ExpectedFileDatetime;
                                                                fi.LastWriteTime = fileToVerify.ExpectedFileDatetime;
                                                                fi.LastWriteTimeUtc = fileToVerify.ExpectedFileDatetime;
                                                                // Only a repaired file that can be seen after the
                                                                // copy is counted as in destination;
                                                                // DestinationFileDatetime takes the expected time
                                                                // rather than a value read back from disk.
                                                                _PCountOfFilesInDestination += 1;
                                                                _PSizeOfFilesInDestination += fileToVerify.Filesize;
                                                                fileToVerify.DestinationExists = true;
                                                                fileToVerify.DestinationFileDatetime = fileToVerify.ExpectedFileDatetime;
                                                                doInstall = true;
                                                            }
                                                        }
                                                        catch
                                                        { }
                                                    }
                                                }
                                                // The repaired and unrepaired outcomes are mutually
                                                // exclusive, so each differing non-user file lands
                                                // in exactly one of the destination or
                                                // to-be-installed counts.
                                                if (doInstall)
                                                {
                                                    mLog += "yes-repaired).";
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' has been repaired in the destination directory.");
                                                }
                                                else
                                                {
                                                    mLog += "yes-different).";
                                                    // The differing file is counted as to be installed
                                                    // because a repair was not possible, was not
                                                    // requested, or failed.
                                                    _PClient1CountOfFilesToBeInstalled += 1;
                                                    _PClient1SizeOfFilesToBeInstalled += fileToVerify.Filesize;
                                                    // After a failed repair the destination may already
                                                    // be deleted, or fi may still be null, so existence
                                                    // is checked again by path before Length and the
                                                    // write time are read; '-' is logged otherwise.
                                                    bool sDestStillExists = fi != null && File.Exists(fi.FullName);
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' in Destination is different, Size : " + fileToVerify.Filesize.ToString() + "/" + (sDestStillExists ? fi.Length.ToString() : "-") + ", Timestamp : " + fileToVerify.ExpectedFileDatetime.ToLongTimeString() + "/" + (sDestStillExists ? fi.LastWriteTimeUtc.ToLongTimeString() : "-"));
                                                }
                                            }
                                        }
                                    }
                                    else if (((!fileToVerify.Action.ToUpperInvariant().Equals("EXTRACT")) || ((fileToVerify.Type != UpdateItemInfo.EUpdateEntryType.SystemCompressedFile) && (fileToVerify.Type != UpdateItemInfo.EUpdateEntryType.UserCompressedFile))))
                                    {
                                        // Reached when the destination file is missing and the
                                        // entry is not an EXTRACT of a compressed type; EXTRACT
                                        // entries of compressed types go to the last branch
                                        // instead.
                                        if (fileToVerify.StagingExits)
                                        {
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' does not exists in the destination directory but in the staging directory");
                                        }
                                        else
                                        {
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' needs to be downloaded");
                                        }

                                        if ((fileToVerify.StagingExits) && (Directory.Exists(sInstallationDir)))
                                        {
                                            // With a source and sRepairIfPossible, the missing
                                            // destination is created by copying. Every outcome of
                                            // this block counts the file once and then continues,
                                            // which keeps it out of the fallback count that
                                            // follows the block.
                                            if (sRepairIfPossible)
                                            {
                                                try
                                                {
                                                    try
                                                    {
                                                        try
                                                        {
                                                            fi = null;
                                                            try { fi = new FileInfo(JSGItems.CombinePath(mTempDestinationDir, fileToVerify.DestinationName, "")); }
                                                            catch
                                                            { }
                                                            // The destination is missing here, so this attribute
                                                            // assignment normally throws, and a failure of it or
                                                            // of the delete below is swallowed.
                                                            fi.Attributes = FileAttributes.Archive;
                                                        }
                                                        catch
                                                        { }
                                                        File.Delete(JSGItems.CombinePath(mTempDestinationDir, fileToVerify.DestinationName, ""));
                                                    }
                                                    catch
                                                    { }
                                                    // An exception from this copy skips the rest of the
                                                    // try block, and the catch below then counts the
                                                    // file as to be installed.
                                                    File.Copy(Path.Combine(fileToVerify.StagingSourceDir, fileToVerify.SourceName), JSGItems.CombinePath(mTempDestinationDir, fileToVerify.DestinationName, ""), true);
                                                    // Repair the File Attributes etc
                                                    fi = null;
                                                    try { fi = new FileInfo(JSGItems.CombinePath(mTempDestinationDir, fileToVerify.DestinationName, "")); }
                                                    catch
                                                    {
                                                    }

                                                    // The file is counted as in destination only when it
                                                    // can be seen after the copy. Its times are then set
                                                    // to the expected time, as in the repair branch
                                                    // above.
                                                    if ((fi != null) && (fi.Exists))
                                                    {
                                                        // file exists (copy was successful)
                                                        mLog += "yes-repaired).";
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' repaired from staging directory");
                                                        fi.Attributes = FileAttributes.Archive;
                                                        fi.CreationTime = fileToVerify.ExpectedFileDatetime;
                                                        fi.CreationTimeUtc = fileToVerify.ExpectedFileDatetime;
                                                        fi.LastAccessTime = fileToVerify.ExpectedFileDatetime;
                                                        fi.LastAccessTimeUtc = fileToVerify.ExpectedFileDatetime;
                                                        fi.LastWriteTime = fileToVerify.ExpectedFileDatetime;
                                                        fi.LastWriteTimeUtc = fileToVerify.ExpectedFileDatetime;
                                                        _PCountOfFilesInDestination += 1;
                                                        _PSizeOfFilesInDestination += fileToVerify.Filesize;
                                                        fileToVerify.DestinationExists = true;
                                                        fileToVerify.DestinationFileDatetime = fi.LastWriteTimeUtc;
                                                    }
                                                    else
                                                    {
                                                        // A copy that returned without an exception but left
                                                        // no file that can be seen is counted as to be
                                                        // installed.
                                                        mLog += "no).";
                                                        _PClient1CountOfFilesToBeInstalled += 1;
                                                        _PClient1SizeOfFilesToBeInstalled += fileToVerify.Filesize;
                                                    }
                                                }
                                                catch (Exception E)
                                                {
                                                    // This catch also handles a destination folder that
                                                    // does not exist yet, since File.Copy does not
                                                    // create folders; the file is then counted as to be
                                                    // installed.
                                                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(5)", E.Message);
                                                    mLog += "no).";
                                                    _PClient1CountOfFilesToBeInstalled += 1;
                                                    _PClient1SizeOfFilesToBeInstalled += fileToVerify.Filesize;
                                                }
                                                // continue skips the fallback count below and the
                                                // not-available check; StagingExits is true on this
                                                // path, so that check would not count the file
                                                // anyway.
                                                continue;
                                            }
                                        }

                                        // Reached with no local source, or with a source when
                                        // repair was not requested; in either case the file is
                                        // counted once as to be installed.
                                        mLog += "no).";
                                        _PClient1CountOfFilesToBeInstalled += 1;
                                        _PClient1SizeOfFilesToBeInstalled += fileToVerify.Filesize;
                                    }
                                    else
                                    {
                                        // An EXTRACT entry of a compressed type whose destination
                                        // is missing is always counted as to be installed, whether
                                        // or not a source was found, and no repair copy is
                                        // attempted for it.
                                        if (fileToVerify.StagingExits)
                                        {
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' (compressed) exists in the staging directory");
                                        }
                                        else
                                        {
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "File '" + fileToVerify.DestinationName + "' (compressed) needs to be downloaded");
                                        }
                                        _PClient1CountOfFilesToBeInstalled += 1;
                                        _PClient1SizeOfFilesToBeInstalled += fileToVerify.Filesize;
                                    }
                                    #endregion
                                }
                                catch (Exception E)
                                {
                                    // An exception from any per-file step is logged with tag (4).
                                    // Counters already raised for this entry keep their values,
                                    // and the loop goes on with the next entry.
                                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "VerifyAgainstManifest(4)", E.Message);
                                }

                                // An entry counts as not available when no identical copy was
                                // found in the updates folder, the staging directory or the DVD
                                // root, and DestinationExists is false. Example: a file found
                                // nowhere is counted here, while a differing user file in the
                                // destination is not.
                                if ((!fileToVerify.StagingExits) && !(fileToVerify.DestinationExists))
                                {
                                    PCountOfFilesNotAvailable += 1;
                                    PSizeOfFilesNotAvailable += fileToVerify.Filesize;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region final logging
                // The totals are logged at Debug level and stay in the fields after the method
                // returns.
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of all files                        : " + _PCountOfAllFiles.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of all files                          : " + _PSizeOfAllFiles.ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files already in destination     : " + _PCountOfFilesInDestination.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files already in destination       : " + _PSizeOfFilesInDestination.ToString().PadLeft(15, ' ') + " Bytes");

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files to be installed            : " + _PClient1CountOfFilesToBeInstalled.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files to be installed              : " + _PClient1SizeOfFilesToBeInstalled.ToString().PadLeft(15, ' ') + " Bytes");

                // Files not in destination are derived rather than counted. With 120 files of
                // which 100 are in destination, 20 is logged; repaired files, kept newer
                // application files and differing user files all count as in destination.
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files not in destination         : " + (_PCountOfAllFiles - _PCountOfFilesInDestination).ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files not in destination           : " + (_PSizeOfAllFiles - _PSizeOfFilesInDestination).ToString().PadLeft(15, ' ') + " Bytes");

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files in updates directory       : " + _PCountOfFilesInUpdatesDirectory.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files in updates directory         : " + _PSizeOfFilesInUpdatesDirectory.ToString().PadLeft(15, ' ') + " Bytes");

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files in staging directory       : " + _PCountOfFilesInStagingDirectory.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files in staging directory         : " + _PSizeOfFilesInStagingDirectory.ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files that need to be transfered : " + _PClient1CountOfFilesToBeTransfered.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files that need to be transfered   : " + _PClient1SizeOfFilesToBeTransfered.ToString().PadLeft(15, ' ') + " Bytes");
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Number of files unavailable                : " + _PCountOfFilesNotAvailable.ToString().PadLeft(15, ' '));
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Size of files unavailable                  : " + _PSizeOfFilesNotAvailable.ToString().PadLeft(15, ' ') + " Bytes");
                // Reached only when the loop finishes. Per-file exceptions are caught inside the
                // loop, so only an exception outside those inner handlers leaves the result false.
                _ManifestVerified = true;
                #endregion
            }
            catch (Exception E)
            {
                // The outer catch logs the error with the (3) prefix, zeroes the counters listed
                // below and leaves _ManifestVerified false.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, logTitle, "(3)" + E.Message);

                #region clear values
                // clear verification result values 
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
                #endregion
            }
            // Runs after both the normal path and the outer catch; the version shown is read from
            // sManifestFileName, which may be the default path in the config directory.
            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "VerifyAgainstManifest", "Verify against Manifest                    : " + _ManifestVerified.ToString() + " (" + DetermineCurrentVersion(sManifestFileName) + ")");
            // The return value is true only when every step up to the final logging completed, and
            // false after an early return or an exception that escaped the loop.
            return _ManifestVerified;
        }
    }
}
