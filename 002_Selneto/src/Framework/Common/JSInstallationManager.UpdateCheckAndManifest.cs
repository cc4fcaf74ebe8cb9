/*
 * Finds out whether a newer release is offered by any of up to four update sources, and reads the
 * update manifest that lists the files of a release. IsUpdateAvailableOnAnyInternetServer calls
 * IsUpdateAvailable once per source, keeps the highest version and its source, and can then call
 * it again on the winning source with the caller's download and start flags.
 * StartIsUpdateAvailable packs its arguments into a 17-slot ArrayList and hands it to a
 * JSWorkerThread whose thread body is IsUpdateAvailableWorker. The worker unpacks the slots by
 * position, runs either the single check or the all-source check, and appends the results to the
 * worker's PReturnValues. ReadManifestFile parses the manifest XML in a fixed node order, checks
 * each field, and fills PUpdateItemInfos and the download and installation message lists, with
 * failure reasons going to PErrorMessage. The update checks read PAvailableInternetUpdateVersion
 * right after each IsUpdateAvailable call to learn the version that call found.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Threading;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// Summary description for JSInstallationManager.
    /// </summary>

    public partial class JSInstallationManager
    {

        public System.Nullable<bool> IsUpdateAvailableOnAnyInternetServer(bool sShowErrors, System.Version sAlreadyInstalledVersion,
            string sControlFilePrefix, bool sDownloadRequiredInstallationManager, bool sStartDownloadedInstallationManager,
                 bool sDownloadUpdateManifest, string sLastIPCCommand, string sIPCMessageResponseReceiver,
                 string sActionArgumentForNewStartedInstManager, bool sWaitAfterLogImportantMessages,
            ref System.Version sInternetVersionServer1, ref System.Version sInternetVersionServer1WithPrefix,
            ref System.Version sInternetVersionServer2, ref System.Version sInternetVersionServer2WithPrefix,
            ref JSGItems.EWhichUpdateSource sWhichUpdateSource, ref string sInternetVersion)
        {
            // Starts as null and is assigned only after all source checks finish, so an exception
            // during the checks returns null; the catch block does not change it.
            System.Nullable<bool> IsUpdateAvailableOnAnyInternetServer = null;

            string _cMethodInfo = "IsUpdateAvailableOnAnyInternetServer";
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal,
                _cMethodInfo);

            try
            {
                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0165"));
                // sInternetVersion holds the running best result: empty means no source has
                // reported an update yet. The final true or false decision tests only this string.
                sInternetVersion = "";
                sInternetVersionServer1 = new System.Version(0, 0, 0, 0);
                sInternetVersionServer1WithPrefix = new System.Version(0, 0, 0, 0);
                sInternetVersionServer2 = new System.Version(0, 0, 0, 0);
                sInternetVersionServer2WithPrefix = new System.Version(0, 0, 0, 0);
                // Stays Unknown when no source reports an update, which is what the caller sees in
                // the false case.
                sWhichUpdateSource = JSGItems.EWhichUpdateSource.Unknown;

                //1. Check primary regular

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                    _cMethodInfo, "Checking primary server for regular updates...");
                // Every pause in this method is gated by sWaitAfterLogImportantMessages, so a
                // caller that passes false runs all checks without delay.
                if (sWaitAfterLogImportantMessages) JSGItems.Sleep(1000, 50, true);

                System.Nullable<bool> _IsUpdateAvailable1 = IsUpdateAvailable(false, sAlreadyInstalledVersion, true, true, "", "", false, false, false, "",
                    "", "", JSGItems.EWhichUpdateSource.Unknown);

                if (_IsUpdateAvailable1.HasValue && _IsUpdateAvailable1.Value)
                {
                    // The found version is read from PAvailableInternetUpdateVersion right after
                    // the call, so no other IsUpdateAvailable call may be placed between the call
                    // and this read.
                    sInternetVersionServer1 = this.PAvailableInternetUpdateVersion;
                    sWhichUpdateSource = JSGItems.EWhichUpdateSource.Server1;
                    // The first hit is taken without comparison, because no earlier source can
                    // have set a best version.
                    sInternetVersion = JSGItems.VersionToString(sInternetVersionServer1, 2);
                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0166").Replace("##versionnumber##", sInternetVersion));
                    if (sWaitAfterLogImportantMessages) JSGItems.Sleep(2000, 50, true);
                }


                //2. Regular control file on server 1 for preview updates

                System.Nullable<bool> _IsUpdateAvailable3 = null;
                // Both preview checks run only with a non-empty prefix. A null prefix makes this
                // Equals call throw, and the method then returns null.
                if (!sControlFilePrefix.Equals(""))
                {
                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0167"));

                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                        _cMethodInfo, "Checking primary server for a preview update...");
                    if (sWaitAfterLogImportantMessages) JSGItems.Sleep(1000, 50, true);

                    // Same server-1 check as above, but sControlFilePrefix is passed, which makes
                    // it a preview check.
                    _IsUpdateAvailable3 = IsUpdateAvailable(false, sAlreadyInstalledVersion, true, true, "", sControlFilePrefix, false, false, false, "", "", "",
                        JSGItems.EWhichUpdateSource.Unknown);

                    if (_IsUpdateAvailable3.HasValue && _IsUpdateAvailable3.Value)
                    {
                        // The per-source output records the found version even when it does not
                        // beat the current best.
                        sInternetVersionServer1WithPrefix = this.PAvailableInternetUpdateVersion;
                        // Only a strictly greater version replaces the best, so on a tie the
                        // earlier source keeps priority. Example: server 1 reports 2.3 and the
                        // preview file 2.4, so the source becomes Server1WithPrefix and
                        // sInternetVersion the string of 2.4. If both report 2.3, Server1 stays.
                        if (sInternetVersionServer1WithPrefix > JSGItems.StringToVersion(sInternetVersion, 2))
                        {
                            sWhichUpdateSource = JSGItems.EWhichUpdateSource.Server1WithPrefix;
                            sInternetVersion = JSGItems.VersionToString(sInternetVersionServer1WithPrefix, 2);
                            JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0168").Replace("##versionnumber##", sInternetVersion));
                            if (sWaitAfterLogImportantMessages) JSGItems.Sleep(2000, 50, true);
                        }
                    }
                }

                //3. Regular control file on server 2
                if (!JSGItems.PJSGItems.PJSUpdateBaseURLServer2.Equals(""))
                {
                    // Server 2 is checked only when a base URL for it is configured. Both server-2
                    // checks, the regular one and the preview one, sit inside this block.
                    JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0169"));
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                        _cMethodInfo, "Checking alternate server for regular updates...");
                    if (sWaitAfterLogImportantMessages) JSGItems.Sleep(1000, 50, true);

                    // Passing false in the server-1 position is what directs this check to server
                    // 2.
                    System.Nullable<bool> _IsUpdateAvailable2 = IsUpdateAvailable(false, sAlreadyInstalledVersion, true, false, "", "", false, false, false, "", "", "",
                        JSGItems.EWhichUpdateSource.Unknown);

                    if (_IsUpdateAvailable2.HasValue && _IsUpdateAvailable2.Value)
                    {
                        sInternetVersionServer2 = this.PAvailableInternetUpdateVersion;
                        // Same strict comparison as for the preview check: a server-2 version
                        // equal to a server-1 version leaves the server-1 source as the winner.
                        if (sInternetVersionServer2 > JSGItems.StringToVersion(sInternetVersion, 2))
                        {
                            sWhichUpdateSource = JSGItems.EWhichUpdateSource.Server2;
                            sInternetVersion = JSGItems.VersionToString(sInternetVersionServer2, 2);
                            JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0170").Replace("##versionnumber##", sInternetVersion));
                            if (sWaitAfterLogImportantMessages) JSGItems.Sleep(2000, 50, true);
                        }
                    }

                    //4. Regular control file on server 2 for preview updates
                    System.Nullable<bool> _IsUpdateAvailable4 = null;
                    // The server-2 preview check needs both a configured server-2 URL and a
                    // non-empty prefix.
                    if (!sControlFilePrefix.Equals(""))
                    {
                        JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0171"));
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal,
                            _cMethodInfo, "Checking alternate server for a preview update....");
                        if (sWaitAfterLogImportantMessages) JSGItems.Sleep(1000, 50, true);


                        // Same server-2 call as the regular check above, but with
                        // sControlFilePrefix, so it checks server 2's preview control file.
                        _IsUpdateAvailable4 = IsUpdateAvailable(false, sAlreadyInstalledVersion, true, false, "", sControlFilePrefix, false, false, false, "", "", "",
                           JSGItems.EWhichUpdateSource.Unknown);

                        if (_IsUpdateAvailable4.HasValue && _IsUpdateAvailable4.Value)
                        {
                            sInternetVersionServer2WithPrefix = this.PAvailableInternetUpdateVersion;
                            // Wins only over a strictly lower best. Example: server 2 reports 3.0
                            // and its preview 3.1, so Server2WithPrefix wins; an equal 3.0 keeps
                            // Server2.
                            if (sInternetVersionServer2WithPrefix > JSGItems.StringToVersion(sInternetVersion, 2))
                            {
                                sWhichUpdateSource = JSGItems.EWhichUpdateSource.Server2WithPrefix;
                                sInternetVersion = JSGItems.VersionToString(sInternetVersionServer2WithPrefix, 2);
                                JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0172").Replace("##versionnumber##", sInternetVersion));
                                if (sWaitAfterLogImportantMessages) JSGItems.Sleep(2000, 50, true);
                            }
                        }
                    }
                }


                // The decision rests on the string alone: any source that reported an update has
                // made it non-empty.
                if (!sInternetVersion.Equals(""))
                {
                    IsUpdateAvailableOnAnyInternetServer = true;
                    // Without this flag the method just answers true. With it, the winner is
                    // queried once more with the caller's download, start, manifest and IPC
                    // arguments. That call's result replaces true, so a failure there can turn the
                    // answer into false or null.
                    if (sDownloadRequiredInstallationManager)
                    {
                        bool _bUseInternet1 = true;
                        string _sControlFilePrefix1 = "";
                        // Maps the winning source back to call arguments. Server2 and
                        // Server2WithPrefix pass false in the server-1 position. The two prefix
                        // sources pass the caller's prefix, and the regular ones an empty prefix.
                        // Example: a win by Server2WithPrefix gives false and sControlFilePrefix.
                        if ((sWhichUpdateSource == JSGItems.EWhichUpdateSource.Server2) || (sWhichUpdateSource == JSGItems.EWhichUpdateSource.Server2WithPrefix)) _bUseInternet1 = false;
                        if ((sWhichUpdateSource == JSGItems.EWhichUpdateSource.Server1WithPrefix) || (sWhichUpdateSource == JSGItems.EWhichUpdateSource.Server2WithPrefix)) _sControlFilePrefix1 = sControlFilePrefix;

                        // Third argument true and the mapped server flag and prefix repeat the
                        // winning check. sWhichUpdateSource is passed on as found, not reset.
                        IsUpdateAvailableOnAnyInternetServer = IsUpdateAvailable(false, sAlreadyInstalledVersion, true, _bUseInternet1, "",
                            _sControlFilePrefix1, sDownloadRequiredInstallationManager, sStartDownloadedInstallationManager, sDownloadUpdateManifest,
                            sLastIPCCommand, sIPCMessageResponseReceiver, sActionArgumentForNewStartedInstManager,
                            sWhichUpdateSource);
                    }
                }
                else
                {
                    // No source reported an update; a source that returned null is treated the
                    // same as one that returned false.
                    IsUpdateAvailableOnAnyInternetServer = false;
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged. The return value keeps whatever it held when the
                // exception occurred: null during the checks, or true if the second call threw.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal,
                    _cMethodInfo, ex.Message);
            }

            return IsUpdateAvailableOnAnyInternetServer;
        }



        /// <summary>
        /// Runs the update check on a JSWorkerThread instead of the calling thread, and returns
        /// that worker, or null if creating it throws. Results arrive later in the worker's
        /// PReturnValues, filled by IsUpdateAvailableWorker. The arguments travel as a positional
        /// ArrayList that the worker reads by index, so the order of the Add calls below and the
        /// worker's indices must be changed together.
        /// </summary>
        public JSWorkerThread StartIsUpdateAvailable(bool sShowErrors, System.Version sAlreadyInstalledVersion, bool sUseInternet, bool sUseServer1,
                 string sLocalSourceDirectoryPath,
                 string sControlFilePrefix, bool sDownloadRequiredInstallationManager, bool sStartDownloadedInstallationManager,
                 bool sDownloadUpdateManifest, string sLastIPCCommand, string sIPCMessageResponseReceiver,
                 string sActionArgumentForNewStartedInstManager, JSGItems.EWhichUpdateSource sWhichUpdateSource, bool sCheckAllServers, bool sWaitAfterLogImportantMessages)
        {
            string _cMethodInfo = "StartIsUpdateAvailable";
            JSWorkerThread StartIsUpdateAvailable = null;

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal,
                    _cMethodInfo);

                // 17 slots: two reserved ones, followed by the 15 arguments in parameter order.
                System.Collections.ArrayList _ArrayList = new System.Collections.ArrayList(17);
                // The worker casts index 0 to the JSWorkerThread that receives the results, so by
                // the time it runs this slot must hold that object. The worker never reads index
                // 1.
                _ArrayList.Add("WorkerThreadPlaceholder");
                _ArrayList.Add("WorkerReturnParametersPlaceholder");
                _ArrayList.Add(sShowErrors);
                _ArrayList.Add(sAlreadyInstalledVersion);
                _ArrayList.Add(sUseInternet);
                _ArrayList.Add(sUseServer1);
                _ArrayList.Add(sLocalSourceDirectoryPath);
                _ArrayList.Add(sControlFilePrefix);
                _ArrayList.Add(sDownloadRequiredInstallationManager);
                _ArrayList.Add(sStartDownloadedInstallationManager);
                _ArrayList.Add(sDownloadUpdateManifest);
                _ArrayList.Add(sLastIPCCommand);
                _ArrayList.Add(sIPCMessageResponseReceiver);
                _ArrayList.Add(sActionArgumentForNewStartedInstManager);
                _ArrayList.Add(sWhichUpdateSource);
                // When sCheckAllServers is true, the worker ignores sUseInternet, sUseServer1 and
                // sLocalSourceDirectoryPath and replaces sWhichUpdateSource with Unknown.
                _ArrayList.Add(sCheckAllServers);
                _ArrayList.Add(sWaitAfterLogImportantMessages);

                // The current time in ticks is appended to the name so that separate starts get
                // different thread names. The list is passed by ref together with
                // IsUpdateAvailableWorker as the thread body.
                StartIsUpdateAvailable = new JSWorkerThread("StartIsUpdateAvailable" + System.DateTime.Now.Ticks.ToString(),
                    new ParameterizedThreadStart(IsUpdateAvailableWorker), ref _ArrayList,
                    -1, false, true, JSGItems.EWindowWaitStateOption.Unknown, JSGItems.EWindowWaitStateOption.Unknown, "", true, false, null);

            }
            catch (Exception ex)
            {
                // On failure only a log entry is written, and the caller gets null instead of a
                // worker.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest,
                    _cMethodInfo, ex.Message);
            }

            return StartIsUpdateAvailable;
        }


        /// <summary>
        /// Thread body for StartIsUpdateAvailable. It reports only by appending to PReturnValues of
        /// the worker in slot 0, never through a return value. In all-servers mode it appends seven
        /// values: result, source, best version string, then the server 1, server 1 preview, server
        /// 2 and server 2 preview versions. Otherwise it appends three: result, the source as
        /// passed in, and PAvailableInternetUpdateVersion.
        /// </summary>
        private void IsUpdateAvailableWorker(object sParameters)
        {
            string _cMethodInfo = "IsUpdateAvailableWorker";

            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal,
                _cMethodInfo);

            // With a null list or fewer than three slots, the method ends without touching any
            // worker's results.
            if (sParameters == null) return;
            if (((System.Collections.ArrayList)sParameters).Count < 3) return;

            JSWorkerThread _JSWorkerThread = (JSWorkerThread)((System.Collections.ArrayList)sParameters)[0];
            // Clearing first means PReturnValues holds only this run's values, even if the same
            // worker object was used before.
            _JSWorkerThread.PReturnValues.Clear();

            // A list shorter than the 17 slots that StartIsUpdateAvailable fills yields a single
            // null result.
            if (((System.Collections.ArrayList)sParameters).Count < 17)
            {
                try
                {
                    _JSWorkerThread.PReturnValues.Add(null);
                }
                catch
                {
                }
                return;
            }


            // Indices 2 to 16 mirror the Add order in StartIsUpdateAvailable one to one.
            bool sShowErrors = (bool)((System.Collections.ArrayList)sParameters)[2];
            System.Version _AlreadyInstalledVersion = (System.Version)((System.Collections.ArrayList)sParameters)[3];
            bool _bUseInternet = (bool)((System.Collections.ArrayList)sParameters)[4];
            bool _bUseServer1 = (bool)((System.Collections.ArrayList)sParameters)[5];
            string _LocalSourceDirectoryPath = (string)((System.Collections.ArrayList)sParameters)[6];
            string _sControlFilePrefix = (string)((System.Collections.ArrayList)sParameters)[7];
            bool _bDownloadRequiredInstallationManager = (bool)((System.Collections.ArrayList)sParameters)[8];
            bool _bStartDownloadedInstallationManager = (bool)((System.Collections.ArrayList)sParameters)[9];
            bool _bDownloadUpdateManifest = (bool)((System.Collections.ArrayList)sParameters)[10];
            string _LastIPCCommand = (string)((System.Collections.ArrayList)sParameters)[11];
            string _IPCMessageResponseReceiver = (string)((System.Collections.ArrayList)sParameters)[12];
            string _sActionArgumentForNewStartedInstManager = (string)((System.Collections.ArrayList)sParameters)[13];
            JSGItems.EWhichUpdateSource _whichUpdateSource = (JSGItems.EWhichUpdateSource)((System.Collections.ArrayList)sParameters)[14];
            bool _CheckAllServers = (bool)((System.Collections.ArrayList)sParameters)[15];
            bool _bWaitAfterLogImportantMessages = (bool)((System.Collections.ArrayList)sParameters)[16];

            try
            {
                if (_CheckAllServers)
                {
                    // These locals receive the ref outputs. Their starting values do not matter,
                    // because the called method resets all of them.
                    System.Version _empty = new System.Version(0, 0, 0, 0);
                    System.Version _empty2 = new System.Version(0, 0, 0, 0);
                    System.Version _empty3 = new System.Version(0, 0, 0, 0);
                    System.Version _empty4 = new System.Version(0, 0, 0, 0);
                    // Reset before the call, so the value the caller passed as source has no
                    // effect in this mode.
                    _whichUpdateSource = JSGItems.EWhichUpdateSource.Unknown;
                    string _empty5 = "";
                    System.Nullable<bool> _IsUpdateAvailable = IsUpdateAvailableOnAnyInternetServer(sShowErrors, _AlreadyInstalledVersion,
                        _sControlFilePrefix, _bDownloadRequiredInstallationManager,
                        _bStartDownloadedInstallationManager, _bDownloadUpdateManifest, _LastIPCCommand, _IPCMessageResponseReceiver,
                        _sActionArgumentForNewStartedInstManager,
                        _bWaitAfterLogImportantMessages, ref _empty, ref _empty2, ref _empty3, ref _empty4, ref _whichUpdateSource, ref _empty5);
                    // The order of these seven Adds is the layout readers of PReturnValues depend
                    // on: result, source, version string, then the four server versions.
                    _JSWorkerThread.PReturnValues.Add(_IsUpdateAvailable);
                    _JSWorkerThread.PReturnValues.Add(_whichUpdateSource);
                    _JSWorkerThread.PReturnValues.Add(_empty5);
                    _JSWorkerThread.PReturnValues.Add(_empty);
                    _JSWorkerThread.PReturnValues.Add(_empty2);
                    _JSWorkerThread.PReturnValues.Add(_empty3);
                    _JSWorkerThread.PReturnValues.Add(_empty4);
                }
                else
                {
                    // Single-source mode forwards every argument unchanged, including the local
                    // source directory and the caller's source.
                    System.Nullable<bool> _IsUpdateAvailable2 = IsUpdateAvailable(sShowErrors, _AlreadyInstalledVersion, _bUseInternet, _bUseServer1, _LocalSourceDirectoryPath,
                        _sControlFilePrefix, _bDownloadRequiredInstallationManager, _bStartDownloadedInstallationManager, _bDownloadUpdateManifest,
                        _LastIPCCommand, _IPCMessageResponseReceiver, _sActionArgumentForNewStartedInstManager,
                        _whichUpdateSource);
                    _JSWorkerThread.PReturnValues.Add(_IsUpdateAvailable2);
                    _JSWorkerThread.PReturnValues.Add(_whichUpdateSource);
                    // The third value is read from the shared property right after the call, like
                    // the per-server versions in the multi-server method.
                    _JSWorkerThread.PReturnValues.Add(this.PAvailableInternetUpdateVersion);
                }
            }
            catch (Exception ex)
            {
                // An exception after some Adds leaves a partial list, and one before them leaves
                // it empty, so PReturnValues can hold fewer values than the layout above.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal,
                    _cMethodInfo, ex.Message);
            }
        }



        //Manifest

        public bool ReadManifestFile(string sCompletePathToManifestFile)
        {
            // Loads the manifest at the given path, or, when the path is empty, the manifest file
            // name inside the app config directory. Returns true only if every header check passes
            // and every entry parses. On failure it returns false with a reason in PErrorMessage
            // or in the log. PUpdateItemInfos keeps the entries parsed before the failure.
            string _cMethodInfo = "ReadManifestFile";

            bool _bResult = false;

            string _sDevRootPath = "";
            System.Version _ManifestVersion = new System.Version(0, 0, 0, 0);
            // Holds the raw text of the last platform, development path or source name node read.
            // The error logs print it to show where parsing stopped.
            string _cNodeInfo = "";

            string _Temp = "";
            string _cManifestPath = sCompletePathToManifestFile;
            // The path must not be null: Equals on null throws here, before any try block.
            if (_cManifestPath.Equals("")) _cManifestPath = Path.Combine(JSGItems.PJSGItems.PAppConfigDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);

            // All four collections are cleared before parsing, so results and messages from an
            // earlier call are lost even when this call fails early.
            this.PUpdateItemInfos.Clear();
            this.PErrorMessage.Clear();
            this.PDownloadMessages.Clear();
            this.PInstallationMessages.Clear();

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal,
                    _cMethodInfo, _cManifestPath);

                //Parse the file & fill the attributes
                XmlDocument _xmlDoc = new XmlDocument();
                XmlNode _xmlNode;
                XmlNodeList _xmlNodeList;

                try
                {
                    // A missing file or malformed XML ends here with false and the load error text
                    // in PErrorMessage.
                    _xmlDoc.Load(_cManifestPath);
                }
                catch (Exception ex)
                {
                    this.PErrorMessage.Add("Error reading Manifest file : " + ex.Message);
                    return _bResult;
                }

                try
                {
                    _xmlNode = _xmlDoc.SelectSingleNode("//" + CManifestVersionNodeName);
                    try
                    {
                        _ManifestVersion = new System.Version(JSGItems.TrimXMLNode(_xmlNode.InnerText));
                    }
                    catch
                    {
                    }
                    // Counts as unset when Major, Minor, Build and MinorRevision are all zero.
                    if ((_ManifestVersion == null) ||
                        (_ManifestVersion.Major.Equals(0) && _ManifestVersion.Minor.Equals(0) && _ManifestVersion.Build.Equals(0) && _ManifestVersion.MinorRevision.Equals((short)0)))
                    {
                        this.PErrorMessage.Add("Wrong format of the manifest file structure version field");
                        return _bResult;
                    }
                }
                catch (Exception)
                {
                    this.PErrorMessage.Add("The manifest file structure version could not be found.");
                    return _bResult;
                }


                try
                {
                    // A missing node throws on InnerText; the empty catch below swallows it, so
                    // the name stays empty and fails as not set.
                    _xmlNode = _xmlDoc.SelectSingleNode("//" + CManifestInternalApplicationNameNodeName);
                    string _InternalApplicationName = "";
                    try
                    {
                        _InternalApplicationName = _xmlNode.InnerText;
                    }
                    catch
                    {
                    }
                    if (_InternalApplicationName == null || _InternalApplicationName == "")
                    {
                        this.PErrorMessage.Add("Internal application name not set");
                        return _bResult;
                    }
                    // The comparison ignores case and strips a .EXE suffix from the configured
                    // name. Example: configured Tool.exe becomes TOOL, so a manifest value of tool
                    // matches. A manifest value of Tool.exe does not, because .EXE is removed only
                    // from the configured side.
                    if (!_InternalApplicationName.ToUpperInvariant().Equals(JSGItems.PJSGItems.PInternalNameOfMainApplication.ToUpperInvariant().Replace(".EXE", "")))
                    {
                        this.PErrorMessage.Add("Internal application name does not match");
                        return _bResult;
                    }
                }
                catch (Exception)
                {
                    this.PErrorMessage.Add("The internal application name could not be found.");
                    return _bResult;
                }


                try
                {
                    _xmlNode = _xmlDoc.SelectSingleNode("//" + CManifestApplicationVersionNodeName);

                    // PAvailableUpdateVersion is assigned before the zero test, so a rejected
                    // value stays in the property after the method returns false.
                    this.PAvailableUpdateVersion = JSGItems.StringToVersion(JSGItems.TrimXMLNode(_xmlNode.InnerText), 2);
                    if (this.PAvailableUpdateVersion.Major.Equals(0) && this.PAvailableUpdateVersion.Minor.Equals(0) && this.PAvailableUpdateVersion.Build.Equals(0) && this.PAvailableUpdateVersion.MinorRevision.Equals((short)0))
                    {
                        this.PErrorMessage.Add("Wrong format of applications version field");
                        return _bResult;
                    }
                }
                catch (Exception)
                {
                    this.PErrorMessage.Add("Wrong format of applications version field");
                    return _bResult;
                }

                try
                {
                    _xmlNode = _xmlDoc.SelectSingleNode("//" + CManifestDevRootPathNodeName);
                    // The root is required because every entry's development path is built from it
                    // below.
                    _sDevRootPath = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                    if (_sDevRootPath.Equals(""))
                    {
                        this.PErrorMessage.Add("Development root path not set");
                        return _bResult;
                    }
                }
                catch (Exception)
                {
                    this.PErrorMessage.Add("Field development root path could not be found");
                    return _bResult;
                }


                // The entries container must occur exactly once; zero and several both give this
                // message.
                if (_xmlDoc.SelectNodes("//" + CManifestEntriesPathNodeName).Count != 1)
                {
                    this.PErrorMessage.Add("No entries found in the manifest file");
                    return _bResult;
                }



                UpdateItemInfo _UpdateItemInfo;

                try
                {
                    // Every entry node anywhere in the document is collected; an empty result
                    // fails.
                    _xmlNodeList = _xmlDoc.SelectNodes("//" + CManifestEntryPathNodeName);

                    if (_xmlNodeList.Count == 0)
                    {
                        this.PErrorMessage.Add("No Update Item Infos found");
                        return _bResult;
                    }

                    // The loop counter is the number of stored entries: each pass either adds
                    // exactly one entry or returns. The pass that starts with n stored entries
                    // reads node n, and the loop ends after the last node.
                    while (this.PUpdateItemInfos.Count < _xmlNodeList.Count)
                    {
                        _UpdateItemInfo = new UpdateItemInfo();


                        // type
                        _xmlNode = _xmlNodeList.Item(this.PUpdateItemInfos.Count);
                        // Children are read strictly by position, from the first child onward.
                        // Each field checks that its node has the expected name, so reordering
                        // fields fails the whole manifest. A missing sibling makes NextSibling
                        // null, and the next access throws into the catch below.
                        _xmlNode = _xmlNode.FirstChild;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        // Node names are lowercased before the comparison, so the name constants
                        // must be lowercase to match. The text is uppercased and must be a string
                        // defined for EUpdateEntryType.
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestTypePathNodeName)) && (StringEnum.IsStringDefined(typeof(UpdateItemInfo.EUpdateEntryType), _Temp.ToUpperInvariant())))
                            _UpdateItemInfo.Type = (UpdateItemInfo.EUpdateEntryType)StringEnum.Parse(typeof(UpdateItemInfo.EUpdateEntryType), _Temp.ToUpperInvariant());
                        else
                        {
                            this.PErrorMessage.Add("Wrong type entry : " + _Temp);
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        if (_ManifestVersion >= new System.Version(1, 0, 0, 1))
                        {
                            if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestPlattformPathNodeName)))
                            {
                                _UpdateItemInfo.Plattform = _Temp;
                                _cNodeInfo = _xmlNode.InnerText;
                                _xmlNode = _xmlNode.NextSibling;
                                _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                            }
                            else
                            {
                                this.PErrorMessage.Add("Plattform entry not in proper place.");
                                return _bResult;
                            }
                        }



                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestDevelopmentPathPathNodeName)))
                        {
                            // Example: root /dev/app/ and entry /bin give dev/app/bin, since the
                            // root loses slashes at both ends and the entry only at its start.
                            _UpdateItemInfo.DevelopmentPath = _sDevRootPath.Trim('/') + "/" + _Temp.TrimStart('/');
                            _cNodeInfo = _xmlNode.InnerText;
                        }
                        else
                        {
                            this.PErrorMessage.Add("DevelopmentPath entry not in proper place.");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        // The source name is stored as trimmed, with no path changes; it also
                        // serves as the default destination name below.
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestSourceNamePathNodeName)))
                        {
                            _UpdateItemInfo.SourceName = _Temp;
                            _cNodeInfo = _xmlNode.InnerText;
                        }
                        else
                        {
                            this.PErrorMessage.Add("SourceName entry not in proper place.");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestSourceDirPathNodeName)))
                        {
                            // Example: . or / mean the root and give an empty SourceDir; /lib/x/
                            // becomes lib\x.
                            if (_Temp.Equals(".") || _Temp.Equals("/"))
                            {
                                _UpdateItemInfo.SourceDir = "";
                            }
                            else
                            {
                                _UpdateItemInfo.SourceDir = _Temp.Trim('/').Replace("/", @"\");
                            }
                        }
                        else
                        {
                            this.PErrorMessage.Add("SourceDir entry not in proper place.");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestDestNamePathNodeName)))
                        {
                            // An empty destination name falls back to the source name read two
                            // nodes earlier.
                            if (_Temp.Equals(""))
                                _UpdateItemInfo.DestinationName = _UpdateItemInfo.SourceName;
                            else
                                _UpdateItemInfo.DestinationName = _Temp;
                        }
                        else
                        {
                            this.PErrorMessage.Add("DestinationName entry not in proper place.");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestDestDirPathNodeName)))
                        {
                            // An empty destination dir leaves the property unchanged. Otherwise
                            // slashes are trimmed from both ends, then backslashes, and inner
                            // slashes become backslashes, so /a/b/ becomes a\b.
                            if (!_Temp.Equals("")) _UpdateItemInfo.DestinationDir = _Temp.Trim('/').Trim('\\').Replace("/", @"\");
                        }
                        else
                        {
                            this.PErrorMessage.Add("DestinationDir entry not in proper place.");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestVersionPathNodeName)) && (!_Temp.Equals("")))
                        {
                            // Only texts of exactly 11 or 19 characters are accepted, and they are
                            // stored as is. An empty text or any other length fails.
                            if ((_Temp.Length == 11) || (_Temp.Length == 19))
                                _UpdateItemInfo.Version = _Temp;
                            else
                            {
                                this.PErrorMessage.Add("Version entry not in proper place.");
                                return _bResult;
                            }
                        }
                        else
                        {
                            this.PErrorMessage.Add("Version entry not in proper place.");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        // The language text must be non-empty and is stored unparsed.
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestLanguagePathNodeName)) && (!_Temp.Equals("")))
                        {
                            _UpdateItemInfo.LanguageStr = _Temp;
                        }
                        else
                        {
                            this.PErrorMessage.Add("Language entry not in proper place.");
                            return _bResult;
                        }


                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestSizePathNodeName)))
                        {
                            try
                            {
                                // Text that Convert.ToInt64 cannot parse, including an empty one,
                                // counts as size 0.
                                _UpdateItemInfo.Filesize = Convert.ToInt64(_Temp);
                            }
                            catch
                            {
                                _UpdateItemInfo.Filesize = 0;
                            }
                            // Size 0 fails only for the six file types listed; other entry types
                            // may have no size.
                            if ((_UpdateItemInfo.Filesize.Equals(0)) && ((_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFile)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemCompressedFile)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFileOptional)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserCompressedFile)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional))))
                            {
                                this.PErrorMessage.Add("Filesize entry not in proper place.");
                                return _bResult;
                            }
                        }
                        else
                        {
                            this.PErrorMessage.Add("");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText);
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestDatetimePathNodeName)))
                        {
                            if (_Temp.Equals(""))
                            {
                                // An empty timestamp fails only for the six file types, and only
                                // when Action reads CREATE or EXTRACT. In every other case
                                // ExpectedFileDatetime is left unset.
                                if (_UpdateItemInfo.Action.ToUpperInvariant().Equals("CREATE") || _UpdateItemInfo.Action.ToUpperInvariant().Equals("EXTRACT"))
                                {
                                    if ((_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFile)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemCompressedFile)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFileOptional)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserCompressedFile)) || (_UpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional)))
                                    {
                                        this.PErrorMessage.Add("Timestamp entry not in proper place.");
                                        return _bResult;
                                    }
                                }
                            }
                            // A non-empty timestamp is parsed with CTimestampFormat.
                            if (!_Temp.Equals("")) _UpdateItemInfo.ExpectedFileDatetime = JSGItems.StringToDateTime(_Temp, CTimestampFormat);
                        }
                        else
                        {
                            this.PErrorMessage.Add("");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText).ToUpperInvariant();
                        // Action is uppercased before the test. INSTALL is accepted for every
                        // structure version; INSTALL(32) and INSTALL(64) only for versions below
                        // 1.0.0.1.
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestActionPathNodeName)) && ((_Temp.Equals("CREATE")) || (_Temp.Equals("EXTRACT")) || (_Temp.Equals("DELETE")) || (_Temp.Equals("RENAME")) || (_Temp.Equals("MOVE")) || (_Temp.Equals("COPY")) || (_Temp.Equals("DISPLAY")) ||
                            ((_ManifestVersion >= new System.Version(1, 0, 0, 1)) && (_Temp.Equals("INSTALL"))) ||
                            ((_ManifestVersion < new System.Version(1, 0, 0, 1)) && ((_Temp.Equals("INSTALL")) || (_Temp.Equals("INSTALL(32)")) || (_Temp.Equals("INSTALL(64)"))))))
                        {
                            _UpdateItemInfo.Action = _Temp;
                        }
                        else
                        {
                            this.PErrorMessage.Add("Action entry not in proper place.");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        _Temp = JSGItems.TrimXMLNode(_xmlNode.InnerText).ToUpperInvariant();
                        // Accepted values after uppercasing: KEEP, REPLACE, BACKUP, DELETE and
                        // IGNORE.
                        if (((_xmlNode.Name.ToLowerInvariant().Equals(CManifestExistingPathNodeName)) && ((_Temp.Equals("KEEP")) || (_Temp.Equals("REPLACE")) || (_Temp.Equals("BACKUP")) || (_Temp.Equals("DELETE")))) || (_Temp.Equals("IGNORE")))
                        {
                            _UpdateItemInfo.Existing = _Temp;
                        }
                        else
                        {
                            this.PErrorMessage.Add("Existing entry not in proper place.");
                            return _bResult;
                        }

                        _xmlNode = _xmlNode.NextSibling;
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestMessagePathNodeName)))
                        {
                            // An empty message node is accepted and adds nothing to either message
                            // list.
                            if (_xmlNode.InnerText.Length > 0)
                            {
                                // Picks the part of the message text for the current language
                                // abbreviation, with en passed as the default, using
                                // CLanguageSeparatorString to split the parts. If that yields
                                // nothing, the part marked all is used.
                                _UpdateItemInfo.Message = JSGItems.GiveLanguageEntry(_xmlNode.InnerText, JSGItems.LanguageToStrAbbreviation(JSGItems.PJSGItems.PCurrentLanguage, "en", true), CLanguageSeparatorString, true);
                                if (_UpdateItemInfo.Message.Length == 0) _UpdateItemInfo.Message = JSGItems.GiveLanguageEntry(_xmlNode.InnerText, "all", CLanguageSeparatorString, true);

                                // Reads ahead to the valid-until node so the message filter below
                                // can use it. The node is read again in the normal order after
                                // this block.
                                if ((_xmlNode.NextSibling != null) && (_xmlNode.NextSibling.Name.ToLowerInvariant().Equals(CManifestValidUntilPathNodeName)) && (_xmlNode.NextSibling.InnerText.Length > 0))
                                    _UpdateItemInfo.ValidUntilVersion = JSGItems.TrimXMLNode(_xmlNode.NextSibling.InnerText).ToUpperInvariant();

                                //No Valid Until version specified or current version smaller equals than valid until version
                                if (((_UpdateItemInfo.Message.Length > 0) && (_UpdateItemInfo.ValidUntilVersion.Trim().Equals(""))) || ((JSGItems.GetVersionNumber(JSGItems.VersionToString(this.PCurrentlyInstalledVersion, 2), 2) > 0) && (JSGItems.GetVersionNumber(JSGItems.VersionToString(this.PCurrentlyInstalledVersion, 2), 2) <= JSGItems.GetVersionNumber(_UpdateItemInfo.ValidUntilVersion.Trim(), 2))))
                                {
                                    // A message is collected when it has text and no valid-until
                                    // version is set. It is also collected when the installed
                                    // version's number is positive and not above the valid-until
                                    // number. Only DownloadInformation and InstallationInformation
                                    // entries add to the two lists; other types carrying a message
                                    // add nothing.
                                    if (_UpdateItemInfo.Type == UpdateItemInfo.EUpdateEntryType.DownloadInformation)
                                        this._PDownloadMessages.Add(_UpdateItemInfo.Message);
                                    else if (_UpdateItemInfo.Type == UpdateItemInfo.EUpdateEntryType.InstallationInformation)
                                        this._PInstallationMessages.Add(_UpdateItemInfo.Message);
                                }
                            }
                        }
                        else
                        {
                            this.PErrorMessage.Add("Message entry not in proper place.");
                            return _bResult;
                        }


                        // Cleared so the value peeked above is replaced by the one read from the
                        // node that must follow. An empty node leaves it empty.
                        _UpdateItemInfo.ValidUntilVersion = "";
                        _xmlNode = _xmlNode.NextSibling;
                        // The valid-until node is required after the message node, even when it is
                        // empty.
                        if ((_xmlNode.Name.ToLowerInvariant().Equals(CManifestValidUntilPathNodeName)))
                        {
                            if (_xmlNode.InnerText.Length > 0)
                            {
                                _UpdateItemInfo.ValidUntilVersion = JSGItems.TrimXMLNode(_xmlNode.InnerText).ToUpperInvariant();
                            }
                        }
                        else
                        {
                            this.PErrorMessage.Add("Valid Until entry not in proper place.");
                            return _bResult;
                        }



                        //Standard Update Entry
                        this.PUpdateItemInfos.Add(_UpdateItemInfo);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions while walking the entries, such as a missing sibling node, are
                    // logged with the last recorded node text and end with false. This path adds
                    // nothing to PErrorMessage.
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest,
                        _cMethodInfo + "(1)", "Error near node '" + _cNodeInfo.ToString() + "', Error : " + ex.Message);
                    return _bResult;
                }


                // Reached only when every entry node produced an UpdateItemInfo.
                _bResult = true;
                return _bResult;
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the nested try blocks and logs it at error level
                // with the last recorded node text.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest,
                    _cMethodInfo + "(2)", "Error near node '" + _cNodeInfo.ToString() + "', Error : " + ex.Message);
                return _bResult;
            }
            finally
            {
                // The finally block runs on every return, so each false result, including the
                // early validation returns, also logs the collected error messages as one string.
                if (_bResult == false) _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest,
                    _cMethodInfo + "(3)", "Error near node '" + _cNodeInfo.ToString() + "', Error : " + JSGItems.StringArrayListToString(this.PErrorMessage));
            }
        }

    }

}
