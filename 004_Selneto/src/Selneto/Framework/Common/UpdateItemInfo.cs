/*
 * Holds the description of one update entry as plain public fields. It records what kind of entry
 * it is, where it comes from and goes to, and its version, language, size and expected timestamps,
 * plus staging and existence details. The class has no logic; other code fills and reads the
 * fields. Each field starts with a non-null default (empty string, zero, DateTime.MinValue or
 * false), so a freshly built instance can be read without null checks on its strings.
 */
using System;

namespace Selneto.Framework.Common
{
    public class UpdateItemInfo
    {
        /// <summary>
        /// Each member has an explicit number from 0 to 22 and an upper-case text label given by
        /// StringValue. Adding, renaming or renumbering members therefore changes the mapping
        /// between numbers, labels and names.
        /// </summary>
        public enum EUpdateEntryType
        {
            [StringValue("UNKOWN")] Unknown = 0, // EUpdateEntryType.Unknown
            [StringValue("SYSTEMFILE")] SystemFile = 1, // EUpdateEntryType.SystemFile
            [StringValue("SYSTEMFILEOPTIONAL")] SystemFileOptional = 2, // EUpdateEntryType.SystemFileOptional
            [StringValue("SYSTEMCOMPRESSEDFILE")] SystemCompressedFile = 3, // EUpdateEntryType.SystemCompressedFile
            [StringValue("USERFILE")] UserFile = 4, // EUpdateEntryType.UserFile
            [StringValue("USERFILEOPTIONAL")] UserFileOptional = 5, // EUpdateEntryType.UserFileOptional
            [StringValue("USERCOMPRESSEDFILE")] UserCompressedFile = 6, // EUpdateEntryType.UserCompressedFile
            [StringValue("DIRECTORY")] Directory = 7, // EUpdateEntryType.Directory
            [StringValue("DOWNLOADINFORMATION")] DownloadInformation = 8, // EUpdateEntryType.DownloadInformation
            [StringValue("INSTALLATIONINFORMATION")] InstallationInformation = 9, // EUpdateEntryType.InstallationInformation
            [StringValue("CUSTOMERDOWNLOADINFORMATION")] CustomerDownloadInformation = 10, // EUpdateEntryType.CustomerDownloadInformation
            [StringValue("CUSTOMERINSTALLATIONINFORMATION")] CustomerInstallationInformation = 11, // EUpdateEntryType.CustomerInstallationInformation
            [StringValue("INSTALLCOMPONENTUNSIGNEDDRIVER")] InstallComponentUnsignedDriver = 12, // EUpdateEntryType.InstallComponentUnsignedDriver
            [StringValue("INSTALLCOMPONENTUNSIGNEDDRIVER32BIT")] InstallComponentUnsignedDriver32Bit = 13, // EUpdateEntryType.InstallComponentUnsignedDriver32Bit
            [StringValue("INSTALLCOMPONENTUNSIGNEDDRIVER64BIT")] InstallComponentUnsignedDriver64Bit = 14, // EUpdateEntryType.InstallComponentUnsignedDriver64Bit
            [StringValue("INSTALLCOMPONENTSIGNEDDRIVER")] InstallComponentSignedDriver = 15, // EUpdateEntryType.InstallComponentSignedDriver
            [StringValue("INSTALLCOMPONENTCODEMETER")] InstallComponentCodemeter = 16, // EUpdateEntryType.InstallComponentCodemeter
            [StringValue("INSTALLCOMPONENTCODEMETER32BIT")] InstallComponentCodemeter32Bit = 17, // EUpdateEntryType.InstallComponentCodemeter32Bit
            [StringValue("INSTALLCOMPONENTCODEMETER64BIT")] InstallComponentCodemeter64Bit = 18, // EUpdateEntryType.InstallComponentCodemeter64Bit
            [StringValue("INSTALLCODEMETERDEFAULTLICENSE")] InstallCodemeterDefaultLicense = 19, // EUpdateEntryType.InstallCodemeterDefaultLicense
            [StringValue("CREATESHORTCUTONDESKTOP")] CreateShortcutOnDesktop = 20, // EUpdateEntryType.CreateShortcutOnDesktop
            [StringValue("CREATESHORTCUTINALLUSERSSTARTMENU")] CreateShortcutInAllUsersStartmenu = 21, // EUpdateEntryType.CreateShortcutInAllUsersStartmenu
            [StringValue("OPENWINDOWSFIREWALLTCPPORT")] OpenWindowsFirewallTCPPort = 22, // EUpdateEntryType.OpenWindowsFirewallTCPPort
        }

        /// <summary>
        /// Has no initializer, so a new instance reports Unknown, the member with value 0.
        /// </summary>
        public EUpdateEntryType Type;
        public string Plattform = "";
        public string DevelopmentPath = "";
        public string SourceName = "";
        public string SourceDir = "";
        public string DestinationName = "";
        public string DestinationDir = "";
        public string Version = "";
        public string LanguageStr = "";
        public long Filesize = 0;
        /// <summary>
        /// DateTime.MinValue is the starting value of every timestamp field here, so a time that
        /// was never set reads as DateTime.MinValue.
        /// </summary>
        public DateTime ExpectedFileDatetime = DateTime.MinValue;
        public string Action = "";
        public string Existing = "";
        public string Message = "";
        public string ValidUntilVersion = "";
        /// <summary>
        /// The staging fields mirror the destination ones: directories and file times for the
        /// staging destination and source, with StagingExits alongside DestinationExists.
        /// </summary>
        public string StagingDestDir = "";
        public DateTime StagingDestFileDatetime = DateTime.MinValue;
        public string StagingSourceDir = "";
        public DateTime StagingSourceDirFileDatetime = DateTime.MinValue;
        public DateTime DestinationFileDatetime = DateTime.MinValue;
        public bool StagingExits = false;
        public bool DestinationExists = false;
        public bool InstallInUpdatesFolder = false;

        /// <summary>
        /// The empty constructor relies entirely on the field initializers above.
        /// </summary>
        public UpdateItemInfo()
        {}
    }
}
