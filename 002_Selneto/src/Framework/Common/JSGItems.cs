using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// Global items of the framework: the root object with identity, path and update settings,
    /// logging and IPC to the logger, translation lookup, constants and the shared types.
    /// Holds no WPF type: WPF work is handed over through delegates (PShowErrorMessageBoxDelegate).
    /// The static helpers stand in JSGItems.Helpers.cs.
    /// </summary>
    public partial class JSGItems
    {
        #region Common variables

        /// <summary>
        /// Class name
        /// </summary>
        public static string CClassname = "JSGItems";

        /// <summary>
        /// The one instance, created by PrivPItems (or a starter application).
        /// </summary>
        public static JSGItems PJSGItems { get; set; }

        #endregion

        #region Nested types

        /// <summary>
        /// Log message type; crosses IPC as int, so the values must stay as they are.
        /// </summary>
        public enum ELogMsgType { Methodcall = 0, Debug = 1, Error = 2, Warning = 3, Info = 4, UserError = 5 }

        /// <summary>
        /// Log priority; stored in the config as 1..5 (A0100DebugLevel, A0400DebugLevel).
        /// </summary>
        public enum ELogPriority { Lowest = 1, Low = 2, Normal = 3, High = 4, Highest = 5 }

        public enum EDialogResult { None, OK, Yes, No, Cancel, YesForAll, NoForAll, Error }

        public enum EMessageButton { None, OK, YesNo, Cancel, CancelOK, CancelOwnOKLabel, CancelYesNoForAll, YesNoCancel, YesNoForAll }

        /// <summary>
        /// Language; stored as int, "1" (the registry default) is English (UK).
        /// </summary>
        public enum ELanguage { EnglishUK = 1, EnglishUS, EnglishCA, EnglishZA, German, Dutch, Danish, SpanishES, SpanishMX, Hungary, Chinese, PortuguesePT, PortugueseBR, Italian }

        public enum EInstallationStatus { Unknown = 0, NewInstallation, NewInstallationPreInstalled, UpdatePreInstalled, SoftwareInstalled, SoftwareRunning, SoftwareRunningWithDBAccess, InstallationCorrupted }

        /// <summary>
        /// Update source; crosses the command line as int, so the values must stay as they are.
        /// </summary>
        public enum EWhichUpdateSource { Unknown = 0, Default = 1, LocalSource = 2, Server1 = 3, Server1WithPrefix = 4, Server2 = 5, Server2WithPrefix = 6 }

        /// <summary>
        /// Window state; crosses the command line by its upper-case name.
        /// </summary>
        public enum EWindowState { Normal, Minimized, Maximized, TrayIcon }

        public enum EVerboseType { Quiet, AllMessages, OnlyConfirmationAndWarningAndErrorMessages, OnlyErrorMessages }

        public enum EIPCMsgType { Request, Info, Command, Response }

        /// <summary>
        /// Colour theme; stored as int, default "4" = Custom.
        /// </summary>
        public enum EColorTheme { Unknown = 0, Custom = 4 }

        public enum EApplicationReturnCode { NoError = 0, InstallUpdatesAndRestart = 1 }

        public enum EBuiltInWindowsAccount { Everybody, Administrators }

        public enum ETaskStatus { SuccessfullWithoutErrors, UnsuccessfullWithoutErrors, UnsuccessfullWithErrors }

        public enum EWindowWaitStateOption { Unknown }

        /// <summary>
        /// Continent; the names are the upper-cased continent codes of the country table
        /// (column 8 of CountryInfos), parsed by name.
        /// </summary>
        public enum EContinent { Undefined, AF, AN, AS, EU, NA, OC, SA }

        public delegate void DOneBoolHandler(bool sValue);
        public delegate void DOneIntHandler(int sValue);
        public delegate void DOneStringHandler(string sValue);
        public delegate void DOneLanguageHandler(ELanguage sLanguage);
        public delegate void DLogIPCHandler(ELogMsgType sLogMsgType, ELogPriority sLogPriority, string sMethodname, string sMessage);
        public delegate void DShowErrorMessageBox(string sMessage);
        public delegate string DUpdateTranslation(string sTranslation);
        public delegate bool DCheckAndCreateBasicApplicationDirectories(string sInstallationRootPath, string sDataRootPath, bool sOnlyCheckDirectories);

        /// <summary>
        /// One entry of a selection list (GenericDialog); a struct, so a new array holds entries
        /// with DisplayText null.
        /// </summary>
        public struct SIDStringArrayEntry
        {
            public string DisplayText;
            public bool IsSelected;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when PDebugmode changes.
        /// </summary>
        public static event DOneBoolHandler EvDebugmodeChanged;
        /// <summary>
        /// Raised by LogImportantStatusMessage (status line).
        /// </summary>
        public static event DOneStringHandler EvImportantStatusMessage;
        /// <summary>
        /// Raised by LogIPC for every message that passes PA0400DebugPriorityLevel.
        /// </summary>
        public static event DLogIPCHandler EvReceiveIPCLogMessages;
        /// <summary>
        /// Raised when PCurrentLanguage changes.
        /// </summary>
        public static event DOneLanguageHandler EvLanguageChanged;

        #endregion

        #region Constants: IPC, directories, registry and config keys

        public static readonly string CIPCMessageCommandClose = "CLOSE";
        public static readonly string CIPCMessageCommandRefreshColor = "REFRESHCOLOR";
        /// <summary>
        /// Separator of the fields of an IPC message.
        /// </summary>
        public static readonly string CParameterSeperator = "<->";
        /// <summary>
        /// New line; replaces the written "\n" and "\r" of translations.
        /// </summary>
        public static readonly string CNL = Environment.NewLine;
        /// <summary>
        /// User id of the programmer (system) as default creator/modifier of database rows.
        /// </summary>
        public const int CProgrammerUserID = -1;
        /// <summary>
        /// Validation hints of database date fields: set to the system date (UTC) always, or only if empty.
        /// </summary>
        public static readonly string CSetValueOnValidationHintSysDateUTC = "#SysDateUTC#";
        public static readonly string CSetValueOnValidationHintSysDateUTCIfNull = "#SysDateUTCIfNull#";

        public const string CResourcesRootDirName = "_20_Resources";
        public const string CResourcesSubDirNameImages = "_10_Images";

        public static readonly string CAppBinDirName = "Bin";
        public static readonly string CAppConfigDirName = "Config";
        public static readonly string CAppConfigLicenseDirPath = Path.Combine(CAppConfigDirName, "Licenses");
        public static readonly string CAppThirdPartySoftwareDirName = "3rdParty";
        public static readonly string CAppResourcesDirName = "Resources";
        public static readonly string CAppResourcesDevicesDirPath = Path.Combine(CAppResourcesDirName, "Devices");
        public static readonly string CAppResourcesDevicesDriverDirPath = Path.Combine(CAppResourcesDevicesDirPath, "Driver");
        public static readonly string CAppResourcesDevicesFirmwareDirPath = Path.Combine(CAppResourcesDevicesDirPath, "Firmware");
        public static readonly string CAppResourcesDocumentsDirPath = Path.Combine(CAppResourcesDirName, "Documents");
        public static readonly string CAppResourcesHelpDirPath = Path.Combine(CAppResourcesDirName, "Help");
        public static readonly string CAppResourcesImagesDirPath = Path.Combine(CAppResourcesDirName, "Images");
        public static readonly string CAppResourcesModelsDirPath = Path.Combine(CAppResourcesDirName, "Models");
        public static readonly string CAppResourcesSoundsDirPath = Path.Combine(CAppResourcesDirName, "Sounds");
        public static readonly string CAppResourcesVideosDirPath = Path.Combine(CAppResourcesDirName, "Videos");
        public static readonly string CAppDatabaseDirName = "Database";
        public static readonly string CAppDataImagesDirName = "Images";
        public static readonly string CAppBackupDirName = "Backup";
        public static readonly string CAppBackupDatabaseDirPath = Path.Combine(CAppBackupDirName, CAppDatabaseDirName);
        public static readonly string CAppBackupDatabaseSystemDirPath = Path.Combine(CAppBackupDirName, "DatabaseSystem");
        public static readonly string CAppBackupUpdatesDirPath = Path.Combine(CAppBackupDirName, "Updates");
        public static readonly string CAppLogsDirName = "Logs";
        public static readonly string CAppReportsDirName = "Reports";
        public static readonly string CAppTempDirName = "Temp";
        public static readonly string CAppUpdatesDirName = "Updates";
        /// <summary>
        /// Folder of the primary database below the database folder; "" = none (set by PrivPItems).
        /// </summary>
        public static string CAppDatabasePrimaryDirName = "";

        public static readonly string CSetup3rdPartySoftwareDirName = "3rdParty";
        public static readonly string CSetup32BitOSDirName = "32Bit";
        public static readonly string CSetup64BitOSDirName = "64Bit";
        /// <summary>
        /// Root of the staging folders on the development machine.
        /// </summary>
        public static readonly string CJSStagingRootDir = @"W:\NET\";
        public static readonly string CFileNameRemoteControlSoftware = "RemoteControl.lnk";
        public static readonly string CCodemeterServiceName = "CodeMeter.exe";

        public static readonly string CKeyInstallationDirectory = "InstallationDirectory";
        public static readonly string CKeyDataDirectory = "DataDirectory";
        public static readonly string CKeyJSUpdateControlFilePrefix = "JSUpdateControlFilePrefix";
        public static readonly string CKeyJSDebugStartup = "JSDebugStartup";
        public static readonly string CKeyInstallationOpenedWindowsFirewallPorts = "InstallationOpenedWindowsFirewallPorts";
        public static readonly string CKeyInstalled3rdPartyComponents = "Installed3rdPartyComponents";
        public static readonly string CKeyInstalled3rdPartyComponentsInstallerFile = "InstallerFile";
        public static readonly string CKeyInstalled3rdPartyComponentsInstallerPath = "InstallerPath";
        public static readonly string CKeyInstalled3rdPartyComponentsPlattform = "Plattform";
        public static readonly string CKeyInstalled3rdPartyComponentsVersion = "Version";
        public static readonly string CKeyInstallationStatus = "InstallationStatus";
        public static readonly string CKeyInstallationDate = "InstallationDate";
        public static readonly string CKeyInstallationLastUsedVersion = "InstallationLastUsedVersion";
        public static readonly string CKeyInstallationUpdatesSourcePath = "InstallationUpdatesSourcePath";
        public static readonly string CKeyColorTheme = "ColorTheme";
        public static readonly string CKeyCustomBackgroundColor1 = "CustomBC1";
        public static readonly string CKeyCustomBackgroundColor2 = "CustomBC2";
        public static readonly string CKeyCustomForegroundColor = "CustomFC";
        public static readonly string CKeyLanguage = "Language";
        public static readonly string CKeyMainWindowZoom = "MainWZoom";
        public static readonly string CKeyA0100DebugPriority = "A0100DebugLevel";
        public static readonly string CKeyA0400DebugPriority = "A0400DebugLevel";

        /// <summary>
        /// Product defaults of the update settings (set by PrivPItems); the PJSUpdate* properties
        /// return them while they are not set themselves.
        /// </summary>
        public static string CDefaultJSUpdateFileNameOfManifest = "";
        public static string CDefaultJSUpdateFileNameOfControlFile = "";
        public static string CDefaultJSUpdateBaseURLServer1 = "";
        public static string CDefaultJSUpdateBaseURLServer2 = "";
        public static string CDefaultJSUpdateHTTPUsernameServer1 = "";
        public static string CDefaultJSUpdateHTTPUsernameServer2 = "";
        public static string CDefaultJSUpdateHTTPPasswordServer1 = "";
        public static string CDefaultJSUpdateHTTPPasswordServer2 = "";

        #endregion

        #region Static properties: flags, logging, translation, paths, window state

        /// <summary>
        /// Shows startup breadcrumbs (message boxes) when set.
        /// </summary>
        public static bool PDebugStartup { get; set; } = false;

        private static bool _Debugmode = false;
        /// <summary>
        /// Debug mode; a change raises EvDebugmodeChanged.
        /// </summary>
        public static bool PDebugmode
        {
            get { return _Debugmode; }
            set
            {
                if (_Debugmode == value)
                {
                    return;
                }
                _Debugmode = value;
                if (EvDebugmodeChanged != null)
                {
                    EvDebugmodeChanged(value);
                }
            }
        }

        /// <summary>
        /// Runs in the vendor's own environment.
        /// </summary>
        public static bool PAtSelneto { get; set; } = false;
        /// <summary>
        /// Instance identifier ("" = default instance); suffix "-id" of registry keys and folders.
        /// </summary>
        public static string PInstanceIdentifier { get; set; } = "";
        public static string PAuthorizationKey { get; set; } = "";
        /// <summary>
        /// Internet reachability taken once at startup.
        /// </summary>
        public static bool? PInternetAvailableAtStartup { get; set; }
        public static bool PIsMainWindowClosing { get; set; } = false;
        public static EApplicationReturnCode PApplExitCode { get; set; } = EApplicationReturnCode.NoError;
        public static double PMainWindowHeight { get; set; }
        public static double PMainWindowLeft { get; set; }
        public static double PMainWindowTop { get; set; }
        public static double PMainWindowWidth { get; set; }

        /// <summary>
        /// Forward log messages to the logger program (A0100).
        /// </summary>
        public static bool PSendLogMessagesToLogger { get; set; } = false;
        /// <summary>
        /// Lowest priority forwarded to the logger program.
        /// </summary>
        public static ELogPriority PA0100DebugPriorityLevel { get; set; } = ELogPriority.Normal;
        /// <summary>
        /// Lowest priority passed on to EvReceiveIPCLogMessages (the installation manager's log).
        /// </summary>
        public static ELogPriority PA0400DebugPriorityLevel { get; set; } = ELogPriority.Normal;
        /// <summary>
        /// Shows an error box; installed by the WPF layer (JSWPFGItems.ProjectInitialization).
        /// </summary>
        public static DShowErrorMessageBox PShowErrorMessageBoxDelegate { get; set; }

        /// <summary>
        /// Loaded translations: key -> TranslationItem.
        /// </summary>
        public static Hashtable PTranslations { get; set; } = new Hashtable();
        public static string PNameOfGeneralTranslationFile { get; set; } = "";

        private static string _UserTempPath = null;
        /// <summary>
        /// The user's temp folder, without a trailing separator.
        /// </summary>
        public static string PUserTempPath
        {
            get { return _UserTempPath ?? Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar); }
            set { _UserTempPath = value; }
        }

        private static string _SystemTempPath = null;
        /// <summary>
        /// The system's temp folder (Windows\Temp), else the user's one.
        /// </summary>
        public static string PSystemTempPath
        {
            get
            {
                if (_SystemTempPath != null)
                {
                    return _SystemTempPath;
                }
                string lWindowsDir = Environment.GetEnvironmentVariable("SystemRoot");
                return String.IsNullOrEmpty(lWindowsDir) ? Path.GetTempPath() : Path.Combine(lWindowsDir, "Temp");
            }
            set { _SystemTempPath = value; }
        }

        private static string _StartupDirectory = null;
        /// <summary>
        /// Folder of the running program (entry assembly).
        /// </summary>
        public static string PStartupDirectory
        {
            get
            {
                if (_StartupDirectory == null)
                {
                    Assembly lAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                    _StartupDirectory = Path.GetDirectoryName(lAssembly.Location);
                }
                return _StartupDirectory;
            }
            set { _StartupDirectory = value; }
        }

        /// <summary>
        /// Root of the setup media ("" = unknown).
        /// </summary>
        public static string PInstallationSetupRootPath { get; set; } = "";
        public static string PFileNameOfUserConfigFile { get; set; } = "";
        public static string PFileNameOfApplicationConfigFile { get; set; } = "";
        public static string PFileNameApplicationEula { get; set; } = "";
        /// <summary>
        /// Root namespace of the embedded resources.
        /// </summary>
        public static string PDefaultNamespace { get; set; } = "";

        #endregion

        #region Instance properties: identity, update and installer settings

        public string PNameOfCompanyLong { get; set; } = "";
        public string PNameOfCompanyShort { get; set; } = "";
        public string PNameOfApplicationInSoftwareShort { get; set; } = "";
        public string PNameOfApplicationInSoftwareLong { get; set; } = "";
        public string PInternalCompanyCode { get; set; } = "";
        public string PJSNameOfMainApplicationType { get; set; } = "";
        public string PInternalNameOfApplication { get; set; } = "";
        public string PInternalNameOfMainApplication { get; set; } = "";
        public string PFileNameOfMainApplication { get; set; } = "";
        public string PFileNameOfStartApplication { get; set; } = "";
        public string PFileNameOfInstallationManagerApplication { get; set; } = "";
        public string PFileNameOfLoggerApplication { get; set; } = "";
        public string PFileNameOfSetupApplication { get; set; } = "";
        public string PNameOfMainApplicationInSoftware { get; set; } = "";
        public string PNameOfStartApplicationInSoftware { get; set; } = "";
        public string PNameOfSetupApplication { get; set; } = "";
        public string PNameOfInstallationManagerApplication { get; set; } = "";
        public string PNameOfLoggerApplication { get; set; } = "";
        public string PNameOfProgrammerCompany { get; set; } = "";
        public string PNameOfDeviceInSoftware { get; set; } = "";
        public string PWebsiteURLOfVendor { get; set; } = "";
        public string PSetupDiskName { get; set; } = "";
        public string PSetupDirName { get; set; } = "";
        public string PSetupCompanyInstallationDirName { get; set; } = "";
        public string PA0100IPCListenerName { get; set; } = "";
        public string PA0400IPCListenerName { get; set; } = "";
        public string PInstManagerIPCListenerName { get; set; } = "";
        /// <summary>
        /// Registry key of the application, "Software\Company\Application[-id]".
        /// </summary>
        public string PAppRegistryMainKey { get; set; } = "";

        public Version PMinCodeMeterRuntimeVersion { get; set; } = new Version(0, 0, 0, 0);
        public Version PMinCodeMeterNetApiVersion { get; set; } = new Version(0, 0, 0, 0);
        public string PSetupFileNameCodeMeterRuntime32 { get; set; } = "";
        public string PSetupFileNameCodeMeterRuntime64 { get; set; } = "";
        public string PSetupCodeMeterNetAssemblyVersionString { get; set; } = "";
        public Version PMainApplicationCurrentVersion { get; set; } = new Version(0, 0, 0, 0);
        public Version PUpdatedFromVersion { get; set; } = new Version(0, 0, 0, 0);
        public EInstallationStatus PInstallationStatus { get; set; } = EInstallationStatus.Unknown;
        public EColorTheme PColorTheme { get; set; } = EColorTheme.Unknown;

        private ELanguage _CurrentLanguage = ELanguage.EnglishUK;
        /// <summary>
        /// Language of the texts; a change raises EvLanguageChanged.
        /// </summary>
        public ELanguage PCurrentLanguage
        {
            get { return _CurrentLanguage; }
            set
            {
                if (_CurrentLanguage == value)
                {
                    return;
                }
                _CurrentLanguage = value;
                if (EvLanguageChanged != null)
                {
                    EvLanguageChanged(value);
                }
            }
        }

        /// <summary>
        /// Applied to every loaded translation (replaces the ##tags##).
        /// </summary>
        public DUpdateTranslation PUpdateTranslationDelegate { get; private set; }

        private string _JSUpdateFileNameOfManifest, _JSUpdateFileNameOfControlFile, _JSUpdateBaseURLServer1, _JSUpdateBaseURLServer2;
        private string _JSUpdateHTTPUsernameServer1, _JSUpdateHTTPUsernameServer2, _JSUpdateHTTPPasswordServer1, _JSUpdateHTTPPasswordServer2;
        public string PJSUpdateFileNameOfManifest { get { return _JSUpdateFileNameOfManifest ?? CDefaultJSUpdateFileNameOfManifest; } set { _JSUpdateFileNameOfManifest = value; } }
        public string PJSUpdateFileNameOfControlFile { get { return _JSUpdateFileNameOfControlFile ?? CDefaultJSUpdateFileNameOfControlFile; } set { _JSUpdateFileNameOfControlFile = value; } }
        public string PJSUpdateBaseURLServer1 { get { return _JSUpdateBaseURLServer1 ?? CDefaultJSUpdateBaseURLServer1; } set { _JSUpdateBaseURLServer1 = value; } }
        public string PJSUpdateBaseURLServer2 { get { return _JSUpdateBaseURLServer2 ?? CDefaultJSUpdateBaseURLServer2; } set { _JSUpdateBaseURLServer2 = value; } }
        public string PJSUpdateHTTPUsernameServer1 { get { return _JSUpdateHTTPUsernameServer1 ?? CDefaultJSUpdateHTTPUsernameServer1; } set { _JSUpdateHTTPUsernameServer1 = value; } }
        public string PJSUpdateHTTPUsernameServer2 { get { return _JSUpdateHTTPUsernameServer2 ?? CDefaultJSUpdateHTTPUsernameServer2; } set { _JSUpdateHTTPUsernameServer2 = value; } }
        public string PJSUpdateHTTPPasswordServer1 { get { return _JSUpdateHTTPPasswordServer1 ?? CDefaultJSUpdateHTTPPasswordServer1; } set { _JSUpdateHTTPPasswordServer1 = value; } }
        public string PJSUpdateHTTPPasswordServer2 { get { return _JSUpdateHTTPPasswordServer2 ?? CDefaultJSUpdateHTTPPasswordServer2; } set { _JSUpdateHTTPPasswordServer2 = value; } }

        /// <summary>
        /// Prefixes of the update control files, kept in the registry (CKeyJSUpdateControlFilePrefix).
        /// </summary>
        public string PJSUpdateControlFilePrefix
        {
            get { return PAppRegistryMainKey.Equals("") ? "" : JSConfigManager.ReadStringRegistryKey(false, PAppRegistryMainKey, CKeyJSUpdateControlFilePrefix, "", true); }
        }
        /// <summary>
        /// Install the update even over files of the same version (and verify expired entries).
        /// </summary>
        public bool PJSUpdateAnyway { get; set; } = false;
        /// <summary>
        /// Languages whose user files an update replaces, e.g. "#all#" or "#de#"; "" = none.
        /// </summary>
        public string PJSReplaceUserFiles { get; set; } = "";
        /// <summary>
        /// Verify the installation against the manifest at startup.
        /// </summary>
        public bool PJSInstallationVerification { get; set; } = true;

        #endregion

        #region Instance properties: paths

        private string _AppDirPath = null;
        /// <summary>
        /// Installation folder: as set, else from the registry (CKeyInstallationDirectory),
        /// else ProgramFiles(x86)\Company\Application.
        /// </summary>
        public string PAppDirPath
        {
            get { return _AppDirPath ?? _RegistryOrDefaultPath(CKeyInstallationDirectory, Environment.SpecialFolder.ProgramFilesX86); }
            set { _AppDirPath = value; }
        }

        private string _AppDataDirectory = null;
        /// <summary>
        /// Data folder: as set, else from the registry (CKeyDataDirectory), else
        /// CommonApplicationData\Company\Application.
        /// </summary>
        public string PAppDataDirectory
        {
            get { return _AppDataDirectory ?? _RegistryOrDefaultPath(CKeyDataDirectory, Environment.SpecialFolder.CommonApplicationData); }
            set { _AppDataDirectory = value; }
        }

        private string _UserDataRootPath = null;
        /// <summary>
        /// User data folder: ApplicationData\Company\Application[-id].
        /// </summary>
        public string PUserDataRootPath
        {
            get { return _UserDataRootPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PNameOfCompanyShort, PNameOfApplicationInSoftwareShort + (PInstanceIdentifier.Equals("") ? "" : "-" + PInstanceIdentifier)); }
            set { _UserDataRootPath = value; }
        }

        // Until PrivPItems.SetDirectoryPaths sets them, the folders follow the old structure:
        // everything below PAppDirPath.
        private string _AppBinDirPath, _AppConfigDirPath, _AppConfigLicenseDirPath, _AppThirdPartySoftwareDirPath, _AppTempDirPath, _AppUpdatesDirPath;
        private string _AppDatabaseDirPath, _AppDatabasePrimaryDBDirPath, _AppBackupDirPath, _AppBackupDatabaseDirPath, _AppBackupDatabaseSystemDirPath, _AppBackupUpdatesDirPath;
        private string _AppLogsDirPath, _AppReportsDirPath, _AppResourcesDirPath, _AppResourcesDocumentsDirPath, _AppResourcesVideosDirPath, _AppResourcesSoundsDirPath;
        private string _AppResourcesDevicesDirPath, _AppResourcesDevicesDriverDirPath, _AppResourcesDevicesFirmwareDirPath, _AppResourcesHelpDirPath, _AppResourcesImagesDirPath, _AppResourcesModelsDirPath;
        public string PAppBinDirPath { get { return _AppBinDirPath ?? Path.Combine(PAppDirPath, CAppBinDirName); } set { _AppBinDirPath = value; } }
        public string PAppConfigDirPath { get { return _AppConfigDirPath ?? Path.Combine(PAppDirPath, CAppConfigDirName); } set { _AppConfigDirPath = value; } }
        public string PAppConfigLicenseDirPath { get { return _AppConfigLicenseDirPath ?? Path.Combine(PAppDirPath, CAppConfigLicenseDirPath); } set { _AppConfigLicenseDirPath = value; } }
        public string PAppThirdPartySoftwareDirPath { get { return _AppThirdPartySoftwareDirPath ?? Path.Combine(PAppDirPath, CAppThirdPartySoftwareDirName); } set { _AppThirdPartySoftwareDirPath = value; } }
        public string PAppTempDirPath { get { return _AppTempDirPath ?? Path.Combine(PAppDirPath, CAppTempDirName); } set { _AppTempDirPath = value; } }
        public string PAppUpdatesDirPath { get { return _AppUpdatesDirPath ?? Path.Combine(PAppDirPath, CAppUpdatesDirName); } set { _AppUpdatesDirPath = value; } }
        public string PAppDatabaseDirPath { get { return _AppDatabaseDirPath ?? Path.Combine(PAppDirPath, CAppDatabaseDirName); } set { _AppDatabaseDirPath = value; } }
        /// <summary>
        /// Folder of the primary database; null while CAppDatabasePrimaryDirName is "".
        /// </summary>
        public string PAppDatabasePrimaryDBDirPath { get { return _AppDatabasePrimaryDBDirPath ?? (CAppDatabasePrimaryDirName.Equals("") ? null : Path.Combine(PAppDirPath, CAppDatabasePrimaryDirName)); } set { _AppDatabasePrimaryDBDirPath = value; } }
        public string PAppBackupDirPath { get { return _AppBackupDirPath ?? Path.Combine(PAppDirPath, CAppBackupDirName); } set { _AppBackupDirPath = value; } }
        public string PAppBackupDatabaseDirPath { get { return _AppBackupDatabaseDirPath ?? Path.Combine(PAppDirPath, CAppBackupDatabaseDirPath); } set { _AppBackupDatabaseDirPath = value; } }
        public string PAppBackupDatabaseSystemDirPath { get { return _AppBackupDatabaseSystemDirPath ?? Path.Combine(PAppDirPath, CAppBackupDatabaseSystemDirPath); } set { _AppBackupDatabaseSystemDirPath = value; } }
        public string PAppBackupUpdatesDirPath { get { return _AppBackupUpdatesDirPath ?? Path.Combine(PAppDirPath, CAppBackupUpdatesDirPath); } set { _AppBackupUpdatesDirPath = value; } }
        public string PAppLogsDirPath { get { return _AppLogsDirPath ?? Path.Combine(PAppDirPath, CAppLogsDirName); } set { _AppLogsDirPath = value; } }
        public string PAppReportsDirPath { get { return _AppReportsDirPath ?? Path.Combine(PAppDirPath, CAppReportsDirName); } set { _AppReportsDirPath = value; } }
        public string PAppResourcesDirPath { get { return _AppResourcesDirPath ?? Path.Combine(PAppDirPath, CAppResourcesDirName); } set { _AppResourcesDirPath = value; } }
        public string PAppResourcesDocumentsDirPath { get { return _AppResourcesDocumentsDirPath ?? Path.Combine(PAppDirPath, CAppResourcesDocumentsDirPath); } set { _AppResourcesDocumentsDirPath = value; } }
        public string PAppResourcesVideosDirPath { get { return _AppResourcesVideosDirPath ?? Path.Combine(PAppDirPath, CAppResourcesVideosDirPath); } set { _AppResourcesVideosDirPath = value; } }
        public string PAppResourcesSoundsDirPath { get { return _AppResourcesSoundsDirPath ?? Path.Combine(PAppDirPath, CAppResourcesSoundsDirPath); } set { _AppResourcesSoundsDirPath = value; } }
        public string PAppResourcesDevicesDirPath { get { return _AppResourcesDevicesDirPath ?? Path.Combine(PAppDirPath, CAppResourcesDevicesDirPath); } set { _AppResourcesDevicesDirPath = value; } }
        public string PAppResourcesDevicesDriverDirPath { get { return _AppResourcesDevicesDriverDirPath ?? Path.Combine(PAppDirPath, CAppResourcesDevicesDriverDirPath); } set { _AppResourcesDevicesDriverDirPath = value; } }
        public string PAppResourcesDevicesFirmwareDirPath { get { return _AppResourcesDevicesFirmwareDirPath ?? Path.Combine(PAppDirPath, CAppResourcesDevicesFirmwareDirPath); } set { _AppResourcesDevicesFirmwareDirPath = value; } }
        public string PAppResourcesHelpDirPath { get { return _AppResourcesHelpDirPath ?? Path.Combine(PAppDirPath, CAppResourcesHelpDirPath); } set { _AppResourcesHelpDirPath = value; } }
        public string PAppResourcesImagesDirPath { get { return _AppResourcesImagesDirPath ?? Path.Combine(PAppDirPath, CAppResourcesImagesDirPath); } set { _AppResourcesImagesDirPath = value; } }
        public string PAppResourcesModelsDirPath { get { return _AppResourcesModelsDirPath ?? Path.Combine(PAppDirPath, CAppResourcesModelsDirPath); } set { _AppResourcesModelsDirPath = value; } }

        /// <summary>
        /// Sub-folder of the primary database (null = none).
        /// </summary>
        public string PDBPrimarySubDirectoryName { get; set; } = null;
        public string PDBFilenameOfDBMainFile { get; set; } = "";
        /// <summary>
        /// Staging folder of the application on the development machine.
        /// </summary>
        public string PJSApplicationStagingRootDir { get; set; } = CJSStagingRootDir;
        public string PJSApplicationStagingRootDirPath { get; set; } = "";
        /// <summary>
        /// Cached setup root ("" = none).
        /// </summary>
        public string PJSSimulatedSetupRootPath { get; set; } = "";

        #endregion

        #region Constructor and initialization

        /// <summary>
        /// Creates the global items; the delegate is applied to every loaded translation.
        /// </summary>
        /// <param name="sUpdateTranslationDelegate">replaces the ##tags## of a translation</param>
        public JSGItems(DUpdateTranslation sUpdateTranslationDelegate)
        {
            PUpdateTranslationDelegate = sUpdateTranslationDelegate;
        }

        /// <summary>
        /// Generic initialization after PrivPItems has set names and paths: sets the language
        /// from the settings (CKeyLanguage), else from the operating system.
        /// </summary>
        public bool ProjectInitialization()
        {
            try
            {
                _Log(ELogMsgType.Methodcall, ELogPriority.Normal, "ProjectInitialization", "");
                int? lLanguage = null;
                if (JSConfigManager.PJSConfigManager != null)
                {
                    lLanguage = JSConfigManager.PJSConfigManager.GetIntPreference(true, CKeyLanguage, null);
                }
                if (lLanguage.HasValue && Enum.IsDefined(typeof(ELanguage), lLanguage.Value))
                {
                    PCurrentLanguage = (ELanguage)lLanguage.Value;
                }
                else
                {
                    PCurrentLanguage = DetermineDefaultLanguage(ELanguage.EnglishUK);
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ELogMsgType.Error, ELogPriority.Highest, "<" + CClassname + ".ProjectInitialization>", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies a newer installation manager from the updates folder into the bin folder.
        /// </summary>
        public void CopyUpdatedJSInstallationManager()
        {
            try
            {
                string lSource = Path.Combine(PAppUpdatesDirPath, PFileNameOfInstallationManagerApplication);
                string lDestination = Path.Combine(PAppBinDirPath, PFileNameOfInstallationManagerApplication);
                if (PFileNameOfInstallationManagerApplication.Equals("") || !File.Exists(lSource))
                {
                    return;
                }
                if (!File.Exists(lDestination) || File.GetLastWriteTimeUtc(lSource) > File.GetLastWriteTimeUtc(lDestination))
                {
                    _Log(ELogMsgType.Info, ELogPriority.Normal, "CopyUpdatedJSInstallationManager", lSource + " -> " + lDestination);
                    File.Copy(lSource, lDestination, true);
                }
            }
            catch (Exception ex)
            {
                _Log(ELogMsgType.Error, ELogPriority.High, "CopyUpdatedJSInstallationManager", ex.Message);
            }
        }

        /// <summary>
        /// Starts the logger program (A0100) from the bin folder unless it is running.
        /// Arguments: authorization key, debug mode, vendor environment, staging folder, instance.
        /// </summary>
        public bool CreateLogger(bool sDebugmode, bool sAtSelneto, string sStagingSourceDir, string sAuthorizationKey)
        {
            try
            {
                string lLogger = Path.Combine(PAppBinDirPath, PFileNameOfLoggerApplication);
                if (PFileNameOfLoggerApplication.Equals("") || !File.Exists(lLogger) || IsProcessRunning(PFileNameOfLoggerApplication, ""))
                {
                    return false;
                }
                ProcessStartInfo lStartInfo = new ProcessStartInfo(lLogger, sAuthorizationKey + " " + sDebugmode + " " + sAtSelneto + " \"" + sStagingSourceDir + "\" " + PInstanceIdentifier);
                lStartInfo.WorkingDirectory = PAppBinDirPath;
                lStartInfo.UseShellExecute = false;
                Process.Start(lStartInfo);
                return true;
            }
            catch (Exception ex)
            {
                _Log(ELogMsgType.Error, ELogPriority.High, "CreateLogger", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Registry value under PAppRegistryMainKey, else SpecialFolder\Company\Application.
        /// </summary>
        private string _RegistryOrDefaultPath(string sKeyName, Environment.SpecialFolder sFolder)
        {
            string lPath = PAppRegistryMainKey.Equals("") ? "" : JSConfigManager.ReadStringRegistryKey(false, PAppRegistryMainKey, sKeyName, "", true);
            return lPath.Equals("") ? Path.Combine(Environment.GetFolderPath(sFolder), PNameOfCompanyShort, PNameOfApplicationInSoftwareShort) : lPath;
        }

        #endregion

        #region Logging, error messages and IPC

        /// <summary>
        /// Logs for class JSGItems
        /// </summary>
        public static void _Log(ELogMsgType sLogMsgType, ELogPriority sLogPriority, string sMethodname, string sMessage)
        {
            LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
        }

        /// <summary>
        /// Sink of every log message: raises EvReceiveIPCLogMessages (when sRedirect and the
        /// priority reaches PA0400DebugPriorityLevel) and forwards the message to the logger
        /// program when PSendLogMessagesToLogger is set and the priority reaches
        /// PA0100DebugPriorityLevel. Never throws.
        /// </summary>
        /// <param name="sCallingPosition">"&lt;Class.Method&gt;"</param>
        /// <param name="sRedirect">false keeps the message out of EvReceiveIPCLogMessages</param>
        public static void LogIPC(ELogMsgType sLogMsgType, ELogPriority sLogPriority, string sCallingPosition, string sMessage, bool sRedirect = true)
        {
            try
            {
                if (sRedirect && sLogPriority >= PA0400DebugPriorityLevel && EvReceiveIPCLogMessages != null)
                {
                    EvReceiveIPCLogMessages(sLogMsgType, sLogPriority, sCallingPosition, sMessage);
                }
            }
            catch
            {
            }
            try
            {
                if (PSendLogMessagesToLogger && PJSGItems != null && sLogPriority >= PA0100DebugPriorityLevel)
                {
                    // Quiet: a failing send must not show an error, which would log again.
                    JSIPC.SendMessage(PJSGItems.PInternalNameOfApplication, PJSGItems.PA0100IPCListenerName, EIPCMsgType.Info.ToString(), DateTime.Now.Ticks, sCallingPosition, sLogMsgType, sLogPriority, sMessage, EVerboseType.Quiet);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs an error and shows it through PShowErrorMessageBoxDelegate once the WPF layer
        /// has installed it (before that it is logged only).
        /// </summary>
        public static void ShowErrorMessage(ELogMsgType sLogMsgType, ELogPriority sLogPriority, string sCallingPosition, string sMessage)
        {
            LogIPC(sLogMsgType, sLogPriority, sCallingPosition, sMessage, true);
            try
            {
                if (PShowErrorMessageBoxDelegate != null)
                {
                    PShowErrorMessageBoxDelegate(sMessage);
                }
            }
            catch (Exception ex)
            {
                LogIPC(ELogMsgType.Error, ELogPriority.High, "<" + CClassname + ".ShowErrorMessage>", ex.Message, true);
            }
        }

        /// <summary>
        /// Shows a message in the status line (EvImportantStatusMessage); "" clears it.
        /// </summary>
        public static void LogImportantStatusMessage(string sMessage)
        {
            _Log(ELogMsgType.Info, ELogPriority.Normal, "LogImportantStatusMessage", sMessage);
            try
            {
                if (EvImportantStatusMessage != null)
                {
                    EvImportantStatusMessage(sMessage);
                }
            }
            catch (Exception ex)
            {
                _Log(ELogMsgType.Error, ELogPriority.Normal, "LogImportantStatusMessage", ex.Message);
            }
        }

        /// <summary>
        /// Sends a command (CIPCMessageCommand*) to the logger program.
        /// </summary>
        public static bool A0100SendCommand(string sCommand)
        {
            if (PJSGItems == null)
            {
                return false;
            }
            return JSIPC.SendMessage(PJSGItems.PInternalNameOfApplication, PJSGItems.PA0100IPCListenerName, EIPCMsgType.Command.ToString(), DateTime.Now.Ticks, "<" + CClassname + ".A0100SendCommand>", ELogMsgType.Info, ELogPriority.Normal, sCommand, EVerboseType.Quiet);
        }

        #endregion

        #region Translation and language

        /// <summary>
        /// Marks a key without translation.
        /// </summary>
        public static string NoTranslationString()
        {
            return "#NoTranslation#";
        }

        /// <summary>
        /// The loaded text of a key, or NoTranslationString() for an unknown key.
        /// </summary>
        public static string Translate(string sKey)
        {
            TranslationItem lItem = (sKey == null) ? null : PTranslations[sKey] as TranslationItem;
            return (lItem == null) ? NoTranslationString() : lItem.T;
        }

        /// <summary>
        /// Language code: sSpecific false = the file/manifest code (e.g. "es-mx", "de"),
        /// true = the two-letter ISO code ("es"); sFallback for a value without code.
        /// </summary>
        public static string LanguageToStrAbbreviation(ELanguage sLanguage, string sFallback = "", bool sTwoLetterCode = false)
        {
            string lCode;
            switch (sLanguage)
            {
                case ELanguage.EnglishUK: lCode = "en"; break;
                case ELanguage.EnglishUS: lCode = "en-us"; break;
                case ELanguage.EnglishCA: lCode = "en-ca"; break;
                case ELanguage.EnglishZA: lCode = "en-za"; break;
                case ELanguage.German: lCode = "de"; break;
                case ELanguage.Dutch: lCode = "nl"; break;
                case ELanguage.Danish: lCode = "da"; break;
                case ELanguage.SpanishES: lCode = "es"; break;
                case ELanguage.SpanishMX: lCode = "es-mx"; break;
                case ELanguage.Hungary: lCode = "hu"; break;
                case ELanguage.Chinese: lCode = "zh"; break;
                case ELanguage.PortuguesePT: lCode = "pt"; break;
                case ELanguage.PortugueseBR: lCode = "pt-br"; break;
                case ELanguage.Italian: lCode = "it"; break;
                default: return sFallback;
            }
            return sTwoLetterCode ? lCode.Substring(0, 2) : lCode;
        }

        /// <summary>
        /// Picks the text of one language from a text with variants "code:text" separated by
        /// sSeparator; "" if there is none.
        /// </summary>
        public static string GiveLanguageEntry(string sText, string sLanguage, string sSeparator, bool sIgnoreCase)
        {
            foreach (string lEntry in sText.Split(new string[] { sSeparator }, StringSplitOptions.None))
            {
                int lColon = lEntry.IndexOf(':');
                if (lColon > 0 && String.Compare(lEntry.Substring(0, lColon).Trim(), sLanguage, sIgnoreCase, CultureInfo.InvariantCulture) == 0)
                {
                    return lEntry.Substring(lColon + 1).Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// The language of the operating system's UI culture, else sFallback.
        /// </summary>
        public static ELanguage DetermineDefaultLanguage(ELanguage sFallback)
        {
            string lCulture = CultureInfo.CurrentUICulture.Name.ToLowerInvariant();
            foreach (bool lTwoLetterCode in new bool[] { false, true })
            {
                foreach (ELanguage lLanguage in Enum.GetValues(typeof(ELanguage)))
                {
                    if (LanguageToStrAbbreviation(lLanguage, "", lTwoLetterCode).Equals(lTwoLetterCode ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant() : lCulture))
                    {
                        return lLanguage;
                    }
                }
            }
            return sFallback;
        }

        #endregion
    }
}
