/*
 * Stages the update items listed in PUpdateItemInfos into the application's updates directory,
 * then checks the result against the manifest. The main method first resolves and checks the
 * manifest path and the two root directories, then walks the items. For each item that passes its
 * action, version, type and path checks, it makes up to two transfer attempts, checks the size,
 * stamps the file's times and updates the shared directory counters. A logger executable gets
 * extra handling, since the running logger must be stopped before its binary is replaced. On
 * success the manifest is moved from the temp folder into the updates folder, and on failure both
 * manifest copies are deleted. PCurrentlyTransfering is true while the run is in progress, and
 * PErrorMessage collects messages for the caller.
 */
using System;
using System.Reflection;
using System.IO;
// ReSharper disable InconsistentNaming

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {

        // ReSharper restore InconsistentNaming

        #region Public Methods

        /// <summary>
        /// This function typically is used when the transfer toward the client pc shall be activated
        /// </summary>
        public bool StartTransferingFilesToUpdatesDirectory(String sFilePathToManifest, String sApplicationRootPath, String sApplicationDataRootPath, Version sAlreadyInstalledVersion, bool sShowDownloadMessages, bool sUseServer1, String sServerName, String sHTTPUsername, String sHTTPPassword, string sDestinationRelativePath)
        {
            // The result starts false but is set to true once logging has begun. It goes back to
            // false only on a failed verification or a caught exception, while the early checks
            // below return false directly.
            bool functionReturnValue = false;

            PCurrentlyTransfering = true;

            string subName = "StartTransferingFilesToUpdatesDirectory";

            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, subName, "");
            functionReturnValue = true;

            try
            {
                // Messages left from an earlier call are cleared, so PErrorMessage only describes
                // this run.
                PErrorMessage.Clear();

                // An empty manifest argument falls back to the manifest file name in the user temp
                // path, and the second check supplies the config directory only if that combined
                // path is still empty. A null argument throws at Equals, and the outer catch turns
                // that into a false result.
                string lFilePathToManifest = sFilePathToManifest;
                if (lFilePathToManifest.Equals(""))
                {
                    lFilePathToManifest = JSGItems.CombinePath(JSGItems.PUserTempPath, "", JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);
                }
                if (lFilePathToManifest.Equals(""))
                {
                    lFilePathToManifest = JSGItems.CombinePath(JSGItems.PJSGItems.PAppConfigDirPath, "", JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);
                }
                // Returning from inside the try still runs the finally block, so
                // PCurrentlyTransfering is reset on this and the other early exits.
                if (!File.Exists(lFilePathToManifest))
                {
                    PErrorMessage.Add("Manifest file could not be found.");
                    return false;
                }

                // An empty root path falls back to PAppDirPath, and the directory must exist for
                // the run to go on.
                string lApplicationRootPath = sApplicationRootPath;
                if (lApplicationRootPath.Equals(""))
                {
                    lApplicationRootPath = JSGItems.PJSGItems.PAppDirPath;
                }
                if (!Directory.Exists(lApplicationRootPath))
                {
                    PErrorMessage.Add("Application root directory does not exist");
                    return false;
                }

                // The data root uses the same empty-means-default rule with PAppDataDirectory, and
                // it must also exist.
                string lApplicationDataRootPath = sApplicationDataRootPath;
                if (lApplicationDataRootPath.Equals(""))
                {
                    lApplicationDataRootPath = JSGItems.PJSGItems.PAppDataDirectory;
                }
                if (!Directory.Exists(lApplicationDataRootPath))
                {
                    PErrorMessage.Add("Application data root directory does not exist");
                    return false;
                }


                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "AlreadyInstalledVersion = " + sAlreadyInstalledVersion);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "FilePathToManifest      = " + lFilePathToManifest);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "ApplicationRootPath     = " + lApplicationRootPath);
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "ApplicationDataRootPath = " + lApplicationDataRootPath);

                // Set again for each item from its staging directory, so the value from one item
                // is never carried over to the next.
                bool lUseInternet = false;

                // These Client1 tallies are zeroed on every call, unlike the _PSizeOf/_PCountOf
                // directory counters below, which this method only adds to.
                _PClient1CountOfFilesAlreadyTransfered = 0;
                _PClient1SizeOfFilesAlreadyTransfered = 0;
                _PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile = 0;


                // lPassNumber drives the retry loop: passes 0 and 1 are the two attempts, and 100
                // marks a verified file so the while condition fails even after the increment at
                // the end of the pass.
                int lPassNumber = 0;
                EFileResultStatus lFileResultStatus;
                System.IO.FileInfo lFileInfo;

                foreach (UpdateItemInfo lUpdateItemInfo in PUpdateItemInfos)
                {
                    lPassNumber = 0;
                    // The action is matched without regard to case, and items with any action
                    // other than CREATE or EXTRACT are skipped entirely.
                    if (lUpdateItemInfo.Action.ToUpperInvariant().Equals("CREATE") || lUpdateItemInfo.Action.ToUpperInvariant().Equals("EXTRACT"))
                    {
                        // An empty ValidUntilVersion accepts the item for any installed version.
                        // Otherwise the installed version, cut to two parts, must give a
                        // GetVersionNumber value no greater than that of ValidUntilVersion, also
                        // taken at two parts.
                        if (lUpdateItemInfo.ValidUntilVersion.Trim().Equals("") || (!lUpdateItemInfo.ValidUntilVersion.Trim().Equals("") && JSGItems.GetVersionNumber(JSGItems.VersionToString(sAlreadyInstalledVersion, 2), 2) <= JSGItems.GetVersionNumber(lUpdateItemInfo.ValidUntilVersion.Trim(), 2)))
                        {
                            // Only these six entry types, system or user, plain, compressed or
                            // optional, are transferred, and all other types are passed over.
                            if (lUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFile) || lUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemCompressedFile) || lUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFileOptional) || lUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile) || lUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserCompressedFile) || lUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional))
                            {
                                // A SourceName with ".." segments or a rooted path that resolves
                                // outside the updates directory is logged and skipped before any
                                // file is written or deleted under that name.
                                if (!IsRelativePathInsideDirectory(JSGItems.PJSGItems.PAppUpdatesDirPath, lUpdateItemInfo.SourceName))
                                {
                                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, subName, "'" + lUpdateItemInfo.SourceName + "' lies outside the updates directory and is skipped.");
                                    continue;
                                }
                                // At most two passes per item. A pass ends early through the break
                                // for the logger item, or through lPassNumber reaching 100.
                                while (lPassNumber <= 1)
                                {
                                    try
                                    {
                                        // Items not marked InstallInUpdatesFolder skip the
                                        // transfer, and if they are not the logger they simply run
                                        // through both passes without doing anything.
                                        if (lUpdateItemInfo.InstallInUpdatesFolder)
                                        {
                                            // lUseInternet, passed as TransferFile's first
                                            // argument, is true only when the item has no staging
                                            // source directory recorded.
                                            if (lUpdateItemInfo.StagingSourceDir.Equals(""))
                                            {
                                                lUseInternet = true;
                                            }
                                            else
                                            {
                                                lUseInternet = false;
                                            }

                                            // Reset on every pass so a status from the previous
                                            // attempt cannot be mistaken for this one.
                                            lFileResultStatus = EFileResultStatus.Unknown;

                                            JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0173") + " (" + lUpdateItemInfo.DestinationName + ")");

                                            // When DestinationExists is set, the name requested
                                            // from the source is DestinationName instead of
                                            // SourceName. The local target is always SourceName
                                            // under the updates directory.
                                            if (lUpdateItemInfo.InstallInUpdatesFolder && lUpdateItemInfo.DestinationExists)
                                            {
                                                
                                                lFileResultStatus = TransferFile(lUseInternet, sUseServer1, true, lUpdateItemInfo.StagingSourceDir, lUpdateItemInfo.DestinationName, sServerName, sDestinationRelativePath, sHTTPUsername, sHTTPPassword, Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, lUpdateItemInfo.SourceName), true, 1000, true, true, false, "dummy");
                                            }
                                            else
                                            {
                                                lFileResultStatus = TransferFile(lUseInternet, sUseServer1, true, lUpdateItemInfo.StagingSourceDir, lUpdateItemInfo.SourceName, sServerName, sDestinationRelativePath, sHTTPUsername, sHTTPPassword, Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, lUpdateItemInfo.SourceName), true, 1000, true, true, false, "dummy");
                                            }

                                            // Only a copied or downloaded status leads to the size
                                            // check, and any other status is logged and retried
                                            // through the shared increment at the end of the pass.
                                            if (lFileResultStatus.Equals(EFileResultStatus.FileCopied) || lFileResultStatus.Equals(EFileResultStatus.FileDownloaded))
                                            {
                                                // Check if file was copied successfully and if not then download
                                                try
                                                {
                                                    // Exceptions in this block are swallowed. If one
                                                    // occurs before lPassNumber is set to 100, the item
                                                    // falls through to the shared increment and gets its
                                                    // second pass.
                                                    lFileInfo = null;
                                                    try
                                                    {
                                                        lFileInfo = new System.IO.FileInfo(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, lUpdateItemInfo.SourceName));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // The file counts as transferred only when its
                                                    // length equals the manifest Filesize. For example,
                                                    // with Filesize 2048 and 1024 bytes on disk, the
                                                    // file is deleted and pass 0 becomes pass 1. A
                                                    // second mismatch makes it 2 and the item is given
                                                    // up.
                                                    if (lFileInfo != null && lFileInfo.Exists && lFileInfo.Length == lUpdateItemInfo.Filesize)
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "'" + lUpdateItemInfo.SourceName + "' transfered.");

                                                        // Setting Archive alone clears other attributes such
                                                        // as read-only. Each Utc setter runs after its local
                                                        // counterpart, so the times left on disk are the
                                                        // ones the Utc setters write.
                                                        lFileInfo.Attributes = System.IO.FileAttributes.Archive;
                                                        lFileInfo.CreationTime = lUpdateItemInfo.ExpectedFileDatetime;
                                                        lFileInfo.CreationTimeUtc = lUpdateItemInfo.ExpectedFileDatetime;
                                                        lFileInfo.LastAccessTime = lUpdateItemInfo.ExpectedFileDatetime;
                                                        lFileInfo.LastAccessTimeUtc = lUpdateItemInfo.ExpectedFileDatetime;
                                                        lFileInfo.LastWriteTime = lUpdateItemInfo.ExpectedFileDatetime;
                                                        lFileInfo.LastWriteTimeUtc = lUpdateItemInfo.ExpectedFileDatetime;
                                                        lPassNumber = 100;
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            File.Delete(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, lUpdateItemInfo.SourceName));
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        // The continue skips the increment at the end of the
                                                        // pass, so a failed size check advances the pass
                                                        // only once.
                                                        lPassNumber++;
                                                        continue;
                                                    }

                                                    // Counted only for files that passed the size check,
                                                    // and added on top of whatever these fields already
                                                    // held before this call.
                                                    _PSizeOfFilesInUpdatesDirectory += lUpdateItemInfo.Filesize;
                                                    _PCountOfFilesInUpdatesDirectory++;

                                                    // The first time a file lands, the item is recorded
                                                    // as staged in the updates directory.
                                                    // StagingSourceDir is then no longer empty, so any
                                                    // later TransferFile for this item object would copy
                                                    // instead of using the internet.
                                                    if (lUpdateItemInfo.StagingExits == false)
                                                    {
                                                        _PSizeOfFilesInStagingDirectory += lUpdateItemInfo.Filesize;
                                                        _PCountOfFilesInStagingDirectory++;

                                                        lUpdateItemInfo.StagingExits = true;
                                                        lUpdateItemInfo.StagingSourceDir = JSGItems.PJSGItems.PAppUpdatesDirPath;
                                                        lUpdateItemInfo.StagingSourceDirFileDatetime = lFileInfo.LastWriteTimeUtc;

                                                    }

                                                }
                                                catch
                                                {
                                                }
                                            }
                                            else
                                            {
                                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Missing transfer " + lUpdateItemInfo.SourceName);
                                            }
                                        }

                                        // The logger is matched by its file name, without regard
                                        // to case, and only when DestinationExists is false. This
                                        // block runs whether or not the item was transferred on
                                        // this pass.
                                        if (lUpdateItemInfo.DestinationName.ToUpperInvariant() == JSGItems.PJSGItems.PFileNameOfLoggerApplication.ToUpperInvariant() && lUpdateItemInfo.DestinationExists == false)
                                        {
                                            // The binary in the bin directory is replaced only
                                            // when IsFileIdentical reports that it differs from
                                            // the staged copy.
                                            if (JSFileHelper.IsFileIdentical(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, lUpdateItemInfo.SourceName), Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, lUpdateItemInfo.DestinationName), 5) == false)
                                            {
                                                // Remembered so the logger can be started again
                                                // after its binary is swapped.
                                                bool lLoggerWasRunning = JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true);
                                                if (lLoggerWasRunning)
                                                {
                                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Logger is running, signal it to stop.");
                                                    // First a close command is sent, then the process is
                                                    // polled every 50 ms with Sleep for up to 5 seconds.
                                                    JSGItems.A0100SendCommand(JSGItems.CIPCMessageCommandClose);
                                                    DateTime lWaitTimeout = DateTime.Now.AddSeconds(5);
                                                    while (lWaitTimeout > DateTime.Now && JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
                                                    {
                                                        JSGItems.Sleep(50, 10, true);
                                                    }
                                                    // If the close command did not work, the process is
                                                    // killed and polled for another 5 seconds. A logger
                                                    // that survives both is marked as not running, so no
                                                    // restart is attempted.
                                                    if (JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Logger is running, signal it to stop.");
                                                        JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true);
                                                        lWaitTimeout = DateTime.Now.AddSeconds(5);
                                                        while (lWaitTimeout > DateTime.Now && JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
                                                        {
                                                            JSGItems.Sleep(50, 10, true);
                                                        }
                                                        if (JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
                                                        {
                                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Logger is still running, could not be killed.");
                                                            lLoggerWasRunning = false;
                                                        }
                                                    }
                                                }


                                                // The Archive attribute is set before deletion so
                                                // that a read-only flag does not block File.Delete.
                                                // A failed delete is logged and swallowed, and the
                                                // existence check below then prevents the copy.
                                                if (File.Exists(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication)))
                                                {
                                                    // Make sure the file exits and do not die trying to delete it if it is non-existent
                                                    try
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Logger must be replaced, try to delete existing version in bin directory.");
                                                        System.IO.FileInfo lMyFileInfo = null;
                                                        try
                                                        {
                                                            lMyFileInfo = new System.IO.FileInfo(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication));
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (lMyFileInfo != null && lMyFileInfo.Exists)
                                                        {
                                                            lMyFileInfo.Attributes = FileAttributes.Archive;
                                                        }
                                                        File.Delete(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication));
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Existing Logger could not be deleted, error : " + ex.Message);
                                                    }
                                                }

                                                // File.Copy is called without overwrite, so it runs
                                                // only when the old binary is gone. An exception
                                                // here goes to the catch below and leads to a second
                                                // pass.
                                                if (!File.Exists(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication)))
                                                {
                                                    File.Copy(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, lUpdateItemInfo.SourceName), Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, lUpdateItemInfo.DestinationName));

                                                    // The logger is restarted only if it had been
                                                    // running and was stopped. The wait polls every 100
                                                    // ms for up to 5 seconds until the process shows up.
                                                    if (lLoggerWasRunning)
                                                    {
                                                        if (File.Exists(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication)))
                                                        {
                                                            JSGItems.PJSGItems.CreateLogger(true, true, lUpdateItemInfo.StagingSourceDir, JSGItems.PAuthorizationKey);

                                                            DateTime lWaitTimeout = DateTime.Now.AddSeconds(5);
                                                            while (!JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true) && lWaitTimeout > DateTime.Now)
                                                            {
                                                                JSGItems.Sleep(100, 50, true);
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                            // Ends the passes for the logger item after this
                                            // handling, whether or not its binary was replaced.
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The "(1)" suffix marks errors from a single pass, which
                                        // are logged and then retried, unlike the "(2)" errors
                                        // that end the whole run.
                                        _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, subName + "(1)", ex.Message);
                                    }
                                    // Shared increment for passes that did not reach the continue:
                                    // a missing transfer, an exception, or a pass after the size
                                    // check set 100.
                                    lPassNumber++;
                                }
                            }
                        }
                    }
                }

                {
                    // Verify transfer
                    if (VerifyAgainstManifest(lFilePathToManifest, lApplicationRootPath, lApplicationDataRootPath, JSGItems.PJSGItems.PAppUpdatesDirPath, false, EOptionalUpdatesDownloadStatus.Unknown) && _PCountOfFilesNotAvailable <= 0)
                    {
                        // Reached only when VerifyAgainstManifest passes for the updates directory
                        // and _PCountOfFilesNotAvailable, which this method reads but does not
                        // set, is zero or less.
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Update has been verified successfully.");

                        // Move the manifest file to the updates folder
                        lFileInfo = null;
                        // Any manifest already in the updates directory is cleared first, because
                        // File.Move throws when the destination exists. Its attribute is reset so
                        // that a read-only flag does not block the delete.
                        try
                        {
                            try
                            {
                                lFileInfo = new System.IO.FileInfo(JSGItems.CombinePath(lApplicationRootPath, JSGItems.CAppUpdatesDirName, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));

                                lFileInfo.Attributes = System.IO.FileAttributes.Archive;
                            }
                            catch
                            {
                            }
                            File.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
                        }
                        catch
                        {
                        }
                        try
                        {
                            lFileInfo = new System.IO.FileInfo(JSGItems.CombinePath(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
                            lFileInfo.Attributes = System.IO.FileAttributes.Archive;
                        }
                        catch
                        {
                        }
                        // The move source is always the manifest in the user temp path, whatever
                        // lFilePathToManifest resolved to. If that file is absent, or the old
                        // destination could not be deleted, File.Move throws and the outer catch
                        // returns false.
                        File.Move(JSGItems.CombinePath(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""), JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
                        try
                        {
                            // The moved manifest gets only the Archive attribute, so later deletes
                            // of it are not blocked by a read-only flag.
                            lFileInfo = new System.IO.FileInfo(JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
                            lFileInfo.Attributes = System.IO.FileAttributes.Archive;
                        }
                        catch
                        {
                        }

                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Moved manifest from Temp to Updates directory.");
                    }
                    else
                    {
                        // Very the transfered update and if could not be verified successfully then demark the transfered update
                        try
                        {

                            // Both manifest copies are removed, while the transferred files stay
                            // in the updates directory. Any exception stops the remaining deletes
                            // and is swallowed.
                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "The transfered update could not be verified successfully -> demarking it.");
                            if (_PCountOfFilesNotAvailable > 0)
                            {
                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", _PCountOfFilesNotAvailable.ToString() + " files are missing.");
                            }

                            lFileInfo = null;
                            try
                            {
                                lFileInfo = new System.IO.FileInfo(JSGItems.CombinePath(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
                                lFileInfo.Attributes = System.IO.FileAttributes.Archive;
                            }
                            catch
                            {
                            }
                            // The attribute is reset first because File.Delete fails on read-only
                            // files. File.Delete itself does not throw for a missing file.
                            File.Delete(JSGItems.CombinePath(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));

                            try
                            {
                                lFileInfo = new System.IO.FileInfo(JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
                                lFileInfo.Attributes = System.IO.FileAttributes.Archive;
                            }
                            catch
                            {
                            }
                            File.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
                        }
                        catch
                        {
                        }
                        // The error text comes from a translated message key, and the method then
                        // reports failure to the caller.
                        PErrorMessage.Add(JSGItems.Translate("TM0151"));
                        functionReturnValue = false;

                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception not caught inside an item's pass, including one from the manifest
                // move, ends the run with false.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest,  subName + "(2)", ex.Message);
                functionReturnValue = false;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so the flag never
                // stays set after the method has left the try.
                PCurrentlyTransfering = false;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Returns true when sRelativePath, combined with sBaseDir and fully resolved, lies under
        /// sBaseDir. For example, with base "C:\App\Updates", the path "..\bin\x.dll" resolves to
        /// "C:\App\bin\x.dll" and gives false.
        /// </summary>
        private static bool IsRelativePathInsideDirectory(string sBaseDir, string sRelativePath)
        {
            try
            {
                // An empty or null base means the current directory, and GetFullPath normalises
                // the base so both sides of the comparison share one form.
                string lBase = Path.GetFullPath(string.IsNullOrEmpty(sBaseDir) ? "." : sBaseDir);
                // The trailing separator stops a sibling such as "C:\App\Updates2" from matching
                // the prefix "C:\App\Updates".
                if (!lBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    lBase += Path.DirectorySeparatorChar;
                }
                // GetFullPath collapses ".." segments, and Path.Combine returns a rooted
                // sRelativePath unchanged, so absolute names are checked as well.
                string lFull = Path.GetFullPath(Path.Combine(lBase, sRelativePath));
                // The prefix comparison ignores case, matching Windows file name rules.
                return lFull.StartsWith(lBase, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                // Any exception, such as invalid path characters or a null relative path, is
                // treated as outside the directory.
                return false;
            }
        }
    }
    #endregion
}
