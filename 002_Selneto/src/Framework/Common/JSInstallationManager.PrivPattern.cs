/*
 * Runs the startup installation work on a worker thread, driven by an eight-item parameter list.
 * It finds any existing installation through registry keys and candidate program folders and
 * checks it against a manifest, which sets PCurrentlyInstalledVersion and the global installation
 * status. Then it either asks the user whether to install, reinstall or update, or goes straight
 * to an internet or local-source transfer. Next it settles and creates the installation and data
 * directories, rebuilds the shared JSConfigManager.PJSConfigManager, installs .NET Framework 4 if
 * absent, and downloads, verifies, transfers and installs the manifest's files. Leaving the try
 * block by return or exception signals the worker thread as completed.
 */
namespace Selneto.Framework.Common 
{
  using System;
  using System.Collections;
	using System.IO;
  using System.Windows;
  using Selneto.Framework.WPF;
	using System.Net.NetworkInformation;
	using System.Diagnostics;

  #region GENERIC PART - NOT TO BE CHANGED BY THE PROGRAMMER
	public partial class JSInstallationManager
	{
	  #region THREAD METHOD
	  
		/// <summary>
		/// Thread entry point. sParameters must be an ArrayList of exactly eight items: [0] the
		/// worker thread, [2] verbosity, [3] a download-all flag, [4] the action name in upper
		/// case, [5] the update source, [6] the third-party installer file name and [7] the
		/// administrator-privilege flag. Any other shape returns at once.
		/// </summary>
		private void DoStartupWork (Object sParameters)
		{
		  // Method name passed to every _Log call in this method.
		  const string CMethod = "DoStartupWork";
      _Log (JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CMethod, "");

      // Ignore invalid calls
      if ((sParameters==null) ||  (((ArrayList)sParameters).Count!=8)) return;
      // Passed on to InstallUpdate near the end, after the files have been transferred.
      bool sNeedsAdministratorPrivilige = (bool)((ArrayList)sParameters) [7];
      // Signalled in the finally block, so the caller learns that the work has ended on every exit
      // from the try block.
      JSWorkerThread sJSWorkerThread = (JSWorkerThread)((ArrayList)sParameters) [0];
		  PCurrentlyInstalledVersion = new Version (0,0,0,0);
		  ThreadedGenericDialog _TGD = new ThreadedGenericDialog (JSWPFGItems.PMainWindow);
		  JSGItems.Sleep (500, 20, false);
		  // Decides whether the transfer and verification failures near the end also show a modal
		  // dialog or are only logged.
		  JSGItems.EVerboseType sVerbose = (JSGItems.EVerboseType) ((ArrayList)sParameters) [2];
		  bool sDownloadAllFiles = (bool) ((ArrayList)sParameters) [3];
		  // Compared below with enum names converted by ToUpperInvariant, so the caller must pass
		  // the upper-case form, e.g. "UNKNOWN" for EA0400Action.Unknown.
		  string sA0400Action = (string) ((ArrayList)sParameters) [4];
		  // Passed by ref to IsUpdateAvailableOnAnyInternetServer, which can replace it. Later
		  // steps read it to choose Server1, Server2 or the local source.
		  JSGItems.EWhichUpdateSource sWhichUpdateSource = (JSGItems.EWhichUpdateSource)((ArrayList)sParameters) [5];
		  // File name of the framework installer, resolved inside PAppThirdPartySoftwareDirPath
		  // when the framework has to be installed.
		  string sFileNameOfThirdPartyFileToBeInstalled = (string) ((ArrayList)sParameters) [6];

		  // Initialize
			string sInstallationDirectory = "";
			// An empty string means "not determined yet"; defaults are filled in later only when
			// the value is still empty.
			string sDataDirectory = "";
			// Local installation source directory. It is filled from the stored preference only
			// for a local-source transfer and cleared when an internet source is chosen.
			string sDVDInstallationSourceDir = "";
			bool sInstall = false;
			// Set only when the target directory existed before this run. Cleanup deletes only
			// directories this run created.
			bool sInstallationDirectoryPreexisting = false;

			// Other variables
			bool sInternetAvailable = JSGItems.IsInternetAvailable (InternetConnectivity.EWhichConnectionTestLogic.Default, -1, "", "", true, true);
			// Filled by ref from the server check; a non-empty value switches the source code
			// below to 1.
			string sMessage = "";
			// Source code: 1 means download from an internet server, 0 means use the local source
			// directory, and -1 means no usable source, which ends the run with an error dialog.
			int sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable = 0;

      // [i]updateControlFilePrefixes[/i]
			string sUpdateControlFilePrefixes = "";
			// A control-file prefix is used up front only for an internet download from a prefixed
			// server; every other case starts with an empty prefix.
			if (sA0400Action==EA0400Action.PerformInternetBasedDownload.ToString ().ToUpperInvariant()) {
			  if ( (sWhichUpdateSource==JSGItems.EWhichUpdateSource.Server1WithPrefix) || 
                  (sWhichUpdateSource==JSGItems.EWhichUpdateSource.Server2WithPrefix)) {
			    sUpdateControlFilePrefixes = JSGItems.PJSGItems.PJSUpdateControlFilePrefix;
        }
			}

      // Initialize
			Version sServer1CurrentVersion = new Version (0,0,0,0);
			Version sServer1PreviousVersion = new Version (0,0,0,0);
			Version sServer2CurrentVersion = new Version (0,0,0,0);
			Version sServer2PreviousVersion = new Version (0,0,0,0);
			// Rises step by step: NoExistingInstallation, then MainRegistryKeyExist, then
			// ApplicationDirectoryExist, then either OldVerifiedInstallationExist or
			// UnverifiedInstallationExist after manifest verification.
			EDeterminedInstallationStatus sDeterminedInstallationStatus = EDeterminedInstallationStatus.NoExistingInstallation;
      try {

        // Determine the registry subkeys of the main key for the current platform and for x86
        string cRegistrySubKeyOfMainKeyForCurrentPlatform = @"Software\" + JSGItems.PJSGItems.PNameOfCompanyShort + @"\" + JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
        // The Wow6432Node path is where the 32-bit registry view stores keys on a 64-bit system.
        string cRegistrySubKeyOfMainKeyForx86 = @"Software\Wow6432Node\" + JSGItems.PJSGItems.PNameOfCompanyShort + @"\" + JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
        // A non-empty instance identifier gives each instance its own key, e.g.
        // Software\Vendor\Tool becomes Software\Vendor\Tool-2 for identifier "2".
        if (!JSGItems.PInstanceIdentifier.Equals("")) {
          cRegistrySubKeyOfMainKeyForCurrentPlatform += "-" + JSGItems.PInstanceIdentifier;
          cRegistrySubKeyOfMainKeyForx86 += "-" + JSGItems.PInstanceIdentifier;
        }

        // Copy the values to the new keys in the registry
        if ( JSGItems.Is64BitOS() &&
             Directory.Exists (JSConfigManager.ReadStringRegistryKey (false, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyInstallationDirectory, "", true)) &&
             (!Directory.Exists (JSConfigManager.ReadStringRegistryKey (false, cRegistrySubKeyOfMainKeyForCurrentPlatform, JSGItems.CKeyInstallationDirectory, "", true)))) {
          // On a 64-bit OS, when the current main key points to an existing installation directory
          // but the platform key does not, the installation directory, data directory and prefix
          // values are copied over, and the platform key becomes the main key for the rest of the
          // run.
          JSConfigManager.SetStringRegistryKey (false, cRegistrySubKeyOfMainKeyForCurrentPlatform, JSGItems.CKeyInstallationDirectory, JSConfigManager.ReadStringRegistryKey (false, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyInstallationDirectory, "", true), true);
          JSConfigManager.SetStringRegistryKey (false, cRegistrySubKeyOfMainKeyForCurrentPlatform, JSGItems.CKeyDataDirectory, JSConfigManager.ReadStringRegistryKey (false, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyDataDirectory, "", true), true);
          JSConfigManager.SetStringRegistryKey (false, cRegistrySubKeyOfMainKeyForCurrentPlatform, JSGItems.CKeyJSUpdateControlFilePrefix, JSConfigManager.ReadStringRegistryKey (false, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyJSUpdateControlFilePrefix, "", true), true);
          JSGItems.PJSGItems.PAppRegistryMainKey = cRegistrySubKeyOfMainKeyForCurrentPlatform;
        } 
        // Reads the main key as possibly switched just above. A registry entry without a directory
        // leaves the status at MainRegistryKeyExist, which later leads to the reinstallation
        // dialog.
        if (JSConfigManager.RegistryEntryExists (false, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyInstallationDirectory, true)) {
          sDeterminedInstallationStatus = EDeterminedInstallationStatus.MainRegistryKeyExist;
        }

        // Assure that all users have access to this registry key
        JSConfigManager.PJSConfigManager.GrantAllAccessPermissionToRegistryKey (true, Path.Combine(@"Software\", JSGItems.PJSGItems.PNameOfCompanyShort));
        JSConfigManager.PJSConfigManager.GrantAllAccessPermissionToRegistryKey (false, Path.Combine(@"Software\", JSGItems.PJSGItems.PNameOfCompanyShort));

        // Check, whether installation exists in the expected location
        if (Directory.Exists (JSGItems.PJSGItems.PAppDirPath)) {
          // The expected application path wins over the fallbacks below, and only this branch
          // refreshes the installation manager copy.
          sDeterminedInstallationStatus = EDeterminedInstallationStatus.ApplicationDirectoryExist;
          sInstallationDirectory = JSGItems.PJSGItems.PAppDirPath;
          sDataDirectory = JSGItems.PJSGItems.PAppDataDirectory;
          JSGItems.PJSGItems.CopyUpdatedJSInstallationManager ();
        } else {
		
          // Check, whether installation exists in an alternative location
          string sCompanyAndApplicationPath = JSGItems.PJSGItems.PNameOfCompanyShort + @"\" + JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
          // Fallbacks are tried in the order ProgramFilesX86, ProgramFiles, then the Programs
          // folder, each with <company>\<application> appended. For all three the data directory
          // is placed under CommonApplicationData.
          if (Directory.Exists (JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.ProgramFilesX86), sCompanyAndApplicationPath, ""))) {
            sDeterminedInstallationStatus = EDeterminedInstallationStatus.ApplicationDirectoryExist;
				    sInstallationDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.ProgramFilesX86), sCompanyAndApplicationPath, "");
				    sDataDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData), sCompanyAndApplicationPath, "");
          } else if (Directory.Exists (JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.ProgramFiles), sCompanyAndApplicationPath, ""))) {
            sDeterminedInstallationStatus = EDeterminedInstallationStatus.ApplicationDirectoryExist;
				    sInstallationDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.ProgramFiles), sCompanyAndApplicationPath, "");
				    sDataDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData), sCompanyAndApplicationPath, "");
          } else if (Directory.Exists (JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.Programs), sCompanyAndApplicationPath, ""))) {
            sDeterminedInstallationStatus = EDeterminedInstallationStatus.ApplicationDirectoryExist;
				    sInstallationDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.Programs), sCompanyAndApplicationPath, "");
				    sDataDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData), sCompanyAndApplicationPath, "");
          }

        }	
			
				// Check the validity of the detected installation directory
				if (sDeterminedInstallationStatus.Equals (EDeterminedInstallationStatus.ApplicationDirectoryExist)) {
	        // The directory counts as a verified installation only when the manifest in its config
	        // subdirectory verifies and no listed file is reported missing.
	        if (VerifyAgainstManifest (
                JSGItems.CombinePath (sInstallationDirectory, JSGItems.CAppConfigDirName, _FileNameOfManifest), 
                sInstallationDirectory, 
                sDataDirectory, 
                "", 
                true, 
                EOptionalUpdatesDownloadStatus.Unknown)
              && (_PCountOfFilesNotAvailable<=0)) {
            // Only a verified installation supplies a real installed version and marks the
            // software as installed.
            sDeterminedInstallationStatus = EDeterminedInstallationStatus.OldVerifiedInstallationExist;
            PCurrentlyInstalledVersion = DetermineCurrentVersion (JSGItems.CombinePath (sInstallationDirectory, JSGItems.CAppConfigDirName, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
            JSGItems.PJSGItems.PInstallationStatus = JSGItems.EInstallationStatus.SoftwareInstalled;
          } else {
            // A failed check shows status message SM0190 for about two seconds and marks the
            // installation as corrupted, which later triggers the reinstallation dialog.
            JSGItems.LogImportantStatusMessage (JSGItems.Translate ("SM0190"));
            JSGItems.Sleep (2000, 50, true);
            sDeterminedInstallationStatus = EDeterminedInstallationStatus.UnverifiedInstallationExist;
            JSGItems.PJSGItems.PInstallationStatus = JSGItems.EInstallationStatus.InstallationCorrupted;
          }
        }

        // Interactive run. Which question is asked depends on the status: install for none,
        // reinstall for anything unverified, update for a verified installation. Declining any of
        // them closes through StartCloseTimer.
        if (sA0400Action==EA0400Action.Unknown.ToString().ToUpperInvariant()) {

			    // Only the NoExistingInstallation status reaches this dialog; a leftover registry
			    // entry alone does not.
			    if (sDeterminedInstallationStatus.Equals(EDeterminedInstallationStatus.NoExistingInstallation)) {
			      if (!GenericDialog.ShowModalDialog (JSGItems.Translate("SM0080"), 
                                            GenericDialog.ESymbolImage.Configuration, 
                                            JSGItems.EMessageButton.YesNo, 
                                            null, 
                                            JSGItems.EDialogResult.Yes,0).Equals(JSGItems.EDialogResult.Yes)) {
              StartCloseTimer ();
              return;
          	} else {
          		sInstall = true;
          	}
			    } else if (!sDeterminedInstallationStatus.Equals (EDeterminedInstallationStatus.OldVerifiedInstallationExist)) {
		      	// Reached for MainRegistryKeyExist, ApplicationDirectoryExist and
		      	// UnverifiedInstallationExist. The ##directory## placeholder in SM0071 is filled
		      	// with the expected application path.
		      	_Log (JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethod, "Reinstallation dialog starting now.");
			      if (!GenericDialog.ShowModalDialog (
                                            JSGItems.Translate ("SM0071").Replace ("##directory##", JSGItems.PJSGItems.PAppDirPath), 
                                            GenericDialog.ESymbolImage.Error, 
                                            JSGItems.EMessageButton.YesNo, 
                                            null, 
                                            JSGItems.EDialogResult.Yes,0).Equals(JSGItems.EDialogResult.Yes)) {
              StartCloseTimer ();
              return;
          	} else {
            		sInstall = true;
            	}
			  	}	else {
          	// Update prompt for a verified installation; ##currentversion## in SM0233 is replaced
          	// by the installed version.
          	_Log (JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethod, "Update dialog starting now.");
            if (!GenericDialog.ShowModalDialog (
                                          JSGItems.Translate ("SM0233").Replace ("##currentversion##",PCurrentlyInstalledVersion.ToString ()), 
                                          GenericDialog.ESymbolImage.Question, 
                                          JSGItems.EMessageButton.YesNo, 
                                          null, 
                                          JSGItems.EDialogResult.Yes,0).Equals(JSGItems.EDialogResult.Yes)) {
              StartCloseTimer ();
              return;
          	} else {
          		sInstall = true;
          	}
			  	}
			  } else if ((sA0400Action==EA0400Action.PerformInternetBasedDownload.ToString().ToUpperInvariant()) || 
			      (sA0400Action==EA0400Action.PerformInternetBasedRepair.ToString().ToUpperInvariant())) {
          // Internet download and repair start with source code 1, i.e. a server.
          sInstall = true;
          sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable = 1;
			  } else if (sA0400Action==EA0400Action.PerformLocalSourceBasedTransfer.ToString().ToUpperInvariant()) {
          // A local-source transfer starts with source code 0 and takes its directory from the
          // stored preference; an empty preference later skips the transfer step.
          sInstall = true;
          sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable = 0;
			    sDVDInstallationSourceDir = JSConfigManager.PJSConfigManager.GetStringPreference (false, JSGItems.CKeyInstallationUpdatesSourcePath, "");
			  }
			
				// Perform the installation
				if (sInstall) {

          // Check for privileges
          if (!JSGItems.DoesCurrentUserUseAdministratorPrivileges () && (!(GenericDialog.ShowModalDialog (JSGItems.Translate("SM0085"), GenericDialog.ESymbolImage.Warning, JSGItems.EMessageButton.YesNo, null, JSGItems.EDialogResult.No, 0).Equals(JSGItems.EDialogResult.Yes)))) {
						// Message logged just before the non-administrator run is closed.
						_Log (JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethod, "Current user is not admin");
            StartCloseTimer ();
            return;
					}

					// Configure the installation directory
					if (sInstallationDirectory.Equals ("")) {
						// With no installation found, the default target is <program
						// files>\<company>\<application>.
						if (!Environment.SpecialFolder.ProgramFilesX86.Equals ("")) {
							sInstallationDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.ProgramFilesX86), JSGItems.PJSGItems.PNameOfCompanyShort, JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
						} else {
							sInstallationDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.ProgramFiles), JSGItems.PJSGItems.PNameOfCompanyShort, JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
						}
					}

					// Check whether the default installation directory already existed.
					sInstallationDirectoryPreexisting = Directory.Exists (sInstallationDirectory);

					// Create the default installation directory, if necessary
          if (!Directory.Exists (sInstallationDirectory)) {
						// Creating the directory needs administrator rights. Without them SM0119
						// is shown and the method returns.
						if (!JSGItems.DoesCurrentUserUseAdministratorPrivileges ()) {
						  GenericDialog.ShowModalDialog (JSGItems.Translate ("SM0119"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
							return;
						}
            JSFileHelper.CreateDirectory (sInstallationDirectory, false);
          } 

					// Let the user select her/his preferred installation directory
          string sInstallationDirectorySelected = sInstallationDirectory;
	        // The folder dialog is skipped when a verified or unverified installation exists, so
	        // such a directory is kept in place. The trailing backslash is removed so the result
	        // compares equal to the default.
	        if (!((sDeterminedInstallationStatus.Equals(EDeterminedInstallationStatus.OldVerifiedInstallationExist)) || 
	              (sDeterminedInstallationStatus.Equals(EDeterminedInstallationStatus.UnverifiedInstallationExist)))) {
            sInstallationDirectorySelected = GenericDialog.ShowModalFolderDialog (
                                                    JSGItems.Translate("SM0084"), 
                                                    GenericDialog.ESymbolImage.Configuration, 
                                                    null, 
                                                    HorizontalAlignment.Left, 
                                                    null, 
                                                    "", 
                                                    "", 
                                                    "", 
                                                    JSGItems.Translate ("SM0084"), 
                                                    sInstallationDirectory, 
                                                    false).TrimEnd('\\');
          }

					// Check, whether the user had been prompted for a root directory
					if ((!sInstallationDirectoryPreexisting) && (sInstallationDirectorySelected.ToUpperInvariant().StartsWith (Environment.GetFolderPath (Environment.SpecialFolder.Desktop).ToUpperInvariant()))) {  // => User was prompted for a new installation directory 
  				  // A new installation may not be placed under the desktop folder; the prefix test
  				  // is case-insensitive. After the error, the freshly created default directory is
  				  // removed and the run closes.
  				  GenericDialog.ShowModalDialog (JSGItems.Translate("SM0090"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
					  if (!sInstallationDirectoryPreexisting) {
					    try {
					      // Directory.Delete without the recursive flag throws on a non-empty
					      // directory; any exception is ignored and the directory remains.
					      Directory.Delete (sInstallationDirectory);
					    } catch (Exception e) {
					    }
					  }
    				StartCloseTimer ();
    				return;
					}

					// Delete default installation directory, if it is not the selected one
					if ((!sInstallationDirectorySelected.Trim().ToUpperInvariant().Equals(sInstallationDirectory.Trim().ToUpperInvariant())) && (!sInstallationDirectoryPreexisting)) {
					  try {
					    Directory.Delete (sInstallationDirectory);
					  } catch (Exception e) {
					  }
					}
					// From here on the user's choice is the installation directory; an empty
					// selection ends the run.
					sInstallationDirectory = sInstallationDirectorySelected.Trim();
					if (sInstallationDirectory.Equals ("")) {
						StartCloseTimer ();
						return;
					}
					_Log (JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethod, "Target installation directory = " + sInstallationDirectory);

          // Configure the data directory
					bool sSuccess = false;
					// Without a detected installation, data goes to <common application
					// data>\<company>\<application>.
					if (sDataDirectory.Equals ("")) {
            sDataDirectory = JSGItems.CombinePath (System.Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData), JSGItems.PJSGItems.PNameOfCompanyShort, JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
					}

					// Set/create the directories
          Selneto.Applications.CompanySpecificItems.PrivPItems.PPrivPItems.SetDirectoryPaths (sInstallationDirectory, sDataDirectory, JSGItems.PJSGItems.PUserDataRootPath, true);

					// Create the application directories
					if (_DCheckAndCreateBasicApplicationDirectories != null) {
						// If no delegate is registered, sSuccess stays false and the run ends with
						// the "could not be created" dialog.
						sSuccess = _DCheckAndCreateBasicApplicationDirectories (sInstallationDirectory, sDataDirectory, false);
					}

					// Proceed in depence of whether the creation of directories was successful.
					if (sSuccess) {
						_Log (JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethod, "Application's subdirectories created.");
            // The permission root is cut back to end at the first case-insensitive match of the
            // company short name, e.g. C:\Apps\Vendor\Tool with company Vendor gives Substring(0,
            // 8 + 6) = C:\Apps\Vendor. Without a match the full path is used.
            string sDirectoryRightStart = "";
  					try {
              sDirectoryRightStart = sInstallationDirectory;
              if (sInstallationDirectory.ToLowerInvariant().IndexOf (JSGItems.PJSGItems.PNameOfCompanyShort.ToLowerInvariant()) >= 0) {
                sDirectoryRightStart = sInstallationDirectory.Substring (0, sInstallationDirectory.ToLowerInvariant().IndexOf (JSGItems.PJSGItems.PNameOfCompanyShort.ToLowerInvariant()) + JSGItems.PJSGItems.PNameOfCompanyShort.Length).TrimEnd ('\\');
              }
  				  } catch {
  					}
				    // The program directory stays writable by administrators only; the data directory by everybody.
				    JSGItems.SetDirectoryWritePermission ("", "", JSGItems.EBuiltInWindowsAccount.Administrators, sDirectoryRightStart);
  					try {
  					  // Same cut-back as above, applied to the data directory before granting
  					  // write access to everybody.
  					  sDirectoryRightStart = sDataDirectory;
              if (sDataDirectory.ToLowerInvariant().IndexOf (JSGItems.PJSGItems.PNameOfCompanyShort.ToLowerInvariant()) >= 0) {
                sDirectoryRightStart = sDataDirectory.Substring (0, sDataDirectory.ToLowerInvariant().IndexOf (JSGItems.PJSGItems.PNameOfCompanyShort.ToLowerInvariant()) + JSGItems.PJSGItems.PNameOfCompanyShort.Length).TrimEnd ('\\');
              }
  				  } catch {
  					}
				    JSGItems.SetDirectoryWritePermission ("", "", JSGItems.EBuiltInWindowsAccount.Everybody, sDirectoryRightStart);

            // Note that the creation of directories and setting of their access rights
  					if (JSGItems.PDebugStartup) {
					    // Numbered checkpoints (10, 20, 30, 40, 50) appear as message boxes only
					    // when PDebugStartup is set, to trace how far startup got.
					    System.Windows.Forms.MessageBox.Show (CClassname+"."+CMethod+"(10)");
					  }

    				// Create/Read Configuration File
            JSConfigManager.PJSConfigManager = new JSConfigManager (Path.Combine (JSGItems.PJSGItems.PAppDataDirectory, JSGItems.PFileNameOfApplicationConfigFile), 
                                Selneto.Applications.CompanySpecificItems.PrivPItems.PDefaultContensOfApplicationSettingsFile, 
                                Path.Combine (JSGItems.PJSGItems.PUserDataRootPath, JSGItems.PFileNameOfUserConfigFile), 
                                Selneto.Applications.CompanySpecificItems.PrivPItems.PDefaultContentsOfUserSettingsFile, 
                                JSGItems.PJSGItems.PAppRegistryMainKey, true, true, true, true, true, true, (!JSGItems.PAtSelneto));
    				if (JSGItems.PDebugStartup) {
					    System.Windows.Forms.MessageBox.Show (CClassname+"."+CMethod+"(20)");
					  }
  				} else {
  				  // Fixed, untranslated text, unlike the other dialogs, which use translated
  				  // message keys.
  				  GenericDialog.ShowModalDialog ("The application directories could not be created", GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
    				StartCloseTimer ();
    				return;
          }
				  if (JSGItems.PDebugStartup) {
					  System.Windows.Forms.MessageBox.Show (CClassname+"."+CMethod+"(30)");
				  }

				  // Check, whether an old version is concerned (in which case the fresh install can be skuiped)
          if (sDeterminedInstallationStatus != EDeterminedInstallationStatus.OldVerifiedInstallationExist) {
            JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0191"));
            JSGItems.Sleep (2000, 50, true);
          }

  				if (JSGItems.PDebugStartup) {
					  System.Windows.Forms.MessageBox.Show (CClassname+"."+CMethod+"(40)");
				  }

  				// Check for internet availability
  				if ( (sA0400Action==EA0400Action.Unknown.ToString().ToUpperInvariant()) ||  (sA0400Action==EA0400Action.PerformInternetBasedRepair.ToString().ToUpperInvariant())) {
  				  // If the internet availability has not been directly set, clarify it now.
            if (PInternetBasedInstallation.HasValue && (PInternetBasedInstallation == false)) {
              sInternetAvailable = false;
            } else if (!sInternetAvailable) {
				      sInternetAvailable = JSGItems.IsInternetAvailable (InternetConnectivity.EWhichConnectionTestLogic.Default, -1, "", "", true, true);
  				  }

            // Update sUpdateControlFilePrefixes
  					sUpdateControlFilePrefixes = JSGItems.PJSGItems.PJSUpdateControlFilePrefix;
  					if (!sUpdateControlFilePrefixes.Equals ("")) { _Log (JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethod, "Update Control File Prefix = " + sUpdateControlFilePrefixes);}

				    // Check whether external updates are available through any web server (suppress corresponding dialog window)
				    if (sInternetAvailable) {
              // Queries the servers without showing a dialog. It fills the four server versions,
              // may change sWhichUpdateSource, and writes sMessage; the status line is cleared
              // afterwards.
              IsUpdateAvailableOnAnyInternetServer (false, PCurrentlyInstalledVersion, 
                                sUpdateControlFilePrefixes, false, 
                                false, false, "", "", "", true, 
                                ref sServer1CurrentVersion, ref sServer1PreviousVersion, ref sServer2CurrentVersion, ref sServer2PreviousVersion, 
                                ref sWhichUpdateSource, ref sMessage);
              JSGItems.LogImportantStatusMessage ("");
              if (!sMessage.Equals ("")) {
                sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable = 1;
              } 
            } else {
              if (sDVDInstallationSourceDir.Equals ("")) {
                // Offline with no local source directory: SM0107 is shown and the run closes
                // before the generic no-source handling.
                sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable = -1;
                _Log (JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethod, "No DVD and no internet connection available.");
                GenericDialog.ShowModalDialog (JSGItems.Translate("SM0107"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
                StartCloseTimer ();
                return;
              } else {
                sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable = 0;
              }
            }

				    if (JSGItems.PDebugStartup) { System.Windows.Forms.MessageBox.Show (CClassname+"."+CMethod+"(50)"); }
            // A code still at 0 becomes -1. For example, an interactive run that is online but
            // gets an empty sMessage goes 0 to -1 and ends at the error dialog below; a repair run
            // keeps its preset 1.
            if (sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable.Equals(0)) {
              sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable = -1;
            }
          }

          // Take further action, if no valid installation source is available
          if (sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable<0) {
            _Log (JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, CMethod, "No valid local installation source and no internet connection available.");
            // The connection is probed again only to choose the message: SM0107 when online,
            // SM0234 when offline.
            if (JSGItems.IsInternetAvailable (InternetConnectivity.EWhichConnectionTestLogic.Default, -1, "", "", true, true)) {
              GenericDialog.ShowModalDialog (JSGItems.Translate("SM0107"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
            } else {
              GenericDialog.ShowModalDialog (JSGItems.Translate("SM0234"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
            }
            StartCloseTimer ();
            return;
          } else if (sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable.Equals(1)) {
            // With a server chosen, the local source directory is cleared both here and in the
            // stored preference, so later runs do not reuse it.
            sDVDInstallationSourceDir = "";
            JSConfigManager.PJSConfigManager.SetStringPreference (false, JSGItems.CKeyInstallationUpdatesSourcePath, "");
          } 

          // Let the user know what is expected to happen now
          JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0193"));

          // Initialize
          EFileResultStatus sFileResultStatus = EFileResultStatus.Unknown;

          // First, potentially ask the user, which server to use (if both servers indicate that updates are available)
          if (   ( (sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable.Equals(0)) && (!sDVDInstallationSourceDir.Equals("")) ) 
              || ( (sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable.Equals(1)) ) )
          {

            // Correct sA0400Action
            if ( (sBehaviourInCaseOfInternetAndLocalUpdDirNotAvailable.Equals(0)) && (!sDVDInstallationSourceDir.Equals("")) ) {
              // From here the action holds the plain enum name, not the upper-case form, and is
              // compared that way in the transfer block below.
              sA0400Action = EA0400Action.PerformLocalSourceBasedTransfer.ToString();
            } else {
              sA0400Action = EA0400Action.PerformInternetBasedDownload.ToString();
            }

            // Update sUpdateControlFilePrefixes
            if (sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1) || (sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server2))) {
              sUpdateControlFilePrefixes = ""; // Obiously, this prefix must be empty then
            } 

            // Collect the subscribers of status messages via IPC
            string sParametersSentViaIPC = "";
            // Joins the subscribers with CParameterSeperator, e.g. "a" and "b" give "a" +
            // separator + "b"; no subscribers give an empty string.
            foreach (string sSubscriberOfStatusMessagesViaIPC in PSubscriberOfStatusMessagesViaIPC) {
              if (!sParametersSentViaIPC.Equals ("")) {
                sParametersSentViaIPC += JSGItems.CParameterSeperator + sSubscriberOfStatusMessagesViaIPC;
              } else {
                sParametersSentViaIPC = sSubscriberOfStatusMessagesViaIPC;
              }
            }

				    // The framework installer runs only when none of the three detection checks
				    // succeeds and the exact client version is below 4.0.0.0.
				    if (!FrameworkVersionDetection.IsInstalled (FrameworkVersion.Fx40ClientVersion) && !FrameworkVersionDetection.IsInstalled (FrameworkVersion.Fx40FullVersion) && !FrameworkVersionDetection.IsInstalled (FrameworkVersion.Fx45OrHigher) && (FrameworkVersionDetection.GetExactVersion (FrameworkVersion.Fx40ClientVersion) < new Version (4,0,0,0))) {
              JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0218"));
              JSGItems.Sleep (100, 50, true);
              FileInfo sFI = null; 
              try {
                sFI = new FileInfo (JSGItems.CombinePath (JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, sFileNameOfThirdPartyFileToBeInstalled, ""));
                if (sFI!=null) {
                  if (sFI.Exists) {
                    // An existing installer file whose length differs from this expected byte
                    // count is deleted so that it is fetched again.
                    if (!sFI.Length.Equals (43000680)) {
                      File.Delete (JSGItems.CombinePath (JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, sFileNameOfThirdPartyFileToBeInstalled, ""));
                    }
                  } 
                }
              } catch {
              }
              if (!File.Exists (JSGItems.CombinePath (JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, sFileNameOfThirdPartyFileToBeInstalled, ""))) {
                // First attempt: download from the third-party server with the expected length and
                // a 7200 timeout argument.
                sFileResultStatus = TransferFileFrom3rdPartyServer (true, "https://download.microsoft.com/download/5/6/2/562A10F9-C9F4-4313-A044-9C94E0A8FAC8/dotNetFx40_Client_x86_x64.exe", 43000680, "", "", JSGItems.CombinePath (JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, sFileNameOfThirdPartyFileToBeInstalled, ""), true, 7200, false, false, false, "NET");
                // If the download did not succeed, any partial file is deleted and the installer
                // is fetched from the configured update source instead. The first argument is true
                // for every source except LocalSource, the second for both Server1 variants.
                if (sFileResultStatus != EFileResultStatus.FileDownloaded) {
                  try {
                    File.Delete (JSGItems.CombinePath (JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, sFileNameOfThirdPartyFileToBeInstalled, ""));
                  } catch {
                  }

                  sFileResultStatus = TransferFile (!(sWhichUpdateSource==JSGItems.EWhichUpdateSource.LocalSource), (sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1) || sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1WithPrefix)), true, sDVDInstallationSourceDir, sFileNameOfThirdPartyFileToBeInstalled, "", "", "", "", JSGItems.CombinePath (JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, sFileNameOfThirdPartyFileToBeInstalled, ""), true, 7200, false, false, false, "NET");
                  // The background worker is cancelled after each TransferFile call in this
                  // method.
                  CancelBackgroundWorker (true, true);
                }
              }

              if (File.Exists (JSGItems.CombinePath (JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, sFileNameOfThirdPartyFileToBeInstalled, ""))) {
                JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0220"));
                JSGItems.Sleep (200, 50, true);
                ProcessStartInfo startInfo = new ProcessStartInfo (JSGItems.CombinePath (JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, sFileNameOfThirdPartyFileToBeInstalled, ""));
                startInfo.WorkingDirectory = JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath;
                if (JSGItems.PDebugmode) {
                  // Debug mode runs the installer passively and shows its final error; otherwise
                  // it runs quietly. Both suppress a restart.
                  startInfo.Arguments = " /passive /norestart /showfinalerror";
                } else {
                  startInfo.Arguments = " /q /norestart ";
                }
                try {
                  Process process = Process.Start (startInfo);
                  if (process != null) {
                    // Blocks this worker thread with short sleeps until the installer process
                    // ends.
                    while (process != null && !process.HasExited) {
                      JSGItems.Sleep (100, 50, false);
                    }
                    // Success is judged by detecting the framework again, not by the installer's
                    // exit code.
                    if (FrameworkVersionDetection.IsInstalled (FrameworkVersion.Fx40ClientVersion) || FrameworkVersionDetection.IsInstalled (FrameworkVersion.Fx40FullVersion) || FrameworkVersionDetection.IsInstalled (FrameworkVersion.Fx45OrHigher) || (FrameworkVersionDetection.GetExactVersion (FrameworkVersion.Fx40ClientVersion) > new Version (4,0,0,0))) {
                      JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0221"));
                      JSGItems.Sleep (200, 50, true);
                    } else {
                      JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0222"));
                      JSGItems.Sleep (200, 50, true);
                      GenericDialog.ShowModalDialog (JSGItems.Translate("SM0222"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                      // Without the framework the application cannot continue, so the whole
                      // process ends with exit code -1 after the error dialog.
                      Environment.Exit (-1);
                      return;
                    }
                  } else {
                    // Process.Start returned null, so no installer process can be watched; the
                    // process ends with -1.
                    JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0223"));
                    JSGItems.Sleep (200, 50, true);
                    GenericDialog.ShowModalDialog (JSGItems.Translate("SM0223"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                    Environment.Exit (-1);
                    return;
                  }
                } catch (Exception e) {
                  // A failed start shows SM0224 with the exception text, then the process exits
                  // with -1.
                  JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0224") + e.Message);
                  JSGItems.Sleep (200, 50, true);
                  GenericDialog.ShowModalDialog (JSGItems.Translate("SM0224")+" Error : " + e.Message, GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                  Environment.Exit (-1);
                  return;
                }
              } else {
                // Reached when neither transfer produced the installer file.
                JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0219"));
                JSGItems.Sleep (200, 50, true);
                GenericDialog.ShowModalDialog (JSGItems.Translate("SM0219"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                Environment.Exit (-1);
                return;
              }
            }
        
            // Reset status
            sFileResultStatus = EFileResultStatus.Unknown;

            // Check for atomatically detectable available updates and notify the user, if this is desirable
            IsUpdateAvailable (true, PCurrentlyInstalledVersion,(sDVDInstallationSourceDir.Equals("")), (sWhichUpdateSource.Equals(JSGItems.EWhichUpdateSource.Server1) || sWhichUpdateSource.Equals(JSGItems.EWhichUpdateSource.Server1WithPrefix)), 
                    sDVDInstallationSourceDir, sUpdateControlFilePrefixes, true, true, true, "", sParametersSentViaIPC, sA0400Action, sWhichUpdateSource);
          }

          // In case there was no internet connection, but LocalUpdDir was shared, work with the LocalUpdDir
				  if ((sA0400Action.Equals(EA0400Action.PerformLocalSourceBasedTransfer.ToString ())) || 
				      (sA0400Action.Equals(EA0400Action.PerformInternetBasedDownload.ToString ())))
				  {

            // Reset status
            sFileResultStatus = EFileResultStatus.Unknown;

            // Basic information
					  JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0194"));
					  // Short pause so the status message SM0194 stays readable.
					  JSGItems.Sleep (2000, 50, true);
            // Fetches the update manifest into the user temp path. The version folder is the
            // available update version with dots turned into underscores, and a 25 timeout
            // argument is passed.
            sFileResultStatus = TransferFile (!(sWhichUpdateSource==JSGItems.EWhichUpdateSource.LocalSource), (sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1) || sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1WithPrefix)), true, sDVDInstallationSourceDir, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, "", JSGItems.VersionToString (PAvailableInternetUpdateVersion, 2).Replace ('.','_'), "", 
                       "", JSGItems.CombinePath (JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""), true, 25, false, false, false, 
                       "Manifest");
            CancelBackgroundWorker (true, true);
            // Only a downloaded or copied manifest continues; any other result ends this block
            // without a message.
            if ((sFileResultStatus==EFileResultStatus.FileDownloaded)||(sFileResultStatus==EFileResultStatus.FileCopied)) {
		    		  JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0175"));
		    		  JSGItems.Sleep (2000, 50, true);
		          Version sCurrentVersion = new Version (0,0,0,0);
		          Version sPreviousVersion = new Version (0,0,0,0);
					    // An unreadable manifest logs SM0196 and returns from the method.
					    if (ReadManifestFile (Path.Combine (JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest))) {
		    		    JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0195"));
		    		    JSGItems.Sleep (2000, 50, true);
						  } else {
		    		    JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0196"));
		    		    JSGItems.Sleep (2000, 50, true);
				  	    return;
				      }

					    // Checks the current application directories against the new manifest with
					    // optional files set to AlwaysDownload, before any file is transferred.
					    if (VerifyAgainstManifest (JSGItems.CombinePath (JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""), JSGItems.PJSGItems.PAppDirPath, JSGItems.PJSGItems.PAppDataDirectory, "", true, EOptionalUpdatesDownloadStatus.AlwaysDownload)) {
    					  JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0197"));
		    			  JSGItems.Sleep (2000, 50, true);
                if (PCurrentlyInstalledVersion==new Version (0,0,0,0)) {
            			GenericDialog.ShowModalDialog (JSGItems.Translate("SM0228"), GenericDialog.ESymbolImage.ConnectionWarning, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                }
						    string sUpdateSubDirectory = "";
	      		    if (sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1) || sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1WithPrefix)) {
                  sUpdateSubDirectory = JSGItems.PJSGItems.PJSUpdateBaseURLServer1.Substring (JSGItems.PJSGItems.PJSUpdateBaseURLServer1.IndexOf ('/', 7), JSGItems.PJSGItems.PJSUpdateBaseURLServer1.Length - JSGItems.PJSGItems.PJSUpdateBaseURLServer1.IndexOf ('/', 7)).Trim(new char[] {'/'}) + @"/" + JSGItems.VersionToString (PAvailableInternetUpdateVersion, 2).Replace ('.','_');
                } else if (!JSGItems.PJSGItems.PJSUpdateBaseURLServer2.Equals ("")) {
                  sUpdateSubDirectory = JSGItems.PJSGItems.PJSUpdateBaseURLServer2.Substring (JSGItems.PJSGItems.PJSUpdateBaseURLServer2.IndexOf ('/', 7), JSGItems.PJSGItems.PJSUpdateBaseURLServer2.Length - JSGItems.PJSGItems.PJSUpdateBaseURLServer2.IndexOf ('/', 7)).Trim(new char[] {'/'}) + @"/" + JSGItems.VersionToString (PAvailableInternetUpdateVersion, 2).Replace ('.','_');
                }
		    		    // The progress bar is shown only when files are missing and have to be
		    		    // transferred.
		    		    if (PSizeOfFilesNotAvailable > 0) {
		    		      if (EvSetProgressbarVisibilty != null) EvSetProgressbarVisibilty (true);
		    		    }
		    			  JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0173"));
                // Transfers the manifest's files to the updates directory. Only when that succeeds
                // does InstallUpdate run, receiving the privilege flag from the parameter list and
                // the installed version.
                if (StartTransferingFilesToUpdatesDirectory (Path.Combine (JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest), JSGItems.PJSGItems.PAppDirPath, JSGItems.PJSGItems.PAppDataDirectory, PCurrentlyInstalledVersion, true, (sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1) || sWhichUpdateSource.Equals (JSGItems.EWhichUpdateSource.Server1WithPrefix)), "", "", "", JSGItems.VersionToString (PAvailableInternetUpdateVersion, 2).Replace ('.','_'))) {
		    	        if (EvSetProgressbarVisibilty != null) EvSetProgressbarVisibilty (false);
		    			    JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0198"));
    					    JSGItems.Sleep (2000, 50, true);
    					    JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0199"));
					        if (!InstallUpdate (true, false, sNeedsAdministratorPrivilige, PCurrentlyInstalledVersion)) {
    					      JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0201"));
    					      JSGItems.Sleep (2000, 50, true);
		              } else {
    				        // After a successful install on a 64-bit OS, the Wow6432Node key tree
    				        // is deleted if its installation directory exists, e.g. subkey Tool-2
    				        // under Software\Wow6432Node\Vendor\ for instance identifier "2".
    				        if (JSGItems.Is64BitOS() && Directory.Exists(JSConfigManager.ReadStringRegistryKey (false, cRegistrySubKeyOfMainKeyForx86, JSGItems.CKeyInstallationDirectory, "", true))) {
                      string sApplicationNameInSoftwareShort = JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
                      if (!JSGItems.PInstanceIdentifier.Equals ("")) {
                        sApplicationNameInSoftwareShort += "-" + JSGItems.PInstanceIdentifier;
                      }
				              JSConfigManager.DeleteRegistrySubKeyTree (false, @"Software\Wow6432Node\" + JSGItems.PJSGItems.PNameOfCompanyShort + @"\", sApplicationNameInSoftwareShort, true);
					          }
                  }
		    		    } else {
		    			    // Failed file transfer: the progress bar is hidden and SM0202 is
		    			    // logged. The modal dialog appears only for the three listed verbosity
		    			    // levels.
		    			    if (EvSetProgressbarVisibilty != null) EvSetProgressbarVisibilty (false);
		    			    JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0202"));
		    		      if ((sVerbose==JSGItems.EVerboseType.AllMessages) || (sVerbose==JSGItems.EVerboseType.OnlyConfirmationAndWarningAndErrorMessages) || (sVerbose==JSGItems.EVerboseType.OnlyErrorMessages)) {
			    				  GenericDialog.ShowModalDialog (JSGItems.Translate("SM0202"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
			    				}
				    	  }
					    } else {
  						  // The manifest did not verify against the application directories:
  						  // SM0203 is logged, and with debug mode on, each collected error message
  						  // is also shown.
  						  JSGItems.LogImportantStatusMessage (JSGItems.Translate("SM0203"));
		    		    if ((sVerbose==JSGItems.EVerboseType.AllMessages) || (sVerbose==JSGItems.EVerboseType.OnlyConfirmationAndWarningAndErrorMessages) || (sVerbose==JSGItems.EVerboseType.OnlyErrorMessages)) {
			    			  GenericDialog.ShowModalDialog (JSGItems.Translate("SM0203"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
				    	  }
					  	  if (JSGItems.PDebugmode) {
					  	    foreach (string sErrorMessage in PErrorMessage) {
					  	  	  System.Windows.Forms.MessageBox.Show (sErrorMessage);
					  	    }
					  	  }
				      }
				    }
				  }
			  }
		  } catch (Exception innerE) {
				// Any exception in the installation work is logged at the highest priority and not
				// rethrown.
				_Log (JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CMethod, innerE.ToString());
			} finally {
			  // Runs after a return or exception inside the try block, so the waiting side learns
			  // that the thread has finished.
			  sJSWorkerThread.SignalThreadIsCompleted ();
			}
		}
		#endregion
	}
	#endregion
}
