/*
 * Applies one update-list entry that installs a third-party component or performs a system setup
 * step: a device driver setup program, the CodeMeter runtime, a default CodeMeter license, desktop
 * or Start menu shortcuts, or Windows Firewall rules. Each kind has its own guarded block. The
 * block first checks the entry's type and action, and for drivers and the runtime also the
 * platform against the OS bitness. It then checks the entry's language and ValidUntilVersion, and
 * compares against what IsComponentAlreadyInstalled reports before acting. After a successful
 * action, RegisterInstalledComponent records the entry, so a later comparison sees it as
 * installed. Most blocks return early; an entry that matches no block, or one handled by the
 * firewall block, reaches the final return with true, and any exception is logged and yields
 * false.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Microsoft.Win32;
using Selneto.Framework.Common;
using Selneto.Framework.WPF;

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {
        /// <summary>
        /// Checks the installation entry and takes appropriate actions
        /// </summary>
        /// <param name="sEntry">The entry describing the desired action</param>
        /// <param name="sCurrentApplicationVersion">the current version we are running</param>
        /// <param name="sOnlyCheck">if true then only the check is performed without taking actions</param>
        /// <param name="sIgnoreRegistryPermissions">override registry permissions dialog, must be handled by the caller</param>
        /// <returns>True if successfull for this entry</returns>
        public bool CheckAndInstall3rdPartyInstallationEntry(UpdateItemInfo sEntry, Version sCurrentApplicationVersion, bool sOnlyCheck, bool sIgnoreRegistryPermissions)
        {
            // lResult starts as true, so an entry that matches no block below, or that is rejected
            // by its language or version filter, is not treated as an error and the method returns
            // true for it at the end.
            bool lResult = true;

            try
            {
                // Only the method entry is logged here; the entry's SourceName appears in the
                // later log lines of the block that handles it.
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", "");

                Version installedversion = new Version(0, 0, 0, 0);
                // Holds the full path of the file a block runs or registers. It is built from the
                // entry's DestinationDir and DestinationName after placeholder substitution.
                string lQualifiedNameOfTargetGSetup = "";
                // Replaced by a fresh instance in the driver and firewall blocks right before the
                // OS version is needed.
                OperatingSystemVersion osversion = new OperatingSystemVersion();

                #region Device driver

                // Because && binds tighter than ||, this reads as: a driver type, and either (X86,
                // INSTALL, 32-bit OS) or (X64, INSTALL, 64-bit OS). Example: Plattform "x64" with
                // Action "Install" on a 64-bit OS passes, since both strings are upper-cased
                // first. "x86" on the same OS fails, and no later block accepts a driver type, so
                // the method returns true without doing anything.
                if (((sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentUnsignedDriver)) || (sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentSignedDriver))) &&
                    ((sEntry.Plattform.ToUpperInvariant().Equals("X86")) && (sEntry.Action.ToUpperInvariant().Equals("INSTALL")) && (!JSGItems.Is64BitOS()) ||
                     (sEntry.Plattform.ToUpperInvariant().Equals("X64")) && (sEntry.Action.ToUpperInvariant().Equals("INSTALL")) && (JSGItems.Is64BitOS())))
                {
                    // The entry applies when its language is empty, "all", or the abbreviation of
                    // the current UI language. Only the entry side is lower-cased before the
                    // comparison.
                    if ((sEntry.LanguageStr.ToLowerInvariant() == "") || (sEntry.LanguageStr.ToLowerInvariant() == "all") || (sEntry.LanguageStr.ToLowerInvariant() == JSGItems.LanguageToStrAbbreviation(JSGItems.PJSGItems.PCurrentLanguage)))
                    {
                        // An empty ValidUntilVersion means no upper limit. Otherwise the entry
                        // applies only while the running application's version number, as computed
                        // by JSGItems.GetVersionNumber, is at most the number computed from the
                        // limit.
                        if ((sEntry.ValidUntilVersion.Trim().Equals("")) || (JSGItems.GetVersionNumber(JSGItems.VersionToString(sCurrentApplicationVersion)) <= JSGItems.GetVersionNumber(sEntry.ValidUntilVersion.Trim())))
                        {
                            // Determine if component in need of updating
                            Version lDescribedUpdateFileVersion;
                            // The boolean result is ignored here; only the out version is compared
                            // below.
                            IsComponentAlreadyInstalled(sEntry, out installedversion);
                            // The version the entry describes. The installer runs only when this
                            // is strictly greater than what was recorded.
                            lDescribedUpdateFileVersion = JSGItems.StringToVersion(sEntry.Version);
                            if (lDescribedUpdateFileVersion > installedversion)
                            {
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is outdated or not installed (" + installedversion.ToString() + ")");

                                // A check-only call stops at the first sign that work is needed
                                // and reports false without showing anything or starting a
                                // process.
                                if (sOnlyCheck)
                                {
                                    return false;
                                }

                                // StatusMessage and dialog
                                if (installedversion != new Version(0, 0, 0, 0))
                                {
                                    // Update wording when a version was recorded before,
                                    // first-install wording otherwise.
                                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0180"));
                                }
                                else
                                {
                                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0182"));
                                }
                                // Bug fix for windows is a bit slow caused the previous log message to be automatically removed
                                JSGItems.Sleep(200, 50, true);

                                // Compose the driver installer path
                                lQualifiedNameOfTargetGSetup = JSGItems.CombinePath(sEntry.DestinationDir.Replace("/", @"\").Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath).Replace(CPlaceholderDataDirectory, JSGItems.PJSGItems.PAppDataDirectory), sEntry.DestinationName);
                                // The path was formed from DestinationDir with '/' turned into '\'
                                // and the installation and data directory placeholders replaced by
                                // the real directories. A missing file ends the block with false
                                // before the user is told about the installation.
                                if (!File.Exists(lQualifiedNameOfTargetGSetup))
                                {
                                    // The dialog is modal on the main window, so the method waits
                                    // until the user confirms.
                                    GenericDialog.ShowModalDialog("Driver installer file could not be found.", GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                                    return false;
                                }

                                // Inform User
                                if ((sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentSignedDriver)) || (sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentUnsignedDriver)) || (sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentUnsignedDriver32Bit)) || (sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentUnsignedDriver64Bit)))
                                {
                                    // The driver notice is shown modally before the setup starts,
                                    // so the user has read it before any installer window appears.
                                    GenericDialog.ShowModalDialog(JSGItems.Translate("SM0161"), GenericDialog.ESymbolImage.Idea, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                                }

                                // Start the driver installer program and wait till the setup has completed
                                ProcessStartInfo lProi = null;
                                // The OS version is read again here only to choose how the
                                // installer is launched.
                                osversion = new OperatingSystemVersion();
                                // On Windows XP the installer goes through "cmd /c" with only the
                                // bare file name. That works because WorkingDirectory below is set
                                // to the installer's folder. Other systems start the file
                                // directly.
                                if (OSVersionInfo.GetOSVersionInfo(osversion.OSVersion) == OSVersionInfo.WinXP)
                                {
                                    lProi = new ProcessStartInfo("cmd");
                                    lProi.Arguments = "/c " + Path.GetFileName(lQualifiedNameOfTargetGSetup);
                                    lProi.UseShellExecute = true;
                                }
                                else
                                {
                                    lProi = new ProcessStartInfo(lQualifiedNameOfTargetGSetup);
                                    lProi.Arguments = "";
                                }
                                // Without administrator rights, the "runas" verb asks Windows to
                                // start the installer elevated.
                                if (!JSGItems.DoesCurrentUserUseAdministratorPrivileges())
                                {
                                    lProi.Verb = "runas";
                                }
                                // Needed for the XP path above, where cmd receives only the file
                                // name and resolves it relative to this directory.
                                lProi.WorkingDirectory = Path.GetDirectoryName(lQualifiedNameOfTargetGSetup);
                                // Debug mode shows the installer window; otherwise it is started
                                // hidden.
                                if (JSGItems.PDebugmode)
                                {
                                    lProi.WindowStyle = ProcessWindowStyle.Normal;
                                }
                                else
                                {
                                    lProi.WindowStyle = ProcessWindowStyle.Hidden;
                                }
                                System.Diagnostics.Process lSetupProcess = null;
                                // Any exception from starting the process, for example when
                                // elevation is refused, is swallowed here. It shows up as a null
                                // process and the error dialog below.
                                try
                                {
                                    lSetupProcess = System.Diagnostics.Process.Start(lProi);
                                }
                                catch
                                {
                                }
                                if (lSetupProcess == null)
                                {
                                    GenericDialog.ShowModalDialog("Could not start the device driver installer.", GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                                    return false;
                                }

                                // The loop polls instead of blocking so that JSGItems.Sleep can
                                // run in between. An exit code other than 0 (a failed or cancelled
                                // setup) returns false, so the driver is not recorded as installed.
                                while ((lSetupProcess != null) && (!lSetupProcess.HasExited))
                                {
                                    JSGItems.Sleep(100, 50, false);
                                }
                                if (lSetupProcess.ExitCode != 0)
                                {
                                    GenericDialog.ShowModalDialog("The device driver installer did not complete.", GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                                    return false;
                                }

                                // Remember the installation
                                RegisterInstalledComponent(sEntry);

                                // Inform User
                                if (installedversion != new Version(0, 0, 0, 0))
                                {
                                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0181"));
                                }
                                else
                                {
                                    GenericDialog.ShowModalDialog(JSGItems.Translate("SM0227"), GenericDialog.ESymbolImage.ConnectionInformation, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0183"));
                                }
                                // Pauses so the final status message stays visible before the
                                // method returns.
                                JSGItems.Sleep(1000, 50, true);
                            }
                            else
                            {
                                // Already current: the block only logs, shows a status message,
                                // waits a second and returns true.
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is already installed ");

                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0184"));
                                JSGItems.Sleep(1000, 50, true);
                            }
                            // Reached both after a successful install and when the component is
                            // already current. Failures returned false earlier.
                            lResult = true;
                            return lResult;
                        }
                    }
                }

                #endregion

                #region CodeMeter runtime

                // Same platform and action rule as the driver block, applied to the CodeMeter
                // runtime entry type.
                if ((sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentCodemeter)) &&
                    ((sEntry.Plattform.ToUpperInvariant().Equals("X86")) && (sEntry.Action.ToUpperInvariant().Equals("INSTALL")) && (!JSGItems.Is64BitOS()) || (sEntry.Plattform.ToUpperInvariant().Equals("X64")) && (sEntry.Action.ToUpperInvariant().Equals("INSTALL")) && (JSGItems.Is64BitOS())))
                {
                    if ((sEntry.LanguageStr.ToLowerInvariant() == "") || (sEntry.LanguageStr.ToLowerInvariant() == "all") || (sEntry.LanguageStr.ToLowerInvariant() == JSGItems.LanguageToStrAbbreviation(JSGItems.PJSGItems.PCurrentLanguage)))
                    {
                        if ((sEntry.ValidUntilVersion.Trim().Equals("")) || (JSGItems.GetVersionNumber(JSGItems.VersionToString(sCurrentApplicationVersion)) <= JSGItems.GetVersionNumber(sEntry.ValidUntilVersion.Trim())))
                        {
                            // Determine if component in need of updating
                            IsComponentAlreadyInstalled(sEntry, out installedversion);

                            // Check for installed version
                            Version lRuntimeVersion = JSWIBU.DetermineWibuRuntimeVersion();
                            // A version number above 0 means a runtime was found. These two
                            // lookups are only logged (under the name
                            // CheckMinimumRequirementsInstalled); the decision below queries both
                            // versions again.
                            if (JSGItems.GetVersionNumber(JSGItems.VersionToString(lRuntimeVersion)) > 0)
                            {
                                // There is already WIBU runtime installed
                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "CheckMinimumRequirementsInstalled", "Determined WiBu Runtime version : " + lRuntimeVersion);
                            }
                            else
                            {
                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "CheckMinimumRequirementsInstalled", "No WiBu Runtime installed.");
                            }

                            // Check for installed version
                            Version lNetApiVersion = JSWIBU.DetermineWibuNetApiVersion();
                            if (JSGItems.GetVersionNumber(JSGItems.VersionToString(lNetApiVersion)) > 0)
                            {
                                // There is already WIBU Net Api installed
                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "CheckMinimumRequirementsInstalled", "Determined WiBu Net Api version : " + lNetApiVersion);
                            }
                            else
                            {
                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "CheckMinimumRequirementsInstalled", "No WiBu Net Api installed.");
                            }

                            // Determine 3rd party software directory containing the Wibu setup
                            string lThirdPartySoftwareDir = "";
                            // The third-party software directory is passed to InstallCodeMeter as
                            // an empty string when it does not exist.
                            if (Directory.Exists(JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath))
                            {
                                lThirdPartySoftwareDir = JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath;
                            }

                            // Determine setup directory containing the WiBu setup
                            string lWibuSetupDir = JSGItems.CombinePath(JSGItems.PInstallationSetupRootPath, JSGItems.CSetup3rdPartySoftwareDirName, "WiBuSystems");
                            // Likewise, the WiBu setup folder under the installation setup root is
                            // replaced by an empty string when it is missing.
                            if (!Directory.Exists(lWibuSetupDir))
                            {
                                lWibuSetupDir = "";
                            }

                            // Check
                            if ((JSGItems.GetVersionNumber(JSGItems.VersionToString(JSWIBU.DetermineWibuRuntimeVersion())) < JSGItems.GetVersionNumber(JSGItems.VersionToString(_MinCodeMeterRuntimeVersion))) || (JSGItems.GetVersionNumber(JSGItems.VersionToString(JSWIBU.DetermineWibuNetApiVersion())) < JSGItems.GetVersionNumber(JSGItems.VersionToString(_MinCodeMeterNetApiVersion))))
                            {
                                // Installation is needed when either the runtime or the .NET API
                                // is below its minimum (_MinCodeMeterRuntimeVersion,
                                // _MinCodeMeterNetApiVersion). Both must meet their minimum for
                                // the block to skip installing. installedversion from
                                // IsComponentAlreadyInstalled is only used in this log line.
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is outdated or not installed (" + installedversion.ToString() + ")");

                                // Check-only calls report false as soon as a minimum is not met.
                                if (sOnlyCheck)
                                {
                                    return false;
                                }

                                // Compose the gsetup path
                                lQualifiedNameOfTargetGSetup = JSGItems.CombinePath(sEntry.DestinationDir.Replace("/", @"\").Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath).Replace(CPlaceholderDataDirectory, JSGItems.PJSGItems.PAppDataDirectory), sEntry.DestinationName);
                                // Same placeholder-based path composition as in the driver block.
                                // A missing installer file ends with false.
                                if (!File.Exists(lQualifiedNameOfTargetGSetup))
                                {
                                    GenericDialog.ShowModalDialog("Codemeter installer file could not be found.", GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                                    return false;
                                }

                                // Inform User
                                JSWIBU lAccess = new JSWIBU();
                                // The update or first-install wording depends on whether any
                                // runtime version is found now, not on the version recorded for
                                // the entry.
                                if (JSWIBU.DetermineWibuRuntimeVersion() != new Version(0, 0, 0, 0))
                                {
                                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0185"));
                                }
                                else
                                {
                                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0186"));
                                }
                                // Bug fix for windows is a bit slow caused the previous log message to be automatically removed
                                JSGItems.Sleep(200, 50, true);

                                // Install max version
                                if ((!lAccess.InstallCodeMeter(false, lWibuSetupDir, lThirdPartySoftwareDir, JSGItems.PJSGItems.PCurrentLanguage, _MinCodeMeterRuntimeVersion, _MinCodeMeterNetApiVersion, sIgnoreRegistryPermissions)) && ((JSGItems.GetVersionNumber(JSGItems.VersionToString(JSWIBU.DetermineWibuRuntimeVersion())) < JSGItems.GetVersionNumber(JSGItems.VersionToString(_MinCodeMeterRuntimeVersion))) || (JSGItems.GetVersionNumber(JSGItems.VersionToString(JSWIBU.DetermineWibuNetApiVersion())) < JSGItems.GetVersionNumber(JSGItems.VersionToString(_MinCodeMeterNetApiVersion)))))
                                {
                                    // Failure is reported only when InstallCodeMeter returns false
                                    // and a fresh query still finds the runtime or the API below
                                    // its minimum. A false result with both versions now
                                    // sufficient counts as success. The error dialog is shown
                                    // without an owner window.
                                    GenericDialog.ShowModalDialog(JSGItems.Translate("SM0041"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK);
                                    return false;
                                }
                            }
                            else
                            {
                                // Both minimums are already met, so nothing is installed and only
                                // a status message is shown.
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is already installed ");
                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0187"));
                                JSGItems.Sleep(1000, 50, true);
                            }

                            // Remember the installation
                            RegisterInstalledComponent(sEntry);

                            // Indicate ok
                            lResult = true;
                            // RegisterInstalledComponent above runs on both paths, so an entry
                            // whose minimums were already met is recorded as well before true is
                            // returned.
                            return lResult;
                        }
                    }
                }

                #endregion

                #region CodeMeter license

                // The license entry has no platform filter; only its type and the action INSTALL
                // are checked.
                if ((sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallCodemeterDefaultLicense)) && (sEntry.Action.ToUpperInvariant().Equals("INSTALL")))
                {
                    if ((sEntry.LanguageStr.ToLowerInvariant() == "") || (sEntry.LanguageStr.ToLowerInvariant() == "all") || (sEntry.LanguageStr.ToLowerInvariant() == JSGItems.LanguageToStrAbbreviation(JSGItems.PJSGItems.PCurrentLanguage)))
                    {
                        if ((sEntry.ValidUntilVersion.Trim().Equals("")) || (JSGItems.GetVersionNumber(JSGItems.VersionToString(sCurrentApplicationVersion)) <= JSGItems.GetVersionNumber(sEntry.ValidUntilVersion.Trim())))
                        {
                            // Determine if component in need of updating
                            IsComponentAlreadyInstalled(sEntry, out installedversion);
                            // Logs the version recorded for this entry, which the comparison below
                            // uses.
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " installed version = " + installedversion.ToString());

                            // Get active product item
                            JSCMProductItem lBusinessProductItem = JSWIBU.GetActiveLicense(true, JSWIBU.PJSWibu, JSWIBU.EStickSearchOrder.LocalLAN, true, true, JSWIBU.CLicPCJSGeneral);
                            // Check for cm license
                            if (lBusinessProductItem == null)
                            {
                                // Only a missing license makes a check-only call return false
                                // here. When a license is found, the version comparison below runs
                                // in the same way as for a normal call.
                                if (sOnlyCheck) { return false; }
                            }

                            if (JSGItems.StringToVersion(sEntry.Version) <= installedversion)
                            {
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is already installed ");
                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0215"));
                                JSGItems.Sleep(1000, 50, true);
                            }
                            else
                            {
                                // Inform User
                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0188"));
                                // Pause so the status message stays visible before the file
                                // lookup.
                                JSGItems.Sleep(1000, 50, true);

                                // Compose the cmact path
                                lQualifiedNameOfTargetGSetup = JSGItems.CombinePath(sEntry.DestinationDir.Replace("/", @"\").Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath).Replace(CPlaceholderDataDirectory, JSGItems.PJSGItems.PAppDataDirectory), sEntry.DestinationName);
                                // The license file path uses the same placeholder substitution as
                                // the installers. A missing file ends with false.
                                if (!File.Exists(lQualifiedNameOfTargetGSetup))
                                {
                                    GenericDialog.ShowModalDialog("Default license file could not be found.", GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                                    return false;
                                }
                                // Registers the license file through JSWIBU. The entry is recorded
                                // right after, without inspecting a result.
                                JSWIBU.RegisterCMActLicense(true, lQualifiedNameOfTargetGSetup);

                                // Remember the installation
                                RegisterInstalledComponent(sEntry);
                            }
                            // Reached both when the license was registered and when the recorded
                            // version was already current.
                            lResult = true;
                            return lResult;
                        }
                    }
                }

                #endregion

                #region Shortcut

                // Desktop shortcut entries use the action CREATE, not INSTALL, and have no
                // platform filter. This block does not read sOnlyCheck, so a check-only call still
                // creates the shortcut and returns true.
                if ((sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.CreateShortcutOnDesktop)) && (sEntry.Action.ToUpperInvariant().Equals("CREATE")))
                {
                    if ((sEntry.LanguageStr.ToLowerInvariant() == "") || (sEntry.LanguageStr.ToLowerInvariant() == "all") || (sEntry.LanguageStr.ToLowerInvariant() == JSGItems.LanguageToStrAbbreviation(JSGItems.PJSGItems.PCurrentLanguage)))
                    {
                        if ((sEntry.ValidUntilVersion.Trim().Equals("")) || (JSGItems.GetVersionNumber(JSGItems.VersionToString(sCurrentApplicationVersion)) <= JSGItems.GetVersionNumber(sEntry.ValidUntilVersion.Trim())))
                        {
                            // Determine if component in need of updating
                            IsComponentAlreadyInstalled(sEntry, out installedversion);

                            // Raising the entry's Version above the recorded one makes the
                            // shortcut be created again.
                            Version lDescribedUpdateFileVersion;
                            lDescribedUpdateFileVersion = JSGItems.StringToVersion(sEntry.Version);
                            if (lDescribedUpdateFileVersion > installedversion)
                            {
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is outdated or not installed (" + installedversion.ToString() + ")");

                                // Inform User
                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0189"));
                                JSGItems.Sleep(1000, 50, true);

                                // Compose the shortcut target path
                                string lTargetShortcutPath = JSGItems.CombinePath(sEntry.DestinationDir.Replace("/", @"\").Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath).Replace(CPlaceholderDataDirectory, JSGItems.PJSGItems.PAppDataDirectory), sEntry.DestinationName);

                                // Extract the source shortcut name
                                string lShortcutName = "";
                                string lApplicationInstanceIdentifier = "";
                                // Message carries up to two parts separated by '#'. Element 1 is
                                // the translation key for the shortcut name and element 2 the key
                                // for the application instance identifier. An empty part falls
                                // back to the short application name.
                                if (JSGItems.GiveStringElement(sEntry.Message, "#", 1).Equals(""))
                                {
                                    lShortcutName = JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
                                }
                                else
                                {
                                    lShortcutName = JSGItems.Translate(JSGItems.GiveStringElement(sEntry.Message, "#", 1));
                                }

                                if (JSGItems.GiveStringElement(sEntry.Message, "#", 2).Equals(""))
                                {
                                    lApplicationInstanceIdentifier = JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
                                }
                                else
                                {
                                    lApplicationInstanceIdentifier = JSGItems.Translate(JSGItems.GiveStringElement(sEntry.Message, "#", 2));
                                }

                                // A translated name that starts with the NoTranslationString
                                // marker is replaced by the target's file name with ".exe" or
                                // ".EXE" removed. Example: a target ending in Tool.exe gives
                                // "Tool". The shortcut itself is then created on the all-users
                                // desktop.
                                if (lShortcutName.StartsWith(JSGItems.NoTranslationString()))
                                {
                                    lShortcutName = Path.GetFileName(lTargetShortcutPath.Replace(".exe", "").Replace(".EXE", ""));
                                }
                                // The same fallback applies to the application instance
                                // identifier.
                                if (lApplicationInstanceIdentifier.StartsWith(JSGItems.NoTranslationString()))
                                {
                                    lApplicationInstanceIdentifier = Path.GetFileName(lTargetShortcutPath.Replace(".exe", "").Replace(".EXE", ""));
                                }

                                // Create shortcut
                                JSGItems.CreateApplicationShortut(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), lShortcutName, lTargetShortcutPath, lApplicationInstanceIdentifier, JSGItems.PInstanceIdentifier);

                                // Remember the installation
                                RegisterInstalledComponent(sEntry);
                            }
                            else
                            {
                                // Already current: nothing is created, and the method still
                                // returns true.
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is already installed ");
                            }
                            lResult = true;
                            return lResult;
                        }
                    }
                }

                // Same structure as the desktop block, including not reading sOnlyCheck, but the
                // shortcut goes into an all-users Start menu folder.
                if ((sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.CreateShortcutInAllUsersStartmenu)) && (sEntry.Action.ToUpperInvariant().Equals("CREATE")))
                {
                    if ((sEntry.LanguageStr.ToLowerInvariant() == "") || (sEntry.LanguageStr.ToLowerInvariant() == "all") || (sEntry.LanguageStr.ToLowerInvariant() == JSGItems.LanguageToStrAbbreviation(JSGItems.PJSGItems.PCurrentLanguage)))
                    {
                        if ((sEntry.ValidUntilVersion.Trim().Equals("")) || (JSGItems.GetVersionNumber(JSGItems.VersionToString(sCurrentApplicationVersion)) <= JSGItems.GetVersionNumber(sEntry.ValidUntilVersion.Trim())))
                        {
                            // Determine if component in need of updating
                            IsComponentAlreadyInstalled(sEntry, out installedversion);

                            Version lDescribedUpdateFileVersion;
                            lDescribedUpdateFileVersion = JSGItems.StringToVersion(sEntry.Version);
                            if (lDescribedUpdateFileVersion > installedversion)
                            {
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is outdated or not installed (" + installedversion.ToString() + ")");

                                // Inform User
                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0217"));
                                JSGItems.Sleep(1000, 50, true);

                                // Compose the shortcut target path
                                string lTargetShortcutPath = JSGItems.CombinePath(sEntry.DestinationDir.Replace("/", @"\").Replace(CPlaceholderInstallationDirectory, JSGItems.PJSGItems.PAppDirPath).Replace(CPlaceholderDataDirectory, JSGItems.PJSGItems.PAppDataDirectory), sEntry.DestinationName);

                                // Extract the source shortcut name
                                string lShortcutName = "";
                                string lApplicationInstanceIdentifier = "";
                                if (JSGItems.GiveStringElement(sEntry.Message, "#", 1).Equals(""))
                                {
                                    lShortcutName = JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
                                }
                                else
                                {
                                    lShortcutName = JSGItems.Translate(JSGItems.GiveStringElement(sEntry.Message, "#", 1));
                                }

                                if (JSGItems.GiveStringElement(sEntry.Message, "#", 2).Equals(""))
                                {
                                    lApplicationInstanceIdentifier = JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
                                }
                                else
                                {
                                    lApplicationInstanceIdentifier = JSGItems.Translate(JSGItems.GiveStringElement(sEntry.Message, "#", 2));
                                }

                                if (lShortcutName.StartsWith(JSGItems.NoTranslationString()))
                                {
                                    lShortcutName = Path.GetFileName(lTargetShortcutPath.Replace(".exe", "").Replace(".EXE", ""));
                                }
                                if (lApplicationInstanceIdentifier.StartsWith(JSGItems.NoTranslationString()))
                                {
                                    lApplicationInstanceIdentifier = Path.GetFileName(lTargetShortcutPath.Replace(".exe", "").Replace(".EXE", ""));
                                }

                                // Get folder
                                string lDesktopPath = "";
                                string lStartMenuBasePath = "";
                                // If the common Programs folder comes back as an empty string, the
                                // current user's Programs folder is used instead.
                                lStartMenuBasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
                                if (lStartMenuBasePath.Equals(""))
                                {
                                    lStartMenuBasePath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                                }

                                // Check if there is already a common shortcut folder
                                lDesktopPath = Path.Combine(lStartMenuBasePath, JSGItems.PJSGItems.PNameOfCompanyShort + " - " + JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
                                // The preferred folder is "<company short> - <application short>".
                                // If it is missing and cannot be created, a folder named after the
                                // short application name is tried, and any exception there is
                                // ignored.
                                if (!Directory.Exists(lDesktopPath))
                                {
                                    if (!JSFileHelper.CreateDirectory(lDesktopPath))
                                    {
                                        // Using the basic shortcut folder
                                        try
                                        {
                                            lDesktopPath = Path.Combine(lStartMenuBasePath, JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
                                            if (!Directory.Exists(lDesktopPath))
                                            {
                                                JSFileHelper.CreateDirectory(lDesktopPath);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                // Make sure the folder exist and it is not the old common or application folder
                                if (Directory.Exists(lDesktopPath) && (!File.Exists(Path.Combine(lDesktopPath, lShortcutName + ".url"))))
                                {
                                    // Create shortcut
                                    JSGItems.CreateApplicationShortut(lDesktopPath, lShortcutName, lTargetShortcutPath, lApplicationInstanceIdentifier, JSGItems.PInstanceIdentifier);
                                }

                                // Remember the installation
                                RegisterInstalledComponent(sEntry);
                            }
                            else
                            {
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", sEntry.SourceName + " is already installed ");
                            }
                            // The shortcut is written only into an existing folder that has no
                            // "<name>.url" yet. In either case the entry is recorded above, so a
                            // skipped shortcut is not attempted again until the entry's Version
                            // rises.
                            lResult = true;
                            return lResult;
                        }
                    }
                }

                #endregion

                #region Firewall

                // Firewall entries use the action CREATE. DestinationName holds a comma-separated
                // list of TCP ports.
                if ((sEntry.Type.Equals(UpdateItemInfo.EUpdateEntryType.OpenWindowsFirewallTCPPort)) && (sEntry.Action.ToUpperInvariant().Equals("CREATE")))
                {
                    if ((sEntry.LanguageStr.ToLowerInvariant() == "") || (sEntry.LanguageStr.ToLowerInvariant() == "all") || (sEntry.LanguageStr.ToLowerInvariant() == JSGItems.LanguageToStrAbbreviation(JSGItems.PJSGItems.PCurrentLanguage)))
                    {
                        if ((sEntry.ValidUntilVersion.Trim().Equals("")) || (JSGItems.GetVersionNumber(JSGItems.VersionToString(sCurrentApplicationVersion)) <= JSGItems.GetVersionNumber(sEntry.ValidUntilVersion.Trim())))
                        {
                            // Determine if component in need of updating
                            if (IsComponentAlreadyInstalled(sEntry, out installedversion))
                            {
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", "The windows firewall rule is already defined.");
                            }
                            else
                            {
                                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallationEntry", "One or more windows firewall rules needs to be defined.");

                                // A check-only call returns false when rules are still missing,
                                // before any command is built.
                                if (sOnlyCheck)
                                {
                                    return false;
                                }

                                // Inform User
                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0226"));
                                JSGItems.Sleep(1000, 50, true);

                                // Determine which ports still need to be opened
                                osversion = new OperatingSystemVersion();
                                // Commands are collected into a fixed array of 20 lines, which is
                                // written out as a batch file below. lCommandCnt counts the lines
                                // filled.
                                string[] lCommands = new string[20];
                                int lCommandCnt = 0;
                                // Both lists are normalized to end with exactly one comma, for
                                // example "5000,5001,," becomes "5000,5001,". The elements can
                                // then be read by index until an empty one comes back. The
                                // opened-port list comes from the installation preferences.
                                string lOpenedPortes = JSConfigManager.PJSConfigManager.GetStringPreference(false, "", JSGItems.CKeyInstallationOpenedWindowsFirewallPorts, "").TrimEnd(',') + ",";
                                string lRequirdedPorts = sEntry.DestinationName.TrimEnd(',') + ",";
                                int lPortIndex = 1;
                                int lPortNumber;
                                // Walks the required ports starting at element 1 until
                                // GiveStringElement returns an empty string.
                                string currentPort = JSGItems.GiveStringElement(lRequirdedPorts, ",", lPortIndex);
                                while (!currentPort.Equals(""))
                                {
                                    // A port gets a command only if it is not found in the
                                    // opened-port list and parses as an integer, with surrounding
                                    // spaces allowed. " 5000" passes; "abc" is skipped.
                                    if ((lOpenedPortes.IndexOf(currentPort) < 0) && (int.TryParse(currentPort, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out lPortNumber)))
                                    {
                                        // XP and Vista get the older "netsh firewall set
                                        // portopening" syntax. Later systems get an inbound
                                        // advfirewall rule limited to the local subnet. In both
                                        // cases the rule name is the internal main-application
                                        // name followed by the port and "TCP".
                                        if ((OSVersionInfo.GetOSVersionInfo(osversion.OSVersion) == OSVersionInfo.WinXP) || (OSVersionInfo.GetOSVersionInfo(osversion.OSVersion) == OSVersionInfo.Vista))
                                        {
                                            lCommands[lCommandCnt] = @"netsh firewall set portopening protocol = tcp port = " + currentPort + " name = " + JSGItems.PJSGItems.PInternalNameOfMainApplication + currentPort + @"TCP mode = ENABLE scope = SUBNET profile = all";
                                        }
                                        else
                                        {
                                            lCommands[lCommandCnt] = @"netsh advfirewall firewall add rule name=""" + JSGItems.PJSGItems.PInternalNameOfMainApplication + currentPort + @"TCP"" dir=in action=allow protocol=tcp localport=" + currentPort + @" remoteip=localsubnet profile=any";
                                        }
                                        lCommandCnt++;
                                    }
                                    lPortIndex++;
                                    currentPort = JSGItems.GiveStringElement(lRequirdedPorts, ",", lPortIndex);
                                }

                                // Vista and later versions of windows are UAC aware, so also open them in our normal AccessControl list
                                if ((OSVersionInfo.GetOSVersionInfo(osversion.OSVersion) != OSVersionInfo.WinXP) && (OSVersionInfo.GetOSVersionInfo(osversion.OSVersion) != OSVersionInfo.Vista))
                                {
                                    // Adds outbound allow rules for the main application and for
                                    // the installation manager in both the bin and updates
                                    // directories. These three lines are added on every system
                                    // other than XP and Vista, whichever ports were missing.
                                    lCommands[lCommandCnt] = @"netsh advfirewall firewall add rule name = ""Allow S-Drive Main"" dir=out program=""" + Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfMainApplication) + @""" action = allow";
                                    lCommandCnt++;
                                    lCommands[lCommandCnt] = @"netsh advfirewall firewall add rule name = ""Allow S-Drive Updates(bin)"" dir=out program=""" + Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication) + @""" action = allow";
                                    lCommandCnt++;
                                    lCommands[lCommandCnt] = @"netsh advfirewall firewall add rule name = ""Allow S-Drive Updates(updates)"" dir=out program=""" + Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication) + @""" action = allow";
                                    lCommandCnt++;
                                }

                                // Save and Run
                                if ((lCommandCnt > 0) && (JSFileHelper.CreateFile(Path.Combine(JSGItems.PJSGItems.PAppTempDirPath, "Firewall.bat"), lCommands, true, true, Encoding.ASCII)))
                                {
                                    // Start in a elevated process
                                    Process lSetupProcess = null;
                                    ProcessStartInfo lProi = null;
                                    // This runs only when at least one command exists and
                                    // CreateFile reports success; otherwise nothing is recorded.
                                    // On XP the batch runs through cmd /c with its quoted path;
                                    // elsewhere the .bat is started directly. No "runas" verb is
                                    // set here, unlike for the driver installer.
                                    if (OSVersionInfo.GetOSVersionInfo(osversion.OSVersion) == OSVersionInfo.WinXP)
                                    {
                                        lProi = new ProcessStartInfo("cmd");
                                        lProi.Arguments = @"/c """ + Path.Combine(JSGItems.PJSGItems.PAppTempDirPath, "Firewall.bat") + @"""";
                                        lProi.UseShellExecute = true;
                                    }
                                    else
                                    {
                                        lProi = new ProcessStartInfo(Path.Combine(JSGItems.PJSGItems.PAppTempDirPath, "Firewall.bat"));
                                        lProi.Arguments = "";
                                    }

                                    lProi.WorkingDirectory = JSGItems.PJSGItems.PAppTempDirPath;
                                    // Debug mode shows the console window; otherwise it is hidden.
                                    if (JSGItems.PDebugmode)
                                    {
                                        lProi.WindowStyle = ProcessWindowStyle.Normal;
                                    }
                                    else
                                    {
                                        lProi.WindowStyle = ProcessWindowStyle.Hidden;
                                    }
                                    lSetupProcess = System.Diagnostics.Process.Start(lProi);
                                    // Blocks until the batch has finished. Its exit code is not
                                    // read, so the entry is recorded once the process ends.
                                    lSetupProcess.WaitForExit();
                                    RegisterInstalledComponent(sEntry);

                                    // Clean up
                                    try
                                    {
                                        // Removing the temporary batch file is best effort; a
                                        // failed delete is ignored.
                                        File.Delete(Path.Combine(JSGItems.PJSGItems.PAppTempDirPath, "Firewall.bat"));
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            // There is no return here, so the firewall block falls through to the
                            // final return with true. This also happens when the rules already
                            // existed.
                            lResult = true;
                        }
                    }
                }

                #endregion
            }
            catch (Exception lEx)
            {
                // Any exception from the blocks above is logged at the highest priority and turns
                // the result into false. Early returns inside the try leave before reaching this.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "CheckAndInstall3rdPartyInstallationEntry", lEx.Message);
                lResult = false;
            }

            // Returns true for unmatched or filtered entries and after the firewall block. It
            // returns false here only after an exception.
            return lResult;
        }
    }
}
