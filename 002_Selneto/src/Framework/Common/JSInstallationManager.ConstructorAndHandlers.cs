/*
 * Runs the installation manager's transfer and messaging layer. The constructor sets up two
 * parallel file channels, client 1 and client 2. Each channel has a WebClient for HTTP downloads,
 * a BackgroundWorker that starts a download or does a local copy, and an AutoResetEvent that is
 * set when a file finishes. Incoming IPC messages are packed into a list and handled by
 * WTHandleIPCMessages. The _CurrentlyHandledIPCMessage field acts as a busy marker that makes
 * other requests get a busy reply. Progress and completion counters are shared between the worker,
 * the progress handler and the completion handler. A Terminate message or a failed listener ends
 * the application through a one-shot timer.
 */
using Selneto.Framework.WPF;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Cache;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Threading;

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {
        /// <summary>
        /// Busy marker for IPC handling. An empty string means idle. While a request is in progress
        /// it holds that request's action text, and WTHandleIPCMessages then answers every other
        /// request with a busy workload state. Terminate sets it and never clears it.
        /// </summary>
        private string _CurrentlyHandledIPCMessage = "";
        private JSGItems.EVerboseType _VerboseType = JSGItems.EVerboseType.AllMessages;
        private string _FileNameOfManifest = "";
        private Version _MinCodeMeterRuntimeVersion = new Version(0, 0, 0, 0);
        private Version _MinCodeMeterNetApiVersion = new Version(0, 0, 0, 0);
        private string _PDVDSetupRootPath = "";
        private Version _PCurrentlyInstalledVersion = new Version(0, 0, 0, 0);
        private Version _PAvailableUpdateVersion = new Version(0, 0, 0, 0);
        private Version _PAvailableInternetUpdateVersion = new Version(0, 0, 0, 0);
        private Version _PAvailableLocalSourceDirUpdateVersion = new Version(0, 0, 0, 0);
        private Version _PRequiredInstallationManagerVersion = new Version(0, 0, 0, 0);
        private int _PRequiredInstallationManagerFileSize = -1;
        private long _PRequiredInstallationManagerTimeStamp = -1;
        private string _PRequiredInstallationManagerDownloadLocation = "";
        private ArrayList _PErrorMessage = new ArrayList(100);
        private ArrayList _PDownloadMessages = new ArrayList();
        private ArrayList _PInstallationMessages = new ArrayList();
        private ArrayList _PUpdateItemInfos = new ArrayList(1000);
        private string _Client1SourcePath = "";
        private string _Client1DestionationFilePath = "";
        private string _Client1UserToken = "";
        private string _Client2SourcePath = "";
        private string _Client2DestionationFilePath = "";
        private string _Client2UserToken = "";
        private string _PDownloadLoacationOfRequiredInstallationManager = "";
        /// <summary>
        /// Status string with one character per EUpdateCheckItems position: '1', '0' or a space for
        /// unknown. SetUpdateCheckItemStatus rewrites it, and the CheckForAnInternetUpdate reply
        /// sends it as it stands.
        /// </summary>
        private string _InternalUpdateStatus = CClearedInternalUpdateStatus;
        /// <summary>
        /// One timestamp throttles progress events for both clients together. It starts at
        /// MinValue, so the first qualifying progress change always passes the interval check.
        /// </summary>
        private DateTime _TimeStampOfLastSendIPCStatusMessage = DateTime.MinValue;

        public bool? PInternetBasedInstallation = null;
        public bool? PUseInternetServer1 = null;
        /// <summary>
        /// Minimum gap between two transfer progress events. DownloadProgressChange compares the
        /// elapsed milliseconds against this value.
        /// </summary>
        public int PReportProgressMinimumIntervalInMilliSecs = 500;

        // ############################################################################################
        public JSInstallationManager(string sDVDSetupRootPath, JSGItems.DCheckAndCreateBasicApplicationDirectories sDCheckAndCreateBasicApplicationDirectories, string sUpdateFileNameOfManifest, Version sMinCodeMeterRuntimeVersion, Version sMinCodeMeterNetApiVersion)
        {
            // Logs the class version before the try, so the entry is written even if setup then
            // fails.
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "Version " + CVersionStr);
            try
            {
                _DCheckAndCreateBasicApplicationDirectories = sDCheckAndCreateBasicApplicationDirectories;
                _FileNameOfManifest = sUpdateFileNameOfManifest;
                _MinCodeMeterRuntimeVersion = sMinCodeMeterRuntimeVersion;
                _MinCodeMeterNetApiVersion = sMinCodeMeterNetApiVersion;
                PDVDSetupRootPath = sDVDSetupRootPath;

                // Sets the process-wide ServicePointManager protocols, so every later
                // WebRequest/WebClient connection in the process is affected, not just these two
                // clients. The cast works because SslProtocols.Tls12 and
                // SecurityProtocolType.Tls12 share the same numeric value. ORing with Tls enables
                // both TLS 1.0 and TLS 1.2.
                SslProtocols sslProtocols = SslProtocols.Tls12;
                ServicePointManager.SecurityProtocol = (SecurityProtocolType)sslProtocols | SecurityProtocolType.Tls;


                // Both clients report to the same progress and completion handlers. Those handlers
                // tell the clients apart by comparing the sender against _WebClient1.
                _WebClient1 = new WebClient();
                _WebClient1.Encoding = System.Text.Encoding.Unicode;
                _WebClient1.DownloadProgressChanged += DownloadProgressChange;
                _WebClient1.DownloadFileCompleted += DownloadFinished;
                // The no-cache policy plus the explicit headers make each download fetch from the
                // server rather than from a local or proxy cache. Adding "Cache-Control" twice
                // appends the second value to the first instead of replacing it.
                RequestCachePolicy noCachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                _WebClient1.CachePolicy = noCachePolicy;
                _WebClient1.Headers.Add("Cache-Control", "no-cache");
                _WebClient1.Headers.Add("Cache-Control", "no-store");
                _WebClient1.Headers.Add("Pragma", "no-cache");
                _WebClient1.Headers.Add("Expires", "-1");
                // Credentials are attached only when both the server-1 user name and password are
                // non-empty. Client 2 never receives credentials.
                if (JSGItems.PJSGItems.PJSUpdateHTTPUsernameServer1 != "" && JSGItems.PJSGItems.PJSUpdateHTTPPasswordServer1 != "")
                {
                    NetworkCredential lNetWorkCredential = new NetworkCredential(JSGItems.PJSGItems.PJSUpdateHTTPUsernameServer1, JSGItems.PJSGItems.PJSUpdateHTTPPasswordServer1);
                    _WebClient1.Credentials = lNetWorkCredential;
                }
                // Starts unsignalled. It is set after a local copy or in DownloadFinished, and
                // each Set releases a single waiter before resetting itself.
                _Client1FileEvent = new AutoResetEvent(false);

                // Mirrors client 1 and reuses the same cache policy object, but sets no
                // credentials.
                _WebClient2 = new WebClient();
                _WebClient2.Encoding = System.Text.Encoding.Unicode;
                _WebClient2.DownloadProgressChanged += DownloadProgressChange;
                _WebClient2.DownloadFileCompleted += DownloadFinished;
                _WebClient2.CachePolicy = noCachePolicy;
                _WebClient2.Headers.Add("Cache-Control", "no-cache");
                _WebClient2.Headers.Add("Cache-Control", "no-store");
                _WebClient2.Headers.Add("Pragma", "no-cache");
                _WebClient2.Headers.Add("Expires", "-1");
                _Client2FileTransferEvent = new AutoResetEvent(false);

                // Both workers share one DoWork method. The boolean argument passed to
                // RunWorkerAsync selects the channel: true for client 1, false for client 2.
                // Cancellation support lets CancelBackgroundWorker stop them.
                _Client1BWDownloadOrCopyFile = new BackgroundWorker();
                _Client1BWDownloadOrCopyFile.WorkerSupportsCancellation = true;
                _Client1BWDownloadOrCopyFile.DoWork += BackgroundWorkerDownloadOrCopyFileDoWork;
                _Client2BWDownloadOrCopyFile = new BackgroundWorker();
                _Client2BWDownloadOrCopyFile.WorkerSupportsCancellation = true;
                _Client2BWDownloadOrCopyFile.DoWork += BackgroundWorkerDownloadOrCopyFileDoWork;
            }
            catch (Exception ex)
            {
                JSGItems._Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, CClassname + "." + CClassname, ex.Message);
            }
        }

        // ############################################################################################
        // IPC message handler thread
        private void WTHandleIPCMessages(object sParameters)
        {
            // Expects exactly the 10-element list built by IPCMessageReceivedHandler. Indices 0
            // and 1 are placeholders and 2 to 9 carry the message fields. Any other shape is
            // ignored without a reply.
            if (sParameters == null || ((ArrayList)sParameters).Count != 10)
            {
                return;
            }

            string lFuncName = "WTHandleIPCMessages";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, lFuncName, "");

            try
            {
                string lSender = (string)((ArrayList)sParameters)[2];
                string lRecipient = (string)((ArrayList)sParameters)[3];
                string lMessageType = (string)((ArrayList)sParameters)[4];
                Int32 lLogMsgType = (Int32)((ArrayList)sParameters)[5];
                Int32 lLogPriority = (Int32)((ArrayList)sParameters)[6];
                string lSenderPosition = (string)((ArrayList)sParameters)[7];
                Int64 lSendtimeInTicks = (Int64)((ArrayList)sParameters)[8];
                string lMessage = (string)((ArrayList)sParameters)[9];

                JSA0400IPCMessageDetails lJSIPCMessageDetails = null;

                string lSenderThreadIdentification = lSender;
                // The action is element 1 of the message text split on CParameterSeperator. All
                // branches below match it by case-insensitive prefix.
                string lMessageAction = JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 1);
                string lClientID = "";
                // Terminate is checked before the recipient and type filters, so it acts whatever
                // its addressee or type. Setting the busy marker makes the listener refuse all
                // later requests while the close timer runs.
                if (lMessageAction.ToUpperInvariant().StartsWith(EA0400IPCCommandMessage.Terminate.ToString().ToUpperInvariant()))
                {
                    _CurrentlyHandledIPCMessage = EA0400IPCCommandMessage.Terminate.ToString().ToUpperInvariant();
                    StartCloseTimer();
                    return;
                }

                // Other messages must name this listener, compared case-insensitively, and be of
                // type Request, Info or Command. Anything else is dropped silently.
                if (!lRecipient.ToUpperInvariant().Equals(JSGItems.PJSGItems.PA0400IPCListenerName.ToUpperInvariant()) ||
                     (!lMessageType.ToUpperInvariant().Equals(JSGItems.EIPCMsgType.Request.ToString().ToUpperInvariant()) &&
                      !lMessageType.ToUpperInvariant().Equals(JSGItems.EIPCMsgType.Info.ToString().ToUpperInvariant()) &&
                      !lMessageType.ToUpperInvariant().Equals(JSGItems.EIPCMsgType.Command.ToString().ToUpperInvariant())))
                {
                    return;
                }

                // Commands are passed as raw message text to EvIPCCommandMessage subscribers. No
                // reply is sent and the busy marker is not touched.
                if (lMessageType.ToUpperInvariant().Equals(JSGItems.EIPCMsgType.Command.ToString().ToUpperInvariant()))
                {
                    if (EvIPCCommandMessage != null) EvIPCCommandMessage(lMessage);
                    return;
                }

                // Workload-state requests are answered even while another request is running. An
                // empty marker gives the idle state with true as the last argument. Otherwise it
                // gives the busy state with false.
                if (lMessageType.ToUpperInvariant().Equals(JSGItems.EIPCMsgType.Request.ToString().ToUpperInvariant()) && 
                    lMessageAction.ToUpperInvariant().StartsWith(EA0400IPCRequestMessage.RequestWorkloadState.ToString().ToUpperInvariant()))
                {
                    // Enum.Parse on the integer's string form turns the transported numbers back
                    // into the log enums. A numeric string parses even when that number is not a
                    // named member.
                    lJSIPCMessageDetails = new JSA0400IPCMessageDetails(lSenderThreadIdentification, lRecipient, lMessageType, lSendtimeInTicks, lSenderPosition, (JSGItems.ELogMsgType)Enum.Parse(typeof(JSGItems.ELogMsgType), lLogMsgType.ToString()), (JSGItems.ELogPriority)Enum.Parse(typeof(JSGItems.ELogPriority), lLogPriority.ToString()), lMessage, JSGItems.EVerboseType.AllMessages, true, 0);
                    bool lSelfBusy = false;
                    string lBusyState = CWorkloadStateIsBusy;
                    if (_CurrentlyHandledIPCMessage == "")
                    {
                        lSelfBusy = true;
                        lBusyState = CWorkloadStateIsIdle;
                    }
                    lJSIPCMessageDetails.SendIPCResponse(JSGItems.EIPCMsgType.Response, EA0400IPCResponseMessage.ReportWorkloadState, lBusyState, "", lSelfBusy);
                    return;
                }

                // At this point the marker is non-empty, so every remaining request or info
                // message is declined with a busy workload state instead of being queued.
                if (_CurrentlyHandledIPCMessage != "")
                {
                    // Decline all messages but WorkloadState requests, if busy
                    lJSIPCMessageDetails = new JSA0400IPCMessageDetails(lSenderThreadIdentification, lRecipient, lMessageType, lSendtimeInTicks, lSenderPosition, (JSGItems.ELogMsgType)Enum.Parse(typeof(JSGItems.ELogMsgType), lLogMsgType.ToString()), (JSGItems.ELogPriority)Enum.Parse(typeof(JSGItems.ELogPriority), lLogPriority.ToString()), lMessage, JSGItems.EVerboseType.AllMessages, true, 0);
                    lJSIPCMessageDetails.SendIPCResponse(JSGItems.EIPCMsgType.Response, EA0400IPCResponseMessage.ReportWorkloadState, CWorkloadStateIsBusy, "", false);
                    return;
                }

                // DummyRequest marks itself busy and replies with message elements 3 and 2, in
                // that order, joined by the separator. It then clears the marker again.
                if (lMessageAction.ToUpperInvariant().StartsWith(EA0400IPCRequestMessage.DummyRequest.ToString().ToUpperInvariant()))
                {
                    _CurrentlyHandledIPCMessage = lMessageAction;
                    lJSIPCMessageDetails = new JSA0400IPCMessageDetails(lSenderThreadIdentification, lRecipient, lMessageType, lSendtimeInTicks, lSenderPosition, (JSGItems.ELogMsgType)Enum.Parse(typeof(JSGItems.ELogMsgType), lLogMsgType.ToString()), (JSGItems.ELogPriority)Enum.Parse(typeof(JSGItems.ELogPriority), lLogPriority.ToString()), lMessage, JSGItems.EVerboseType.AllMessages, true, 0);
                    lJSIPCMessageDetails.SendIPCResponse(JSGItems.EIPCMsgType.Response, EA0400IPCResponseMessage.DummyResponse, JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 3) + JSGItems.CParameterSeperator + JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 2), "", true);
                    _CurrentlyHandledIPCMessage = "";
                    return;
                }

                // Beyond this point only CheckForAnInternetUpdate is handled. An idle Request or
                // Info with any other action falls through without a reply.
                string lCurrentTimeStampAsStr = "";

                // Message layout for this request: element 2 is a timestamp echoed in the reply; 3
                // and 4 are the peer-to-peer flags for client 1 and client 2; 5 replaces the
                // sender thread identification; 6 is the forced manual update flag; 7 is the
                // client ID; 8 is the install-selected flag; 9 is a GUID string; 10 is the
                // show-dialog flag.
                if (lMessageAction.ToUpperInvariant().StartsWith(EA0400IPCRequestMessage.CheckForAnInternetUpdate.ToString().ToUpperInvariant()))
                {
                    _CurrentlyHandledIPCMessage = lMessageAction;
                    lJSIPCMessageDetails = new JSA0400IPCMessageDetails(lSenderThreadIdentification, lRecipient, lMessageType, lSendtimeInTicks, lSenderPosition, (JSGItems.ELogMsgType)Enum.Parse(typeof(JSGItems.ELogMsgType), lLogMsgType.ToString()), (JSGItems.ELogPriority)Enum.Parse(typeof(JSGItems.ELogPriority), lLogPriority.ToString()), lMessage, JSGItems.EVerboseType.AllMessages, true, 0);
                    lCurrentTimeStampAsStr = JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 2);


                    // Each flag is cast from the StringToBool result. If the text gives no
                    // boolean, the cast throws, and the outer catch ends the handling without
                    // sending a reply.
                    bool lUsePeerToPeerByClient1 = (bool)JSGItems.StringToBool(JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 3).ToUpperInvariant());
                    bool lUsePeerToPeerByClient2 = (bool)JSGItems.StringToBool(JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 4).ToUpperInvariant());
                    lSenderThreadIdentification = JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 5);
                    bool lForceManualUpdate = (bool)JSGItems.StringToBool(JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 6).ToUpperInvariant());
                    lClientID = JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 7);
                    // The release version is parsed from the client ID with StringToVersion(…, 2).
                    // Any failure is swallowed, so the version stays 0.0.0.0.
                    Version lPortalPackageReleaseVersion = new Version(0, 0, 0, 0);
                    try
                    {
                        lPortalPackageReleaseVersion = (Version)JSGItems.StringToVersion(lClientID, 2);
                    }
                    catch
                    { }
                    bool lInstallSelectedOrUnknownSelected = (bool)JSGItems.StringToBool(JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 8).ToUpperInvariant());
                    string lGuidOfInternalStandardGITs = JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 9);
                    bool showDialogInFirstPackage = (bool)JSGItems.StringToBool(JSGItems.GiveStringElement(lMessage, JSGItems.CParameterSeperator, 10).ToUpperInvariant());

                    // Runs the update check on this thread. The reply below is built only after it
                    // returns, so it carries whatever _InternalUpdateStatus holds at that moment.
                    IsUpdateAvailable(lForceManualUpdate, lPortalPackageReleaseVersion, true, lInstallSelectedOrUnknownSelected, "", lGuidOfInternalStandardGITs, lUsePeerToPeerByClient1, lUsePeerToPeerByClient2, showDialogInFirstPackage, lMessage, lSenderThreadIdentification, EA0400Action.CheckForInternetUpdate.ToString(), JSGItems.EWhichUpdateSource.Unknown);
                    // Reply text is the echoed timestamp, a separator, the status string and a
                    // trailing separator.
                    lJSIPCMessageDetails.SendIPCResponse(JSGItems.EIPCMsgType.Response, EA0400IPCResponseMessage.InternetUpdateAvailability, lCurrentTimeStampAsStr + JSGItems.CParameterSeperator + _InternalUpdateStatus + JSGItems.CParameterSeperator, "", true);

                    _CurrentlyHandledIPCMessage = "";
                    return;
                }
            }
            catch (Exception)
            {
                // Any exception clears the busy marker so later requests are not refused forever.
                // No reply goes back to the sender in this case.
                _CurrentlyHandledIPCMessage = "";
            }
        }

        // ############################################################################################
        // IPC message handler
        private void IPCMessageReceivedHandler(string sSender, string sRecipient, string sMessageType, int sLogMsgType, int sLogPriority, string sSenderPosition, long sSendtimeInTicks, string sMessage)
        {
            string lFuncName = "IPCMessageReceivedHandler";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, lFuncName, JSGItems.GiveStringElement(sMessage, JSGItems.CParameterSeperator, 1));

            try
            {
                // The order here must match the indices read in WTHandleIPCMessages, which also
                // rejects any list whose count is not exactly 10.
                ArrayList sParameters = new ArrayList(10);
                // These two placeholders fill indices 0 and 1, so the real fields start at index
                // 2.
                sParameters.Add("WorkerThreadPlaceholder");
                sParameters.Add("WorkerReturnParametersPlaceholder");
                sParameters.Add(sSender);
                sParameters.Add(sRecipient);
                sParameters.Add(sMessageType);
                sParameters.Add(sLogMsgType);
                sParameters.Add(sLogPriority);
                sParameters.Add(sSenderPosition);
                sParameters.Add(sSendtimeInTicks);
                sParameters.Add(sMessage);

                // Hands the list to a JSWorkerThread named after the send time in ticks, with
                // WTHandleIPCMessages as its work method. Exceptions here are swallowed.
                new JSWorkerThread(sSendtimeInTicks.ToString(), WTHandleIPCMessages, ref sParameters, -1, false, true, JSGItems.EWindowWaitStateOption.Unknown, JSGItems.EWindowWaitStateOption.Unknown, "", false, false, null);
            }
            catch (Exception)
            {
            }
        }

        // ###########################################################
        private void BackgroundWorkerDownloadOrCopyFileDoWork(object sSender, DoWorkEventArgs sArguments)
        {
            string lFuncName = "BackgroundWorkerDownloadOrCopyFileDoWork";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, lFuncName, "");

            try
            {
                long lTmpCopyFileSize;
                long lTmpCopyFileFileSize;
                // The worker argument must be a boxed bool. True selects client 1's paths, token
                // and event, and false selects client 2's.
                if ((bool)sArguments.Argument)
                {
                    _PClient1CurrentlyInFileOperation = true;
                    // For internet sources the download starts asynchronously and this method
                    // returns at once. Counting, event signalling and worker cancellation then
                    // happen in DownloadFinished, not here.
                    if (_Client1UseInternet)
                    {
                        if (_Client1SourcePath.ToUpperInvariant().StartsWith("HTTP"))
                        {
                            _WebClient1.DownloadFileAsync(new Uri(_Client1SourcePath), _Client1DestionationFilePath, _Client1UserToken);
                        }
                        else
                        {
                            _WebClient1.DownloadFileAsync(new Uri("http://" + _Client1SourcePath), _Client1DestionationFilePath, _Client1UserToken);
                        }
                    }
                    else
                    {
                        // The size is read from the source before copying. The copy overwrites any
                        // existing destination file.
                        lTmpCopyFileSize = new FileInfo(_Client1SourcePath).Length;
                        File.Copy(_Client1SourcePath, _Client1DestionationFilePath, true);
                        // Copy results count as a transfer or an installation step depending on
                        // which mode is active. If neither mode is active, nothing is counted. The
                        // total is the base from earlier files plus this file, and then becomes
                        // the new base. For example, a base of 1000 bytes and a 250-byte file
                        // gives 1250 for both.
                        if (PCurrentlyTransfering)
                        {
                            PClient1CountOfFilesAlreadyTransfered++;
                            PClient1SizeOfFilesAlreadyTransfered = PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile + lTmpCopyFileSize;
                            PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile = PClient1SizeOfFilesAlreadyTransfered;

                            if (_Client1FireOneFileTransferFinishedEvent && EvTransferOfOneFileFinishedClient1 != null)
                            {
                                EvTransferOfOneFileFinishedClient1(Path.GetFileName(_Client1SourcePath), PClient1TransferProgressInPercent, _Client1UserToken);
                            }
                            // The all-files event fires only when the count equals the target
                            // exactly, so it fires once, on the file that reaches the target.
                            if (PClient1CountOfFilesAlreadyTransfered == PClient1CountOfFilesToBeTransfered && _Client1FireAllFilesTransferedEvent && EvTransferOfAllFilesFinishedClient1 != null)
                            {
                                EvTransferOfAllFilesFinishedClient1();
                            }
                        }
                        else if (PCurrentlyInstalling)
                        {
                            // During installation, destination counters advance instead of the
                            // client's transfer counters.
                            PCountOfFilesInDestination++;
                            PSizeOfFilesInDestination += lTmpCopyFileSize;
                            if (_Client1FireOneFileInstalledEvent)
                            {
                                if (EvInstallationOfOneFileFinished != null)
                                {
                                    EvInstallationOfOneFileFinished(Path.GetFileName(_Client1SourcePath), PInstallationProgressInPercent);
                                }
                            }
                            // Reports 100 percent installation progress once the destination file
                            // count reaches the total file count.
                            if (PCountOfFilesInDestination == PCountOfAllFiles && _Client1FireAllFilesInstalledEvent)
                            {
                                if (EvInstallationProgressChanged != null)
                                {
                                    EvInstallationProgressChanged(100);
                                }
                            }
                        }
                        // The operation flag is cleared and the event set only after the copy and
                        // any events have run. A thread waiting on the event therefore sees the
                        // updated counters.
                        _PClient1CurrentlyInFileOperation = false;
                        _Client1FileEvent.Set();
                    }
                }
                else
                {
                    // Client 2 path. It mirrors client 1 using the client 2 fields and
                    // _Client2FileTransferEvent.
                    _PClient2CurrentlyInFileOperation = true;
                    if (_Client2UseInternet)
                    {
                        if (_Client2SourcePath.ToUpperInvariant().StartsWith("HTTP"))
                        {
                            _WebClient2.DownloadFileAsync(new Uri(_Client2SourcePath), _Client2DestionationFilePath, _Client2UserToken);
                        }
                        else
                        {
                            _WebClient2.DownloadFileAsync(new Uri("http://" + _Client2SourcePath), _Client2DestionationFilePath, _Client2UserToken);
                        }
                    }
                    else
                    {
                        lTmpCopyFileFileSize = new FileInfo(_Client2SourcePath).Length;
                        File.Copy(_Client2SourcePath, _Client2DestionationFilePath, true);
                        if (PCurrentlyTransfering)
                        {
                            PClient2CountOfFilesAlreadyTransfered++;
                            PClient2SizeOfFilesAlreadyTransfered = PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile + lTmpCopyFileFileSize;
                            PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile = PClient2SizeOfFilesAlreadyTransfered;

                            if (_Client2FireOneFileTransferFinishedEvent && EvTransferOfOneFileFinishedClient2 != null)
                            {
                                EvTransferOfOneFileFinishedClient2(Path.GetFileName(_Client2SourcePath), PClient2TransferProgressInPercent, _Client2UserToken);
                            }
                            if (PClient2CountOfFilesAlreadyTransfered == PClient2CountOfFilesToBeTransfered && _Client2FireAllFilesTransferedEvent && EvTransferOfAllFilesFinishedClient2 != null)
                            {
                                EvTransferOfAllFilesFinishedClient2();
                            }
                        }
                        else if (PCurrentlyInstalling)
                        {
                            PCountOfFilesInDestination++;
                            PSizeOfFilesInDestination += lTmpCopyFileFileSize;
                            if (_Client2FireOneFileInstalledEvent)
                            {
                                if (EvInstallationOfOneFileFinished != null)
                                {
                                    EvInstallationOfOneFileFinished(Path.GetFileName(_Client2SourcePath), PInstallationProgressInPercent);
                                }
                            }
                            if (PCountOfFilesInDestination == PCountOfAllFiles && _Client2FireAllFilesInstalledEvent)
                            {
                                if (EvInstallationProgressChanged != null)
                                {
                                    EvInstallationProgressChanged(100);
                                }
                            }
                        }
                        _PClient2CurrentlyInFileOperation = false;
                        _Client2FileTransferEvent.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is stored on the channel the argument selects.
                if ((bool)sArguments.Argument)
                {
                    PClient1ErrorMessage = ex.Message;
                }
                else
                {
                    PClient2ErrorMessage = ex.Message;
                }
            }
        }

        // ###########################################################
        public void DownloadProgressChange(object sSender, DownloadProgressChangedEventArgs e)
        {
            string lFuncName = "DownloadProgressChange";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, lFuncName, "");

            try
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "DownloadProgressChange", "Recieved " + e.BytesReceived.ToString() + "(" + e.TotalBytesToReceive.ToString() + ")");
                // Any sender other than _WebClient1 is treated as client 2.
                if (sSender == _WebClient1)
                {
                    // The expected size is filled from the first progress report only while it is
                    // still zero. WebClient reports -1 when the server sends no content length.
                    if (PClient1SizeOfFilesToBeTransfered == 0)
                    {
                        PClient1SizeOfFilesToBeTransfered = e.TotalBytesToReceive;
                    }
                    // BytesReceived counts from the start of the current file, so it is added to
                    // the base from earlier files. The total only ever grows: base 1250 plus 300
                    // received gives 1550.
                    if (PClient1SizeOfFilesAlreadyTransfered < PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile + e.BytesReceived)
                    {
                        PClient1SizeOfFilesAlreadyTransfered = PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile + e.BytesReceived;
                        // Events are throttled to one per
                        // PReportProgressMinimumIntervalInMilliSecs across both clients. A report
                        // from one client can therefore delay the next report from the other.
                        if (new TimeSpan(System.DateTime.Now.Ticks - _TimeStampOfLastSendIPCStatusMessage.Ticks).TotalMilliseconds > PReportProgressMinimumIntervalInMilliSecs)
                        {
                            if (_Client1FireProgressEvents && EvTransferProgressChangedClient1 != null)
                            {
                                // The timestamp advances only when an event is actually raised, so
                                // suppressed updates do not restart the interval.
                                _TimeStampOfLastSendIPCStatusMessage = System.DateTime.Now;
                                EvTransferProgressChangedClient1(Path.GetFileName(_Client1SourcePath), PClient1TransferProgressInPercent, _Client1UserToken);
                            }
                        }
                    }
                }
                else
                {
                    if (PClient2SizeOfFilesToBeTransfered == 0)
                    {
                        PClient2SizeOfFilesToBeTransfered = e.TotalBytesToReceive;
                    }
                    if (PClient2SizeOfFilesAlreadyTransfered < PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile + e.BytesReceived)
                    {
                        PClient2SizeOfFilesAlreadyTransfered = PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile + e.BytesReceived;
                        if (new TimeSpan(System.DateTime.Now.Ticks - _TimeStampOfLastSendIPCStatusMessage.Ticks).TotalMilliseconds > PReportProgressMinimumIntervalInMilliSecs)
                        {
                            if (_Client2FireProgressEvents && EvTransferProgressChangedClient2 != null)
                            {
                                _TimeStampOfLastSendIPCStatusMessage = System.DateTime.Now;
                                EvTransferProgressChangedClient2(Path.GetFileName(_Client2SourcePath), PClient2TransferProgressInPercent, _Client2UserToken);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (sSender == _WebClient1)
                {
                    PClient1ErrorMessage = ex.Message;
                }
                else
                {
                    PClient2ErrorMessage = ex.Message;
                }
            }
        }

        // ###########################################################
        private void DownloadFinished(object sSender, AsyncCompletedEventArgs e)
        {
            string lFuncName = "DownloadFinished";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, lFuncName, "");

            try
            {
                // Only the first error per client is kept. A message already in
                // PClient1/2ErrorMessage is not overwritten.
                if (e != null && e.Error != null && !e.Error.Message.Equals(""))
                {
                    if (sSender == _WebClient1)
                    {
                        if (PClient1ErrorMessage.Trim().Equals(""))
                        {
                            PClient1ErrorMessage = e.Error.Message;
                        }
                    }
                    else
                    {
                        if (PClient2ErrorMessage.Trim().Equals(""))
                        {
                            PClient2ErrorMessage = e.Error.Message;
                        }
                    }
                }
                else
                {
                    // On success the completed size comes from the file's actual length on disk
                    // rather than the last progress report. It then becomes the base for the next
                    // file.
                    if (sSender == _WebClient1)
                    {
                        PClient1CountOfFilesAlreadyTransfered++;
                        PClient1SizeOfFilesAlreadyTransfered = PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile + new FileInfo(_Client1DestionationFilePath).Length;
                        PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile = PClient1SizeOfFilesAlreadyTransfered;
                    }
                    else
                    {
                        PClient2CountOfFilesAlreadyTransfered++;
                        PClient2SizeOfFilesAlreadyTransfered = PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile + new FileInfo(_Client2DestionationFilePath).Length;
                        PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile = PClient2SizeOfFilesAlreadyTransfered;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "DownloadFinished", ex.Message);
                if (sSender == _WebClient1)
                {
                    PClient1ErrorMessage = ex.Message;
                }
                else
                {
                    PClient2ErrorMessage = ex.Message;
                }
            }
            // Runs on every outcome, including errors and exceptions above. The waiting thread is
            // always released and the worker cancelled.
            if (sSender == _WebClient1)
            {
                _Client1FileEvent.Set();
                CancelBackgroundWorker(true, false);
            }
            else
            {
                _Client2FileTransferEvent.Set();
                CancelBackgroundWorker(false, false);
            }
        }

        // ###########################################################
        public void CloseTimerTick(Object stateInfo)
        {
            string lFuncName = "CloseTimerTick";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, lFuncName, "");

            try
            {
                // A subscriber to EvRequestApplicationShutdown takes priority and receives exit
                // code 0. Otherwise the WPF application shuts down through the main window's
                // dispatcher.
                if (EvRequestApplicationShutdown != null)
                {
                    EvRequestApplicationShutdown(0);
                }
                else
                {
                    if (JSWPFGItems.PMainWindow != null)
                    {
                        // Application.Shutdown must run on the UI thread, and this callback runs
                        // on a timer thread, so the call is marshalled at Background priority.
                        // Without a main window nothing happens.
                        JSWPFGItems.PMainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate ()
                        {
                            System.Windows.Application.Current.Shutdown(0);
                        }
                        ));
                    }
                }
            }
            catch
            {
            }
        }

        // ############################################################################################
        public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage = "")
        {
            try
            {
                // The method name is wrapped as "<Class.Method>" before going to the IPC log. A
                // failure while logging is shown as an error message instead of being thrown.
                JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
            }
            catch (Exception ex)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + "._Log>", ex.Message);
            }
        }

        // ############################################################################################
        // Create IPC Message Listener
        public bool CreateIPCListener(string sIPCListenerName)
        {
            string lFuncName = "CreateIPCListener";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, lFuncName, "");
            bool lRetVal = false;

            try
            {
                // An empty name returns false without creating anything.
                if (!sIPCListenerName.Equals(""))
                {
                    PJSIPC = new JSIPC(sIPCListenerName, JSGItems.EVerboseType.AllMessages);
                    if (PJSIPC.PMessageListenerCreated)
                    {
                        // EvIPCNewMessage is a static event. Each successful call adds another
                        // subscription, so calling this twice would hand every message to the
                        // handler twice.
                        JSIPCRemoteMessageObject.EvIPCNewMessage += IPCMessageReceivedHandler;
                        lRetVal = true;
                    }
                    else
                    {
                        // When the listener cannot be created, the reference is dropped and the
                        // user is told with a modal dialog. The close timer then ends the
                        // application, and the method returns false.
                        PJSIPC = null;
                        GenericDialog.ShowModalDialog("Could not create IPC listener for " + JSGItems.Translate("SL0123") + ", terminating now.", GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0d);
                        StartCloseTimer();
                    }
                }
            }
            catch (Exception)
            {
            }
            return lRetVal;
        }

        // ############################################################################################
        // Start the Timer for shut down the application
        public void StartCloseTimer()
        {
            string lFuncName = "StartCloseTimer";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, lFuncName, "");
            try
            {
                TimerCallback lTimerCallback = CloseTimerTick;
                // A one-shot timer fires CloseTimerTick once after 100 ms because the period is
                // Infinite. Keeping it in a field keeps the timer referenced until it fires. Each
                // call replaces the previous timer in the field.
                _CloseTimer = new Timer(lTimerCallback, null, 100, Timeout.Infinite);
            }
            catch
            {
            }
        }

        // ############################################################################################
        // Compare 2 files, 
        public bool IsFileIdentical(FileInfo sFile1FileInfo, UpdateItemInfo sFile2UpdateItemInfo, int sToleranzInSecs)
        {
            string lFuncName = "IsFileIdentical";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, lFuncName, "");
            try
            {
                // A null local file counts as different. A null UpdateItemInfo throws inside the
                // try and also yields false.
                if (sFile1FileInfo == null)
                {
                    return false;
                }
                // Sizes are compared through their string forms, which match exactly when the
                // numbers are equal.
                if (sFile1FileInfo.Length.ToString().Equals(sFile2UpdateItemInfo.Filesize.ToString()))
                {
                    // The tolerance is converted to ticks at 10,000,000 per second and must be
                    // strictly exceeded by the gap. With 2 seconds the limit is 20,000,000 ticks,
                    // so a gap of exactly 2 s counts as different. The expected time is compared
                    // against the file's UTC write time.
                    if (Math.Abs(sFile1FileInfo.LastWriteTimeUtc.Ticks - sFile2UpdateItemInfo.ExpectedFileDatetime.Ticks) < sToleranzInSecs * 10000000)
                    {
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FileIdentical(1)", "File is identical");
                        return true;
                    }
                }
                if (JSGItems.PDebugmode)
                {
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FileIdentical(2)", "File is different, Size : " + sFile2UpdateItemInfo.Filesize + "/" + sFile1FileInfo.Length + ", Timestamp : " + sFile2UpdateItemInfo.ExpectedFileDatetime.ToLongTimeString() + "/" + sFile1FileInfo.LastWriteTimeUtc.ToLongTimeString());
                }
                return false;
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, lFuncName, ex.Message);
                return false;
            }
        }

        // ############################################################################################
        public void SetUpdateCheckItemStatus(EUpdateCheckItems sItemToBeChecked, bool? sStatus, bool sClearAll)
        {
            string lFuncName = "SetUpdateCheckItemStatus";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, lFuncName, "");
            try
            {
                // Clearing resets every position to the cleared pattern at once, and
                // sItemToBeChecked and sStatus are then ignored.
                if (sClearAll)
                {
                    _InternalUpdateStatus = CClearedInternalUpdateStatus;
                }
                else
                {
                    // null maps to a space, true to '1' and false to '0'.
                    string lChar = "";
                    if (sStatus == null)
                    {
                        lChar = " ";
                    }
                    else if ((bool)sStatus)
                    {
                        lChar = "1";
                    }
                    else
                    {
                        lChar = "0";
                    }
                    string lNewStatus = "";
                    // Rebuilds the string to the cleared pattern's length, replacing only the
                    // character at the item's enum value. For example, "10 " with item 2 set to
                    // true becomes "101". An item value past the end changes nothing. If the
                    // current status is shorter than the pattern, Substring throws and the status
                    // is left unchanged.
                    for (int i = 0; i < CClearedInternalUpdateStatus.Length; i++)
                    {
                        if (i == (int)sItemToBeChecked)
                        {
                            lNewStatus += lChar;
                        }
                        else
                        {
                            lNewStatus += _InternalUpdateStatus.Substring(i, 1);
                        }
                    }

                    _InternalUpdateStatus = lNewStatus;
                }
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, lFuncName, ex.Message);
            }
        }
    }
}
