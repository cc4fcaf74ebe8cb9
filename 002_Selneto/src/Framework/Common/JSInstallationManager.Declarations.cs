/*
 * Declares the static vocabulary of the JSInstallationManager partial class: read-only strings
 * named as manifest node names, a timestamp format, path placeholders and workload state texts,
 * along with enums for IPC requests, responses, request status, actions and commands. It also
 * declares delegates for transfer and installation progress, and numeric status enums for update
 * checks, file results and detected installations. Every field here is static, so the whole
 * process shares one set of subscriber lists and one main window state. Each enum member carrying
 * a StringValue attribute has text equal to its own name, and renaming a member leaves that text
 * unchanged.
 */
using System;
using System.Collections;
using System.Threading;

using Selneto.Framework.Common;

using Microsoft.Win32;

namespace Selneto.Framework.Common
{
  public partial class JSInstallationManager
  {
    /// <summary>
    /// These are public and not readonly, unlike the manifest constants below, so any code can
    /// reassign the version and class name at runtime.
    /// </summary>
    public static string                CVersionStr = "01.00.01.00";
    public static string                CClassname = "JSInstallationManager";
    /// <summary>
    /// As static readonly fields rather than const, these strings are set when the type initializes
    /// and are not copied into calling assemblies at compile time.
    /// </summary>
    private static readonly string      CManifestVersionNodeName =                "version";
    private static readonly string      CManifestInternalApplicationNameNodeName = "application";
    private static readonly string      CManifestApplicationVersionNodeName =      "applicationversion";
    private static readonly string      CManifestDescriptionNodeName =             "description";
    private static readonly string      CManifestDevRootPathNodeName =             "developmentrootpath";
    private static readonly string      CManifestEntriesPathNodeName =             "entries";
    private static readonly string      CManifestEntryPathNodeName =               "entry";
    private static readonly string      CManifestTypePathNodeName =                "type";
    private static readonly string      CManifestPlattformPathNodeName =           "plattform";
    private static readonly string      CManifestDevelopmentPathPathNodeName =     "developmentpath";
    private static readonly string      CManifestSourceNamePathNodeName =          "sourcename";
    private static readonly string      CManifestSourceDirPathNodeName =           "sourcedir";
    private static readonly string      CManifestDestDirPathNodeName =             "destdir";
    private static readonly string      CManifestDestNamePathNodeName =            "destname";
    /// <summary>
    /// This holds the same text as CManifestVersionNodeName, but it is a separate field, so
    /// changing one leaves the other as it is.
    /// </summary>
    private static readonly string      CManifestVersionPathNodeName =             "version";
    private static readonly string      CManifestLanguagePathNodeName =            "language";
    private static readonly string      CManifestSizePathNodeName =                "size";
    private static readonly string      CManifestDatetimePathNodeName =            "datetime";
    private static readonly string      CManifestActionPathNodeName =              "action";
    private static readonly string      CManifestExistingPathNodeName =            "existing";
    private static readonly string      CManifestMessagePathNodeName =             "message";
    private static readonly string      CManifestValidUntilPathNodeName =          "validuntilversion";
    /// <summary>
    /// Day comes before month, and HH gives a 24-hour clock. Text in this shape must be parsed with
    /// this exact pattern, or day and month can be read the wrong way round.
    /// </summary>
    private static readonly string      CTimestampFormat =                         "dd.MM.yyyy HH:mm:ss";
    private static readonly string      CLanguageSeparatorString = "(*!*)";
    /// <summary>
    /// Both placeholder tokens are wrapped in parentheses and stay assignable public fields, like
    /// CVersionStr.
    /// </summary>
    public static string                CPlaceholderInstallationDirectory = "(InstallationDirectory)";
    public static string                CPlaceholderDataDirectory = "(ApplicationDataDirectory)";

    /// <summary>
    /// The workload state is kept as upper-case text, so comparisons against it must match case
    /// exactly.
    /// </summary>
    private static readonly string      CWorkloadStateIsBusy =                      "BUSY";
    private static readonly string      CWorkloadStateIsIdle =                      "IDLE";
    /// <summary>
    /// This string consists only of spaces, so it has a nonzero length and is not equal to an empty
    /// string.
    /// </summary>
    private static readonly string      CClearedInternalUpdateStatus =              "               ";

    /// <summary>
    /// Unknown is declared first and so has the value 0, which makes it the default of any
    /// uninitialized field of this enum. The same holds for the other enums here that start with
    /// Unknown.
    /// </summary>
    public enum EA0400IPCRequestMessage
    {
      [StringValue("Unknown")]                      Unknown,
      [StringValue("DummyRequest")]                 DummyRequest,
      [StringValue("RequestWorkloadState")]         RequestWorkloadState,
      [StringValue("CheckForAnInternetUpdate")]     CheckForAnInternetUpdate,
      [StringValue("CheckForLocalSourceUpdate")]    CheckForLocalSourceUpdate,
      [StringValue("RequestTransferProgressMessages")] RequestTransferProgressMessages,
      [StringValue("RequestTransferFinishedMessage")] RequestTransferFinishedMessage,
      [StringValue("StartDownloadInternetUpdate")]    StartDownloadInternetUpdate,
      [StringValue("StartTransferLocalSourceUpdate")] StartTransferLocalSourceUpdate,
      [StringValue("RequestInstallationProgressMessages")] RequestInstallationProgressMessages,
      [StringValue("RequestInstallationFinishedMessage")] RequestInstallationFinishedMessage,
      [StringValue("StartInstallation")]            StartInstallation,
    }


    /// <summary>
    /// UnexpectedError is the only response that is not paired by name with a request, and it comes
    /// last, after the installation reports.
    /// </summary>
    public enum EA0400IPCResponseMessage
    {
      [StringValue("Unknown")]                      Unknown,
      [StringValue("DummyResponse")]                DummyResponse,
      [StringValue("ReportWorkloadState")]          ReportWorkloadState,
      [StringValue("InternetUpdateAvailability")]   InternetUpdateAvailability,
      [StringValue("LocalSourceUpdateAvailability")]   LocalSourceUpdateAvailability,
      [StringValue("ReportTransferProgressMessages")] ReportTransferProgressMessages,
      [StringValue("ReportTransferFinishedMessage")] ReportTransferFinishedMessage,
      [StringValue("ReportDownloadInternetUpdateFinished")] ReportDownloadInternetUpdateFinished,
      [StringValue("ReportTransferLocalSourceUpdateFinished")] ReportTransferLocalSourceUpdateFinished,
      [StringValue("ReportInstallationProgressMessages")] ReportInstallationProgressMessages,
      [StringValue("ReportInstallationFinishedMessage")] ReportInstallationFinishedMessage,
      [StringValue("ReportInstallationFinished")]    ReportInstallationFinished,
      [StringValue("UnexpectedError")]              UnexpectedError

    }

    /// <summary>
    /// Unknown is the default at 0. The two Response values separate a reply that carried an error
    /// from one that did not, while CurrentlyOccupied and Timeout cover cases with no normal reply.
    /// </summary>
    public enum EA0400IPCRequestStatus
    {
      [StringValue("Unknown")]                      Unknown,
      [StringValue("CurrentlyOccupied")]            CurrentlyOccupied,
      [StringValue("Timeout")]                      Timeout,
      [StringValue("ResponseWithNoError")]          ResponseWithNoError,
      [StringValue("ResponseWithError")]            ResponseWithError
    }

    /// <summary>
    /// Besides Idle and Unknown, this enum lists the actions by source: internet download, local
    /// transfer, internet repair and installation.
    /// </summary>
    public enum EA0400Action
    {
      [StringValue("Unknown")]                      Unknown,
      [StringValue("Idle")]                         Idle,
      [StringValue("CheckForInternetUpdate")]       CheckForInternetUpdate,
      [StringValue("PerformInternetBasedDownload")]    PerformInternetBasedDownload,
      [StringValue("PerformLocalSourceBasedTransfer")] PerformLocalSourceBasedTransfer,
      [StringValue("PerformInternetBasedRepair")]   PerformInternetBasedRepair,
      [StringValue("PerformInstallation")]   PerformInstallation
    }

    /// <summary>
    /// The command messages form their own enum, separate from the request and response enums, and
    /// each name a window or process operation.
    /// </summary>
    public enum EA0400IPCCommandMessage
    {
      [StringValue("Unknown")]                      Unknown,
      [StringValue("Terminate")]                    Terminate,
      [StringValue("SetVisibility")]                SetVisibility,
      [StringValue("SetWindowState")]               SetWindowState
    }


    /// <summary>
    /// The two error delegates share one signature: the source file name and an error text.
    /// </summary>
    public delegate void DFileTransferError(string sSourceFilename, string sErrorMessage);

    public delegate void DFileInstallationError(string sSourceFilename, string sErrorMessage);

    /// <summary>
    /// The parameter is named sPercentage but is typed int.
    /// </summary>
    public delegate void DInstallationProgressChanged(int sPercentage);

    public delegate void DInstallationOfOneFileFinished(string sSourceFilename, int sPercentage);

    /// <summary>
    /// The transfer delegates pass a user token string along with the file name and percentage,
    /// while the installation ones do not.
    /// </summary>
    public delegate void DTransferProgressChanged(string sSourceFilename, int sPercentage, string sUserToken);

    /// <summary>
    /// This delegate takes no arguments, so a handler learns only that all transfers ended, not
    /// which files or with what result.
    /// </summary>
    public delegate void DTransferOfAllFilesFinished();

    public delegate void DTransferOfOneFileFinished(string sSourceFilename, int sPercentage, string sUserToken);

    public enum EOptionalUpdatesDownloadStatus
    {
      [StringValue("Unknown")]                      Unknown,
      [StringValue("DownloadNever")]                DownloadNever,
      [StringValue("AskBeforeDownloading")]         AskBeforeDownloading,
      [StringValue("AlwaysDownload")]               AlwaysDownload
    }
    
    /// <summary>
    /// All is -1, outside the contiguous range 0 to 13 used by the individual check items, so it
    /// cannot be confused with any one of them.
    /// </summary>
    public enum EUpdateCheckItems
    {
      All                                           = -1,
      InternetAvailable                             = 0,
      FileTransferError                             = 1,
      UsingServer1                                  = 2,
      TokenFileNotFound                             = 3,
      UpdateControlFileFileNotFound                 = 4,
      UpdateControlFileError                        = 5,
      UpdateAvailable                               = 6,
      RequiredInstallationManagerAvailable          = 7,
      RequiredInstallationManagerRunning            = 8,
      RequiredInstallationManagerStarted            = 9,
      ManifestFileExistingDeleted                   = 10,
      ManifestFileNotFound                          = 11,
      ManifestFileError                             = 12,
      ManifestTransfered                            = 13
    }

    /// <summary>
    /// The values 1 to 8 come in two groups of four, started, error, done and timeout, for
    /// downloads (1 to 4) and copies (5 to 8). UnkownError stands apart at 99.
    /// </summary>
    public enum EFileResultStatus
    {
      Unknown                                       = 0,
      FileDownloadedStarted                         = 1,
      FileDownloadError                             = 2,
      FileDownloaded                                = 3,
      FileDownloadTimeOut                           = 4,
      FileCopyStarted                               = 5,
      FileCopyError                                 = 6,
      FileCopied                                    = 7,
      FileCopyTimeOut                               = 8,
      UnkownError                                   = 99
    }

    /// <summary>
    /// The values run from 0 to 5, ordered from no installation found, through a registry key or
    /// directory alone, to an unverified and then an old verified installation.
    /// </summary>
    public enum EDeterminedInstallationStatus
    {
      Unknown                                       = 0,
      NoExistingInstallation                        = 1,
      MainRegistryKeyExist                          = 2,
      ApplicationDirectoryExist                     = 3,                        
      UnverifiedInstallationExist                   = 4,
      OldVerifiedInstallationExist                  = 5
    }

    /// <summary>
    /// The initial capacity of 10 is only a starting size, because an ArrayList grows as items are
    /// added. It stores object, so items must be cast when they are read.
    /// </summary>
    private static ArrayList _PSubscriberOfStatusMessagesViaIPC =
                             new ArrayList(10);

    private static ArrayList _PSubscribedStatusMessagesViaIPC =
                             new ArrayList(10);


    /// <summary>
    /// The main window starts in the Normal state.
    /// </summary>
    public static JSGItems.EWindowState PMainWindowState =
      JSGItems.EWindowState.Normal;

    /// <summary>
    /// The window starts hidden until code sets this flag to true.
    /// </summary>
    public static Boolean PMainWindowVisible = false;
  }
}
