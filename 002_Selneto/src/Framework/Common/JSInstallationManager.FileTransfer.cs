/*
 * Moves update files either by HTTP download or by local file copy, using one of two client slots
 * that each have their own web client, background worker, wait handle and error message. Each
 * transfer method first stores the slot's source, destination, user token and event flags in that
 * slot's fields. It then resets the slot's wait handle, starts the slot's worker and, if asked,
 * blocks on the handle until the timeout. Success means the handle was signalled in time and the
 * slot's error message is still empty. Around this core sit helpers that read flags from a status
 * string, read the installed version from a manifest, probe which rotating control file exists,
 * and keep a list of IPC subscribers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Xml;
using Selneto.Framework.WPF;

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {

        #region #### PUBLIC METHODS ####

        /// <summary>
        /// Uses the numeric value of the enum item as a character index into _InternalUpdateStatus:
        /// '1' gives true, '0' gives false and any other character gives null.
        /// </summary>
        public bool? GetUpdateCheckItemStatus(EUpdateCheckItems sItemToBeChecked, bool sReturnBoolValue)
        {
            string cMethodName = "GetUpdateCheckItemStatus";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, cMethodName, "");

            bool? ret = null;

            try
            {
                // An index past the end of the status string makes Substring throw
                // ArgumentOutOfRangeException; it is logged below and ret stays null.
                if (_InternalUpdateStatus.Substring(((int)sItemToBeChecked), 1) == "1")
                    ret = true;
                else if (_InternalUpdateStatus.Substring(((int)sItemToBeChecked), 1) == "0")
                    ret = false;
            }
            catch (Exception exc)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, cMethodName, exc.Message);
            }

            // With sReturnBoolValue set, an unknown or unreadable flag collapses to false. For
            // example, status "1021" with an item whose value is 2 reads "2", so the method
            // returns null, or false when sReturnBoolValue is true.
            if (sReturnBoolValue && ret == null)
                return false;
            else
                return ret;
        }

        #endregion #### PUBLIC METHODS ####


        #region #### CLASS INTERNAL METHODS ####

        /// <summary>
        /// Cancels the web client and background worker of one slot (slot 1 when sCancelClient1 is
        /// true, otherwise slot 2). With sWaitUntilCompleted it returns only once that worker
        /// reports IsBusy as false, with no upper time limit.
        /// </summary>
        private void CancelBackgroundWorker(bool sCancelClient1, bool sWaitUntilCompleted)
        {
            string cMethodName = "CancelBackgroundWorker";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, cMethodName, "");

            try
            {
                if (sCancelClient1)
                {
                    // Each cancel sits in its own empty catch, so a failure on the web client does
                    // not stop the worker from being cancelled.
                    try { _WebClient1.CancelAsync(); }
                    catch { }
                    try
                    {
                        _Client1BWDownloadOrCopyFile.CancelAsync();
                    }
                    catch { }
                    // While it waits, the loop keeps pumping UI messages through DoEvents, so work
                    // posted back to the calling thread can still run.
                    while (sWaitUntilCompleted && _Client1BWDownloadOrCopyFile.IsBusy)

                    {
                        JSWPFGItems.DoEvents(false);
                    }
                }
                else
                {
                    try { _WebClient2.CancelAsync(); }
                    catch { }
                    try
                    {
                        _Client2BWDownloadOrCopyFile.CancelAsync();
                    }
                    catch { }
                    while (sWaitUntilCompleted && _Client2BWDownloadOrCopyFile.IsBusy)

                    {
                        JSWPFGItems.DoEvents(false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion #### CLASS INTERNAL METHODS ####






        #region #### IMPLEMENTATION ####

        /// <summary>
        /// Downloads sDownloadURL as given, with no base URL or server selection, into
        /// sCompleteDestinationFilePath on the chosen slot. When sExpectedSizeInBytes is positive,
        /// the result also requires a minimum file size on disk.
        /// </summary>
        public EFileResultStatus TransferFileFrom3rdPartyServer(
            bool sUseClient1,
            string sDownloadURL,
            int sExpectedSizeInBytes,
            string sHttpUsername,
            string sHttpPassword,
            string sCompleteDestinationFilePath,
            bool sWaitUntilDownloaded,
            int sTimeoutInSeconds,
            bool sFireProgressEvents,
            bool sFireOneFileTransferFinishedEvent,
            bool sFireErrorEvent,
            string sUserToken)
        {
            string cMethodName = "TransferFileFrom3rdPartyServer";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, cMethodName, "");

            EFileResultStatus ret = EFileResultStatus.UnkownError;

            try
            {
                // A credential is built only when both username and password are non-empty.
                // Otherwise the web client keeps whatever Credentials it already had.
                System.Net.NetworkCredential xCredential = null;
                if (sHttpUsername != "" && sHttpPassword != "")
                    xCredential = new System.Net.NetworkCredential(sHttpUsername, sHttpPassword);

                // Settings are stored in slot-specific fields rather than passed to the worker;
                // only sUseClient1 is handed over as the worker argument. PClientNErrorMessage is
                // cleared first so that a message from an earlier transfer is not read as a
                // failure of this one.
                if (sUseClient1)
                {
                    _Client1SourcePath = sDownloadURL;
                    _Client1UserToken = sUserToken;
                    _Client1FireProgressEvents = sFireProgressEvents;
                    _Client1FireOneFileTransferFinishedEvent = sFireOneFileTransferFinishedEvent;
                    _Client1FireErrorEvent = sFireErrorEvent;
                    PClient1ErrorMessage = "";
                }
                else
                {
                    _Client2SourcePath = sDownloadURL;
                    _Client2UserToken = sUserToken;
                    _Client2FireProgressEvents = sFireProgressEvents;
                    _Client2FireOneFileTransferFinishedEvent = sFireOneFileTransferFinishedEvent;
                    _Client2FireErrorEvent = sFireErrorEvent;
                    PClient2ErrorMessage = "";
                }

                // (using http) #################
                if (sUseClient1)
                {
                    _Client1UseInternet = true;

                    if (xCredential != null)
                        _WebClient1.Credentials = xCredential;

                    _Client1DestionationFilePath = sCompleteDestinationFilePath;

                    // start transmission (via Internet)
                    _Client1FileEvent.Reset();
                    // Reset comes before RunWorkerAsync so that a signal left over from a previous
                    // transfer is not mistaken for completion. RunWorkerAsync throws
                    // InvalidOperationException if the worker is still busy; that is caught below
                    // and leaves UnkownError.
                    _Client1BWDownloadOrCopyFile.RunWorkerAsync(sUseClient1);
                    if (sWaitUntilDownloaded == true)
                    {
                        // The timeout is converted to milliseconds, so 20 seconds waits up to
                        // 20000 ms. Zero checks the handle once without waiting, and a negative
                        // number of seconds yields a value below -1, which WaitOne rejects with an
                        // exception.
                        if (_Client1FileEvent.WaitOne(sTimeoutInSeconds * 1000) == true)
                        {// successfull downloaded ####################################
                            if (PClient1ErrorMessage == "")
                            {
                                // Zero or a negative expected size skips the size check. Otherwise
                                // the file must be at least that long: for example, expecting 1000
                                // bytes and finding 998 gives FileDownloadError.
                                if (sExpectedSizeInBytes <= 0)
                                    ret = EFileResultStatus.FileDownloaded;
                                else
                                {
                                    System.IO.FileInfo xFileInfo = null;
                                    try
                                    {
                                        xFileInfo = new System.IO.FileInfo(sCompleteDestinationFilePath);
                                        // If the destination file does not exist, reading Length
                                        // throws; the empty catch turns that into
                                        // FileDownloadError.
                                        if (xFileInfo.Length >= sExpectedSizeInBytes)
                                            ret = EFileResultStatus.FileDownloaded;
                                        else
                                            ret = EFileResultStatus.FileDownloadError;
                                    }
                                    catch { ret = EFileResultStatus.FileDownloadError; }
                                }
                            }
                            else
                                ret = EFileResultStatus.FileDownloadError;
                        }
                        else
                        {// timeout ##################################################
                            // On timeout, the web client is cancelled first and the worker is then
                            // cancelled and awaited by CancelBackgroundWorker.
                            _WebClient1.CancelAsync();
                            ret = EFileResultStatus.FileDownloadTimeOut;
                        }

                        // Runs after both the success and the timeout branches, so a waiting call
                        // returns only once the slot-1 worker is idle and the slot can be reused.
                        CancelBackgroundWorker(true, true);
                    }
                    else
                        ret = EFileResultStatus.FileDownloadedStarted;
                }
                else
                {
                    _Client2UseInternet = true;

                    if (xCredential != null)
                        _WebClient2.Credentials = xCredential;

                    _Client2DestionationFilePath = sCompleteDestinationFilePath;

                    // start transmission (via Internet)
                    _Client2FileTransferEvent.Reset();
                    // Slot 2 follows the same sequence but waits on _Client2FileTransferEvent; the
                    // worker receives false as its argument here.
                    _Client2BWDownloadOrCopyFile.RunWorkerAsync(sUseClient1);
                    if (sWaitUntilDownloaded == true)
                    {
                        // Same timeout conversion and success rule as for slot 1; a waiting call
                        // returns only after CancelBackgroundWorker(false, true) has seen the
                        // slot-2 worker idle.
                        if (_Client2FileTransferEvent.WaitOne(sTimeoutInSeconds * 1000) == true)
                        {// successfull downloaded ####################################
                            if (PClient2ErrorMessage == "")
                            {
                                if (sExpectedSizeInBytes <= 0)
                                    ret = EFileResultStatus.FileDownloaded;
                                else
                                {
                                    System.IO.FileInfo xFileInfo = null;
                                    try
                                    {
                                        xFileInfo = new System.IO.FileInfo(sCompleteDestinationFilePath);
                                        if (xFileInfo.Length >= sExpectedSizeInBytes)
                                            ret = EFileResultStatus.FileDownloaded;
                                        else
                                            ret = EFileResultStatus.FileDownloadError;
                                    }
                                    catch { ret = EFileResultStatus.FileDownloadError; }
                                }
                            }
                            else
                                ret = EFileResultStatus.FileDownloadError;
                        }
                        else
                        {// timeout ##################################################
                            _WebClient2.CancelAsync();
                            ret = EFileResultStatus.FileDownloadTimeOut;
                        }

                        CancelBackgroundWorker(false, true);
                    }
                    else
                        ret = EFileResultStatus.FileDownloadedStarted;
                }
            }
            catch (Exception exc)
            {
                // Any exception leaves ret at UnkownError and copies the message into the slot's
                // error property, where callers can read it.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, cMethodName, exc.Message);
                if (sUseClient1)
                    PClient1ErrorMessage = exc.Message;
                else
                    PClient2ErrorMessage = exc.Message;
            }
            return ret;
        }


        /// <summary>
        /// Copies a local file (sUseInternet false) or downloads it by HTTP (sUseInternet true) on
        /// the chosen slot. It builds the source URL from a server base URL, an optional relative
        /// path and the file name.
        /// </summary>
        public EFileResultStatus TransferFile(
            bool sUseInternet,
            bool sUseServer1,
            bool sUseClient1,
            string sLocalSourceDirectoryPath,
            string sSourceFileName,
            string sHttpBaseURL,
            string sHttpRelativeUrlPath,
            string sHttpUsername,
            string sHttpPassword,
            string sCompleteDestinationFilePath,
            bool sWaitUntilDownloaded,
            int sTimeoutInSeconds,
            bool sFireProgressEvents,
            bool sFireOneFileTransferFinishedEvent,
            bool sFireErrorEvent,
            string sUserToken)
        {
            string cMethodName = "TransferFile";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, cMethodName, "");

            EFileResultStatus ret = EFileResultStatus.UnkownError;

            try
            {
                System.Net.NetworkCredential _NetworkCred = null;

                // Base URL choice: server 1 or server 2 from the global settings, then replaced by
                // sHttpBaseURL when that is non-empty. A null sHttpBaseURL throws here, which is
                // caught and returns UnkownError.
                string _RemoteBaseUrlFolder = JSGItems.PJSGItems.PJSUpdateBaseURLServer1;
                if (sUseServer1 == false)
                    _RemoteBaseUrlFolder = JSGItems.PJSGItems.PJSUpdateBaseURLServer2;

                if (sHttpBaseURL.Equals("") == false)
                    _RemoteBaseUrlFolder = sHttpBaseURL;

                // Starts from the selected server's configured credentials, and only when both of
                // its username and password are non-empty.
                if (sUseServer1 == true && JSGItems.PJSGItems.PJSUpdateHTTPUsernameServer1 != "" && JSGItems.PJSGItems.PJSUpdateHTTPPasswordServer1 != "")
                    _NetworkCred = new System.Net.NetworkCredential(JSGItems.PJSGItems.PJSUpdateHTTPUsernameServer1, JSGItems.PJSGItems.PJSUpdateHTTPPasswordServer1);

                if (sUseServer1 == false && JSGItems.PJSGItems.PJSUpdateHTTPUsernameServer2 != "" && JSGItems.PJSGItems.PJSUpdateHTTPPasswordServer2 != "")
                    _NetworkCred = new System.Net.NetworkCredential(JSGItems.PJSGItems.PJSUpdateHTTPUsernameServer2, JSGItems.PJSGItems.PJSUpdateHTTPPasswordServer2);


                if (sUseClient1)
                {
                    // The local path is set here and again in the copy branch below; the internet
                    // branch overwrites it with the URL.
                    _Client1SourcePath = System.IO.Path.Combine(sLocalSourceDirectoryPath, sSourceFileName);
                    _Client1UserToken = sUserToken;
                    _Client1FireProgressEvents = sFireProgressEvents;
                    _Client1FireOneFileTransferFinishedEvent = sFireOneFileTransferFinishedEvent;
                    _Client1FireErrorEvent = sFireErrorEvent;
                    PClient1ErrorMessage = "";
                }
                else
                {
                    _Client2SourcePath = System.IO.Path.Combine(sLocalSourceDirectoryPath, sSourceFileName);
                    _Client2UserToken = sUserToken;
                    _Client2FireProgressEvents = sFireProgressEvents;
                    _Client2FireOneFileTransferFinishedEvent = sFireOneFileTransferFinishedEvent;
                    _Client2FireErrorEvent = sFireErrorEvent;
                    PClient2ErrorMessage = "";
                }

                // (using http) #################
                if (sUseClient1)
                {
                    // The slot records whether this transfer is a download or a copy.
                    _Client1UseInternet = sUseInternet;
                    if (sUseInternet == true)
                    {
                        // An empty base URL ends a download at once with FileDownloadError, before
                        // any worker starts. The slot fields set above stay as they are.
                        if (sUseInternet == true && _RemoteBaseUrlFolder.Equals(""))
                        {
                            ret = EFileResultStatus.FileDownloadError;
                            return ret;
                        }
                        // Explicit username and password, when both are non-empty, take precedence
                        // over the server's configured credentials.
                        if (sHttpUsername != "" && sHttpPassword != "")
                            _NetworkCred = new System.Net.NetworkCredential(sHttpUsername, sHttpPassword);
                        // If no credential was built, the web client's existing Credentials are
                        // left unchanged.
                        if (_NetworkCred != null)
                            _WebClient1.Credentials = _NetworkCred;

                        if (sHttpRelativeUrlPath.Trim('/') != "")
                            _Client1SourcePath = _RemoteBaseUrlFolder.TrimEnd('/') + "/" + sHttpRelativeUrlPath.Trim('/') + "/" + sSourceFileName;
                        else
                            _Client1SourcePath = _RemoteBaseUrlFolder.TrimEnd('/') + "/" + sSourceFileName;
                    }
                    else
                        _Client1SourcePath = System.IO.Path.Combine(sLocalSourceDirectoryPath, sSourceFileName);

                    _Client1DestionationFilePath = sCompleteDestinationFilePath;

                    // start transmission (via Internet)
                    _Client1FileEvent.Reset();
                    // Same ordering as in the download-only method: the handle is reset before the
                    // worker starts, and a busy worker makes RunWorkerAsync throw, which the catch
                    // turns into UnkownError.
                    _Client1BWDownloadOrCopyFile.RunWorkerAsync(sUseClient1);
                    if (sWaitUntilDownloaded == true)
                    {
                        // Handle signalled within sTimeoutInSeconds * 1000 ms counts as finished;
                        // the slot's error message then decides between success and error.
                        if (_Client1FileEvent.WaitOne(sTimeoutInSeconds * 1000) == true)
                        {// successfull downloaded ####################################
                            if (PClient1ErrorMessage == "")
                            {
                                // The status values follow the mode: Downloaded, DownloadError or
                                // DownloadTimeOut for HTTP, and Copied, CopyError or CopyTimeOut
                                // for a local copy. Without waiting, the method returns a Started
                                // status at once.
                                if (sUseInternet)
                                    ret = EFileResultStatus.FileDownloaded;
                                else
                                    ret = EFileResultStatus.FileCopied;
                            }
                            else
                                if (sUseInternet)
                                    ret = EFileResultStatus.FileDownloadError;
                                else
                                    ret = EFileResultStatus.FileCopyError;
                        }
                        else
                        {// timeout ##################################################
                            // The web client is cancelled even for a local copy; the worker itself
                            // is then cancelled and awaited on the next call.
                            _WebClient1.CancelAsync();
                            if (sUseInternet)
                                ret = EFileResultStatus.FileDownloadTimeOut;
                            else
                                ret = EFileResultStatus.FileCopyTimeOut;
                        }

                        CancelBackgroundWorker(true, true);
                    }
                    else
                        if (sUseInternet)
                        ret = EFileResultStatus.FileDownloadedStarted;
                    else
                        ret = EFileResultStatus.FileCopyStarted;
                }
                else
                {
                    _Client2UseInternet = sUseInternet;
                    if (sUseInternet == true)
                    {
                        if (sUseInternet == true && _RemoteBaseUrlFolder.Equals(""))
                        {
                            ret = EFileResultStatus.FileDownloadError;
                            return ret;
                        }
                        if (sHttpUsername != "" && sHttpPassword != "")
                            _NetworkCred = new System.Net.NetworkCredential(sHttpUsername, sHttpPassword);
                        if (_NetworkCred != null)
                            _WebClient2.Credentials = _NetworkCred;

                        if (sHttpRelativeUrlPath.Trim('/') != "")
                            _Client2SourcePath = _RemoteBaseUrlFolder.TrimEnd('/') + "/" + sHttpRelativeUrlPath.Trim('/') + "/" + sSourceFileName;
                        else
                            _Client2SourcePath = _RemoteBaseUrlFolder.TrimEnd('/') + "/" + sSourceFileName;
                    }
                    else
                        _Client2SourcePath = System.IO.Path.Combine(sLocalSourceDirectoryPath, sSourceFileName);

                    _Client2DestionationFilePath = sCompleteDestinationFilePath;

                    // start transmission (via Internet)
                    _Client2FileTransferEvent.Reset();
                    // Slot 2 mirrors slot 1 with _Client2FileTransferEvent and
                    // CancelBackgroundWorker(false, true).
                    _Client2BWDownloadOrCopyFile.RunWorkerAsync(sUseClient1);
                    if (sWaitUntilDownloaded == true)
                    {
                        if (_Client2FileTransferEvent.WaitOne(sTimeoutInSeconds * 1000) == true)
                        {// successfull downloaded ####################################
                            if (PClient2ErrorMessage == "")
                            {
                                if (sUseInternet)
                                    ret = EFileResultStatus.FileDownloaded;
                                else
                                    ret = EFileResultStatus.FileCopied;
                            }
                            else
                                if (sUseInternet)
                                ret = EFileResultStatus.FileDownloadError;
                            else
                                ret = EFileResultStatus.FileCopyError;
                        }
                        else
                        {// timeout ##################################################
                            _WebClient2.CancelAsync();
                            if (sUseInternet)
                                ret = EFileResultStatus.FileDownloadTimeOut;
                            else
                                ret = EFileResultStatus.FileCopyTimeOut;
                        }

                        CancelBackgroundWorker(false, true);
                    }
                    else
                        if (sUseInternet)
                        ret = EFileResultStatus.FileDownloadedStarted;
                    else
                        ret = EFileResultStatus.FileCopyStarted;
                }
            }
            catch (Exception exc)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, cMethodName, exc.Message);
                if (sUseClient1)
                    PClient1ErrorMessage = exc.Message;
                else
                    PClient2ErrorMessage = exc.Message;
            }
            return ret;
        }



        public Version DetermineCurrentVersion(string sPathToManifestFile)
        {
            string cMethodName = "DetermineCurrentVersion";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, cMethodName, "");

            // Returned unchanged when the global settings are null, the file is missing, loading
            // fails or the version node is absent.
            Version ret = new Version(0, 0, 0, 0);

            try
            {
                if (JSGItems.PJSGItems != null && System.IO.File.Exists(sPathToManifestFile) == true)
                {
                    System.Xml.XmlDocument xmlDoc = new XmlDocument();
                    // A null XmlResolver stops the loader from resolving external resources such
                    // as DTDs or external entities.
                    xmlDoc.XmlResolver = null;
                    try { xmlDoc.Load(sPathToManifestFile); }
                    catch (Exception) { return ret; }

                    XmlNode xmlIANNode;
                    XmlNode xmlAVNode;
                    try
                    {
                        xmlIANNode = xmlDoc.SelectSingleNode("//" + CManifestInternalApplicationNameNodeName);
                        // The "//" XPath takes the first matching element anywhere in the
                        // document. A missing or different application name is only logged; the
                        // version is still read.
                        if (xmlIANNode == null || xmlIANNode.InnerText.ToUpperInvariant() != JSGItems.PJSGItems.PInternalNameOfMainApplication.ToUpperInvariant())
                        {
                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "DetermineCurrentVersion", "Manifest in the config directory is not valid for this application !");
                        }
                        xmlAVNode = xmlDoc.SelectSingleNode("//" + CManifestApplicationVersionNodeName);
                        ret = JSGItems.StringToVersion(JSGItems.TrimXMLNode(xmlAVNode.InnerText), 2);
                    }
                    catch { }
                }
            }
            catch (Exception exc)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, cMethodName, exc.Message);
            }

            return ret;
        }





        #endregion #### IMPLEMENTATION ####




        #region #### FURTHER UPDATE MANAGEMENT ####


        /// <summary>
        /// Probes which rotating control file is current by fetching its token file: "-A" first,
        /// then "-B". It returns the control file name with that suffix, or "" when neither
        /// arrives.
        /// </summary>
        public string DetermineNameOfCurrentUpdateControlFile(bool sUseServer1, string sLocalSourceDirectoryPath)
        {
            string cMethodName = "DetermineNameOfCurrentUpdateControlFile";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, cMethodName, "");

            string ret = "";

            try
            {
                // Without the user temp directory, there is nowhere to store the token files, so
                // it shows a message box and returns "".
                if (System.IO.Directory.Exists(JSGItems.PUserTempPath) == false)
                {
                    System.Windows.Forms.MessageBox.Show("The users Temp directory does not exist, cannot continue !");
                    return "";
                }

                // clean up ...
                try
                {
                    // Stale A and B token copies are removed before probing; a failed delete is
                    // ignored.
                    if (System.IO.File.Exists(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile.Replace(".upd", "-A.tkn"))))
                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile.Replace(".upd", "-A.tkn")));
                }
                catch { }
                try
                {
                    if (System.IO.File.Exists(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile.Replace(".upd", "-B.tkn"))))
                        System.IO.File.Delete(System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile.Replace(".upd", "-B.tkn")));
                }
                catch { }
                // ready: cleaned up.

                // ex which type of control file available by rotation grp ...
                EFileResultStatus fretStatus = EFileResultStatus.Unknown;
                // Token name: ".upd" in the control file name becomes "-A.tkn", so "setup.upd"
                // becomes "setup-A.tkn". Because sUseInternet is true, the source is the selected
                // server's base URL plus that name; it uses slot 1, waits up to 20 seconds and
                // fires no events.
                fretStatus = TransferFile(true, sUseServer1, true, sLocalSourceDirectoryPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile.Replace(".upd", "-A.tkn"),
                                            "", "", "", "", System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile.Replace(".upd", "-A.tkn")), true, 20, false, false, false, "A");
                // Makes sure the slot-1 worker is idle before it is reused for the B probe.
                CancelBackgroundWorker(true, true);
                // On success, the suffix goes before the extension of the control file name, so
                // "setup.upd" returns "setup-A.upd".
                if (fretStatus == EFileResultStatus.FileDownloaded || fretStatus == EFileResultStatus.FileCopied)
                    ret = System.IO.Path.GetFileNameWithoutExtension(JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile) + "-A" + System.IO.Path.GetExtension(JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile);
                else
                {
                    // The B token is tried only when A failed, with a 10 second wait. If it fails
                    // too, ret stays "".
                    fretStatus = TransferFile(true, sUseServer1, true, sLocalSourceDirectoryPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile.Replace(".upd", "-B.tkn"),
                                                "", "", "", "", System.IO.Path.Combine(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile.Replace(".upd", "-B.tkn")), true, 10, false, false, false, "A");
                    CancelBackgroundWorker(true, true);
                    if (fretStatus == EFileResultStatus.FileDownloaded || fretStatus == EFileResultStatus.FileCopied)
                        ret = System.IO.Path.GetFileNameWithoutExtension(JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile) + "-B" + System.IO.Path.GetExtension(JSGItems.PJSGItems.PJSUpdateFileNameOfControlFile);
                }
            }
            catch (Exception exc)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, cMethodName, exc.Message);
            }

            return ret;
        }



        // ACTION SUBSCRIBUTOR MANAGEMENT #################################################################################

        public bool AddSubsriberOfIPCMessages(string sSubsriberOfIPCMessages)
        {
            // Adds a subscriber name only if it is not already present, so duplicates are never
            // stored. It returns true unless accessing the collection throws.
            string cMethodName = "AddSubsriberOfIPCMessages";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, cMethodName, "");

            bool ret = false;
            try
            {
                if (PSubscribedStatusMessagesViaIPC.Contains(sSubsriberOfIPCMessages) == false)
                    PSubscribedStatusMessagesViaIPC.Add(sSubsriberOfIPCMessages);
                ret = true;
            }
            catch (Exception exc)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, cMethodName, exc.Message);
            }
            return ret;
        }

        /// <summary>
        /// Removes a subscriber only if present, so an unknown name is a no-op that still returns
        /// true; false only follows an exception.
        /// </summary>
        public bool RemoveSubsriberOfIPCMessages(string sRemovedSubsriberOfIPCMessages)
        {
            string cMethodName = "RemoveSubsriberOfIPCMessages";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, cMethodName, "");

            bool ret = false;
            try
            {
                if (PSubscribedStatusMessagesViaIPC.Contains(sRemovedSubsriberOfIPCMessages) == true)
                    PSubscribedStatusMessagesViaIPC.Remove(sRemovedSubsriberOfIPCMessages);
                ret = true;
            }
            catch (Exception exc)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, cMethodName, exc.Message);
            }
            return ret;
        }


        /// <summary>
        /// Passes its arguments straight to IsUpdateAvailable with three fixed flags (true, true,
        /// false), the CheckForAnInternetUpdate request name and an Unknown update source, and
        /// returns that result unchanged.
        /// </summary>
        public bool? DownloadAndStartMostRecentInstallationManager(
            bool sShowErrors,
            Version sAlreadyInstalledVersion,
            bool sUseInternet,
            bool sUseServer1,
            string sLocalSourceDirectoryPath,
            string sControlFilePrefix,
            string sIPCMessageResponseReceiver, string sActionArgumentForNewStartedInstManager)
        {
            string cMethodName = "DownloadAndStartMostRecentInstallationManager";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, cMethodName, "");

            return IsUpdateAvailable(sShowErrors,
                sAlreadyInstalledVersion,
                sUseInternet,
                sUseServer1,
                sLocalSourceDirectoryPath,
                sControlFilePrefix,
                true,
                true,
                false,
                EA0400IPCRequestMessage.CheckForAnInternetUpdate.ToString(),
                sIPCMessageResponseReceiver,
                sActionArgumentForNewStartedInstManager,
                JSGItems.EWhichUpdateSource.Unknown);
        }



        #endregion #### FURTHER UPDATE MANAGEMENT ####

    }



}
