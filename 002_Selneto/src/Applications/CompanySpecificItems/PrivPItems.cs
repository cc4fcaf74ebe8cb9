using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Media;
using Selneto.Framework.WPF;
using Selneto.Framework.Common;

namespace Selneto.Applications.CompanySpecificItems
{
    /// <summary>
    /// Mostly static. One instance is expected: the constructor registers it in PPrivPItems, and it
    /// serves the instance members such as record state, the directory helpers and the
    /// update-related preference properties. A static initializer that reads another field sees
    /// null if that field is declared below it. For example, CUpdateBaseURLServer1 reads
    /// CHTTPVendorPrimaryHostnameForUpdates and CAuthorizationKey reads CNameOfMainApplicationType,
    /// so those sources must stay above their readers.
    /// </summary>
    public class PrivPItems
    {
        /// <summary>
        /// class version... not the assembly version !
        /// </summary>
        public static readonly string CVersionStr = "03.00.00.00";

        /// <summary>
        /// if the class name changes, this must be updated for 
        /// log and statistic functions to work properly !
        /// </summary>
        public static readonly string CClassname = typeof(PrivPItems).Name;

        #region Properties that are set by other classes

        /// <summary>
        /// the executing assembly (to load embedded images and translations and for other reflection related tasks)
        /// </summary>
        public static readonly Assembly CExecutingAssembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// the assembly name (used for resource identification)
        /// </summary>
        public static readonly string CAssemblyName = CExecutingAssembly.GetName().Name;

        public static string CResourcesRootPath = "/";

        public static int CCompleteRateValueMaxLength = 1000;
        /// <summary>
        /// Stores the root path (with already tailing "."), that is required to locate files that are included as embedded ressources
        /// in the exe application file.
        /// </summary>
        public static string PRootPathForEmbeddedResources
        {
            get
            {
                // Recomputed on every read from PDefaultNamespace, so the value changes once
                // RudimentaryInitialization sets the namespace. TrimEnd('.') followed by a single
                // '.' gives exactly one dot between the namespace and the resource folder:
                // namespace "Ns.App." yields "Ns.App.<root>.". While PDefaultNamespace is still
                // empty, the result is ".<root>.".
                return PDefaultNamespace.TrimEnd('.') + "." + JSGItems.CResourcesRootDirName + ".";
            }
        }

        /// <summary>
        /// Stores the root path (with already tailing "."), that is required to locate files that are included as embedded ressources
        /// in the exe application file.
        /// </summary>
        public static string PImagesPathForEmbeddedResources
        {
            get
            {
                // Builds on PRootPathForEmbeddedResources, so it inherits that path's trailing dot
                // and its dependence on PDefaultNamespace. The image folder and another dot are
                // appended, e.g. "Ns.App.<root>.<images>.", and a file name such as
                // CApplicationLogoMainApplication is then appended directly.
                return PRootPathForEmbeddedResources + JSGItems.CResourcesSubDirNameImages + ".";
            }
        }

        /// <summary>
        /// Stores the root path for absolute URIs that are required to locate files that are included as 
        /// absolute resources in the  Resources subdirectory.
        /// </summary>
        public static string PImagesPathForRemoteURIResources
        {
            get
            {
                // Slash-separated counterpart for WPF component URIs. PRemoteURIResourcesRootPath
                // already ends in "/", so the result has the form
                // "/<assembly>;Component/<root>/<images>/".
                return PRemoteURIResourcesRootPath + JSGItems.CResourcesSubDirNameImages + "/";
            }
        }

        /// <summary>
        /// Stores the root path for absolute URIs that are required to locate files that are included as 
        /// absolute resources in the  Resources subdirectory.
        /// </summary>
        public static string PImagesPathForLocalURIResources
        {
            get
            {
                // Same shape without the assembly part: "/<root>/<images>/", relative to the
                // application rather than to a named assembly.
                return PLocalURIResourcesRootPath + JSGItems.CResourcesSubDirNameImages + "/";
            }
        }

        /// <summary>
        /// The HTTP Hostname of the Selneto vendor website.
        /// </summary>
        public static readonly string CHTTPSelnetoHostname = "www.selneto.example";
        /// <summary>
        /// The URL update path relative to the vendore update website 
        /// </summary>
        public static readonly string CHTTPSelnetoRelativeUpdateRootPath = "";

        /// <summary>
        /// Default number of days wanted between two data backups.
        /// </summary>
        public static readonly int CDefaultDesiredDataBackupIntervalInDays = 14;

        /// <summary>
        /// Name parts for database files created around updates and merges, plus the name of a
        /// marker file for a finished merge. They are plain constants, so changing one changes the
        /// names under which such files are created or found.
        /// </summary>
        public static readonly string CFilenamePrefixBeforeDBUpdate = "BeforeUpdate-";
        public static readonly string CFilenamePrefixOfMergedDB = "Merged-";
        public static readonly string CFilenamePrefixOfMergeDB = "MergeSource-";
        public static readonly string CFilenameForSuccessfullMerge = "Merge.ok";

        /// <summary>
        /// Preference key names for device connection settings. DeviceAutoConnect, DeviceCOMPort
        /// and DeviceScanner01MinimumTimeout also appear as keys in the default application
        /// settings file. CKeyDeviceCOMPort also marks an old-layout installation: its presence in
        /// the registry makes ProjectInitialization choose the old directory layout and lets
        /// UpdateActions start a migration.
        /// </summary>
        public static string CKeyDeviceScanner01MinimumTimeout = "DeviceScanner01MinimumTimeout";
        public static string CKeyDeviceTypeSelected = "DeviceTypeSelected";
        public static string CKeyDeviceNetworkIPAddress = "DeviceNetworkIPAddress";
        public static string CKeyDeviceNetworkPort = "DeviceNetworkPort";
        public static string CKeyDeviceNetworkMinimumTimeout = "DeviceNetworkMinimumTimeout";
        public static string CKeyDeviceCOMPort = "DeviceCOMPort";
        public static string CKeyDeviceAutoConnect = "DeviceAutoConnect";

        public static string CKeyClientDataShowQualificationBox = "ClientDataShowQualificationBox";
        public static string CKeyClientDataLastUsedCountryName = "ClientDataLastUsedCountryName";

        /// <summary>
        /// Reminder setting keys. Like every CKey constant, each is the stored name of a setting,
        /// so renaming a value orphans whatever was saved under the old name.
        /// </summary>
        public static string CKeyReminderWhenLastRequestIsOlderThenXDays = "ReminderWhenLastRequestIsOlderThenXDays";
        public static string CKeyReminderEMailCCRecipients = "ReminderEMailCCRecipients";
        public static string CKeyReminderEMailBCCRecipients = "ReminderEMailBCCRecipients";
        public static string CKeyReminderSendAutomatically = "ReminderSendAutomatically";
        public static string CKeyReminderInformAboutPendingReminders = "ReminderInformAboutPendingReminders";

        public static string CKeyReportUseHighQuality = "ReportUseHighQuality";
        public static string CKeyReportEMailCCRecipients = "ReportEMailCCRecipients";
        public static string CKeyReportEMailBCCRecipients = "ReportEMailBCCRecipients";
        public static string CKeyReportUseOwnLogo = "ReportUseOwnLogo";
        public static string CKeyReportDeliveryPriority = "ReportDeliveryPriority";

        public static string CKeyJSDeviceAllowFirmwareUpdateAnyway = "JSDeviceAllowFirmwareUpdateAnyway";
        public static string CKeyJSDeviceAllowRepeatedUpdate = "JSDeviceAllowRepeatedUpdate";
        public static string CKeyJSDeviceAllowRepeatedScanningTest = "JSDeviceAllowRepeatedScanningTest";
        public static string CKeyJSDeviceShowStressTestIcon = "JSDeviceShowStressTestIcon";

        /// <summary>
        /// Backup and automatic-cleanup keys. Each of these strings also appears as a key in the
        /// default application settings file built in RudimentaryInitialization, so code and file
        /// use one name per setting.
        /// </summary>
        public static string CKeyDataAutomaticBackup = "DataAutomaticBackup";
        public static string CKeyDataAutomaticBackupDestinationPath = "DataAutomaticBackupDestinationPath";
        public static string CKeyDataBackupLastUsedDestinationPath = "DataBackupLastUsedDestinationPath";


        public static string CKeyDataAutomaticDeleteClientsWithoutTest = "DataAutomaticDeleteClientsWithoutTest";

        public static string CKeyDataAutomaticDeleteClientsWithOldScanDate = "DataAutomaticDeleteClientsWithOldScanDate";
        public static string CKeyDataLastSettingScanDateOlderThanXDays = "DataLastSettingScanDateOlderThanXDays";

        public static string CKeyDataAutomaticDeleteOldTests = "DataAutomaticDeleteOldTests";
        public static string CKeyDataLastSettingTestDateOlderThanXDays = "DataLastSettingTestDateOlderThanXDays";


        public static string CKeyDataNextMaintenanceCleanup = "DataNextMaintenanceCleanup";
        public static string CKeyDataLastBackup = "DataLastBackup";
        public static string CKeyDataLastBackupReminder = "DataLastBackupReminder"; 

        /// <summary>
        /// Keys read and written by InitialUpdateDetectedTimestamp,
        /// LastUpdateAvailableDialogDisplayedTimestamp and
        /// NumberOfStartupsSinceInitialUpdateDetection at the end of the class. The two timestamps
        /// are stored as DateTime ticks.
        /// </summary>
        public static string CKeyInitialUpdateDetectedTimestamp = "InitialUpdateDetectedTimestamp";
        public static string CKeyNumberOfStartupsSinceInitialUpdateDetection = "NumberOfStartupsSinceInitialUpdateDetection";
        public static string CKeyLastUpdateAvailableDialogDisplayedTimestamp = "LastUpdateAvailableDialogDisplayedTimestamp";

        public static string CKeyJSSpecial01 = "JSSpecial01";

        public static string CKeyTimestampUTCOfLastTerritoryViolationEMail = "TimestampUTCOfLastTerritoryViolationEMail";

        public static string CKeyJSAdminToolPort = "JSAdminToolPort";
        public static string CKeyAdminToolLastUsedUserID = "AdminToolLastUsedUserID";
        public static string CKeyAdminToolLastUsedOrgaID = "AdminToolLastUsedOrgaID";
        public static string CKeyAdminToolLastUsedDeviceSerial = "AdminToolLastUsedDeviceSerial";
        public static string CKeyJSAdminToolServerName = "JSAdminToolServerName";
        public static string CKeyUserLocatedInChina = "UserLocatedInChina";
        public static string CKeyJSUseSMTP = "JSUseSMTP";
        public static string CKeyLastSuccessfullEmailSendingTechnology = "LastSuccessfullEmailSendingTechnology";

        public static string CKeyJSAllowDownloadingReportsViaHttp = "JSAllowDownloadingReportsViaHttp";
        public static string CKeyJSForceReportImport = "JSForceReportImport";

        /// <summary>
        /// Company code inside many derived names: the config and database file names and the IPC
        /// and executable names in ProjectInitialization, and the readonly license, manifest,
        /// control-file and update URL names. Those readonly fields copy the value once at type
        /// initialization. Assigning this mutable field later therefore changes only the names
        /// derived in ProjectInitialization.
        /// </summary>
        public static string CInternalCompanyCode = "C2000";

        /// <summary>
        /// Its text equals CNameOfMainApplicationType followed by CInternalCompanyCode plus ".bin",
        /// but it is a separate literal, so changing either field leaves this name as it is.
        /// </summary>
        public static string CInfoFileName = "A1600C2000.bin";


        /// <summary>
        /// Public backing field. Writing it directly skips the forwarding to InternetConnectivity
        /// that the CDefaultWhichInternetConnectionTestLogic setter performs.
        /// </summary>
        public static Selneto.Framework.Common.InternetConnectivity.EWhichConnectionTestLogic _CDefaultWhichInternetConnectionTestLogic = Selneto.Framework.Common.InternetConnectivity.EWhichConnectionTestLogic.TryHttpWebRequest;
        public static Selneto.Framework.Common.InternetConnectivity.EWhichConnectionTestLogic CDefaultWhichInternetConnectionTestLogic
        {
            get
            {
                return _CDefaultWhichInternetConnectionTestLogic;
            }
            set
            {
                _CDefaultWhichInternetConnectionTestLogic = value;
                // Mirrors the value into the framework's InternetConnectivity so both sides agree.
                // RudimentaryInitialization also pushes the current value across at startup, which
                // covers the case where this setter was never used.
                Selneto.Framework.Common.InternetConnectivity.CDefaultWhichInternetConnectionTestLogic = value;
            }
        }



        /// <summary>
        /// Public backing field for the always-reachable check address. As with the connection-test
        /// logic, direct writes bypass the setter's forwarding.
        /// </summary>
        public static string _CAlwaysReachableCustomUrl = "http://updates.northwind-health.example/A1600/C2000/DontDeleteForHealthCheck.txt";
        public static string CAlwaysReachableCustomUrl
        {
            get
            {
                return _CAlwaysReachableCustomUrl;
            }
            set
            {
                _CAlwaysReachableCustomUrl = value;
                // Keeps InternetConnectivity.CAlwaysReachableCustomUrl in step.
                // IsInternetAvailable reads this property as the fallback when its caller passes
                // an empty URL.
                Selneto.Framework.Common.InternetConnectivity.CAlwaysReachableCustomUrl = value;
            }
        }


        /// <summary>
        /// Backing field for the NTP fallback switch. The MSNCSI switch beside it is a plain field
        /// with no forwarding. Both serve as defaults in IsInternetAvailable when the matching
        /// nullable argument is null.
        /// </summary>
        public static bool _CTryNTPAsAlternativeForInternetCheck = true;
        public static bool CTryMSNCSIAsAlternativeForInternetCheck = true;
        public static bool CTryNTPAsAlternativeForInternetCheck
        {
            get
            {
                return _CTryNTPAsAlternativeForInternetCheck;
            }
            set
            {
                _CTryNTPAsAlternativeForInternetCheck = value;
                // Forwards the switch to InternetConnectivity, where it is named
                // CTryNTPAsAlternative.
                Selneto.Framework.Common.InternetConnectivity.CTryNTPAsAlternative = value;
            }
        }


        /// <summary>
        /// The url of the vendor's website.
        /// </summary>
        public static string CWebsiteUrlOfVendor = "www.northwind-health.example";
        /// <summary>
        /// Stores the Hostname of the primary url of the vendor website, so that the vendor can provide update files for its products.
        /// </summary>
        public static string CHTTPVendorPrimaryHostnameForUpdates = "updates.northwind-health.example";

        /// <summary>
        /// Resource name that ProjectInitialization passes to the CountryInfos constructor to fill
        /// PCountryInfos.
        /// </summary>
        public static string CNameOfCountryInfosResource = "CountryInfos.txt";

        /// <summary>
        /// Stores the relative update path, so that the vendor can provide update files for its products.
        /// </summary>
        public static string CHTTPVendorPrimaryRelativeUpdateRootPath = "";

        /// <summary>
        /// Stores the ID of the Client of default status.
        /// </summary>
        public static int? CClientDefaultIDStatus = -1001080;
        /// <summary>
        /// Stores the ID of the Client of default creator.
        /// </summary>
        public static int? CClientDefaultIDCreator = JSGItems.CProgrammerUserID;

        /// <summary>
        /// Stores the DateTime of the Client of default.
        /// </summary>
        public static DateTime? CClientDefaultDatetimeCreated = null;
        public static string CClientValidationHintDatetimeCreated = JSGItems.CSetValueOnValidationHintSysDateUTCIfNull;
        /// <summary>
        /// Stores the ID of the Client of default last modifier.
        /// </summary>
        public static int CClientDefaultIDLastModifier = JSGItems.CProgrammerUserID;

        /// <summary>
        /// Stores the DateTime of the Client of default last modified.
        /// </summary>
        public static DateTime? CClientDefaultDatetimeLastModified = null;
        public static string CClientValidationHintDatetimeLastModified = JSGItems.CSetValueOnValidationHintSysDateUTC;
        /// <summary>
        /// Stores the ID of the Client of default type.
        /// </summary>
        public static int? CClientDefaultIDType1 = -17020;
        /// <summary>
        /// Stores the ID of the Client of default height measurement unit.
        /// </summary>
        public int CClientDefaultIDHeightMeasurmentUnit = (Int32)HeightMeasurementUnit.cm;
        /// <summary>
        /// Stores the ID of the Client of default sex.
        /// </summary>
        public static int? CClientDefaultIDSex = null;
        /// <summary>
        /// Stores the ID of the Client of default qualification.
        /// </summary>
        public static int? CClientDefaultIDQualification = null;
        /// <summary>
        /// Stores the ID of the client of default phone number type.
        /// </summary>
        public static int? CClientDefaultIDTypePhoneNumber = null;

        public static int CClientQualificationNotAvailable = 0;

        /// <summary>
        /// Time period in days, how long a test is lookup and checked for some chinese-specific logics.
        /// </summary>
        public static int CLookupPeriodInDaysOfExistingTestsForSameUserInChina = 14;


        /// <summary>
        /// Theme brushes come in pairs of a brush and its resource key. ProjectInitialization
        /// registers each pair through JSWPFGItems.UpdateOrAddApplicationResourceDictionary, so the
        /// resource is found under the key string, not the field name.
        /// </summary>
        public static SolidColorBrush CThemeResourceMainWorkspaceLightEndColorBrush = new SolidColorBrush(Color.FromRgb(108, 186, 173));
        public static string CThemeResourceMainWorkspaceLightEndColorBrushKey = "CThemeResourceMainWorkspaceLightEndColorBrush";

        /// <summary>
        /// The key text for this brush ends in "Key", unlike its neighbours, and any lookup has to
        /// use that exact text.
        /// </summary>
        public static SolidColorBrush CThemeResourceMainWorkspaceDarkEndColorBrush = new SolidColorBrush(Color.FromRgb(80, 168, 153));
        public static string CThemeResourceMainWorkspaceDarkEndColorBrushKey = "CThemeResourceMainWorkspaceDarkEndColorBrushKey";

        /// <summary>
        /// Built from the two end colours above at an angle of 90 degrees, so the gradient runs top
        /// to bottom from the light colour to the dark one. The two solid brushes must be declared
        /// above this field, because reading them before their initializers run would hit null.
        /// </summary>
        public static LinearGradientBrush CThemeResourceMainWorkspaceBrush = new LinearGradientBrush(CThemeResourceMainWorkspaceLightEndColorBrush.Color, CThemeResourceMainWorkspaceDarkEndColorBrush.Color, 90);
        public static string CThemeResourceMainWorkspaceBrushKey = "CThemeResourceMainWorkspaceBrush";


        /// <summary>
        /// Group background variants. ProjectInitialization registers only the _Custom one, under
        /// CThemeResourceGroupBackgroundBrushKey.
        /// </summary>
        public static SolidColorBrush CThemeResourceGroupBackgroundBrush_Custom = new SolidColorBrush(Color.FromRgb(214, 234, 233));
        public static SolidColorBrush CThemeResourceGroupBackgroundBrush_Blue = new SolidColorBrush(Color.FromRgb(235, 247, 255));
        public static SolidColorBrush CThemeResourceGroupBackgroundBrush_Black = new SolidColorBrush(Color.FromRgb(230, 230, 230));
        public static SolidColorBrush CThemeResourceGroupBackgroundBrush_Silver = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        public static string CThemeResourceGroupBackgroundBrushKey = "CThemeResourceGroupBackgroundBrush";

        public static SolidColorBrush CThemeResourceDisabledBackgroundBrush = new SolidColorBrush(Color.FromRgb(214, 234, 233));
        public static string CThemeResourceDisabledBackgroundBrushKey = "CThemeResourceDisabledBackgroundBrush";

        public static SolidColorBrush CThemeResourceMandatoryFieldBrush = new SolidColorBrush(Color.FromRgb(247, 255, 180));
        public static string CThemeResourceMandatoryFieldBrushKey = "CThemeResourceMandatoryFieldBrush";

        public static SolidColorBrush CThemeResourceBorderColorBrushForTabControl = new SolidColorBrush(Color.FromRgb(227,240,237));
        public static string CThemeResourceBorderColorBrushForTabControlKey = "CThemeResourceBorderColorBrushForTabControl";


        /// <summary>
        /// Same RGB values as CCustomThemeBaseColor, which ProjectInitialization hands to
        /// JSWPFGItems.PCustomThemeBaseColor.
        /// </summary>
        public static SolidColorBrush CThemeResourceDarkerBackgroundBrush = new SolidColorBrush(Color.FromRgb(21, 140, 132));
        public static string CThemeResourceDarkerBackgroundBrushKey = "CThemeResourceDarkerBackgroundBrush";

        public static SolidColorBrush CThemeResourceLighterBackgroundBrush = new SolidColorBrush(Color.FromRgb(115, 187, 169));
        public static string CThemeResourceLighterBackgroundBrushKey = "CThemeResourceLighterBackgroundBrush";

        /// <summary>
        /// Gradient from the lighter to the darker background brush at 90 degrees. Like the
        /// workspace gradient, it depends on the two solid brushes above being initialized first.
        /// </summary>
        public static LinearGradientBrush CThemeResourceDarkerBackgroundLinearBrush = new LinearGradientBrush(CThemeResourceLighterBackgroundBrush.Color, CThemeResourceDarkerBackgroundBrush.Color, 90);
        public static string CThemeResourceDarkerBackgroundLinearBrushKey = "CThemeResourceDarkerBackgroundLinearBrush";

        /// <summary>
        /// Private base colour that ProjectInitialization copies to
        /// JSWPFGItems.PCustomThemeBaseColor before registering the theme brushes.
        /// </summary>
        private static System.Windows.Media.Color CCustomThemeBaseColor = System.Windows.Media.Color.FromRgb(21, 140, 132);


#endregion

#region Private and internal properties and fields

        /// <summary>
        /// Is executed, when the record type is changed
        /// </summary>
        /// <param name="sNewRecordType"></param>
        public delegate void DRecordTypeChanged(ERecordType sNewRecordType);
        /// <summary>
        /// Is executed, when the record state is changed
        /// </summary>
        /// <param name="sNewRecordState"></param>
        /// <param name="recordType"></param>
        public delegate void DRecordStateChanged(ERecordState sNewRecordState, ERecordType recordType);

        /// <summary>
        /// Event subscription for record type changed
        /// </summary>
        public static event DRecordTypeChanged EvRecordTypeChanged;
        /// <summary>
        /// Event subscription for record state changed
        /// </summary>
        public static event DRecordStateChanged EvRecordStateChanged;

        private JSGItems.ELanguage _PLanguageForTestRequests;
        /// <summary>
        /// Backing fields for PRecordType and PRecordState. Both start at the enum zero value,
        /// Unknown.
        /// </summary>
        private ERecordType _PRecordType;
        private ERecordState _PRecordState;

        public ERecordType PRecordType
        {
            get
            {
                return _PRecordType;
            }
            set
            {
                // The change test runs before the assignment, while the old value is still stored.
                // With Client stored, setting Client raises nothing; setting Licensee then raises
                // EvRecordTypeChanged(Licensee). The event is static, so its subscribers hear
                // changes from any instance.
                bool bChanged = _PRecordType != value;
                _PRecordType = value;
                if (bChanged && EvRecordTypeChanged != null)
                {
                    EvRecordTypeChanged(value);
                }
            }
        }

        /// <summary>
        /// The state can be changed only through SetRecordState, which also passes a record type on
        /// to subscribers.
        /// </summary>
        public ERecordState PRecordState
        {
            get
            {
                return _PRecordState;
            }
        }

        public void SetRecordState(ERecordState newRecordState, ERecordType recordType)
        {
            // Only the state is compared. The record type is not stored; it is only handed to
            // EvRecordStateChanged. Example: with New stored, SetRecordState(New, Licensee) raises
            // nothing, while SetRecordState(ExistingChanged, Client) raises the event with both
            // values.
            bool bChanged = _PRecordState != newRecordState;
            _PRecordState = newRecordState;
            if (bChanged && EvRecordStateChanged != null)
            {
                EvRecordStateChanged(newRecordState, recordType);
            }
        }

        /// <summary>
        /// PPrivPItems super class
        /// </summary>
        private static PrivPItems _PPrivPItems = null;

        /// <summary>
        /// Holds the first instance created. The constructor reports an error instead of replacing
        /// it, but the setter is public, so other code can still overwrite or clear it.
        /// </summary>
        public static PrivPItems PPrivPItems
        {
            get
            {
                return _PPrivPItems;
            }
            set
            {
                _PPrivPItems = value;
            }
        }

        /// <summary>
        /// Guard for RudimentaryInitialization. It becomes true only after that method's try block
        /// has run to its end, so a failed attempt leaves it false and ProjectInitialization calls
        /// RudimentaryInitialization again.
        /// </summary>
        public static bool PAlreadyExecutePreInitialization = false;

        /// <summary>
        /// Filled by ProjectInitialization from CNameOfCountryInfosResource; it is null before
        /// that.
        /// </summary>
        public static CountryInfos PCountryInfos = null;

        /// <summary>
        /// Set by RudimentaryInitialization to the same value as JSGItems.PDefaultNamespace.
        /// PRootPathForEmbeddedResources and the paths built on it read it on every access.
        /// </summary>
        public static string PDefaultNamespace = "";

        /// <summary>
        /// The absolute resource root URI path.
        /// </summary>
        public static readonly string PRemoteURIResourcesRootPath = "/" + CAssemblyName + ";Component/" + JSGItems.CResourcesRootDirName + "/";
        /// <summary>
        /// The relative resource root URI path.
        /// </summary>
        public static string PLocalURIResourcesRootPath = "/" + JSGItems.CResourcesRootDirName + "/";

#endregion

#region Constructors

        public PrivPItems(System.Version sCurrentVersionOfMainApplication)
        {
            try
            {
                if (JSGItems.PJSGItems == null)
                {
                    // this should not happen, as a starter application should create the class already before !
                    // however, it is created here with a bit limited capabilities
                    JSGItems.PJSGItems = new JSGItems(UpdateTranslations);
                    // The handler is attached only on this path. When a starter created JSGItems
                    // beforehand, this constructor does not subscribe to language changes.
                    JSGItems.EvLanguageChanged += PJSGItems_EvLanguageChanged;
                }
                if (sCurrentVersionOfMainApplication != new Version(0, 0, 0, 0))
                {
                    JSGItems.PJSGItems.PMainApplicationCurrentVersion = sCurrentVersionOfMainApplication;
                }
                if (JSWPFGItems.PJSWPFGItems == null)
                {
                    // here is a serious problem !
                    JSWPFGItems.PJSWPFGItems = new JSWPFGItems();
                }

                if (PrivPItems.PPrivPItems != null)
                {
                    JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.UserError, JSGItems.ELogPriority.Highest, CClassname, "Try to create PrivPItems a second time !");
                }
                else
                {
                    PrivPItems.PPrivPItems = this;
                }

            }
            catch (Exception e)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CClassname, e.Message);
            }
        }

#endregion

#region Initialization method and application closing sequence

        /// <summary>
        /// Has an empty body, so calling it at shutdown has no effect.
        /// </summary>
        public void OnClosing()
        {
        }

        private void PJSGItems_EvLanguageChanged(JSGItems.ELanguage sNewSelectedLanguage)
        {
            // update all resource dictionaries based on other resource directories !
            try
            {
                // Re-applies translations to all resource dictionaries after a language switch. A
                // failure is logged and not rethrown, so it cannot break the code that raised the
                // language event.
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "PJSGItems_EvLanguageChanged", "");
                JSWPFGItems.PJSWPFGItems.UpdateResourceDictionaryTranslations();
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "PJSGItems_EvLanguageChanged", e.Message);
            }
        }

        /// <summary>
        /// On-Logging methode executed by main exe application
        /// </summary>
        /// <param name="sLogMsgType"></param>
        /// <param name="sLogPriority"></param>
        /// <param name="sMethodname"></param>
        /// <param name="sMessage"></param>
        public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
        {
            // Routes every log call of this class through JSGItems.LogIPC and wraps the method
            // name as "<PrivPItems.Method>". If that call throws, the exception message is logged
            // once more through the same channel under the method name "_Log".
            try
            {
                JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
            }
            catch (Exception e)
            {
                JSGItems.LogIPC(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "<" + CClassname + "._Log>", e.Message, true); ;
            }
        }



        /// <summary>
        /// Basic initialization method that must be executed before the logger is used ad initial configuration may be overridden
        /// </summary>
        public static void RudimentaryInitialization(ref string sNameOfCompanyLong, 
                                                        ref string sNameOfCompanyShort, 
                                                        ref string sNameShortNameOfApplicationInSoftware, 
                                                        ref string sFilenameOfIcon, 
                                                        ref string sRegistryMainKey)
        {
            // Once a run has completed, later calls return at once through
            // PAlreadyExecutePreInitialization; a failed run can be repeated. The method pushes
            // the internet-check defaults to InternetConnectivity, sets the default namespaces,
            // returns company names, application name, icon and chosen registry key through the
            // ref parameters, fills the default settings-file contents, and creates a
            // registry-only JSConfigManager to read the custom colours. All exceptions are
            // swallowed, and the ref parameters then keep whatever was assigned before the
            // failure.
            if (PAlreadyExecutePreInitialization)
            {
                return;
            }
            try
            {
                // Copies this class's current internet-check settings into the framework, so
                // checks made before anyone uses the forwarding setters already get these values.
                Selneto.Framework.Common.InternetConnectivity.CAlwaysReachableCustomUrl = CAlwaysReachableCustomUrl;
                Selneto.Framework.Common.InternetConnectivity.CDefaultWhichInternetConnectionTestLogic = CDefaultWhichInternetConnectionTestLogic;

                JSGItems.PDefaultNamespace = "Selneto.Applications.A1600";
                CompanySpecificItems.PrivPItems.PDefaultNamespace = "Selneto.Applications.A1600";
                JSWPFGItems.PDefaultNamespace = "Selneto.Applications.A1600";
                // The later assignments decide the final values: JSGItems ends with this second
                // namespace, and PrivPItems and JSWPFGItems are then set equal to it, so all three
                // share one default namespace for resource lookups.
                JSGItems.PDefaultNamespace = "Selneto.Applications.A0300";
                PrivPItems.PDefaultNamespace = JSGItems.PDefaultNamespace;
                JSWPFGItems.PDefaultNamespace = JSGItems.PDefaultNamespace;



                // These names are returned through the ref parameters. ProjectInitialization
                // copies them into JSGItems only when they are non-empty.
                sNameOfCompanyLong = "Northwind Health Ltd";
                sFilenameOfIcon = "Logo-NorthwindHealth.ico";
                sNameOfCompanyShort = "Northwind Health";
                sNameShortNameOfApplicationInSoftware = "S-Drive";


                // now we determine the registry key by choosing one of the two
                string sRegistryMainKey2 = "Software\\" + sNameOfCompanyShort + @"\" + sNameShortNameOfApplicationInSoftware;
                // Both candidate keys have the form Software\<short company>\<application>, with
                // "-<instance>" appended when JSGItems.PInstanceIdentifier is set. For example,
                // short name "Acme", application "Tool" and instance "B" give
                // "Software\Acme\Tool-B".
                string sRegistryMainKey3 = "Software\\" + sNameOfCompanyShort + @"\" + sNameShortNameOfApplicationInSoftware;
                if (!JSGItems.PInstanceIdentifier.Equals(""))
                {
                    sRegistryMainKey2 += "-" + JSGItems.PInstanceIdentifier;
                    sRegistryMainKey3 += "-" + JSGItems.PInstanceIdentifier;
                }

                // Selection order: if neither candidate has an installation-directory entry, the
                // first is used. If an entry exists, the first is still used when the OS is 64-bit
                // and that candidate's stored installation directory exists on disk. Otherwise the
                // second candidate is used.
                if (JSConfigManager.ReadStringRegistryKey(false, sRegistryMainKey2, JSGItems.CKeyInstallationDirectory, "", true).Equals("") &&
                    JSConfigManager.ReadStringRegistryKey(false, sRegistryMainKey3, JSGItems.CKeyInstallationDirectory, "", true).Equals(""))
                {
                    // no keys are available, so we take the first sRegistryMainKey
                    sRegistryMainKey = sRegistryMainKey2;
                }
                else if (JSGItems.Is64BitOS() && Directory.Exists(JSConfigManager.ReadStringRegistryKey(false, sRegistryMainKey2, JSGItems.CKeyInstallationDirectory, "", true)))
                {
                    // you never know, so we additionally check for the Installationdirectory
                    sRegistryMainKey = sRegistryMainKey2;
                }
                else
                {
                    sRegistryMainKey = sRegistryMainKey3;
                }


                // An empty primary database folder name makes SetDirectoryPaths skip
                // PAppDatabasePrimaryDBDirPath, and CheckAndCreateBasicApplicationDirectories then
                // skips creating that folder.
                JSGItems.CAppDatabasePrimaryDirName = "";




                // Default contents of the per-user settings file, one array element per line.
                // Every file-backed JSConfigManager in this class receives this array together
                // with the user config path. The colour, theme and zoom defaults here are the same
                // literals that UpdateActions falls back to when copying values out of the
                // registry.
                PDefaultContentsOfUserSettingsFile = new string[] { 

                    "<?xml version=\"1.0\" encoding=\"utf-8\" ?>",
                    "<configuration>",
                    "",
                    "  <startup useLegacyV2RuntimeActivationPolicy=\"true\">",
                    "    <supportedRuntime version=\"v4.0\" sku=\".NETFramework,Version=v4.0,Profile=Client\"/>",
                    "  </startup>",
                    "",
                    "  <runtime>",
                    "    <loadFromRemoteSources enabled=\"true\"/>",
                    "  </runtime>",
                    "",
                    "  <appSettings>",
                    "    <add key=\"A0100DebugLevel\" value=\"3\" />",
                    "    <add key=\"A0100DebugMaxChars\" value=\"150000\" />",
                    "    <add key=\"A0100DebugTimestampType\" value=\"2\" />",
                    "    <add key=\"A0100WH\" value=\"\" />",
                    "    <add key=\"A0100WL\" value=\"\" />",
                    "    <add key=\"A0100WT\" value=\"\" />",
                    "    <add key=\"A0100WW\" value=\"\" />",
                    "    <add key=\"A0400DebugLevel\" value=\"3\" />",
                    "    <add key=\"A0400DebugMaxChars\" value=\"150000\" />",
                    "    <add key=\"A0400DebugTimestampType\" value=\"0\" />",
                    "    <add key=\"A0400WH\" value=\"\" />",
                    "    <add key=\"A0400WL\" value=\"\" />",
                    "    <add key=\"A0400WT\" value=\"\" />",
                    "    <add key=\"A0400WW\" value=\"\" />",
                    "    <add key=\"ClientRequestedTestOptionDefaultItemIndex\" value=\"1\" />",
                    "    <add key=\"ColorTheme\" value=\"4\" />",
                    "    <add key=\"CustomBC1\" value=\"255108186173\" />",
                    "    <add key=\"CustomBC2\" value=\"255080168153\" />",
                    "    <add key=\"CustomFC\" value=\"255000000000\" />",
                    "    <add key=\"Language\" value=\"\" />",
                    "    <add key=\"LanguageForTestRequests\" value=\"\" />",
                    "    <add key=\"MainWH\" value=\"768\" />",
                    "    <add key=\"MainWL\" value=\"0\" />",
                    "    <add key=\"MainWMaximized\" value=\"True\" />",
                    "    <add key=\"MainWRestorePosition\" value=\"True\" />",
                    "    <add key=\"MainWT\" value=\"0\" />",
                    "    <add key=\"MainWW\" value=\"1024\" />",
                    "    <add key=\"MainWZoom\" value=\"100\" />",
                    "    <add key=\"UpdateCheckAtStartup\" value=\"False\" />",
                    "    <add key=\"UpdateDownloadAtStartup\" value=\"False\" />",
                    "    <add key=\"UpdateOptionalFileHandling\" value=\"2\" />",
                    "  </appSettings>",
                    "",
                    "</configuration>",
                    };



                // Default contents of the application-wide settings file. Its device and
                // data-maintenance keys are the same strings as the CKey constants above, so
                // preference code and file use one name for each setting.
                PDefaultContensOfApplicationSettingsFile = new string[] { 

                    "<?xml version=\"1.0\" encoding=\"utf-8\" ?>",
                    "<configuration>",
                    "",
                    "  <startup useLegacyV2RuntimeActivationPolicy=\"true\">",
                    "    <supportedRuntime version=\"v4.0\" sku=\".NETFramework,Version=v4.0,Profile=Client\"/>",
                    "  </startup>",
                    "",
                    "  <runtime>",
                    "    <loadFromRemoteSources enabled=\"true\"/>",
                    "  </runtime>",
                    "",
                    "  <appSettings>",
                    "    <add key=\"DeviceAutoConnect\" value=\"True\" />",
                    "    <add key=\"DeviceCOMPort\" value=\"\" />",
                    "    <add key=\"DeviceScanner01MinimumTimeout\" value=\"\" />",
                    "    <add key=\"InstallationDate\" value=\"\" />",
                    "    <add key=\"InstallationLastUsedVersion\" value=\"\" />",
                    "    <add key=\"InstallationRestartOnFail\" value=\"True\" />",
                    null,
                    "    <add key=\"InstallationStatus\" value=\"\" />",
                    "    <add key=\"InstallationUpdatesSourcePath\" value=\"\" />",
                    "    <add key=\"DataAutomaticBackup\" value=\"\" />",
                    "    <add key=\"DataAutomaticBackupDestinationPath\" value=\"\" />",
                    "    <add key=\"DataBackupLastUsedDestinationPath\" value=\"\" />",
                    "    <add key=\"DataAutomaticDeleteClientsWithoutTest\" value=\"\" />",
                    "    <add key=\"DataAutomaticDeleteClientsWithOldScanDate\" value=\"\" />",
                    "    <add key=\"DataLastSettingScanDateOlderThanXDays\" value=\"\" />",
                    "    <add key=\"DataAutomaticDeleteOldTests\" value=\"\" />",
                    "    <add key=\"DataLastSettingTestDateOlderThanXDays\" value=\"\" />",

                    "  </appSettings>",
                    "",
                    "</configuration>",
                    };



                // A registry-only JSConfigManager is enough at this early stage;
                // ProjectInitialization may replace it with a file-backed one once the data
                // directory is known. The CDefaultCustom colours are passed as the defaults for
                // the three colour preferences read here.
                JSConfigManager.PJSConfigManager = new JSConfigManager(sRegistryMainKey); 
                Color sColor;
                sColor = JSConfigManager.PJSConfigManager.GetColorPreference(true, JSGItems.CKeyCustomBackgroundColor1, CDefaultCustomBackgroundColor1).Value; JSWPFGItems.PCustomBackgroundColor1 = sColor;
                sColor = JSConfigManager.PJSConfigManager.GetColorPreference(true, JSGItems.CKeyCustomBackgroundColor2, CDefaultCustomBackgroundColor2).Value; JSWPFGItems.PCustomBackgroundColor2 = sColor;
                sColor = JSConfigManager.PJSConfigManager.GetColorPreference(true, JSGItems.CKeyCustomForegroundColor, CDefaultCustomForegroundColor).Value; JSWPFGItems.PCustomForegroundColor = sColor;


                // Set last, so the flag is true only when the whole sequence ran without an
                // exception.
                PAlreadyExecutePreInitialization = true;

            }
            catch 
            {
            }

        }

        /// <summary>
        /// static initialization method to be executed e.g. after preInitialization from JSStarter or Installationmanager !
        /// </summary>
        public void ProjectInitialization()
        {
            // Completes startup in a fixed order. It runs RudimentaryInitialization if needed,
            // then loads country data and dialog resources, sets the JSGItems names and file
            // names, sets up the config manager and the directory layout, and clamps the log
            // priorities. After that come JSGItems.ProjectInitialization and
            // JSWPFGItems.ProjectInitialization, the theme resources, the installation manager
            // with the current version, and finally translated names, colours and dictionary
            // translations. The inner try lets a failure in the naming block be reported while the
            // framework initializations still run. Later steps read values set by earlier ones, so
            // moving a step can leave a name, path or manager unset.
            try
            {
                // These locals receive RudimentaryInitialization's outputs. If it has already run,
                // they stay empty, and the !Equals("") checks below then keep the names JSGItems
                // already holds.
                string sRegistryMainKey = "";
                string sNameOfCompanyLong = "";
                string sNameOfCompanyShort = "";
                string sNameShortNameOfApplicationInSoftware = "";
                string sFilenameOfIcon = "";


                if (!PAlreadyExecutePreInitialization)
                {
                    RudimentaryInitialization(ref sNameOfCompanyLong, ref sNameOfCompanyShort, ref sNameShortNameOfApplicationInSoftware, ref sFilenameOfIcon, ref sRegistryMainKey);
                }
                // Loads country data from the embedded resource named by
                // CNameOfCountryInfosResource.
                PCountryInfos = new CountryInfos(CNameOfCountryInfosResource, true);

                // With JSGItems.PDebugStartup set, numbered message boxes (10 up to 190) mark the
                // stages of this method, so a hang can be narrowed down to the stage after the
                // last box shown.
                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(10)");
                }


                // Dialogs and notification windows get the assembly, image paths and logo from
                // which they load embedded images. The logo path is the embedded images path plus
                // CApplicationLogoMainApplication, so it depends on PDefaultNamespace having been
                // set by RudimentaryInitialization.
                GenericDialog.PDefaultAssemblyOfEmbeddedResources = JSWPFGItems.CExecutingAssembly;
                GenericDialog.PDefaultPathForEmbeddedImageResources = JSWPFGItems.PImagesPathForEmbeddedResources;
                GenericDialog.PDefaultURIPathForImageResources = JSWPFGItems.PImagesPathForRemoteURIResources;
                GenericDialog.PAssemblyContainingLogo = System.Reflection.Assembly.GetExecutingAssembly();
                GenericDialog.PLogoImagePath = PImagesPathForEmbeddedResources + CApplicationLogoMainApplication;

                NotificationWindow.PDefaultAssemblyOfEmbeddedResources = JSWPFGItems.CExecutingAssembly;
                NotificationWindow.PDefaultPathForEmbeddedImageResources = JSWPFGItems.PImagesPathForEmbeddedResources;
                NotificationWindow.PDefaultURIPathForImageResources = JSWPFGItems.PImagesPathForRemoteURIResources;
                NotificationWindow.PAssemblyContainingLogo = System.Reflection.Assembly.GetExecutingAssembly();
                NotificationWindow.PLogoImagePath = PImagesPathForEmbeddedResources + CApplicationLogoMainApplication;



                try
                {
                    // A missing JSGItems instance is only reported here. The assignments that
                    // follow need the instance, so a null ends in the inner catch, and the
                    // framework initializations below still run.
                    if (JSGItems.PJSGItems == null)
                    {
                        // this should never occur, as the new class is already created on startup with minimum values !
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CClassname + ".ProjectInitialization", "JSGItems.PJSGItems is null !"); 
                    }

                    // Minimum license-runtime versions and installer names taken from the
                    // constants near the end of this class.
                    JSGItems.PJSGItems.PMinCodeMeterRuntimeVersion = CMinCodeMeterRuntimeVersion;
                    JSGItems.PJSGItems.PMinCodeMeterNetApiVersion = CMinCodeMeterNetApiVersion;
                    JSGItems.PJSGItems.PSetupFileNameCodeMeterRuntime32 = CSetupFileNameCodeMeterRuntime32;
                    JSGItems.PJSGItems.PSetupFileNameCodeMeterRuntime64 = CSetupFileNameCodeMeterRuntime64;
                    JSGItems.PJSGItems.PSetupCodeMeterNetAssemblyVersionString = CSetupCodeMeterNetAssemblyVersionString;

                    JSGItems.PJSGItems.PJSApplicationStagingRootDirPath = JSGItems.PJSGItems.PJSApplicationStagingRootDir;

                    if (JSGItems.PDebugStartup)
                    {
                        MessageBox.Show(CClassname + ".ProjectInitialization(20)");
                    }

                    if (!sNameOfCompanyLong.Equals(""))
                    {
                        JSGItems.PJSGItems.PNameOfCompanyLong = sNameOfCompanyLong;
                    }
                    if (!sNameOfCompanyShort.Equals(""))
                    {
                        JSGItems.PJSGItems.PNameOfCompanyShort = sNameOfCompanyShort;
                    }
                    // Fixed names for the company, the setup, logger and installation-manager
                    // applications and the setup folders. The installation-manager name is
                    // replaced later by a translated text, after JSGItems has been initialized.
                    JSGItems.PJSGItems.PInternalCompanyCode = CInternalCompanyCode;
                    JSGItems.PJSGItems.PNameOfProgrammerCompany = "Northwind Health";
                    JSGItems.PJSGItems.PNameOfSetupApplication = "Setup";
                    JSGItems.PJSGItems.PFileNameOfSetupApplication = "Setup.exe";
                    JSGItems.PJSGItems.PNameOfLoggerApplication = "Logger";
                    JSGItems.PJSGItems.PNameOfInstallationManagerApplication = "Installation Manager";
                    JSGItems.PJSGItems.PSetupDiskName = "Northwind Health";
                    JSGItems.PJSGItems.PSetupDirName = "Setup";
                    JSGItems.PJSGItems.PSetupCompanyInstallationDirName = "Northwind Health";

                    JSGItems.PJSGItems.PNameOfDeviceInSoftware = "S-Drive";


                    if (JSGItems.PDebugStartup)
                    {
                        MessageBox.Show(CClassname + ".ProjectInitialization(30)");
                    }


                    JSGItems.PJSGItems.PJSNameOfMainApplicationType = CNameOfMainApplicationType;

                    if (!sNameShortNameOfApplicationInSoftware.Equals(""))
                    {
                        JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort = sNameShortNameOfApplicationInSoftware;
                    }
                    // The long application name is made equal to the short one, and the start
                    // executable becomes "<short name>.exe".
                    JSGItems.PJSGItems.PNameOfApplicationInSoftwareLong = JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort;
                    JSGItems.PJSGItems.PFileNameOfStartApplication = JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort + ".exe";

                    if (!sRegistryMainKey.Equals(""))
                    {
                        JSGItems.PJSGItems.PAppRegistryMainKey = sRegistryMainKey;

                    }

                    // do not use any .localappData directory, because it will result in weirds and incompatibilities e.g. in the S-Init or winpe environment
                    // put the software in the system root environment (e.g. program files or program files(x86))


                    JSGItems.PFileNameOfUserConfigFile = JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode + "U.config";
                    // Config file names join type code and company code: "A1600" and "C2000" give
                    // "A1600C2000U.config" for the per-user file and "A1600C2000.config" for the
                    // application file.
                    JSGItems.PFileNameOfApplicationConfigFile = JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode + ".config";

                    // Database file name is "JS" + type code + company code + ".db", e.g.
                    // "JSA1600C2000.db". Replace strips any ".\" sequence before the extension is
                    // added.
                    JSGItems.PJSGItems.PDBFilenameOfDBMainFile = ("JS" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode).Replace(".\\", "") + ".db";
                    if (JSGItems.PDebugStartup)
                    {
                        MessageBox.Show(CClassname + ".ProjectInitialization(40)");
                    }
                    // A file-backed JSConfigManager is built only when the application config file
                    // already exists in the data directory. It combines that file, the per-user
                    // file under PUserDataRootPath, their default contents and the registry key.
                    // Otherwise an existing manager, such as the registry-only one from
                    // RudimentaryInitialization, is kept, and a new registry-only manager is made
                    // only when none exists.
                    if (File.Exists(System.IO.Path.Combine(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.PFileNameOfApplicationConfigFile)))
                    {
                        JSConfigManager.PJSConfigManager = new JSConfigManager(System.IO.Path.Combine(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.PFileNameOfApplicationConfigFile), PDefaultContensOfApplicationSettingsFile, System.IO.Path.Combine(JSGItems.PJSGItems.PUserDataRootPath, JSGItems.PFileNameOfUserConfigFile), PDefaultContentsOfUserSettingsFile, JSGItems.PJSGItems.PAppRegistryMainKey, true, true, true, true, true, true, !JSGItems.PAtSelneto);
                    }
                    else if (JSConfigManager.PJSConfigManager == null)
                    {
                        JSConfigManager.PJSConfigManager = new JSConfigManager(JSGItems.PJSGItems.PAppRegistryMainKey);    // still needed in order to determine application directory (for copy to or upgrade actions)
                    }

                    if (JSGItems.PDebugStartup)
                    {
                        MessageBox.Show(CClassname + ".ProjectInitialization(50)");
                    }

                    // Directory layout and creation run only when the installation directory
                    // exists. Without one, the JSGItems paths keep their earlier values.
                    if (Directory.Exists(JSGItems.PJSGItems.PAppDirPath))
                    {
                        // ### checks whether there is an application key even without using admin rights - but the directory MUST be set !
                        // ### this is, usually, e.g. for a one-direction-update from version 1.2.x to version 1.4.x
                        // ### this is automatically done, when the installdir is altered, so that its directory can be 
                        // ### checked and determined (requires read only access to this directory !, so no user rights required !)

                        if (JSGItems.PDebugStartup)
                        {
                            MessageBox.Show(CClassname + ".ProjectInitialization(60)");
                        }


                        // Layout choice: a DeviceCOMPort entry in the registry marks an
                        // installation that keeps everything under the installation directory, so
                        // sNewStructure is false. Without that entry, the data folders go under
                        // PAppDataDirectory.
                        SetDirectoryPaths(JSGItems.PJSGItems.PAppDirPath, JSGItems.PJSGItems.PAppDataDirectory, JSGItems.PJSGItems.PUserDataRootPath,
                                            !JSConfigManager.RegistryEntryExists(false, JSGItems.PJSGItems.PAppRegistryMainKey, CKeyDeviceCOMPort, true));

                        if (JSGItems.PDebugStartup)
                        {
                            MessageBox.Show(CClassname + ".ProjectInitialization(70)");
                        }


                        // With sOnlyCheckDirectories false, missing roots and subfolders are
                        // created. A false result is shown as an error, but startup continues.
                        if (!CheckAndCreateBasicApplicationDirectories(JSGItems.PJSGItems.PAppDirPath, JSGItems.PJSGItems.PAppDataDirectory, false))
                        {
                            JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".ProjectInitialization>"
                                            , "The application directories could not be created !");
                        }
                    }

                    JSGItems.PJSGItems.PInternalNameOfApplication = JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode;
                    JSGItems.PJSGItems.PInternalNameOfApplication = "A0300" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode;

                    if (JSGItems.PDebugStartup)
                    {
                        MessageBox.Show(CClassname + ".ProjectInitialization(80)");
                    }

                    // An unset (Unknown) colour theme becomes Custom.
                    if (JSGItems.PJSGItems.PColorTheme.Equals(JSGItems.EColorTheme.Unknown))
                    {
                        JSGItems.PJSGItems.PColorTheme = JSGItems.EColorTheme.Custom;
                    }

                    JSGItems.PJSGItems.PInternalNameOfMainApplication = JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode;
                    // The company short name enters these names with its spaces removed: type
                    // "A1600" and short name "My Co" give "A1600MyCo" and the installation-manager
                    // file "A0400A1600MyCo.exe". A few statements below, that file name is
                    // assigned again in the company-code form.
                    JSGItems.PJSGItems.PNameOfMainApplicationInSoftware = JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PNameOfCompanyShort.Replace(" ", "");
                    JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication = "A0400" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PNameOfCompanyShort.Replace(" ", "") + ".exe";

                    // IPC listener and executable names follow prefix + type code + company code.
                    // For example, "A0100" + "A1600" + "C2000" gives the listener
                    // "A0100A1600C2000" and the logger file "A0100A1600C2000.exe". The
                    // installation-manager listener instead appends "InstManager" to type code and
                    // company code.
                    JSGItems.PJSGItems.PA0100IPCListenerName = "A0100" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode;
                    JSGItems.PJSGItems.PA0400IPCListenerName = "A0400" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode;
                    JSGItems.PJSGItems.PInstManagerIPCListenerName = JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode + "InstManager";
                    JSGItems.PJSGItems.PFileNameOfLoggerApplication = "A0100" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode + ".exe";
                    JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication = "A0400" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode + ".exe";

                    if (JSGItems.PJSGItems.PFileNameOfStartApplication.Equals(""))
                    {
                        JSGItems.PJSGItems.PFileNameOfStartApplication = "A0300" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode + ".exe";
                    }
                    // The start application's display name is its file name without ".exe". The
                    // EULA file name is "<short company>_<long application name>.rtf".
                    JSGItems.PJSGItems.PNameOfStartApplicationInSoftware = JSGItems.PJSGItems.PFileNameOfStartApplication.Replace(".exe", "");
                    JSGItems.PFileNameApplicationEula = JSGItems.PJSGItems.PNameOfCompanyShort + "_" + JSGItems.PJSGItems.PNameOfApplicationInSoftwareLong + ".rtf";
                    JSGItems.PJSGItems.PFileNameOfMainApplication = JSGItems.PJSGItems.PJSNameOfMainApplicationType + JSGItems.PJSGItems.PInternalCompanyCode + ".exe";

                    JSGItems.PJSGItems.PWebsiteURLOfVendor = CWebsiteUrlOfVendor;

                    JSGItems.PNameOfGeneralTranslationFile = "GeneralTranslations.xaml";

                    // Update defaults come from readonly constants near the end of the class.
                    // Those were fixed at type initialization from CNameOfMainApplicationType,
                    // CInternalCompanyCode and the vendor update host.
                    JSGItems.CDefaultJSUpdateFileNameOfManifest = CUpdateFileNameOfManifest;
                    JSGItems.CDefaultJSUpdateFileNameOfControlFile = CUpdateFileNameOfControlFile;
                    JSGItems.CDefaultJSUpdateBaseURLServer1 = CUpdateBaseURLServer1;
                    JSGItems.CDefaultJSUpdateBaseURLServer2 = CUpdateBaseURLServer2;
                    JSGItems.CDefaultJSUpdateHTTPUsernameServer1 = CUpdateHTTPUsernameServer1;
                    JSGItems.CDefaultJSUpdateHTTPUsernameServer2 = CUpdateHTTPUsernameServer2;
                    JSGItems.CDefaultJSUpdateHTTPPasswordServer1 = CUpdateHTTPPasswordServer1;
                    JSGItems.CDefaultJSUpdateHTTPPasswordServer2 = CUpdateHTTPPasswordServer2;


                    if (JSGItems.PDebugStartup)
                    {
                        MessageBox.Show(CClassname + ".ProjectInitialization(90)");
                    }
                    // Only when the program starts from a path beginning with W:\NET, compared in
                    // upper case, is the setup root pointed at the staging tree
                    // "<staging>\<type>\<company code>\70-DVD\<setup dir>\".
                    if (JSGItems.PStartupDirectory.ToUpperInvariant().StartsWith(@"W:\NET"))
                    {
                        // determine DVD setup directory
                        JSGItems.PInstallationSetupRootPath = JSGItems.CJSStagingRootDir.TrimEnd('\\') + "\\" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + @"\" + JSGItems.PJSGItems.PInternalCompanyCode + @"\70-DVD\" + JSGItems.PJSGItems.PSetupDirName + @"\";
                    }

                    // The staging path is rebuilt here as "<staging>\<type>\<company code>", with
                    // spaces removed from the code. This replaces the value copied from
                    // PJSApplicationStagingRootDir earlier in this block.
                    JSGItems.PJSGItems.PJSApplicationStagingRootDirPath = JSGItems.CJSStagingRootDir.TrimEnd('\\') + "\\" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + @"\" + JSGItems.PJSGItems.PInternalCompanyCode.Replace(" ", "");

                    if (JSGItems.PDebugStartup)
                    {
                        MessageBox.Show(CClassname + ".ProjectInitialization(100)");
                    }





                    // Debug priorities are read as integers and clamped: anything outside 1..5,
                    // e.g. 0 or 7, becomes 3. Only the numbers 1 to 5 are therefore converted to
                    // ELogPriority.
                    int iPriorityValue = JSConfigManager.PJSConfigManager.GetIntPreference(true, JSGItems.CKeyA0100DebugPriority, 3).Value;
                    if (iPriorityValue < 1 || iPriorityValue > 5)
                    {
                        iPriorityValue = 3;
                    }
                    JSGItems.PA0100DebugPriorityLevel = (JSGItems.ELogPriority)Enum.ToObject(typeof(JSGItems.ELogPriority), iPriorityValue);

                    // Same clamping for the installation manager's debug priority.
                    iPriorityValue = JSConfigManager.PJSConfigManager.GetIntPreference(true, JSGItems.CKeyA0400DebugPriority, 3).Value;
                    if (iPriorityValue < 1 || iPriorityValue > 5)
                    {
                        iPriorityValue = 3;
                    }
                    JSGItems.PA0400DebugPriorityLevel = (JSGItems.ELogPriority)Enum.ToObject(typeof(JSGItems.ELogPriority), iPriorityValue);


                    JSGItems.PAuthorizationKey = CAuthorizationKey;

                    if (JSGItems.PDebugStartup)
                    {
                        MessageBox.Show(CClassname + ".ProjectInitialization(110)");
                    }


                }
                catch (Exception e)
                {
                    // Errors in the naming and configuration block are shown, and startup then
                    // proceeds to the framework initializations, which run even after such an
                    // error.
                    JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CClassname + ".ProjectInitialization", e.Message);
                }


                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(120)");
                }
                // Runs after all JSGItems names, paths and the config manager have been assigned
                // above.
                JSGItems.PJSGItems.ProjectInitialization();


                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(130)");
                }

                JSWPFGItems.PJSWPFGItems.ProjectInitialization();

                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(140)");
                }


                // Theme brushes are registered after JSWPFGItems has been initialized. Each call
                // updates the resource stored under its key or adds it, so the later registration
                // of a key decides the brush.
                JSWPFGItems.PCustomThemeBaseColor = CCustomThemeBaseColor;

                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceMainWorkspaceLightEndColorBrushKey, CThemeResourceMainWorkspaceLightEndColorBrush);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceMainWorkspaceDarkEndColorBrushKey, CThemeResourceMainWorkspaceDarkEndColorBrush);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceMainWorkspaceBrushKey, CThemeResourceMainWorkspaceBrush);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceGroupBackgroundBrushKey, CThemeResourceGroupBackgroundBrush_Custom);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceDisabledBackgroundBrushKey, CThemeResourceDisabledBackgroundBrush);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceMandatoryFieldBrushKey, CThemeResourceMandatoryFieldBrush);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceBorderColorBrushForTabControlKey, CThemeResourceBorderColorBrushForTabControl);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceDarkerBackgroundBrushKey, CThemeResourceDarkerBackgroundBrush);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceLighterBackgroundBrushKey, CThemeResourceLighterBackgroundBrush);
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary(CThemeResourceDarkerBackgroundLinearBrushKey, CThemeResourceDarkerBackgroundLinearBrush);




                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(150)");
                }
                // The installation manager receives the setup root, the registered instance's
                // CheckAndCreateBasicApplicationDirectories as its directory callback, the
                // manifest name and the minimum runtime versions. PPrivPItems must have been set
                // by the constructor before this point, because creating the delegate from a null
                // instance throws.
                JSWPFGItems.PJSWPFGItems.PJSInstallationManager = new JSInstallationManager(JSGItems.PInstallationSetupRootPath, PPrivPItems.CheckAndCreateBasicApplicationDirectories, CUpdateFileNameOfManifest, CMinCodeMeterRuntimeVersion, CMinCodeMeterNetApiVersion);
                // The version is read from the manifest in the config directory only when that
                // directory is known and exists. Otherwise the version set earlier stays.
                if (JSGItems.PJSGItems.PAppConfigDirPath != null && Directory.Exists(JSGItems.PJSGItems.PAppConfigDirPath))
                {
                    JSGItems.PJSGItems.PMainApplicationCurrentVersion = JSWPFGItems.PJSWPFGItems.PJSInstallationManager.DetermineCurrentVersion(System.IO.Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
                }




                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(160)");
                }
                // should be translated erarly in programm lifetime, but later !
                JSGItems.PJSGItems.PNameOfInstallationManagerApplication = JSGItems.Translate("SL0123");



                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(170)");
                }
                // The colours are read again, now through the manager possibly rebuilt from the
                // config files above. Values stored there replace the ones read from the registry
                // in RudimentaryInitialization.
                JSWPFGItems.PCustomBackgroundColor1 = JSConfigManager.PJSConfigManager.GetColorPreference(true, JSGItems.CKeyCustomBackgroundColor1, CDefaultCustomBackgroundColor1).Value;
                JSWPFGItems.PCustomBackgroundColor2 = JSConfigManager.PJSConfigManager.GetColorPreference(true, JSGItems.CKeyCustomBackgroundColor2, CDefaultCustomBackgroundColor2).Value;
                JSWPFGItems.PCustomForegroundColor = JSConfigManager.PJSConfigManager.GetColorPreference(true, JSGItems.CKeyCustomForegroundColor, CDefaultCustomForegroundColor).Value;
                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(180)");
                }


                // Runs last, after the names and the translated installation-manager name have
                // been set.
                JSWPFGItems.PJSWPFGItems.UpdateResourceDictionaryTranslations();

                if (JSGItems.PDebugStartup)
                {
                    MessageBox.Show(CClassname + ".ProjectInitialization(190)");
                }

            }
            catch (Exception e)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CClassname + ".ProjectInitialization", e.Message);
            }
        }

        /// <summary>
        /// Moves an installation whose database still lies under the installation directory to the
        /// layout with a separate data directory. It acts only when no update is already installed,
        /// the installation directory exists, the DeviceCOMPort registry entry marks the old
        /// layout, and the main database file sits in the installation's database folder. When it
        /// acts, it prepares the data directory, copies backups and database, rebuilds the config
        /// manager, moves registry values into the config file, removes old folders and keys, and
        /// records the new paths. A failed step returns false, and an exception is shown and also
        /// returns false.
        /// </summary>
        public bool UpdateActions(Version sLastStartedVersion, Version sCurrentVersion, bool sUpdateIsAlreadyInstalled, bool sDoOnlyStartupCheck)
        {

            bool bResult = false;

            try
            {
                // ############################################################
                // ### additional check whether update action has been done, 
                // ###       since the exE-File may have been updated the version-high-watermark
                // ###       in the registry 
                if (!sUpdateIsAlreadyInstalled &&
                    Directory.Exists(JSGItems.PJSGItems.PAppDirPath) &&
                    JSConfigManager.RegistryEntryExists(false, JSGItems.PJSGItems.PAppRegistryMainKey, CKeyDeviceCOMPort, true) &&
                    File.Exists(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppDatabaseDirName, JSGItems.PJSGItems.PDBFilenameOfDBMainFile)))
                {
                    // This is a situation, where the application was installed using an old install manager version, 
                    // so the installation manager is unable to care for specific installation actions (e.g. moving the database to another location)
                    // and we therefore carry out these stepts in this modul 


                    // if the application data directory is of default value (we cannot use the function, that checks the directory, because it also
                    //   tries to create the respectively directories - and we can surely assume that this has not been done before, as the database
                    //   file exists in another location !
                    // if so, we basically first create the new location

                    string sOldDatabaseBasedir = JSGItems.PJSGItems.PAppDataDirectory;
                    // The data directory is moved to "<CommonApplicationData>\<short
                    // company>\<short application>" when it is unset, missing, or still
                    // "<installation>\<database folder>". A data directory already set elsewhere
                    // is kept.
                    if (sOldDatabaseBasedir.Equals("") || !Directory.Exists(sOldDatabaseBasedir) || JSGItems.PJSGItems.PAppDataDirectory.Equals(System.IO.Path.Combine(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppDatabaseDirName)))
                    {
                        // we may perform this, because if the database was written to another directory, e.g. UsersDocumentsDirectory,
                        // then it equals to application custom location and therefore is NEVER set to otherwise
                        // only caveat here are users, that use application in other c:\Users

                        // create location
                        JSGItems.PJSGItems.PAppDataDirectory = JSGItems.CombinePath(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                                JSGItems.PJSGItems.PNameOfCompanyShort, JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);

                        // Success is judged by checking the disk afterwards. If the folder is
                        // still missing, a modal error is shown and nothing else is migrated.
                        JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppDataDirectory, false);
                        if (!Directory.Exists(JSGItems.PJSGItems.PAppDataDirectory))
                        {
                            Selneto.Framework.WPF.GenericDialog.ShowModalDialog("Data Root Path (" + JSGItems.PJSGItems.PAppDataDirectory +
                                ") could not be created, no Admin permission or wrong name/path",
                                GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                            return false;   // do not execute update actions
                        }

                        // set permission for data directory
                        JSGItems.SetDirectoryWritePermission("", "", JSGItems.EBuiltInWindowsAccount.Everybody, System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), JSGItems.PJSGItems.PNameOfCompanyShort));

                        // set permission for application directory
                        string sDirectoryToBeWriteEnabled = JSGItems.PJSGItems.PAppDirPath;
                        // Write access for everybody is set on the installation path cut after the
                        // company name. With "C:\Program Files\Acme\Tool" and short name "Acme",
                        // IndexOf gives 17 and the cut keeps 17 + 4 characters, "C:\Program
                        // Files\Acme". If the name is not found after position 0, or the cut path
                        // does not exist, the full installation path is used.
                        int iStartPosInAppPath = JSGItems.PJSGItems.PAppDirPath.IndexOf(JSGItems.PJSGItems.PNameOfCompanyShort);
                        if (iStartPosInAppPath > 0)
                        {
                            // HERE ONLY FOR LOG-File PURPOSES => THIS IS USUALLY VERY PROBLEMATIC ! NOT GRANTED TO MAKE PUBLIC WRITABLE !!
                            sDirectoryToBeWriteEnabled = JSGItems.PJSGItems.PAppDirPath.Substring(0, iStartPosInAppPath + JSGItems.PJSGItems.PNameOfCompanyShort.Length);
                        }
                        if (!Directory.Exists(sDirectoryToBeWriteEnabled))
                        {
                            sDirectoryToBeWriteEnabled = JSGItems.PJSGItems.PAppDirPath;
                        }
                        JSGItems.SetDirectoryWritePermission("", "", JSGItems.EBuiltInWindowsAccount.Everybody, sDirectoryToBeWriteEnabled);
                    }

                    // Grants full access on Software\<short company> in both registry scopes
                    // chosen by the boolean, before values are copied and keys are deleted below.
                    JSConfigManager.PJSConfigManager.GrantAllAccessPermissionToRegistryKey(true, System.IO.Path.Combine("Software", JSGItems.PJSGItems.PNameOfCompanyShort));
                    JSConfigManager.PJSConfigManager.GrantAllAccessPermissionToRegistryKey(false, System.IO.Path.Combine("Software", JSGItems.PJSGItems.PNameOfCompanyShort));
                    // now we could assume umask read-write permission (except 
                    // 1) the directories are on readonly setup directory
                    // 2) we are before resolving UAC rights
                    // 3) we are wrongly set to documents directory




                    // HERE IS THE PROBLEM
                    // if the user does not have WRITE permission for the directories, then we cannot perform the later copy applications (e.g. of fonts etc, existing in the app subdir)
                    // check for write permission (e.g. roaming w7)



                    // and call function as usual
                    SetDirectoryPaths(JSGItems.PJSGItems.PAppDirPath, JSGItems.PJSGItems.PAppDataDirectory, JSGItems.PJSGItems.PUserDataRootPath, true);

                    // SetDirectoryPaths is called with the new layout before this check, so the
                    // backup, database, logs, reports and temp folders are created under the data
                    // directory.
                    if (!CheckAndCreateBasicApplicationDirectories(JSGItems.PJSGItems.PAppDirPath, JSGItems.PJSGItems.PAppDataDirectory, false))
                    {
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".UpdateActions>"
                                        , "The application directories could not be created !");
                        return false;
                    }
                    // OK, now we copy back the data...

                    // 0) First, we check if a Database directory already exist in the new / designated directory - if so, we cancel with an error, this should never happen !
                    if (File.Exists(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppDatabaseDirName, JSGItems.PJSGItems.PDBFilenameOfDBMainFile)))
                    {
                        // Each check here returns false rather than overwrite data. This happens
                        // for an existing database file at the target, a non-empty backup database
                        // folder, or a non-empty pre-update folder, and always before anything is
                        // copied into that place.
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".UpdateActions>"
                                        , "A database file already exists in the new database location, cant continue !");
                        return false;
                    }

                    // 1) First, we check if the Backup subdir of the executing directory is empty - if not, we cancel with an error, this should never happen !
                    if (JSFileHelper.GetDirectorySize(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppBackupDirName, JSGItems.CAppDatabaseDirName), true) > 0)
                    {
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".UpdateActions>"
                                        , "The new database backup directory is not empty, cant continue !");
                        return false;
                    }

                    // Now we can do the copy stuff ... (this must be done synchronous for the same reasons: performance issue !)
                    Directory.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppBackupDirName, JSGItems.CAppDatabaseDirName), true);
                    // The target backup database folder, just confirmed to hold no bytes, is
                    // deleted and then filled by copying the installation's backup database
                    // folder.
                    if (!JSFileHelper.CopyDirectory(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppBackupDirName, JSGItems.CAppDatabaseDirName), JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppBackupDirName, JSGItems.CAppDatabaseDirName)))
                    {
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".UpdateActions>"
                                        , "The database backup directory could not be copied, cant continue !");
                        return false;
                    }


                    // 2) We check if a backup-subsubsubsubdir already exists - if so, we cancel with an error, this should never happen !
                    if (JSFileHelper.GetDirectorySize(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppBackupDirName + "\\" + JSGItems.CAppDatabaseDirName, "Database before update V4_2_0_0"), true) > 0)
                    {
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".UpdateActions>"
                                        , "The database backup directory (update) is not empty, cant continue !");
                        return false;
                    }
                    // Now create the directory, where the backup-subsubsubsubdir will be put then...
                    if (!JSFileHelper.CreateDirectory(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppBackupDirName + "\\" + JSGItems.CAppDatabaseDirName, "Database before update V4_2_0_0"), false))
                    {
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".UpdateActions>"
                                        , "The database backup directory could not be created, cant continue !");
                        return false;
                    }

                    // 3) Now we ccope the content of the old database dir into this backup subsubsubsubdir
                    if (!JSFileHelper.CopyDirectory(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppDatabaseDirName, ""), JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppBackupDirName + "\\" + JSGItems.CAppDatabaseDirName, "Database before update V4_2_0_0")))
                    {
                        // The whole old database folder is copied into the fixed pre-update backup
                        // folder before the main database file is copied to its new place.
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".UpdateActions>"
                                        , "The current database directory could not be copied to the backup destination, cant continue !");
                        return false;
                    }

                    // 4) Check if the main database file exists in the program subdir - if, we copy it to the new database subdir - remember: the operation system has move any other extra-db-files of the original directory to the backup folder !
                    try
                    {
                        // File.Copy with overwrite false throws if the target exists. The
                        // exception is swallowed, and the identity check that follows decides
                        // whether the migration goes on.
                        File.Copy(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppDatabaseDirName, JSGItems.PJSGItems.PDBFilenameOfDBMainFile)
                                , JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppDatabaseDirName, JSGItems.PJSGItems.PDBFilenameOfDBMainFile), false);
                    }
                    catch
                    {
                    }

                    // Compares the source database file with the copy. A mismatch or missing copy
                    // stops the migration with an error before the config file or registry is
                    // changed.
                    if (!JSFileHelper.IsFileIdentical(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppDatabaseDirName, JSGItems.PJSGItems.PDBFilenameOfDBMainFile)
                                , JSGItems.CombinePath(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.CAppDatabaseDirName, JSGItems.PJSGItems.PDBFilenameOfDBMainFile), 1))
                    {
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".UpdateActions>"
                                        , "The database file could not be copied to the new database data directory, cant continue !");
                        return false;
                    }


                    // 5) Finally we have to create or reload the config-file, since the first operation (@ start of exe) automatically creates a file in this directory
                    JSConfigManager.PJSConfigManager = new JSConfigManager(System.IO.Path.Combine(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.PFileNameOfApplicationConfigFile), PDefaultContensOfApplicationSettingsFile, System.IO.Path.Combine(JSGItems.PJSGItems.PUserDataRootPath, JSGItems.PFileNameOfUserConfigFile), PDefaultContentsOfUserSettingsFile, JSGItems.PJSGItems.PAppRegistryMainKey, true, true, true, true, true, true, !JSGItems.PAtSelneto);




                    // 6) now we take over the manually stated valuse from the registry
                    string sTempValue = "";

                    // Registry values are copied into the new config file one by one. Each read
                    // supplies a default for a missing value, such as colour theme "4" or zoom
                    // "100", the same literals as in the default user settings file. Reader and
                    // writer use the same scope flag, so each value keeps its scope.
                    sTempValue = JSConfigManager.ReadStringRegistryKey(true, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyColorTheme, "4", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(true, JSGItems.CKeyColorTheme, sTempValue);

                    sTempValue = JSConfigManager.ReadStringRegistryKey(true, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyCustomBackgroundColor1, "255108186173", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(true, JSGItems.CKeyCustomBackgroundColor1, sTempValue);

                    sTempValue = JSConfigManager.ReadStringRegistryKey(true, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyCustomBackgroundColor2, "255080168153", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(true, JSGItems.CKeyCustomBackgroundColor2, sTempValue);

                    sTempValue = JSConfigManager.ReadStringRegistryKey(true, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyCustomForegroundColor, "255000000000", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(true, JSGItems.CKeyCustomForegroundColor, sTempValue);

                    sTempValue = JSConfigManager.ReadStringRegistryKey(true, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyLanguage, "1", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(true, JSGItems.CKeyLanguage, sTempValue);

                    sTempValue = JSConfigManager.ReadStringRegistryKey(true, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyMainWindowZoom, "100", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(true, JSGItems.CKeyMainWindowZoom, sTempValue);

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, JSGItems.PJSGItems.PAppRegistryMainKey, CKeyDeviceAutoConnect, "True", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(false, CKeyDeviceAutoConnect, sTempValue);

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, JSGItems.PJSGItems.PAppRegistryMainKey, CKeyDeviceCOMPort, "", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(false, CKeyDeviceCOMPort, sTempValue);

                    // The installation date is taken from the installation directory's creation
                    // time and stored as a string of ticks.
                    DateTime dtDirectoryCreation = Directory.GetCreationTime(JSGItems.PJSGItems.PAppDirPath);
                    JSConfigManager.PJSConfigManager.SetStringPreference(false, JSGItems.CKeyInstallationDate, dtDirectoryCreation.Ticks.ToString());

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyInstallationStatus, "5", true);
                    JSConfigManager.PJSConfigManager.SetStringPreference(false, JSGItems.CKeyInstallationStatus, sTempValue);


                    // A temporary installation manager with zero minimum versions and no directory
                    // callback reads the current version from the manifest in the config folder.
                    // Any failure leaves that preference unset, and the manager is cleared
                    // afterwards either way.
                    try
                    {
                        JSWPFGItems.PJSWPFGItems.PJSInstallationManager = new JSInstallationManager("", null, CUpdateFileNameOfManifest, new Version(0, 0, 0, 0), new Version(0, 0, 0, 0));
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, JSGItems.CKeyInstallationLastUsedVersion, JSGItems.VersionToString(JSWPFGItems.PJSWPFGItems.PJSInstallationManager.DetermineCurrentVersion(System.IO.Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath, CUpdateFileNameOfManifest)), 2));
                    }
                    catch
                    {
                    }
                    JSWPFGItems.PJSWPFGItems.PJSInstallationManager = null;





                    // Each block looks for a component key under the old registry path. If that
                    // key has a Version, four entries are written under the new component name:
                    // file, path, platform and version. The paths keep the literal
                    // "(InstallationDirectory)" token.
                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\GeneralDefaultLicense"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\GeneralDefaultLicense\\InstallerFile", "License_CM_General_Default_C2000.wibucmrau");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\GeneralDefaultLicense\\InstallerPath", "(InstallationDirectory)\\Config\\Licenses");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\GeneralDefaultLicense\\Plattform", "");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\GeneralDefaultLicense\\Version", "01.00.00.00");
                    }

                    // Both profiler driver blocks write the same Profiler01Driver entries. The
                    // 32-bit block runs second, so when both old keys carry a version, the 32-bit
                    // values remain.
                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\Profiler01Driver64Bit"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\Profiler01Driver\\InstallerFile", "Install_NWH_Profiler_Driver_64bit.bat");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\Profiler01Driver\\InstallerPath", "(InstallationDirectory)\\Resources\\Devices\\Driver\\Profiler");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\Profiler01Driver\\Plattform", "x64");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\Profiler01Driver\\Version", sTempValue);
                    }

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\Profiler01Driver32Bit"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\Profiler01Driver\\InstallerFile", "Install_NWH_Profiler_Driver_32bit.bat");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\Profiler01Driver\\InstallerPath", "(InstallationDirectory)\\Resources\\Devices\\Driver\\Profiler");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\Profiler01Driver\\Plattform", "x86");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\Profiler01Driver\\Version", sTempValue);
                    }

                    // The old StartApplicationShortcut key is recorded under the new name
                    // StartApplicationDesktopShortcut, with a fixed version instead of the stored
                    // one.
                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\StartApplicationShortcut"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\StartApplicationDesktopShortcut\\InstallerFile", "Profiler.exe");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\StartApplicationDesktopShortcut\\InstallerPath", "(InstallationDirectory)\\Bin");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\StartApplicationDesktopShortcut\\Plattform", "");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\StartApplicationDesktopShortcut\\Version", "0001.0000.0000.0000");
                    }

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\StartApplicationStartmenuAllUsersShortcut"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\StartApplicationStartmenuAllUsersShortcut\\InstallerFile", "Profiler.exe");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\StartApplicationStartmenuAllUsersShortcut\\InstallerPath", "(InstallationDirectory)\\Bin");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\StartApplicationStartmenuAllUsersShortcut\\Plattform", "");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\StartApplicationStartmenuAllUsersShortcut\\Version", "0001.0000.0000.0000");
                    }

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\TeamviewerShortcut"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\TeamviewerShortcut\\InstallerFile", JSGItems.CFileNameRemoteControlSoftware);
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\TeamviewerShortcut\\InstallerPath", "(InstallationDirectory)\\3rdParty");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\TeamviewerShortcut\\Plattform", "");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\TeamviewerShortcut\\Version", "0001.0000.0000.0000");
                    }

                    // The four runtime blocks all write the same target entries, so the last old
                    // key that has a version, in the order shown, supplies the stored values.
                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime500b64Bit"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\InstallerFile", "WiBuCodeMeterRuntime64-500b.msi");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\InstallerPath", "(InstallationDirectory)\\3rdParty");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\Plattform", "x64");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\Version", sTempValue);
                    }

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime500b32Bit"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\InstallerFile", "WiBuCodeMeterRuntime32-500b.msi");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\InstallerPath", "(InstallationDirectory)\\3rdParty");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\Plattform", "x86");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\Version", sTempValue);
                    }

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime500d64Bit"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\InstallerFile", "WiBuCodeMeterRuntime64-500d.msi");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\InstallerPath", "(InstallationDirectory)\\3rdParty");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\Plattform", "x64");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\Version", sTempValue);
                    }

                    sTempValue = JSConfigManager.ReadStringRegistryKey(false, System.IO.Path.Combine(JSGItems.PJSGItems.PAppRegistryMainKey, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime500d32Bit"), "Version", "", true);
                    if (!sTempValue.Equals(""))
                    {
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\InstallerFile", "WiBuCodeMeterRuntime32-500d.msi");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\InstallerPath", "(InstallationDirectory)\\3rdParty");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\Plattform", "x86");
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "Installed3rdPartyComponents\\WiBuCodeMeterRuntime\\Version", sTempValue);
                    }








                    // 7) delete invalid entries...
                    try
                    {
                        // The old folders under the installation directory are removed one at a
                        // time. Each deletion ignores its own failure, so a locked folder does not
                        // stop the rest.
                        Directory.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppBackupDirName, ""), true);
                    }
                    catch
                    {
                    }
                    try
                    {
                        Directory.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppDatabaseDirName, ""), true);
                    }
                    catch
                    {
                    }
                    try
                    {
                        Directory.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppLogsDirName, ""), true);
                    }
                    catch
                    {
                    }
                    try
                    {
                        Directory.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppTempDirName, ""), true);
                    }
                    catch
                    {
                    }




                    // 8) now we cleanup/remove the first systems default key
                    JSConfigManager.DeleteRegistrySubKeyTree(true, System.IO.Path.Combine("Software", JSGItems.PJSGItems.PNameOfCompanyShort), JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort, true);
                    // 9) and cleanup the company setting, if empty... 
                    if (JSConfigManager.IsRegistryKeyPathEmpty(true, System.IO.Path.Combine("Software", JSGItems.PJSGItems.PNameOfCompanyShort), true))
                    {
                        // The company key is deleted only when nothing remains under it after the
                        // application key tree has been removed, so other keys of the same company
                        // survive.
                        JSConfigManager.DeleteRegistrySubKeyTree(true, "Software", JSGItems.PJSGItems.PNameOfCompanyShort, true);
                    }



                    // 8) now we cleanup/remove the first systems default key
                    JSConfigManager.DeleteRegistrySubKeyTree(false, System.IO.Path.Combine("Software", JSGItems.PJSGItems.PNameOfCompanyShort), JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort, true);
                    // 9) and cleanup the company setting, if empty... 
                    if (JSConfigManager.IsRegistryKeyPathEmpty(false, System.IO.Path.Combine("Software", JSGItems.PJSGItems.PNameOfCompanyShort), true))
                    {
                        // The same cleanup runs in the second registry scope. When
                        // PAppRegistryMainKey carries no instance suffix, it is the very key
                        // deleted here, which is why the paths are written back afterwards.
                        JSConfigManager.DeleteRegistrySubKeyTree(false, "Software", JSGItems.PJSGItems.PNameOfCompanyShort, true);
                    }



                    // 8) finally, we save the most important values to the new location
                    JSConfigManager.SetStringRegistryKey(false, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyInstallationDirectory, JSGItems.PJSGItems.PAppDirPath, true);
                    // Installation and data directories are written into the application key after
                    // the cleanup. The config manager is then rebuilt from the files in the new
                    // data directory.
                    JSConfigManager.SetStringRegistryKey(false, JSGItems.PJSGItems.PAppRegistryMainKey, JSGItems.CKeyDataDirectory, JSGItems.PJSGItems.PAppDataDirectory, true);


                    // we reload the configuration file
                    JSConfigManager.PJSConfigManager = new JSConfigManager(System.IO.Path.Combine(JSGItems.PJSGItems.PAppDataDirectory, JSGItems.PFileNameOfApplicationConfigFile), PDefaultContensOfApplicationSettingsFile, System.IO.Path.Combine(JSGItems.PJSGItems.PUserDataRootPath, JSGItems.PFileNameOfUserConfigFile), PDefaultContentsOfUserSettingsFile, JSGItems.PJSGItems.PAppRegistryMainKey, true, true, true, true, true, true, !JSGItems.PAtSelneto);

                    bResult = true;

                }

                // Reached both after a completed migration and when the guard did not apply, so
                // true covers both "migrated" and "nothing to migrate".
                bResult = true;
            }
            catch (Exception e)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CClassname + ".UpdateActions", e.Message);
            }
            return bResult;

        }

        /// <summary>
        /// Sets the directory paths, used in the whole project (Not alderly in Constructors)!
        /// </summary>
        /// <param name="sInstallationDirectory"></param>
        /// <param name="sDataDirectory"></param>
        /// <param name="sUserDataDirectory"></param>
        /// <param name="sNewStructure"></param>
        public void SetDirectoryPaths(string sInstallationDirectory, string sDataDirectory, string sUserDataDirectory, bool sNewStructure)
        {
            // Assigns every application path in JSGItems from the given roots without touching the
            // disk. With sNewStructure false, all paths, including PAppDataDirectory itself, lie
            // under the installation directory. With true, binaries, config, licenses, resources,
            // updates and third-party software stay there, while backups, database, logs, reports
            // and temp go under sDataDirectory. Exceptions are swallowed, so a failure can leave
            // some paths at their previous values.
            try
            {
                if (!sNewStructure)
                {
                    // all resside under installation directory

                    JSGItems.PJSGItems.PAppDataDirectory = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppDatabaseDirName);
                    JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppThirdPartySoftwareDirName);
                    JSGItems.PJSGItems.PAppBackupDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppBackupDirName);
                    JSGItems.PJSGItems.PAppBackupDatabaseDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppBackupDatabaseDirPath);
                    JSGItems.PJSGItems.PAppBackupDatabaseSystemDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppBackupDatabaseSystemDirPath);
                    JSGItems.PJSGItems.PAppBackupUpdatesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppBackupUpdatesDirPath);
                    JSGItems.PJSGItems.PAppBinDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppBinDirName);
                    JSGItems.PJSGItems.PAppConfigDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppConfigDirName);
                    JSGItems.PJSGItems.PAppConfigLicenseDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppConfigLicenseDirPath);
                    JSGItems.PJSGItems.PAppDatabaseDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppDatabaseDirName);
                    // The primary database folder is set only when a name is configured. In this
                    // layout it sits directly under the installation directory; in the other
                    // layout it sits inside the database folder.
                    if (!JSGItems.CAppDatabasePrimaryDirName.Equals(""))
                    {
                        JSGItems.PJSGItems.PAppDatabasePrimaryDBDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppDatabasePrimaryDirName);
                    }
                    JSGItems.PJSGItems.PAppLogsDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppLogsDirName);
                    JSGItems.PJSGItems.PAppReportsDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppReportsDirName);
                    JSGItems.PJSGItems.PAppResourcesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDirName);
                    JSGItems.PJSGItems.PAppResourcesDocumentsDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDocumentsDirPath);
                    JSGItems.PJSGItems.PAppResourcesVideosDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesVideosDirPath);
                    JSGItems.PJSGItems.PAppResourcesDevicesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDevicesDirPath);
                    JSGItems.PJSGItems.PAppResourcesDevicesDriverDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDevicesDriverDirPath);
                    JSGItems.PJSGItems.PAppResourcesDevicesFirmwareDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDevicesFirmwareDirPath);
                    JSGItems.PJSGItems.PAppResourcesHelpDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesHelpDirPath);
                    JSGItems.PJSGItems.PAppResourcesImagesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesImagesDirPath);
                    JSGItems.PJSGItems.PAppResourcesModelsDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesModelsDirPath);
                    JSGItems.PJSGItems.PAppResourcesSoundsDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesSoundsDirPath);
                    JSGItems.PJSGItems.PAppTempDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppTempDirName);
                    JSGItems.PJSGItems.PAppUpdatesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppUpdatesDirName);
                }
                else
                {



                    // application runs out of program subdirectory, but database resides now in the data directory

                    JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppThirdPartySoftwareDirName);
                    JSGItems.PJSGItems.PAppBackupDirPath = System.IO.Path.Combine(sDataDirectory, JSGItems.CAppBackupDirName);
                    JSGItems.PJSGItems.PAppBackupDatabaseDirPath = System.IO.Path.Combine(sDataDirectory, JSGItems.CAppBackupDatabaseDirPath);
                    JSGItems.PJSGItems.PAppBackupDatabaseSystemDirPath = System.IO.Path.Combine(sDataDirectory, JSGItems.CAppBackupDatabaseSystemDirPath);
                    JSGItems.PJSGItems.PAppBackupUpdatesDirPath = System.IO.Path.Combine(sDataDirectory, JSGItems.CAppBackupUpdatesDirPath);
                    JSGItems.PJSGItems.PAppBinDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppBinDirName);
                    JSGItems.PJSGItems.PAppConfigDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppConfigDirName);
                    JSGItems.PJSGItems.PAppConfigLicenseDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppConfigLicenseDirPath);
                    JSGItems.PJSGItems.PAppDatabaseDirPath = System.IO.Path.Combine(sDataDirectory, JSGItems.CAppDatabaseDirName);
                    if (!JSGItems.CAppDatabasePrimaryDirName.Equals(""))
                    {
                        JSGItems.PJSGItems.PAppDatabasePrimaryDBDirPath = System.IO.Path.Combine(JSGItems.PJSGItems.PAppDatabaseDirPath, JSGItems.CAppDatabasePrimaryDirName);
                    }
                    JSGItems.PJSGItems.PAppLogsDirPath = System.IO.Path.Combine(sDataDirectory, JSGItems.CAppLogsDirName);
                    JSGItems.PJSGItems.PAppReportsDirPath = System.IO.Path.Combine(sDataDirectory, JSGItems.CAppReportsDirName);
                    JSGItems.PJSGItems.PAppResourcesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDirName);
                    JSGItems.PJSGItems.PAppResourcesDocumentsDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDocumentsDirPath);
                    JSGItems.PJSGItems.PAppResourcesVideosDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesVideosDirPath);
                    JSGItems.PJSGItems.PAppResourcesDevicesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDevicesDirPath);
                    JSGItems.PJSGItems.PAppResourcesDevicesDriverDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDevicesDriverDirPath);
                    JSGItems.PJSGItems.PAppResourcesDevicesFirmwareDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesDevicesFirmwareDirPath);
                    JSGItems.PJSGItems.PAppResourcesHelpDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesHelpDirPath);
                    JSGItems.PJSGItems.PAppResourcesImagesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesImagesDirPath);
                    JSGItems.PJSGItems.PAppResourcesModelsDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesModelsDirPath);
                    JSGItems.PJSGItems.PAppResourcesSoundsDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppResourcesSoundsDirPath);
                    JSGItems.PJSGItems.PAppTempDirPath = System.IO.Path.Combine(sDataDirectory, JSGItems.CAppTempDirName);
                    JSGItems.PJSGItems.PAppUpdatesDirPath = System.IO.Path.Combine(sInstallationDirectory, JSGItems.CAppUpdatesDirName);

                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Determine the setup root path - go through every drive (except floppy drives), check if it contains the manifest file in the subdir: Setup\Company\Application\
        /// </summary>
        /// <returns></returns>
        public static string DetectSetupRootPath()
        {
            // Looks for the setup in three steps: the simulated setup root, then
            // PInstallationSetupRootPath, then every ready drive apart from removable A: and B:. A
            // drive matches when "<drive>\<setup dir>\<company setup dir>\<short
            // application>\<manifest>" exists, and the result is then "<drive>\<setup dir>" built
            // by CombinePath. The first two candidates are returned without a trailing backslash.
            // A drive that is checked without a match resets the result to an empty string, and
            // errors on one drive do not stop the scan.
            string sSetupRootPath = "";

            try
            {
                // First: check if cached location is accessible...
                sSetupRootPath = JSGItems.PJSGItems.PJSSimulatedSetupRootPath.TrimEnd('\\');
                if (!Directory.Exists(sSetupRootPath))
                {
                    sSetupRootPath = JSGItems.PInstallationSetupRootPath.TrimEnd('\\');

                    if (!Directory.Exists(sSetupRootPath))
                    {
                        // Second: Actual search for the setup is required !
                        DriveInfo[] cDrives = DriveInfo.GetDrives();
                        foreach (DriveInfo cDrive in cDrives)
                        {
                            // Floppy letters are skipped only when the drive is also reported as
                            // removable.
                            if (cDrive.DriveType.Equals(DriveType.Removable) && (cDrive.Name.StartsWith("A:") || cDrive.Name.StartsWith("B:")))
                            {
                                // no need to search there, because it is slow
                            }
                            else
                            {
                                if (cDrive.IsReady && Directory.Exists(cDrive.RootDirectory.FullName))
                                {
                                    try
                                    {
                                        sSetupRootPath = JSGItems.CombinePath(cDrive.RootDirectory.FullName, JSGItems.PJSGItems.PSetupDirName, JSGItems.PJSGItems.PSetupCompanyInstallationDirName);
                                        sSetupRootPath = JSGItems.CombinePath(sSetupRootPath, JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);
                                        if (File.Exists(sSetupRootPath))
                                        {
                                            // found
                                            sSetupRootPath = JSGItems.CombinePath(cDrive.RootDirectory.FullName, JSGItems.PJSGItems.PSetupDirName, "");
                                            break;
                                        }
                                        else
                                        {
                                            sSetupRootPath = "";
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return sSetupRootPath;
        }


        /// <summary>
        /// Checks or creates the installation root, the data root and the per-user data root, then
        /// creates the subfolders whose paths SetDirectoryPaths put into JSGItems, so
        /// SetDirectoryPaths must run first. With sOnlyCheckDirectories true, the first missing
        /// root returns false before it is created. A root that still does not exist after creation
        /// shows a modal error and returns false, and an exception is logged and returns false.
        /// PAppDirPath and, when found or created, PAppDataDirectory are stored without a trailing
        /// backslash.
        /// </summary>
        public bool CheckAndCreateBasicApplicationDirectories(string sInstallationRootPath, string sDataRootPath, bool sOnlyCheckDirectories)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndCreateApplicationDirectories", "InstallationRootPath = " + sInstallationRootPath + ", onlyCheckDirectories = " + sOnlyCheckDirectories.ToString());

                // check Indstallation Rot Path and determine Drive
                if (!Directory.Exists(sInstallationRootPath))
                {
                    if (sOnlyCheckDirectories)
                    {
                        return false;
                    }
                    JSFileHelper.CreateDirectory(sInstallationRootPath, false);


                    // main dir for apprelated subdirectories has been created by JSGItems !
                    // the application path stays writable by administrators only, as its programs run elevated
                    string sSetupDirectory = "";
                    try
                    {
                        sSetupDirectory = sInstallationRootPath;
                        // Administrator write permission is set on the path cut after the company
                        // short name, found ignoring case: "C:\Program Files\Acme\Tool" with
                        // "Acme" becomes "C:\Program Files\Acme". If Substring throws, the full
                        // installation path assigned just before is used.
                        sSetupDirectory = sInstallationRootPath.Substring(0,
                            sInstallationRootPath.ToLowerInvariant().IndexOf(JSGItems.PJSGItems.PNameOfCompanyShort.ToLowerInvariant()) + JSGItems.PJSGItems.PNameOfCompanyShort.Length).TrimEnd('\\');
                    }
                    catch
                    {
                    }
                    JSGItems.SetDirectoryWritePermission("", "", JSGItems.EBuiltInWindowsAccount.Administrators, sSetupDirectory);


                }
                // Checked on disk after the creation attempt, because the result of
                // CreateDirectory is not used.
                if (!Directory.Exists(sInstallationRootPath))
                {
                    Selneto.Framework.WPF.GenericDialog.ShowModalDialog("Installation Dir could not be created, no Admin, wrong name/path",
                        GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                    return false;
                }
                JSGItems.PJSGItems.PAppDirPath = sInstallationRootPath.TrimEnd('\\');



                // check data root path and determine Drive
                if (!Directory.Exists(sDataRootPath) && !sDataRootPath.Equals(""))
                {
                    // Reached only for a non-empty data root that does not exist yet. An empty
                    // sDataRootPath skips creation and keeps the data directory JSGItems already
                    // holds.
                    if (sOnlyCheckDirectories)
                    {
                        return false;
                    }

                    JSFileHelper.CreateDirectory(sDataRootPath, false);


                    // main dir for apprelated subdirectories has been created by JSGItems !
                    // here at CompanyDependent-Level, its only important to make the application path public wriable
                    // because of the possible upgrade values ! special issue for Windows 8 and Vista !!!
                    string sSetupDirectory = "";
                    try
                    {
                        sSetupDirectory = sDataRootPath;
                        // Same cut after the company name as for the installation path, but here
                        // the folder is opened to everybody instead of administrators.
                        sSetupDirectory = sDataRootPath.Substring(0,
                            sDataRootPath.ToLowerInvariant().IndexOf(JSGItems.PJSGItems.PNameOfCompanyShort.ToLowerInvariant()) + JSGItems.PJSGItems.PNameOfCompanyShort.Length).TrimEnd('\\');
                    }
                    catch
                    {
                    }
                    JSGItems.SetDirectoryWritePermission("", "", JSGItems.EBuiltInWindowsAccount.Everybody, sSetupDirectory);





                    if (!Directory.Exists(sDataRootPath))
                    {
                        Selneto.Framework.WPF.GenericDialog.ShowModalDialog("Data Root Path (" + sDataRootPath + ") could not be created, no Admin, wrong name/path",
                            GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                        return false;
                    }
                    JSGItems.PJSGItems.PAppDataDirectory = sDataRootPath.TrimEnd('\\');
                }
                // When the data directory is still unset, an existing sDataRootPath is adopted.
                // This covers a data root that existed before this call and so skipped the block
                // above.
                if (JSGItems.PJSGItems.PAppDataDirectory == null || JSGItems.PJSGItems.PAppDataDirectory.Equals(""))
                {
                    if (Directory.Exists(sDataRootPath))
                    {
                        JSGItems.PJSGItems.PAppDataDirectory = sDataRootPath.TrimEnd('\\');
                    }
                }





                // The per-user data root is needed in every layout. In check-only mode, its
                // absence returns false.
                if (!Directory.Exists(JSGItems.PJSGItems.PUserDataRootPath))
                {
                    if (sOnlyCheckDirectories)
                    {
                        return false;
                    }

                    JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PUserDataRootPath, false);
                }

                if (!Directory.Exists(JSGItems.PJSGItems.PUserDataRootPath))
                {
                    Selneto.Framework.WPF.GenericDialog.ShowModalDialog("User Data Root Path could not be created, no Admin, wrong name/path",
                        GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK);
                    return false;
                }




                // # third party software
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath, false);

                // # application-dependend directory structure
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppBinDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppConfigDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppConfigLicenseDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppUpdatesDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppResourcesDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppResourcesDocumentsDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppResourcesVideosDirPath, false);

                // The results of subfolder creation are not checked; only the three roots above
                // are verified.
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppBackupDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppBackupDatabaseDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppBackupDatabaseSystemDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppBackupUpdatesDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppDatabaseDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppLogsDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppReportsDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppTempDirPath, false);
                // Optional folders are created only when their names are set: the primary database
                // folder, and the primary database subfolder together with its images folder.
                if (JSGItems.PJSGItems.PAppDatabasePrimaryDBDirPath != null && !JSGItems.PJSGItems.PAppDatabasePrimaryDBDirPath.Equals(""))
                {
                    JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppDatabasePrimaryDBDirPath, false);
                }
                if (JSGItems.PJSGItems.PDBPrimarySubDirectoryName != null && !JSGItems.PJSGItems.PDBPrimarySubDirectoryName.Equals(""))
                {
                    JSFileHelper.CreateDirectory(System.IO.Path.Combine(JSGItems.PJSGItems.PAppDatabaseDirPath, JSGItems.PJSGItems.PDBPrimarySubDirectoryName), false);

                    // for consistency reasons, we also create the image directory inside the database directory
                    JSFileHelper.CreateDirectory(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDatabaseDirPath, JSGItems.PJSGItems.PDBPrimarySubDirectoryName, JSGItems.CAppDataImagesDirName), false);
                }

                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppResourcesDevicesDriverDirPath, false);
                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppResourcesDevicesFirmwareDirPath, false);
                // The firmware and driver folders each get a subfolder named by
                // CDeviceExternalScanner01OSPathIdentifier.
                JSFileHelper.CreateDirectory(System.IO.Path.Combine(JSGItems.PJSGItems.PAppResourcesDevicesFirmwareDirPath, CDeviceExternalScanner01OSPathIdentifier), false);
                JSFileHelper.CreateDirectory(System.IO.Path.Combine(JSGItems.PJSGItems.PAppResourcesDevicesDriverDirPath, CDeviceExternalScanner01OSPathIdentifier), false);

                JSFileHelper.CreateDirectory(JSGItems.PJSGItems.PAppResourcesSoundsDirPath, false);
                return true;
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "CheckAndCreateApplicationDirectories", e.Message);
                return false;
            }
        }




        /// <summary>
        /// Updates a string with definite general tags
        /// </summary>
        /// <param name="sTranslation"></param>
        /// <returns></returns>
        public static string UpdateTranslations(string sTranslation)
        {
            // ################################################################
            // first, check for customer-specific tags
            // ################################################################
            string sReturnText = sTranslation;

            // Expands placeholders in a translated text; the constructor hands it to JSGItems as
            // the translation callback. It first turns literal "\n" and "\r" sequences into
            // JSGItems.CNL, then replaces each "##translationof" tag with the translation of the
            // six-character key that follows, then substitutes the fixed ## name tags from
            // JSGItems. An exception returns the text as processed up to that point.
            try
            {
                // "\\n" here is the two characters backslash and n as written in the stored text,
                // not a newline character.
                sReturnText = sReturnText.Replace("\\n", JSGItems.CNL).Replace("\\r", JSGItems.CNL); // this address bad-iterating and performance issue

                int iIndexOfTranslationTag = sReturnText.IndexOf("##translationof");
                while (iIndexOfTranslationTag >= 0)
                {
                    try
                    {
                        // The tag is 15 characters long, the key is the next 6, and 2 more (the
                        // closing ##) are dropped. In "A ##translationofSL0123## B" the tag starts
                        // at 2, the key runs from 17 to 22, and the text resumes at 25, giving "A
                        // " + translation + " B". The search restarts from the start, so a
                        // translation that contains another tag is expanded too. A tag too near
                        // the end makes Substring throw, which ends the loop.
                        sReturnText = sReturnText.Substring(0, iIndexOfTranslationTag) + JSGItems.Translate(sReturnText.Substring(iIndexOfTranslationTag + 15, 6)) + sReturnText.Substring(iIndexOfTranslationTag + 15 + 8, sReturnText.Length - (iIndexOfTranslationTag + 15 + 8));
                        iIndexOfTranslationTag = sReturnText.IndexOf("##translationof");
                    }
                    catch
                    {
                        break;
                    }
                }

                // Each tag is replaced wherever it occurs by the current JSGItems value. The
                // installation-manager name is translated on each call instead of being read from
                // JSGItems.
                sReturnText = sReturnText.Replace("##companynameshort##", JSGItems.PJSGItems.PNameOfCompanyShort);
                sReturnText = sReturnText.Replace("##companynamelong##", JSGItems.PJSGItems.PNameOfCompanyLong);
                sReturnText = sReturnText.Replace("##startapplicationname##", JSGItems.PJSGItems.PNameOfStartApplicationInSoftware);
                sReturnText = sReturnText.Replace("##startapplicationexename##", JSGItems.PJSGItems.PFileNameOfStartApplication);
                sReturnText = sReturnText.Replace("##mainapplicationname##", JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
                sReturnText = sReturnText.Replace("##mainapplicationexename##", JSGItems.PJSGItems.PFileNameOfMainApplication);
                sReturnText = sReturnText.Replace("##installationmanagername##", JSGItems.Translate("SL0123"));
                sReturnText = sReturnText.Replace("##installationmanagerexename##", JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication);
                sReturnText = sReturnText.Replace("##setupname##", JSGItems.PJSGItems.PNameOfSetupApplication);
                sReturnText = sReturnText.Replace("##setupexename##", JSGItems.PJSGItems.PFileNameOfSetupApplication);

                sReturnText = sReturnText.Replace("##applicationname##", JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
                sReturnText = sReturnText.Replace("##companywebsiteurl##", JSGItems.PJSGItems.PWebsiteURLOfVendor);
                sReturnText = sReturnText.Replace("##devicename##", JSGItems.PJSGItems.PNameOfDeviceInSoftware);



                // these two tags should be replaced as last tags, because they may be contained inside other tags
                if (JSGItems.PJSGItems.PNameOfCompanyShort.ToUpperInvariant() == JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort.ToUpperInvariant())
                {
                    // When the company and application short names are equal ignoring case, the
                    // combined tag gets that name once instead of "<company> <application>".
                    sReturnText = sReturnText.Replace("##companynameshort_applicationname##", JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
                }
                else
                {
                    sReturnText = sReturnText.Replace("##companynameshort_applicationname##", JSGItems.PJSGItems.PNameOfCompanyShort + " " + JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
                }

                // The check looks at the original input, not the processed text. Addresses
                // containing a colon (IPv6) are left out, and each remaining address is preceded
                // by CNL, so the list starts on a new line.
                if (sTranslation.Contains("##allipaddresses##"))
                {
                    string sAllIPAddresses = "";
                    try
                    {
                        foreach (String sCurrentsIPAddress in JSGItems.AllIPAddresses())
                        {
                            if (sCurrentsIPAddress.IndexOf(":") < 0) // no ipv6
                            {
                                sAllIPAddresses = sAllIPAddresses + JSGItems.CNL + sCurrentsIPAddress;
                            }
                        }
                    }
                    catch
                    {
                    }
                    sReturnText = sReturnText.Replace("##allipaddresses##", sAllIPAddresses);
                }

            }
            catch
            {
            }


            // now return the result
            return sReturnText;
        }

        public void ReadTranslations(JSGItems.ELanguage sLanguageToBeRead)
        {

            // Refreshes all resource-dictionary translations through JSWPFGItems. A failure is
            // swallowed and the method simply returns.
            try
            {
                JSWPFGItems.PJSWPFGItems.UpdateResourceDictionaryTranslations();
            }
            catch (Exception)
            {
                return;
            }
        }



        public static bool IsInternetAvailable(InternetConnectivity.EWhichConnectionTestLogic sWhichConnectionTestLogic = InternetConnectivity.EWhichConnectionTestLogic.Default,
                                                int sTimeoutInMilliSeconds = -1,
                                                string sServername = "",
                                                string sAlwaysReachableCustomUrl = "",
                                                bool? sTryMSNCSIAsAlternativeForInternetCheck = null,
                                                bool? sTryNTPAsAlternativeForInternetCheck = null)
        {
            // Resolves the optional arguments against this class's defaults. An empty URL falls
            // back to CAlwaysReachableCustomUrl, and a null MSNCSI or NTP switch falls back to the
            // matching class field or property. The timeout and server name are passed on
            // unchanged, and the test logic sent is CDefaultWhichInternetConnectionTestLogic.
            // Returns true only for EConnectionState.Connected; an exception is logged at low
            // priority and returns false.
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "IsInternetIsAvailable", "");


                Selneto.Framework.Common.InternetConnectivity.EWhichConnectionTestLogic sWhichConnectionTestLogic2 = CDefaultWhichInternetConnectionTestLogic;


                string sAlwaysReachableCustomUrl2 = CAlwaysReachableCustomUrl;
                if (!sAlwaysReachableCustomUrl.Equals(""))
                {
                    sAlwaysReachableCustomUrl2 = sAlwaysReachableCustomUrl;
                }

                bool sTryMSNCSIAsAlternativeForInternetCheck2 = CTryMSNCSIAsAlternativeForInternetCheck;
                if (sTryMSNCSIAsAlternativeForInternetCheck.HasValue)
                {
                    sTryMSNCSIAsAlternativeForInternetCheck2 = sTryMSNCSIAsAlternativeForInternetCheck.Value;
                }

                bool sTryNTPAsAlternativeForInternetCheck2 = CTryNTPAsAlternativeForInternetCheck;
                if (sTryNTPAsAlternativeForInternetCheck.HasValue)
                {
                    sTryNTPAsAlternativeForInternetCheck2 = sTryNTPAsAlternativeForInternetCheck.Value;
                }



                return Selneto.Framework.Common.InternetConnectivity.CheckInternetConnectivity(CDefaultWhichInternetConnectionTestLogic, sTimeoutInMilliSeconds, sServername, sAlwaysReachableCustomUrl2, 
                    sTryMSNCSIAsAlternativeForInternetCheck2, sTryNTPAsAlternativeForInternetCheck2) == InternetConnectivity.EConnectionState.Connected;
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "IsInternetIsAvailable", e.Message);
                return false;
            }
        }

#endregion


        /// <summary>
        /// Optional hook deciding whether the user counts as located in China. It is null by
        /// default, so callers must check it before invoking it.
        /// </summary>
        public delegate bool DIsChinaUser();
        public static DIsChinaUser IsChinaUserHandler = null;


        #region Email

        public const string CMultipleEmailSeperartor = ", ";

        #endregion

        /// <summary>
        /// This value is required for authorization processes, e.g. updates.
        /// </summary>
        public static readonly string CNameOfMainApplicationType = "A1600";  // A0100 = Logger | A0200 = Configurator
        /// <summary>
        /// This string is used for the authorization and is therefore unique for each application.
        /// </summary>
        public static readonly string CAuthorizationKey = CNameOfMainApplicationType + "AUTHORIZATION_KEY_PLACEHOLDER";



        /// <summary>
        /// This string defines the filename of the logo file of the application, that is used also as export logo in reports...
        /// </summary>
        public static readonly String CApplicationLogoMainApplication = "Logo-NorthwindHealth-48.png";
        /// <summary>
        /// Same icon file name that RudimentaryInitialization returns through sFilenameOfIcon, but
        /// written as a separate literal, so the two must be changed together.
        /// </summary>
        public static readonly String CFilenameApplicationIcon = "Logo-NorthwindHealth.ico";

        /// <summary>
        /// This string defines the filename of the setup - usually the standard name is 'dotNetFx40_Client_x86_x64.exe' !
        /// </summary>
        public static readonly string CNETFrameworkInstallationFile = "dotNetFx40_Client_x86_x64.exe";

        /// <summary>
        /// Ths string defines the minimum .NET Framework 4x - Version (e.g. Fx40Version, Fx451Version, ...)
        /// </summary>
        public static readonly FrameworkVersion CMinimumRequiredFrameworkVersion = FrameworkVersion.Fx40ClientVersion;

        /// <summary>
        /// This string defines the minimum .NET Framework 4x - Version (e.g. Fx40Version, Fx451Version, ...)
        /// </summary>
        public static readonly int CMinimumRequiredFrameworkVersionServiceLevel = 0;
        /// <summary>
        /// This string defines the LicenseCode of the usbdongle for the application - its provided by wibu systems
        /// </summary>
        public static readonly uint CLicPC = 1610;
        /// <summary>
        /// This string defines the minimum CodeMeter runtime version required - its provided by wibu systems.
        /// </summary>
        public static readonly Version CMinCodeMeterRuntimeVersion = new Version(6, 30, 2280, 504);
        /// <summary>
        /// Minimum runtime and .NET API versions with the matching installer and assembly names.
        /// ProjectInitialization copies them into JSGItems and passes the two versions to the
        /// installation manager.
        /// </summary>
        public static readonly Version CMinCodeMeterNetApiVersion = new Version(6, 30, 224, 504);
        public static readonly string CSetupFileNameCodeMeterRuntime32 = "WiBuCodeMeterRuntime32-630d.msi";
        public static readonly string CSetupFileNameCodeMeterRuntime64 = "WiBuCodeMeterRuntime64-630d.msi";
        public static readonly string CSetupCodeMeterNetAssemblyVersionString = "WibuCmNET, Version=6.30.224.504, Culture=neutral, PublicKeyToken=01d86e1eb0c69c23";
        public static readonly string CSetupCodemeterStringInForm = "WiBu Codemeter 6.30d";

        /// <summary>
        /// This string defines the path identifier of the external scanner (device driver and firmware subdirectories)
        /// </summary>
        public static readonly string CDeviceExternalScanner01OSPathIdentifier = "S-Drive";    // application-name

        /// <summary>
        /// Default custom theme colors
        /// </summary>
        public static Color CDefaultCustomForegroundColor = Color.FromRgb(46, 81, 68);
        /// <summary>
        /// Default custom colours used as fallbacks for the colour preferences read in
        /// RudimentaryInitialization and ProjectInitialization. Background 1 and 2 have the same
        /// RGB values as the main workspace light and dark end brushes.
        /// </summary>
        public static string CDefaultCustomForegroundColorKey = "CDefaultCustomForegroundColor";
        public static Color CDefaultCustomBackgroundColor1 = Color.FromRgb(108, 186, 173);
        public static string CDefaultCustomBackgroundColor1Key = "CDefaultCustomBackgroundColor1";
        public static Color CDefaultCustomBackgroundColor2 = Color.FromRgb(80, 168, 153);
        public static string CDefaultCustomBackgroundColor2Key = "CDefaultCustomBackgroundColor2";


        /// <summary>
        /// This string defines the file name of the default code meter license file (in clear text).
        /// </summary>
        public static readonly string CLicFileNameGeneralDefault = "License_CM_General_Default_" + CInternalCompanyCode + ".wibucmrau";
        /// <summary>
        /// This string defines the file name of the emergency code meter dongle file (in clear text).
        /// </summary>
        public static readonly string CLicFileNameGeneralEmergency01 = "License_CM_General_Emergency_01_" + CInternalCompanyCode + ".wibucmrau";

        /// <summary>
        /// This string defines the file name of the emergency code meter dongle file (in clear text).
        /// </summary>
        public static readonly string CLicFileNameGeneralEmergency02 = "License_CM_General_Emergency_02_" + CInternalCompanyCode + ".wibucmrau";



        /// <summary>
        /// The ManifestFileName
        /// </summary>
        public static readonly string CUpdateFileNameOfManifest = CNameOfMainApplicationType + "-" + CInternalCompanyCode + "-01.cfg";
        /// <summary>
        /// The ControlFileName
        /// </summary>
        public static readonly string CUpdateFileNameOfControlFile = CNameOfMainApplicationType + "-" + CInternalCompanyCode + "-01.upd";
        /// <summary>
        /// HTTPUsername
        /// </summary>
        public static readonly string CUpdateHTTPUsernameServer1 = "";
        /// <summary>
        /// HTTPPassword
        /// </summary>
        public static readonly string CUpdateHTTPPasswordServer1 = "";

        /// <summary>
        /// HTTPUsername
        /// </summary>
        public static readonly string CUpdateHTTPUsernameServer2 = "";
        /// <summary>
        /// HTTPPassword
        /// </summary>
        public static readonly string CUpdateHTTPPasswordServer2 = "";

        /// <summary>
        /// BaseURL for the Server
        /// </summary>
        public static readonly string CUpdateBaseURLServer1 = "http://" + CHTTPVendorPrimaryHostnameForUpdates.Trim('/') + "/" + CNameOfMainApplicationType + "/" + CInternalCompanyCode;
        /// <summary>
        /// BaseURL for the Server
        /// </summary> 
        public static readonly string CUpdateBaseURLServer2 = "";





        /// <summary>
        /// Determines the minimum interval in days, after which a normal update check check is issued and 
        /// an intial update is detected
        /// </summary>
        public static int NormalUpdateCheckMinimumDays = 3;
        /// <summary>
        /// Determines the maximum interval in days, after which a normal update check check is issued and 
        /// an intial update is detected
        /// </summary>
        public static int NormalUpdateCheckMaximumDays = 7;

        /// <summary>
        /// Limits given as a number of program starts and as a time span. The matching measured
        /// values are stored through NumberOfStartupsSinceInitialUpdateDetection and
        /// InitialUpdateDetectedTimestamp.
        /// </summary>
        public static int MaxStartupsAfterIntialUpdateDetection = 8;
        public static TimeSpan MaxIntervalAfterIntialUpdateDetection = TimeSpan.FromDays(7);


        /// <summary>
        /// The default contents of the user and application settings files
        /// </summary>
        public static string[] PDefaultContentsOfUserSettingsFile = null;
        /// <summary>
        /// Both arrays stay null until RudimentaryInitialization fills them. Every file-backed
        /// JSConfigManager built in this class receives them, so those constructions rely on
        /// RudimentaryInitialization having got past that point.
        /// </summary>
        public static string[] PDefaultContensOfApplicationSettingsFile = null;

        /// <summary>
        /// The numbers are explicit, so each member keeps its value whatever the declaration order,
        /// and gaps such as 15 between 10 and 20 leave room without renumbering.
        /// </summary>
        public enum EMailStatus
        {
            Unkown = 0,
            SendingRequested = 10,
            SendingRequestedCancelled = 15,
            SendingInProgress = 20,
            SentSuccessfully = 30,
            Error = 40
        }

        public enum EPhoneNumberType
        {
            Unknown = 0,
            PhoneHome = 10,
            PhoneWork = 20,
            PhoneMobile = 30
        }

        public enum EPointWhereInfoFileItemsAreChecked
        {
            Unknown = 0,
            ProgramInitialization = 1,
            RegularCheckNormalExecution = 2,
        }


        /// <summary>
        /// cm is cast to int for the default height unit of a client.
        /// </summary>
        public enum HeightMeasurementUnit
        {
            Unkown = 0,
            cm = 1
        }
        public enum WeightMeasurementUnit
        {
            Unkown = 0,
            kg = 1,
            lbs_noneMetric = 2,
            lbs_metric = 3,
        }

        /// <summary>
        /// Enum to determine the record-type of the last auxiliary recorded data set
        /// </summary>
        public enum ERecordType
        {
            Unknown = 0,
            Client = 1,
            Licensee = 2,
        }
        /// <summary>
        /// Enum to determine the record-type status of the last auxiliary recorded data set
        /// </summary>
        public enum ERecordState
        {
            /// <summary>
            /// The code/information record is unkown, e.g. not available.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// The code/information record is new and must be stored.
            /// </summary>
            New = 1,
            /// <summary>
            /// The code/information record is overwritable - neither new nor changed.
            /// </summary>
            ExistingUnchanged = 2,
            /// <summary>
            /// The code/information record is changed and must be stored.
            /// </summary>
            ExistingChanged = 3,
            /// <summary>
            /// The code/information record is deleted and must be stored.
            /// </summary>
            Deleted = 4,
        }

        private bool? _PDeviceShowStressTestIcon = null;
        private string twoLetterCountryCodeOfLicensee = "";
        /// <summary>
        /// An empty stored code means "not set", and the getter then asks CountryInfos for the code
        /// of the current Windows locale, so the result follows the machine until a code is
        /// assigned. Clear it with an empty string, not null, because the getter calls Equals on
        /// the stored value.
        /// </summary>
        public string TwoLetterCountryCodeOfLicensee
        {
            get
            {
                if (!twoLetterCountryCodeOfLicensee.Equals(""))
                {
                    return twoLetterCountryCodeOfLicensee;
                }
                return CountryInfos.GetTwoLetterIsoCountryCodeByCurrentWindowsLocale();
            }
            set
            {
                twoLetterCountryCodeOfLicensee = value;
            }
        }

        private int? _PReminderWhenLastRequestIsOlderThenXDays = null;

        public string PCustomLogoFilePath = "";               // per default the application logo is shown, but can be overwritten in exe, using this setting !
        public enum EWhichS3Bucket
        {
            Unknown = 0,

            MasterUpdatesBucketAsia = 10,
            MasterUpdatesBucketChina = 11,

            MasterTestingBucketUSA = 20,
            MasterTestingBucketEurope = 30,
            MasterTestingBucketAsia = 40,
            MasterTestingBucketChina = 41,
        }

        /// <summary>
        /// The custom logo as a bitmap, null, if no custom logo has been set
        /// </summary>
        public System.Drawing.Bitmap PCustomLogoAsBitmap = null;

        public bool PDBUpdated = false;
        public UInt64 PDBVersionBeforeUpdate = 0;

        public DateTime? InitialUpdateDetectedTimestamp
        {
            get
            {
                try
                {
                    // Stored as ticks in the config file; a missing key or any read failure
                    // returns null. The DateTime is rebuilt from ticks alone, so its Kind is
                    // Unspecified whatever it was when written.
                    return new DateTime(JSConfigManager.PJSConfigManager.GetLongPreference(false, "", PrivPItems.CKeyInitialUpdateDetectedTimestamp).Value);
                }
                catch
                {
                    return null; ;
                }
            }
            set
            {
                // Setting null deletes the key instead of storing a value, so the getter returns
                // null again afterwards.
                if (value.HasValue)
                {
                    JSConfigManager.PJSConfigManager.SetLongPreference(false, "", PrivPItems.CKeyInitialUpdateDetectedTimestamp, value.Value.Ticks);
                }
                else
                {
                    JSConfigManager.PJSConfigManager.DeleteKeyInConfigFile(false, PrivPItems.CKeyInitialUpdateDetectedTimestamp);
                }
            }
        }

        public DateTime? LastUpdateAvailableDialogDisplayedTimestamp
        {
            get
            {
                try
                {
                    // Same tick storage and null handling as InitialUpdateDetectedTimestamp, under
                    // its own key.
                    return new DateTime(JSConfigManager.PJSConfigManager.GetLongPreference(false, "", PrivPItems.CKeyLastUpdateAvailableDialogDisplayedTimestamp).Value);
                }
                catch
                {
                    return null; ;
                }
            }
            set
            {
                if (value.HasValue)
                {
                    JSConfigManager.PJSConfigManager.SetLongPreference(false, "", PrivPItems.CKeyLastUpdateAvailableDialogDisplayedTimestamp, value.Value.Ticks);
                }
                else
                {
                    JSConfigManager.PJSConfigManager.DeleteKeyInConfigFile(false, PrivPItems.CKeyLastUpdateAvailableDialogDisplayedTimestamp);
                }
            }
        }



        public int NumberOfStartupsSinceInitialUpdateDetection
        {
            get
            {
                // Returns -1 when no count is stored, so a missing value and a stored 0 stay
                // distinguishable.
                return JSConfigManager.PJSConfigManager.GetIntPreference(false, PrivPItems.CKeyNumberOfStartupsSinceInitialUpdateDetection, -1).Value;
            }
            set
            {
                JSConfigManager.PJSConfigManager.SetIntPreference(false, PrivPItems.CKeyNumberOfStartupsSinceInitialUpdateDetection, value);
            }
        }

    }
}
