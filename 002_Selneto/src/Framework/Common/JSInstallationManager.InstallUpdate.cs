/*
 * Applies a downloaded update or a new installation to the local machine in one long pass driven
 * by the update manifest. InstallUpdate first stops the start and main applications. It then
 * compares the manifest in the config directory (the installed version) with the one in the
 * updates directory (the available version) and verifies the updates directory against it. After
 * that it runs the manifest's items in a fixed order: all directory entries, then all file
 * entries, then third-party installations, and finally it moves the manifest into the config
 * directory so that it describes the new installed state. Shared state such as
 * PInstallationStatus, PApplExitCode and the PUpdateItemInfos list is read and changed along the
 * way, and a restart of the main application can follow.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Permissions;

using System.ServiceProcess;
using System.Management;
using Microsoft.Win32;

using Selneto.Applications.CompanySpecificItems;
using Selneto.Framework.WPF;
using Selneto.Framework.Common;


namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {
        public bool InstallUpdate(bool sShowInstallationMessages, bool sShowPleaseWaitDialog, bool sIgnoreRegistryPermissions, Version sAlreadyInstalledVersion)
        {
            string lMethodName = "InstallUpdate";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal,
                 lMethodName, "");

            // Holds the return value. It stays false during all directory and file work and
            // becomes true only as the last statement of the try block.
            bool isHandOverInstallation = false;

            // One dialog object serves every message, error and progress window of this run. It is
            // hidden and released either in the restart branch or in the finally block, whichever
            // comes first, and both places check for null before doing so.
            ThreadedGenericDialog lInstallationDialog = new ThreadedGenericDialog(null);

            try
            {
                // With PDebugStartup set, numbered message boxes (1, 5, 15, 25 and so on) mark how
                // far the method got. Each box blocks the method until it is closed.
                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(1)");
                }

                // These working strings are shared by every manifest item. Each loop iteration
                // assigns the action, the existing-mode and the paths before using them, so no
                // value from an earlier item is read.
                string lActionUpdate = "";
                string lExistingUpdate = "";
                string lSourceUpdate = "";
                string lDestinationUpdate = "";
                string lActionSourceUpdate = "";
                string lActionDestinationUpdate = "";

                // Stays empty unless the manifest in the updates directory is read successfully;
                // the length check below relies on that empty default.
                string lLibraryVersionStringValue = "";

                // lIsUserFile and lReplaceUserFile are reset for each file item. lFileExists
                // records whether the resolved destination file was present before any backup or
                // delete of that item.
                bool lIsUserFile = false;
                bool lFileExists = false;
                bool lReplaceUserFile;
                Version lValidToVersionForItem = new Version(0, 0, 0, 0);

		        // Close all applications


                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0174"));
                JSGItems.Sleep(2000, 50, true);		// allow to show this message at least for this period...

                // Any failure while checking for or stopping these processes is swallowed, so the
                // installation goes on even if a process could not be ended.
                try
                {
                    // The start application is stopped without asking the user; only a log entry
                    // records it.
                    if (JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfStartApplication, "", true))
                    {
                        JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfStartApplication, "", true);
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                             lMethodName, "Still running process '" +
                                          JSGItems.PJSGItems.PNameOfStartApplicationInSoftware +
                                          "' killed.");
                    }
                
                    // The main application is stopped only after the user confirms the modal
                    // notice SM0164, and the call blocks until that happens.
                    if (JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfMainApplication, "", true))
                    {
                        GenericDialog.ShowModalDialog(JSGItems.Translate("SM0164"),
                                                      GenericDialog.ESymbolImage.Configuration, JSGItems.EMessageButton.OK, null,
                                                      JSGItems.EDialogResult.OK);

                        JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfMainApplication, "", true);
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                             lMethodName, "Still running process '" +
                                          JSGItems.PJSGItems.PNameOfMainApplicationInSoftware +
                                          "' killed.");
                    }
                }
                catch
                {
                }

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                     lMethodName, "Unnecessary applications killed.");

                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(5)");
                }


                // Install items
                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0175"));
                JSGItems.Sleep(2000, 50, true);		// allow to show this message at least for this period...

                // The manifest in the config directory describes what is installed now. This
                // method overwrites that file with the new manifest near its end, so the next run
                // reads the version installed here.
                PCurrentlyInstalledVersion =
                    DetermineCurrentVersion(Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath,
                                                         JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));

                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, lMethodName,
                     "Currently installed version : " + JSGItems.VersionToString(PCurrentlyInstalledVersion, 2));

                // The manifest waiting in the updates directory describes the available update.
                // Only when ReadManifestFile returns true is the version string formatted from
                // PAvailableUpdateVersion.
                if (ReadManifestFile(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest)) == true)
                {
                    lLibraryVersionStringValue = JSGItems.VersionToString(PAvailableUpdateVersion, 2);
                }

                // Any version string whose length is not exactly 11 stops the installation,
                // including the empty string (length 0) left when the manifest could not be read.
                // New installations (status Unknown, NewInstallation or
                // NewInstallationPreInstalled) see SM0097, and updates see SM0109. The exit code
                // is reset to NoError and false is returned, but the finally block still runs its
                // cleanup.
                if (lLibraryVersionStringValue.Length != 11)
                {
                    if (JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.Unknown) || JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.NewInstallation) || JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.NewInstallationPreInstalled))
                    {
                        lInstallationDialog.ShowModalDialog(JSGItems.Translate("SM0097"),
                                                            GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, true,
                                                            JSGItems.EDialogResult.OK);
                    }
                    else
                    {
                        lInstallationDialog.ShowModalDialog(JSGItems.Translate("SM0109"),
                                                            GenericDialog.ESymbolImage.Error,
                                                            JSGItems.EMessageButton.OK, null, true, JSGItems.EDialogResult.OK);
                    }

                    JSGItems.PApplExitCode = JSGItems.EApplicationReturnCode.NoError;
                    return false;
                }

         		// Parses the validated string back into a Version. From here on
         		// PAvailableInternetUpdateVersion is the target version for UpdateActions, the
         		// backup path and the log.
         		PAvailableInternetUpdateVersion = JSGItems.StringToVersion(lLibraryVersionStringValue, 2);

                // Backups for this run go into a fresh path that combines the backup directory,
                // the target version string with dots replaced by underscores (01.02 becomes
                // 01_02) and a timestamp. Every directory and file backup below is placed under
                // this root, so repeated runs for the same version do not overwrite each other's
                // backups.
                string lBackupUpdatesDirPath = JSGItems.CombinePath(JSGItems.PJSGItems.PAppBackupUpdatesDirPath,
                                                                    JSGItems.VersionToString(PAvailableInternetUpdateVersion,
                                                                                          2).Replace(".", "_"),
                                                                    JSGItems.DateTimeNowToFilenameTimeStamp());

                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal,
                     lMethodName, "Successfully read the Manifest for version : " + JSGItems.VersionToString(PAvailableInternetUpdateVersion, 2));


                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(15)");
                }


                // VERIFY
                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0176"));
                JSGItems.Sleep(2000, 50, true);		// allow to show this message at least for this period...
                
                //check if we have to replace some files for the update
                bool lVersionNeedsToReplaceOldFiles = JSGItems.PJSGItems.PJSUpdateAnyway;
                if ((lVersionNeedsToReplaceOldFiles != false) &&
                    (JSGItems.GetVersionNumber(JSGItems.VersionToString(lValidToVersionForItem, 2), 2) >=
                                        JSGItems.GetVersionNumber(JSGItems.VersionToString(PAvailableInternetUpdateVersion, 2), 2)))
                {
                    lValidToVersionForItem = new Version(0, 0, 0, 0);
                }

                // VerifyAgainstManifest checks the updates directory against the manifest, given
                // the application, data and updates directories. A false result stops the
                // installation before any directory or file item has been applied. It shows SM0098
                // for new installations or SM0110 for updates, sets the exit code to NoError and
                // returns false.
                if (VerifyAgainstManifest(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest),
                                          JSGItems.PJSGItems.PAppDirPath, JSGItems.PJSGItems.PAppDataDirectory,
                                          JSGItems.PJSGItems.PAppUpdatesDirPath,
                                          false, EOptionalUpdatesDownloadStatus.Unknown) == false)
                {
                    if (JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.Unknown) || JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.NewInstallation) || JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.NewInstallationPreInstalled))
                    {
                        lInstallationDialog.ShowModalDialog(JSGItems.Translate("SM0098"),
                                                            GenericDialog.ESymbolImage.Error,
                                                            JSGItems.EMessageButton.OK, null, true,
                                                            JSGItems.EDialogResult.OK);
                    }
                    else
                    {
                        lInstallationDialog.ShowModalDialog(JSGItems.Translate("SM0110"),
                                                            GenericDialog.ESymbolImage.Error,
                                                            JSGItems.EMessageButton.OK, null, true,
                                                            JSGItems.EDialogResult.OK);
                    }

                    JSGItems.PApplExitCode = JSGItems.EApplicationReturnCode.NoError;
                    return false;
                }


                // Show please wait window (if necessary)
                if (sShowPleaseWaitDialog == true)
                {
                    // The progress window is non-modal, so the method continues while it is shown.
                    // Its text distinguishes a new installation (SM0096) from an update (SM0108).
                    if (JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.Unknown) || JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.NewInstallation) || JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.NewInstallationPreInstalled))
                    {
                        lInstallationDialog.ShowNonModalDialog(JSGItems.Translate("SM0096"),
                                                               GenericDialog.ESymbolImage.DownloadProgress,
                                                               JSGItems.EMessageButton.None, null, HorizontalAlignment.Left, "", true, true,
                                                               null);
                    }
                    else
                    {
                        lInstallationDialog.ShowNonModalDialog(JSGItems.Translate("SM0108"),
                                                               GenericDialog.ESymbolImage.DownloadProgress,
                                                               JSGItems.EMessageButton.None, null, HorizontalAlignment.Left, "", true, true,
                                                               null);
                    }
                }

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                     lMethodName, "Successfully verified Manifest in updates directory.");


                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(25)");
                }


                // Version-specific actions for the step from the installed version to the target
                // version run before any manifest item is applied, so they see the old directories
                // and files.
                PrivPItems.PPrivPItems.UpdateActions(PCurrentlyInstalledVersion, PAvailableInternetUpdateVersion, false, false);


                // DO DIRECTORIES FIRST 
                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0177"));
                JSGItems.Sleep(2000, 50, true);		// allow to show this message at least for this period...

                // First pass: only Directory entries. This way directories are created, moved or
                // removed before any file entry is placed into them in the second pass.
                foreach (UpdateItemInfo lInfo in PUpdateItemInfos)
                {
                    if (lInfo.Type == UpdateItemInfo.EUpdateEntryType.Directory)
                    {
                        // Applies the item when ValidUntilVersion is blank or when the threshold
                        // compares at or below it; otherwise the entry is ignored entirely.
                        if ((lInfo.ValidUntilVersion.Trim() == "") ||
                            (JSGItems.GetVersionNumber(JSGItems.VersionToString(lValidToVersionForItem, 2), 2) <=
                                                        JSGItems.GetVersionNumber(lInfo.ValidUntilVersion, 2)))
                        {
                            // Action and Existing are upper-cased once, so manifest values such as
                            // 'copy' or 'Backup' match the case labels and string checks below.
                            lActionUpdate = lInfo.Action.ToUpperInvariant();
                            lExistingUpdate = lInfo.Existing.ToUpperInvariant();
                            // The source path is SourceDir under the application directory, with
                            // forward slashes turned into backslashes. The destination also has
                            // its installation and data placeholders resolved. For example, the
                            // installation placeholder followed by '/sub' becomes the application
                            // directory followed by '\sub'.
                            lActionSourceUpdate = JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath,
                                                                       lInfo.SourceDir.Replace("/", "\\"),
                                                                       lInfo.SourceName);
                            lActionDestinationUpdate = JSGItems.CombinePath(lInfo.DestinationDir
                                                                            .Replace("/", "\\")
                                                                            .Replace(CPlaceholderInstallationDirectory,
                                                                                     JSGItems.PJSGItems.PAppDirPath)
                                                                            .Replace(CPlaceholderDataDirectory,
                                                                                     JSGItems.PJSGItems.PAppDataDirectory),
                                                                            lInfo.DestinationName);

                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                 lMethodName, "Checking directory : " + lActionDestinationUpdate);

                            // Existing-mode handling happens only when the destination directory
                            // is already there; a missing destination goes straight to the action
                            // switch.
                            if (Directory.Exists(lActionDestinationUpdate) == true)
                            {
                                // BACKUP
                                if (lExistingUpdate.Equals("BACKUP") == true)
                                {
                                    // The backup copy goes under the run's backup root and keeps
                                    // the relative DestinationDir and DestinationName with both
                                    // placeholders removed, so data and installation content share
                                    // one backup tree. The backup folder is created first if it is
                                    // missing.
                                    if (Directory.Exists(JSGItems.CombinePath(lBackupUpdatesDirPath,
                                                                              lInfo.DestinationDir
                                                                                .Replace(CPlaceholderDataDirectory, "")
                                                                                .Replace(CPlaceholderInstallationDirectory, ""),
                                                                              lInfo.DestinationName
                                                                                .Replace(CPlaceholderDataDirectory, "")
                                                                                .Replace(CPlaceholderInstallationDirectory, ""))) ==
                                        false)
                                    {
                                        JSFileHelper.CreateDirectory(JSGItems.CombinePath(lBackupUpdatesDirPath,
                                                                                          lInfo.DestinationDir
                                                                                              .Replace(CPlaceholderDataDirectory, "")
                                                                                              .Replace(CPlaceholderInstallationDirectory, ""),
                                                                                          lInfo.DestinationName), false);
                                    }

                                    // The whole existing tree is copied before the delete step
                                    // below. This copy is not guarded, so if it fails the method
                                    // ends in the outer catch before anything is removed.
                                    JSFileHelper.CopyDirectory(lActionDestinationUpdate,
                                                               JSGItems.CombinePath(lBackupUpdatesDirPath,
                                                                                     lInfo.DestinationDir
                                                                                        .Replace(CPlaceholderDataDirectory,
                                                                                                 "")
                                                                                        .Replace(CPlaceholderInstallationDirectory,
                                                                                                 ""),
                                                                                     lInfo.DestinationName));

                                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                         lMethodName,
                                         "(DIR) Backup of existing directory. (" +
                                          lActionDestinationUpdate + ")");
                                }
                                // BACKUP, REPLACE and DELETE all clear an existing directory
                                // unless the action itself is DELETE; in that case the directory
                                // is kept here and left to the DELETE case. For example, Existing
                                // REPLACE with action COPY removes the old directory, so the COPY
                                // case finds the destination missing and copies afresh. With KEEP
                                // or any other value the directory stays, and COPY, MOVE and
                                // RENAME then do nothing because they require a missing
                                // destination.
                                if ((lExistingUpdate.Equals("BACKUP") == true) ||
                                    (lExistingUpdate.Equals("REPLACE") == true) ||
                                    (lExistingUpdate.Equals("DELETE") == true))
                                {
                                    if (lActionUpdate.Equals("DELETE") == false)
                                    {
                                        // Recursive delete. An exception here is not caught
                                        // locally and ends the whole installation in the outer
                                        // catch, with false as the result.
                                        Directory.Delete(lActionDestinationUpdate, true);

                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                             lMethodName,
                                             "(DIR) Deleted existing directory. (" +
                                             lActionDestinationUpdate + ")");
                                    }
                                    else
                                    {
                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                             lMethodName,
                                             "(DIR) Kept existing directory. (" + lActionDestinationUpdate + ")");
                                    }
                                }
                            }

                            switch (lActionUpdate)
                            {
                                // CREATE makes an empty directory only when it does not exist yet,
                                // so a directory kept above stays untouched.
                                case "CREATE":
                                    // CREATE DIRECOTRY
                                    if (Directory.Exists(lActionDestinationUpdate) == false)
                                    {
                                        if (JSFileHelper.CreateDirectory(lActionDestinationUpdate, false) == true)
                                        {
                                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                                 lMethodName,
                                                 "(DIR)(CREATE) Directory created. (" + lActionDestinationUpdate +
                                                 ")");
                                        }
                                    }
                                    break;

                                // RENAME and MOVE need an existing source and a missing
                                // destination. The resolved parent (DestinationDir) is created
                                // first because Directory.Move needs the target's parent to exist
                                // and throws when the target already exists.
                                case "RENAME":
                                    // RENAME DIRECOTRY (MOVE)
                                    if ((Directory.Exists(lActionSourceUpdate) == true) &&
                                        (Directory.Exists(lActionDestinationUpdate) == false))
                                    {
                                        if (Directory.Exists(
                                            lInfo.DestinationDir
                                                .Replace("/", "\\")
                                                .Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath)
                                                .Replace(CPlaceholderDataDirectory,
                                                         JSGItems.PJSGItems.PAppDataDirectory)) == false)
                                        {
                                            Directory.CreateDirectory(lInfo.DestinationDir
                                                .Replace("/", "\\")
                                                .Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath)
                                                .Replace(CPlaceholderDataDirectory,
                                                         JSGItems.PJSGItems.PAppDataDirectory));
                                        }

                                        Directory.Move(lActionSourceUpdate, lActionDestinationUpdate);

                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                             lMethodName,
                                             "(DIR)(RENAME) Directory renamed (moved). (" +
                                             lActionDestinationUpdate + ")");
                                    }
                                    break;

                                // COPY has the same preconditions as RENAME but leaves the source
                                // in place and copies the whole tree with
                                // JSFileHelper.CopyDirectory.
                                case "COPY":
                                    // COPY DIRECOTRY
                                    if ((Directory.Exists(lActionSourceUpdate) == true) &&
                                        (Directory.Exists(lActionDestinationUpdate) == false))
                                    {
                                        if (Directory.Exists(
                                            lInfo.DestinationDir
                                                .Replace("/", "\\")
                                                .Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath)
                                                .Replace(CPlaceholderDataDirectory,
                                                         JSGItems.PJSGItems.PAppDataDirectory)) == false)
                                        {
                                            JSFileHelper.CreateDirectory(
                                                lInfo.DestinationDir
                                                   .Replace("/", "\\")
                                                   .Replace(CPlaceholderInstallationDirectory,
                                                            JSGItems.PJSGItems.PAppDirPath)
                                                   .Replace(CPlaceholderDataDirectory, JSGItems.PJSGItems.PAppDataDirectory),
                                                false);
                                        }

                                        JSFileHelper.CopyDirectory(lActionSourceUpdate, lActionDestinationUpdate);

                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                             lMethodName,
                                             "(DIR)(COPY) Directory copied. (" + lActionDestinationUpdate + ")");
                                    }
                                    break;

                                // MOVE differs from RENAME only in creating the parent through
                                // JSFileHelper.CreateDirectory instead of
                                // Directory.CreateDirectory.
                                case "MOVE":
                                    // MOVE DIRECOTRY
                                    if ((Directory.Exists(lActionSourceUpdate) == true) &&
                                        (Directory.Exists(lActionDestinationUpdate) == false))
                                    {
                                        if (Directory.Exists(
                                            lInfo.DestinationDir
                                                .Replace("/", "\\")
                                                .Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath)
                                                .Replace(CPlaceholderDataDirectory,
                                                         JSGItems.PJSGItems.PAppDataDirectory)) == false)
                                        {
                                            JSFileHelper.CreateDirectory(
                                                lInfo.DestinationDir
                                                   .Replace("/", "\\")
                                                   .Replace(CPlaceholderInstallationDirectory,
                                                            JSGItems.PJSGItems.PAppDirPath)
                                                   .Replace(CPlaceholderDataDirectory, JSGItems.PJSGItems.PAppDataDirectory),
                                                false);
                                        }

                                        Directory.Move(lActionSourceUpdate, lActionDestinationUpdate);

                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                             lMethodName,
                                             "(DIR)(MOVE) Directory moved. (" + lActionDestinationUpdate + ")");
                                    }
                                    break;

                                // DELETE removes the destination recursively unless Existing is
                                // KEEP. A directory that is already missing is skipped without
                                // error.
                                case "DELETE":
                                    // DELETE DIRECTORY
                                    if ((Directory.Exists(lActionDestinationUpdate) == true) &&
                                        (lExistingUpdate.Equals("KEEP") == false))
                                    {
                                        Directory.Delete(lActionDestinationUpdate, true);

                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                             lMethodName,
                                             "(DIR)(Delete) Directory deleted. (" + lActionDestinationUpdate + ")");
                                    }
                                    break;
                            }
                        }
                    }
                }
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                     lMethodName, "Directory section finished.");


                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(30)");                    
                }


                // DO FILES NOW      
                foreach (UpdateItemInfo lInfo in PUpdateItemInfos)
                {
                    // Second pass over the same list. Every system and user file kind (plain,
                    // compressed or optional) is handled here; directory entries, information
                    // entries and any other types are skipped.
                    if ((lInfo.Type == UpdateItemInfo.EUpdateEntryType.SystemFile) ||
                        (lInfo.Type == UpdateItemInfo.EUpdateEntryType.SystemCompressedFile) ||
                        (lInfo.Type == UpdateItemInfo.EUpdateEntryType.SystemFileOptional) ||
                        (lInfo.Type == UpdateItemInfo.EUpdateEntryType.UserFile) ||
                        (lInfo.Type == UpdateItemInfo.EUpdateEntryType.UserCompressedFile) ||
                        (lInfo.Type == UpdateItemInfo.EUpdateEntryType.UserFileOptional))
                    {
                        // Same ValidUntilVersion filter as in the directory pass, except that the
                        // manifest value is trimmed before it is converted.
                        if ((lInfo.ValidUntilVersion.Trim() == "") ||
                            (JSGItems.GetVersionNumber(JSGItems.VersionToString(lValidToVersionForItem, 2), 2) <=
                                                        JSGItems.GetVersionNumber(lInfo.ValidUntilVersion.Trim(), 2)))
                        {
                            // SM0178 carries a ##filename## token, which is replaced by the
                            // destination name followed by a quote character.
                            JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0178")
                                                                .Replace("##filename##",
                                                                         lInfo.DestinationName + "'"));
                            JSGItems.Sleep(10, 50, true);		// allow to show this message at least for this period...

                            lIsUserFile = false;
                            lReplaceUserFile = false;
                            // User files may be overwritten only when the PJSReplaceUserFiles
                            // setting names their language or contains #all#. Names ending in
                            // lowercase .mdf or .ldf are never marked for replacement. For
                            // example, the setting '#de#en#' with LanguageStr 'EN' gives '#en#',
                            // which is found, so lReplaceUserFile becomes true; LanguageStr 'FR'
                            // would leave it false.
                            if ((lInfo.Type == UpdateItemInfo.EUpdateEntryType.UserFile) ||
                                (lInfo.Type == UpdateItemInfo.EUpdateEntryType.UserCompressedFile) ||
                                (lInfo.Type == UpdateItemInfo.EUpdateEntryType.UserFileOptional))
                            {
                                lIsUserFile = true;
                                string lLanguagesToBeReplaced = JSGItems.PJSGItems.PJSReplaceUserFiles;
                                if ((lInfo.DestinationName.EndsWith(".mdf") == false) &&
                                    (lInfo.DestinationName.EndsWith(".ldf") == false))
                                {
                                    if (lLanguagesToBeReplaced.IndexOf("#all#") >= 0 ||
                                        lLanguagesToBeReplaced.IndexOf("#" + lInfo.LanguageStr.ToLowerInvariant() + "#") >=
                                        0)
                                    {
                                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                                             lMethodName, "(FILE) Userfile should be replaced (registry setting). (" +
                                             lInfo.SourceName + ")");
                                        lReplaceUserFile = true;
                                    }
                                }
                            }

                            lActionUpdate = lInfo.Action.ToUpperInvariant();
                            lExistingUpdate = lInfo.Existing.ToUpperInvariant();
                            // lSourceUpdate is the downloaded copy in the updates directory and is
                            // used by CREATE and by the content comparisons. lActionSourceUpdate,
                            // built below from SourceDir, is what RENAME, MOVE, COPY and DELETE
                            // use.
                            lSourceUpdate = Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, lInfo.SourceName);
                            // The item is processed when no hand-over is in progress. During a
                            // hand-over it is processed only for a new installation (status
                            // Unknown, NewInstallation or NewInstallationPreInstalled).
                            if ((isHandOverInstallation == false) ||
                                (isHandOverInstallation &&
                                 (JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.Unknown) ||
                                  JSGItems.PJSGItems.PInstallationStatus.Equals(
                                      JSGItems.EInstallationStatus.NewInstallation) ||
                                  JSGItems.PJSGItems.PInstallationStatus.Equals(
                                      JSGItems.EInstallationStatus.NewInstallationPreInstalled))))
                            {
                                // Repeats the file-kind test; lIsUserFile stands for the three
                                // user kinds.
                                if ((lInfo.Type == UpdateItemInfo.EUpdateEntryType.SystemFile) ||
                                    (lInfo.Type == UpdateItemInfo.EUpdateEntryType.SystemCompressedFile) ||
                                    (lInfo.Type == UpdateItemInfo.EUpdateEntryType.SystemFileOptional) ||
                                    (lIsUserFile == true))
                                {
                                    // Skip creating the installation manager and the logger themselves

                                    if ((lInfo.Action.ToUpperInvariant().Equals("CREATE") == false) ||
                                        (lInfo.SourceName.ToUpper()
                                              .Equals(JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication.ToUpperInvariant()) == false &&
                                         lInfo.SourceName.ToUpperInvariant()
                                              .Equals(JSGItems.PJSGItems.PFileNameOfLoggerApplication.ToUpperInvariant()) == false))
                                    {
                                        // Only CREATE items whose source name matches the
                                        // installation manager or logger file name, compared
                                        // case-insensitively, are left out; other actions on those
                                        // names still run. Source and destination directories get
                                        // forward slashes and both placeholders resolved in the
                                        // same way as in the directory pass.
                                        lActionSourceUpdate = lInfo.SourceDir
                                            .Replace("/", "\\")
                                            .Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath)
                                            .Replace(CPlaceholderDataDirectory,
                                                     JSGItems.PJSGItems.PAppDataDirectory);
                                        lDestinationUpdate = lInfo.DestinationDir
                                            .Replace("/", "\\")
                                            .Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath)
                                            .Replace(CPlaceholderDataDirectory,
                                                     JSGItems.PJSGItems.PAppDataDirectory);
                                        lActionSourceUpdate =
                                            JSGItems.CombinePath(lActionSourceUpdate, lInfo.SourceName);
                                        lActionDestinationUpdate =
                                            JSGItems.CombinePath(lDestinationUpdate, lInfo.DestinationName);
                                        // The item's backup folder mirrors DestinationDir, with
                                        // placeholders removed, under the run's backup root.
                                        // DestinationName is appended only when a single file is
                                        // copied into it.
                                        string lBackupDestinationDir = JSGItems.CombinePath(lBackupUpdatesDirPath,
                                            lInfo.DestinationDir.Replace(CPlaceholderDataDirectory, "").Replace(CPlaceholderInstallationDirectory, ""));

                                        // Set for compressed entries whose action is EXTRACT. Such
                                        // items skip the existing-file handling that follows.
                                        bool lIsExtractAction = false;
                                        if ((lInfo.Type == UpdateItemInfo.EUpdateEntryType.SystemCompressedFile) ||
                                            (lInfo.Type == UpdateItemInfo.EUpdateEntryType.UserCompressedFile))
                                        {
                                            if (lActionUpdate.Equals("EXTRACT") == true)
                                            {
                                                lIsExtractAction = true;
                                                if ((lExistingUpdate.Equals("BACKUP") == true) ||
                                                    (lExistingUpdate.Equals("REPLACE") == true))
                                                {
                                                    #region EXTRACT : BACKUP OR REPLACE

                                                    // Copies the whole current extract target into the
                                                    // backup folder. Path.Combine returns
                                                    // lDestinationUpdate unchanged when it is already
                                                    // rooted, so a resolved absolute DestinationDir is
                                                    // used as it is. Any failure is swallowed, and the
                                                    // flags that follow the copy are then left
                                                    // unchanged.
                                                    try
                                                    {
                                                        if (Directory.Exists(lBackupDestinationDir) == false)
                                                        {
                                                            JSFileHelper.CreateDirectory(
                                                                lBackupDestinationDir, false);
                                                        }
                                                        JSFileHelper.CopyDirectory(Path.Combine(JSGItems.PJSGItems.PAppDirPath, lDestinationUpdate),
                                                                                   lBackupDestinationDir);

                                                        // Marks the item as freshly replaced:
                                                        // DestinationExists becomes false, Existing becomes
                                                        // REPLACE and the user-file flag is cleared.
                                                        lInfo.DestinationExists = false;
                                                        lIsUserFile = false;
                                                        lExistingUpdate = "REPLACE";
                                                        _Log(JSGItems.ELogMsgType.Debug,
                                                             JSGItems.ELogPriority.Normal,
                                                             lMethodName,
                                                             "(FILE)(BACKUP) backuped existing decompressed deirectory. (" +
                                                             Path.Combine(JSGItems.PJSGItems.PAppDirPath,
                                                                          lDestinationUpdate) + ")");
                                                    }
                                                    catch
                                                    {
                                                    }
                                                
                                                    #endregion
                                                }
                                            }
                                        }

                                        // For every other item, the presence of the destination
                                        // file decides between the existing-file handling and the
                                        // REPLACE case below.
                                        if (lIsExtractAction == false)
                                        {
                                            lFileExists = File.Exists(lActionDestinationUpdate);

                                            if (lFileExists == true)
                                            {
                                                #region FILE EXISTS

                                                // Set once a differing user file has been taken into
                                                // the user-file backup path, so the generic backup
                                                // below does not copy it a second time.
                                                bool lUserFileBackupDone = false;

                                                // BACKUP
                                                if (lExistingUpdate.Equals("BACKUP") == true ||
                                                    (lIsUserFile && lInfo.DestinationExists == true &&
                                                     lReplaceUserFile == true &&
                                                     lExistingUpdate.Equals("KEEP") &&
                                                     JSFileHelper.IsFileIdentical(lSourceUpdate,
                                                                                  lActionDestinationUpdate, 5) == false))
                                                {
                                                    // A backup happens for Existing BACKUP. It also
                                                    // happens for a user file marked for replacement
                                                    // whose Existing is KEEP and whose content, by
                                                    // JSFileHelper.IsFileIdentical, differs from the
                                                    // downloaded copy. A differing user file is backed
                                                    // up here and converted: Type becomes SystemFile,
                                                    // DestinationExists becomes false and Existing
                                                    // becomes REPLACE. As a result the delete step below
                                                    // removes it and CREATE installs the new version. An
                                                    // identical user file is left as it is.
                                                    if ((lIsUserFile && lInfo.DestinationExists == true &&
                                                         JSFileHelper.IsFileIdentical(lSourceUpdate,
                                                                                      lActionDestinationUpdate, 5) ==
                                                         false))
                                                    {
                                                        if ((lReplaceUserFile == true) ||
                                                            (lExistingUpdate.Equals("BACKUP") == true))
                                                        {
                                                            // Files ending in .mdf or .ldf are never backed up and
                                                            // converted here, so lUserFileBackupDone stays false for them.
                                                            if ((lInfo.DestinationName.EndsWith(".mdf") == false) &&
                                                                (lInfo.DestinationName.EndsWith(".ldf") == false))
                                                            {
                                                                lUserFileBackupDone = true;
                                                                // lUserFileBackupDone is set before the copy, so
                                                                // even when the copy fails and the exception is
                                                                // swallowed, the generic backup below is not tried
                                                                // for this file.
                                                                try
                                                                {
                                                                    if (
                                                                        Directory.Exists(lBackupDestinationDir) ==
                                                                        false)
                                                                    {
                                                                        JSFileHelper.CreateDirectory(
                                                                            lBackupDestinationDir, false);
                                                                    }

                                                                    File.Copy(lActionDestinationUpdate,
                                                                              JSGItems.CombinePath(lBackupDestinationDir,
                                                                                                    lInfo.DestinationName), true);
                                                                    // The Type change is made on the shared
                                                                    // PUpdateItemInfos entry, so later passes over the
                                                                    // list, such as the third-party step and the message
                                                                    // loop, see this item as a SystemFile.
                                                                    lInfo.Type = UpdateItemInfo.EUpdateEntryType.SystemFile;
                                                                    lInfo.DestinationExists = false;
                                                                    lIsUserFile = false;
                                                                    lExistingUpdate = "REPLACE";
                                                                    _Log(JSGItems.ELogMsgType.Debug,
                                                                         JSGItems.ELogPriority.Normal,
                                                                         lMethodName,
                                                                         "(FILE)(BACKUP) backuped existing user file (different). (" +
                                                                         lActionDestinationUpdate + ")");
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Generic backup for files that are not user files
                                                    // and were not backed up above. File.Copy overwrites
                                                    // an older backup of the same name and is not
                                                    // guarded, so a failure ends the installation in the
                                                    // outer catch.
                                                    if ((lIsUserFile == false) && (lUserFileBackupDone == false))
                                                    {
                                                        if (
                                                            Directory.Exists(lBackupDestinationDir) == false)
                                                        {
                                                            JSFileHelper.CreateDirectory(
                                                                lBackupDestinationDir,
                                                                false);
                                                        }

                                                        File.Copy(lActionDestinationUpdate,
                                                                  JSGItems.CombinePath(lBackupDestinationDir,
                                                                                       lInfo.DestinationName), true);

                                                        // just in case, change the attributes.
                                                        FileInfo lSetAttributesLibraryFileInfo = null;
                                                        try
                                                        {
                                                            lSetAttributesLibraryFileInfo =
                                                                new FileInfo(
                                                                    JSGItems.CombinePath(lBackupDestinationDir,
                                                                                          lInfo.DestinationName));
                                                            // Assigning Archive replaces all other attributes,
                                                            // which clears flags such as ReadOnly or Hidden that
                                                            // the copied file may carry.
                                                            lSetAttributesLibraryFileInfo.Attributes =
                                                                FileAttributes.Archive;
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        if (lIsUserFile == true)
                                                        {
                                                            _Log(JSGItems.ELogMsgType.Debug,
                                                                 JSGItems.ELogPriority.Normal,
                                                                 lMethodName,
                                                                 "(FILE)(BACKUP) backuped existing user file. (" +
                                                                 lActionDestinationUpdate + ")");
                                                        }
                                                        else
                                                        {
                                                            _Log(JSGItems.ELogMsgType.Debug,
                                                                 JSGItems.ELogPriority.Normal,
                                                                 lMethodName,
                                                                 "(FILE)(BACKUP) backuped existing file. (" +
                                                                 lActionDestinationUpdate + ")");
                                                        }
                                                    }
                                                }
                                                
                                                // Only non-user files are removed before the action.
                                                // Existing BACKUP, REPLACE or DELETE deletes the
                                                // destination, unless the action is DELETE, and
                                                // clears DestinationExists so that CREATE copies the
                                                // new file. User files that were not converted above
                                                // are never deleted here.
                                                if ((lIsUserFile == false) &&
                                                    ((lExistingUpdate.Equals("BACKUP") == true) ||
                                                     (lExistingUpdate.Equals("REPLACE") == true) ||
                                                     (lExistingUpdate.Equals("DELETE") == true)))
                                                {
                                                    if ((lActionUpdate.Equals("DELETE") == false))
                                                    {
                                                        File.Delete(lActionDestinationUpdate);
                                                        lInfo.DestinationExists = false;

                                                        if (lIsUserFile == true)
                                                        {
                                                            _Log(JSGItems.ELogMsgType.Debug,
                                                                 JSGItems.ELogPriority.Normal,
                                                                 lMethodName,
                                                                 "(FILE) Deleted existing user file. (" +
                                                                 lActionDestinationUpdate + ")");
                                                        }
                                                        else
                                                        {
                                                            _Log(JSGItems.ELogMsgType.Debug,
                                                                 JSGItems.ELogPriority.Normal,
                                                                 lMethodName,
                                                                 "(FILE) Deleted existing system file. (" +
                                                                 lActionDestinationUpdate + ")");
                                                        }
                                                    }
                                                }
                                                else if (lInfo.DestinationExists == true)
                                                {
                                                    if (lIsUserFile == true)
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug,
                                                             JSGItems.ELogPriority.Normal, lMethodName,
                                                             "(FILE) keeping existing user file. (" +
                                                             lActionDestinationUpdate + ")");
                                                    }
                                                    else
                                                    {
                                                        _Log(JSGItems.ELogMsgType.Debug,
                                                             JSGItems.ELogPriority.Normal, lMethodName,
                                                             "(FILE) keeping existing system file. (" +
                                                             lActionDestinationUpdate + ")");
                                                    }
                                                }

                                                #endregion
                                            }
                                            else
                                            {
                                                // The destination is missing. With Existing REPLACE
                                                // the item is marked as not existing so that CREATE
                                                // will install it; otherwise DestinationExists keeps
                                                // its previous value.
                                                if (lExistingUpdate.Equals("REPLACE") == true)
                                                {
                                                    lInfo.DestinationExists = false;
                                                }
                                            }
                                        }

                                        // Dispatches on the upper-cased action. An action not
                                        // listed here leaves the file unchanged.
                                        switch (lActionUpdate)
                                        {
                                            case "CREATE":
                                                #region FILE : CREATE
                                                // When the downloaded copy is missing but the item
                                                // is marked as existing, the installed file is
                                                // copied back into the updates directory so that a
                                                // source is there. Failures in that step are
                                                // ignored.
                                                FileInfo lUpdateLibraryFileInfo = null;
                                                if ((File.Exists(lSourceUpdate) == false) && (lInfo.DestinationExists == true))
                                                {
                                                    try
                                                    {
                                                        File.Copy(lActionDestinationUpdate, lSourceUpdate, true);
                                                        lUpdateLibraryFileInfo = new FileInfo(lSourceUpdate);
                                                        lUpdateLibraryFileInfo.Attributes = FileAttributes.Archive;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }

                                                // Create update 
                                                if ((File.Exists(lSourceUpdate) == true) && (lInfo.DestinationExists == false) &&
                                                    (lIsUserFile == false || File.Exists(lActionDestinationUpdate) == false))
                                                {
                                                    // Copies only when the source exists,
                                                    // DestinationExists is false and, for a user file,
                                                    // the destination is absent. For example, a
                                                    // converted user file (now SystemFile,
                                                    // DestinationExists false) is copied, but an
                                                    // unconverted user file that still exists is not.
                                                    // The copy itself is not guarded and a failure ends
                                                    // the installation; only the Archive attribute and
                                                    // the timestamps, all set to ExpectedFileDatetime,
                                                    // are applied inside the try.
                                                    File.Copy(lSourceUpdate, lActionDestinationUpdate, true);
                                                    try
                                                    {
                                                        lUpdateLibraryFileInfo = new FileInfo(lActionDestinationUpdate);
                                                        lUpdateLibraryFileInfo.Attributes = FileAttributes.Archive;
                                                        lUpdateLibraryFileInfo.CreationTime = lInfo.ExpectedFileDatetime;
                                                        lUpdateLibraryFileInfo.CreationTimeUtc = lInfo.ExpectedFileDatetime;
                                                        lUpdateLibraryFileInfo.LastAccessTime = lInfo.ExpectedFileDatetime;
                                                        lUpdateLibraryFileInfo.LastAccessTimeUtc = lInfo.ExpectedFileDatetime;
                                                        lUpdateLibraryFileInfo.LastWriteTime = lInfo.ExpectedFileDatetime;
                                                        lUpdateLibraryFileInfo.LastWriteTimeUtc = lInfo.ExpectedFileDatetime;

                                                        _Log(JSGItems.ELogMsgType.Debug,
                                                             JSGItems.ELogPriority.Normal,
                                                             lMethodName,
                                                             "(FILE)(CREATE) File created. (" +
                                                             lActionDestinationUpdate + ")");
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                break;

                                            #endregion

                                            // RENAME runs when the item is not marked as existing
                                            // or the destination file is absent, and it needs the
                                            // action source. An existing destination is deleted
                                            // first because File.Move throws when the target file
                                            // exists, and the resolved parent directory is created
                                            // if it is missing.
                                            case "RENAME":
                                                #region FILE : RENAME
                                                if (lInfo.DestinationExists == false ||
                                                    File.Exists(lActionDestinationUpdate) == false)
                                                {
                                                    if (File.Exists(lActionSourceUpdate) == true)
                                                    {
                                                        if (
                                                            Directory.Exists(
                                                                lInfo.DestinationDir.Replace("/", "\\")
                                                                 .Replace(CPlaceholderInstallationDirectory,
                                                                          JSGItems.PJSGItems.PAppDirPath)
                                                                 .Replace(CPlaceholderDataDirectory,
                                                                          JSGItems.PJSGItems.PAppDataDirectory)) ==
                                                            false)
                                                        {
                                                            JSFileHelper.CreateDirectory(
                                                                lInfo.DestinationDir
                                                                    .Replace("/", "\\")
                                                                    .Replace(
                                                                        CPlaceholderInstallationDirectory,
                                                                        JSGItems.PJSGItems.PAppDirPath)
                                                                    .Replace(CPlaceholderDataDirectory,
                                                                             JSGItems.PJSGItems.PAppDataDirectory),
                                                                false);
                                                        }

                                                        if (File.Exists(lActionDestinationUpdate))
                                                        {
                                                            File.Delete(lActionDestinationUpdate);
                                                        }

                                                        File.Move(lActionSourceUpdate, lActionDestinationUpdate);

                                                        _Log(JSGItems.ELogMsgType.Debug,
                                                             JSGItems.ELogPriority.Normal,
                                                             lMethodName,
                                                             "<FILE><Rename> File renamed (moved). (" +
                                                             lActionDestinationUpdate + ")");
                                                    }
                                                }
                                                break;

                                            #endregion

                                            // MOVE requires both an existing source and a missing
                                            // destination, so an installed file is never replaced
                                            // by a move.
                                            case "MOVE":
                                                #region FILE : MOVE
                                                if (File.Exists(lActionSourceUpdate) == true)
                                                {
                                                    if (File.Exists(lActionDestinationUpdate) == false)
                                                    {
                                                        if (
                                                            Directory.Exists(
                                                                lInfo.DestinationDir.Replace("/", "\\")
                                                                 .Replace(CPlaceholderInstallationDirectory,
                                                                          JSGItems.PJSGItems.PAppDirPath)
                                                                 .Replace(CPlaceholderDataDirectory,
                                                                          JSGItems.PJSGItems.PAppDataDirectory)) ==
                                                            false)
                                                        {
                                                            JSFileHelper.CreateDirectory(
                                                                lInfo.DestinationDir
                                                                    .Replace("/", "\\")
                                                                    .Replace(
                                                                        CPlaceholderInstallationDirectory,
                                                                        JSGItems.PJSGItems.PAppDirPath)
                                                                    .Replace(CPlaceholderDataDirectory,
                                                                             JSGItems.PJSGItems.PAppDataDirectory),
                                                                false);
                                                        }

                                                        if (File.Exists(lActionDestinationUpdate))
                                                        {
                                                            File.Delete(lActionDestinationUpdate);
                                                        }

                                                        File.Move(lActionSourceUpdate, lActionDestinationUpdate);

                                                        _Log(JSGItems.ELogMsgType.Debug,
                                                             JSGItems.ELogPriority.Normal,
                                                             lMethodName,
                                                             "(FILE)(MOVE) File moved. (" +
                                                             lActionDestinationUpdate + ")");
                                                    }
                                                }
                                                break;

                                            #endregion

                                            // COPY has the same preconditions as MOVE but keeps
                                            // the source. It then stamps the copy with
                                            // ExpectedFileDatetime and the Archive attribute as
                                            // CREATE does; only the stamping is guarded.
                                            case "COPY":
                                                #region FILE : COPY
                                                FileInfo lHandOverLibraryFileInfo = null;
                                                if (File.Exists(lActionSourceUpdate) == true)
                                                {
                                                    if (File.Exists(lActionDestinationUpdate) == false)
                                                    {
                                                        if (
                                                            Directory.Exists(
                                                                lInfo.DestinationDir.Replace("/", "\\")
                                                                 .Replace(CPlaceholderInstallationDirectory,
                                                                          JSGItems.PJSGItems.PAppDirPath)
                                                                 .Replace(CPlaceholderDataDirectory,
                                                                          JSGItems.PJSGItems.PAppDataDirectory)) ==
                                                            false)
                                                        {
                                                            JSFileHelper.CreateDirectory(
                                                                lInfo.DestinationDir
                                                                    .Replace("/", "\\")
                                                                    .Replace(
                                                                        CPlaceholderInstallationDirectory,
                                                                        JSGItems.PJSGItems.PAppDirPath)
                                                                    .Replace(CPlaceholderDataDirectory,
                                                                             JSGItems.PJSGItems.PAppDataDirectory),
                                                                false);
                                                        }

                                                        File.Copy(lActionSourceUpdate, lActionDestinationUpdate, true);

                                                        try
                                                        {
                                                            lHandOverLibraryFileInfo = new FileInfo(lActionDestinationUpdate);
                                                            lHandOverLibraryFileInfo.Attributes = FileAttributes.Archive;
                                                            lHandOverLibraryFileInfo.CreationTime = lInfo.ExpectedFileDatetime;
                                                            lHandOverLibraryFileInfo.CreationTimeUtc = lInfo.ExpectedFileDatetime;
                                                            lHandOverLibraryFileInfo.LastAccessTime = lInfo.ExpectedFileDatetime;
                                                            lHandOverLibraryFileInfo.LastAccessTimeUtc = lInfo.ExpectedFileDatetime;
                                                            lHandOverLibraryFileInfo.LastWriteTime = lInfo.ExpectedFileDatetime;
                                                            lHandOverLibraryFileInfo.LastWriteTimeUtc = lInfo.ExpectedFileDatetime;
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        _Log(JSGItems.ELogMsgType.Debug,
                                                             JSGItems.ELogPriority.Normal,
                                                             lMethodName,
                                                             "(File)(Copy) File copied. (" + lActionDestinationUpdate +
                                                             ")");
                                                    }
                                                }
                                                break;

                                            #endregion

                                            // Unless Existing is KEEP, removes the installed
                                            // destination file. When that file is already gone,
                                            // the action source file is deleted instead. Delete
                                            // failures are not caught here and end the
                                            // installation.
                                            case "DELETE":
                                                #region FILE : DELETE
                                                // DELETE
                                                if (lExistingUpdate.Equals("KEEP") == false)
                                                {
                                                    if (File.Exists(lActionDestinationUpdate))
                                                    {
                                                        File.Delete(lActionDestinationUpdate);

                                                        _Log(JSGItems.ELogMsgType.Debug,
                                                             JSGItems.ELogPriority.Normal,
                                                             lMethodName,
                                                             "(FILE)(DELETE) File deleted. (" +
                                                             lActionDestinationUpdate + ")");
                                                    }
                                                    else
                                                    {
                                                        if (File.Exists(lActionSourceUpdate))
                                                        {
                                                            File.Delete(lActionSourceUpdate);

                                                            _Log(JSGItems.ELogMsgType.Debug,
                                                                 JSGItems.ELogPriority.Normal,
                                                                 lMethodName,
                                                                 "(FILE)(DELETE) File deleted. (" +
                                                                 lActionSourceUpdate + ")");
                                                        }
                                                    }
                                                }
                                                break;
                                                #endregion
                                        }
                                    }
                                }
                            }
                        }
                    }
                }    
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                     lMethodName, "File section finished.");


                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(35)");
                }


                // Check & Install all 3rd party things 
                if (CheckAndInstall3rdPartyInstallations(PUpdateItemInfos, lValidToVersionForItem, false,
                                                         sIgnoreRegistryPermissions) == false)
                {
                    // The third-party step receives the item list, the threshold and
                    // sIgnoreRegistryPermissions. A false result returns false without a dialog
                    // and without changing PApplExitCode. By then all directory and file changes
                    // have already been made, but the manifest has not yet been moved.
                    return false;
                }


                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(40)");
                }


                // DO COPY MANIFEST FILE
                FileInfo lManifestFileInfo = null;
                // The old config manifest is removed first. Its attributes are reset to Archive so
                // that a ReadOnly flag does not block File.Delete. A failed delete is only logged,
                // and the copy below still runs with overwrite enabled.
                try
                {
                    // First delete the manifest file if it exists
                    if (File.Exists(Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath,
                                                 JSGItems.PJSGItems.PJSUpdateFileNameOfManifest)) == true)
                    {
                        try
                        {
                            lManifestFileInfo = new FileInfo(Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath,
                                                                          JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
                            lManifestFileInfo.Attributes = FileAttributes.Archive;
                        }
                        catch
                        {
                        }

                        File.Delete(Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath,
                                                 JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
                    }
                }
                catch (Exception ex)
                {
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                         lMethodName,
                         "Could not delete existing manifest file, error : " + ex
                                                                                   .Message);
                }
                JSGItems.Sleep(500, 50, true);		// wait to allow deleting to be finished.

                try
                {
                    // Moves the new manifest into the config directory in two steps: a copy with
                    // overwrite, then a delete from the updates directory. This is what makes
                    // DetermineCurrentVersion report the new version on the next run. Any error is
                    // swallowed, so a failed copy leaves the old manifest state in the config
                    // directory while the method carries on.
                    File.Copy(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest),
                              Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest), true);

                    try
                    {
                        lManifestFileInfo = new FileInfo(Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath,
                                                                      JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
                        // Archive on the new config manifest removes any ReadOnly flag carried
                        // over from the updates copy. If setting it fails, the FileInfo is dropped
                        // and the move continues.
                        lManifestFileInfo.Attributes = FileAttributes.Archive;
                    }
                    catch
                    {
                        lManifestFileInfo = null;
                    }

                    // The updates copy is deleted only after a successful copy, so an exception
                    // during the copy keeps the source file. The finally block then deletes the
                    // updates manifest by the name PrivPItems.CUpdateFileNameOfManifest.
                    File.Delete(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
                }
                catch
                {
                }
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                     lMethodName,
                     "Manifest file moved from update to config directory");

		
                if (JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.Unknown) || JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.NewInstallation) || JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.NewInstallationPreInstalled))
                {
                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0179"));
                    JSGItems.Sleep(1000, 50, true);		// allow to show this message at least for this period...
                    // This modal confirmation blocks until OK is pressed. The status message and
                    // the one-second pause before it put the same text into the status line first.
                    lInstallationDialog.ShowModalDialog(JSGItems.Translate("SM0179"), GenericDialog.ESymbolImage.DownloadCheck,
                                                        JSGItems.EMessageButton.OK, null, false, JSGItems.EDialogResult.OK);
                }
                else
                {
                    if (sAlreadyInstalledVersion == new Version(0, 0, 0, 0)) // First Installation
                    {
                        JSConfigManager.SetStringRegistryKey(false, "", JSGItems.CKeyJSUpdateControlFilePrefix, "", true); // Delete Pre Installation Key...so that pre installation will no longer work
                        JSConfigManager.DeleteRegistryValue(false, "", JSGItems.CKeyJSUpdateControlFilePrefix, true);

                        JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0100"));
                        JSGItems.Sleep(1000, 50, true);		// allow to show this message at least for this period...
                        lInstallationDialog.ShowModalDialog(JSGItems.Translate("SM0100"),
                                                            GenericDialog.ESymbolImage.DownloadCheck,
                                                            JSGItems.EMessageButton.OK, null, false, JSGItems.EDialogResult.OK);
                    }
                    else
                    {
                        JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0112"));
                        JSGItems.Sleep(1000, 50, true);		// allow to show this message at least for this period...
                        lInstallationDialog.ShowModalDialog(JSGItems.Translate("SM0112"),
                                                            GenericDialog.ESymbolImage.DownloadCheck,
                                                            JSGItems.EMessageButton.OK, null, false, JSGItems.EDialogResult.OK);
                    }
                }

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                     lMethodName,
                     "Copy Manifest section finished.");


                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(45)");
                }


                // display messages that have been set in the script to be shown!
                if (JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.UpdatePreInstalled) ||
                    JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.SoftwareRunning) ||
                    JSGItems.PJSGItems.PInstallationStatus.Equals(
                        JSGItems.EInstallationStatus.SoftwareRunningWithDBAccess))
                {
                    // The manifest's information entries are shown only for updates of
                    // pre-installed or running software (status UpdatePreInstalled,
                    // SoftwareRunning or SoftwareRunningWithDBAccess). Each entry that passes the
                    // ValidUntilVersion filter appears as its own modal dialog in list order.
                    // InstallationInformation uses the download image and
                    // CustomerInstallationInformation uses the logo.
                    foreach (UpdateItemInfo lInfo3 in PUpdateItemInfos)
                    {
                        if ((lInfo3.ValidUntilVersion.Trim() == "") ||
                            (JSGItems.GetVersionNumber(JSGItems.VersionToString(lValidToVersionForItem, 2), 2) <=
                             JSGItems.GetVersionNumber(lInfo3.ValidUntilVersion.Trim(), 2)))
                        {
                            if (lInfo3.Type == UpdateItemInfo.EUpdateEntryType.InstallationInformation)
                            {
                                lInstallationDialog.ShowModalDialog(lInfo3.Message,
                                                                    GenericDialog.ESymbolImage.Download,
                                                                    JSGItems.EMessageButton.OK, null, true,
                                                                    JSGItems.EDialogResult.OK);
                            }
                            if (lInfo3.Type == UpdateItemInfo.EUpdateEntryType.CustomerInstallationInformation)
                            {
                                lInstallationDialog.ShowModalDialog(lInfo3.Message,
                                                                    GenericDialog.ESymbolImage.Logo,
                                                                    JSGItems.EMessageButton.OK, null, true, JSGItems.EDialogResult.OK);
                            }
                        }
                    }
                }

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest,
                     lMethodName, "Installation messages handled (if any).");


                if (JSGItems.PDebugStartup)
                {
                    System.Windows.Forms.MessageBox.Show(CClassname + "." + lMethodName + "(50)");
                }

                
                // The shared status changes only after all earlier steps have succeeded, which is
                // why the status-based message choices above still saw the value from before the
                // installation.
                JSGItems.PJSGItems.PInstallationStatus = JSGItems.EInstallationStatus.SoftwareInstalled;

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest,
                     lMethodName, "New installation status set (SoftwareInstalled).");

                JSGItems.PJSGItems.PUpdatedFromVersion = sAlreadyInstalledVersion;


                // restart
                if (JSGItems.PApplExitCode.Equals(JSGItems.EApplicationReturnCode.InstallUpdatesAndRestart))
                {
                    // Runs only when the exit code is InstallUpdatesAndRestart. The start
                    // application is stopped, then the main application is launched from
                    // PAppBinDirPath with the authorization key, the debug mode and -1 as
                    // space-separated arguments.
                    try
                    {
                        JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfStartApplication, "", true);

                        ProcessStartInfo pro = new ProcessStartInfo(JSGItems.PJSGItems.PFileNameOfMainApplication);
        
                        // Just in case... force to start from hard disk  (not used when using ClickOnce!)
                        pro.WorkingDirectory = JSGItems.PJSGItems.PAppBinDirPath;

                        pro.Arguments = JSGItems.PAuthorizationKey + " " + JSGItems.PDebugmode.ToString() + " -1";

                        // The restart notice is non-modal and centred, so Process.Start follows at
                        // once while it is shown.
                        lInstallationDialog.ShowNonModalDialog(JSGItems.Translate("SM0004"),
                                                               GenericDialog.ESymbolImage.DownloadInformation,
                                                               JSGItems.EMessageButton.None, null, HorizontalAlignment.Center, "", false, false,
                                                               null);
        
                        // Process.Start can return null when no new process is started. Otherwise
                        // WaitForExit blocks this method until the restarted main application
                        // exits, with the SM0004 window still shown.
                        Process prc = System.Diagnostics.Process.Start(pro);

                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest,
                             lMethodName, "Restarting " + JSGItems.PJSGItems.PFileNameOfMainApplication + ".");

                        if (prc != null)
                        {
                            prc.WaitForExit();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed restart is only logged. The method still closes the dialog and
                        // the main window and then returns true.
                        _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, lMethodName, ex.Message);

                        isHandOverInstallation = false;
                    }
                    
                    #region Close the dialog and the main window
                    
                    // The dialog is hidden against the main window and set to null, so the finally
                    // block does not hide it a second time.
                    if (lInstallationDialog != null)
                    {
                        lInstallationDialog.HideDialog(JSWPFGItems.PMainWindow, true);
                        lInstallationDialog = null;
                    }
                    if (JSWPFGItems.PMainWindow != null)
                    {
                        StartCloseTimer();
                    }
                    #endregion            
                }

            
                // Reached only after every step above, with or without a restart. This is the only
                // place where the return value becomes true.
                isHandOverInstallation = true;
            }
            catch (Exception ex)
            {
                // Any exception not handled by an inner catch lands here. The exit code is reset
                // to NoError, the message is logged, and the message is shown to the user after
                // the SM0101 or SM0113 prefix. The method then returns false.
                JSGItems.PApplExitCode = JSGItems.EApplicationReturnCode.NoError;

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest,
                     lMethodName, ex.Message);


                // PInstallationStatus is reset to Unknown before the error message is chosen
                // below.
                JSGItems.PJSGItems.PInstallationStatus = JSGItems.EInstallationStatus.Unknown;

                if (JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.UpdatePreInstalled) ||
                    JSGItems.PJSGItems.PInstallationStatus.Equals(JSGItems.EInstallationStatus.SoftwareRunning) ||
                    JSGItems.PJSGItems.PInstallationStatus.Equals(
                        JSGItems.EInstallationStatus.SoftwareRunningWithDBAccess))
                {
                    lInstallationDialog.ShowModalDialog(
                            JSGItems.Translate("SM0101") + ex.Message,
                            GenericDialog.ESymbolImage.DownloadError, JSGItems.EMessageButton.OK, null, true, JSGItems.EDialogResult.OK);
                }
                else
                {
                    lInstallationDialog.ShowModalDialog(
                            JSGItems.Translate("SM0113") + ex.Message,
                            GenericDialog.ESymbolImage.DownloadError, JSGItems.EMessageButton.OK, null, true, JSGItems.EDialogResult.OK);
                }
            }
            finally
            {
                // Cleanup

                try
                {
                    // Cleanup runs on every exit, including the early returns. The manifest named
                    // PrivPItems.CUpdateFileNameOfManifest is deleted from the updates directory,
                    // and File.Delete does not throw when that file is already gone. The dialog is
                    // hidden if it is still held, and errors in either step are swallowed so
                    // cleanup never replaces the method's result with an exception.
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest,
                         lMethodName,
                         "Removing Manifest from the updates directory.");

                    // always delete the manifest from the updates directory
                    File.Delete(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath,
                                             PrivPItems.CUpdateFileNameOfManifest));


                    try
                    {
                        if (lInstallationDialog != null)
                        {
                            lInstallationDialog.HideDialog(JSWPFGItems.PMainWindow, true);
                            lInstallationDialog = null;
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }
            // False after any early return or caught failure; true when the whole sequence ran.
            return isHandOverInstallation;
        }
    }
}
