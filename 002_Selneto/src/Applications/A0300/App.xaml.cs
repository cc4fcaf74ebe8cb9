/*
 * Runs the launcher that decides whether the main application may be started and then starts it.
 * OnStartup shows a splash screen, sets up the shared settings objects, and then works through a
 * fixed chain of gates: the executable name, the instance identifier, a running installation
 * manager, an existing main-application mutex, duplicate launcher processes, minimum requirements
 * and licence, and an optional manifest check. Each gate that fails closes the splash and ends the
 * process. If every gate passes, the main executable is started with arguments built from the
 * shared settings, and the launcher shuts itself down. _Log and CheckMinimumRequirementsInstalled
 * serve that chain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Selneto.Framework.Common;
using Selneto.Framework.WPF;
using Selneto.Applications.CompanySpecificItems;

// S-Drive

namespace Selneto.Applications.A0300
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region constant variables

        /// <summary>
        /// Only written to the log when the debug-mode logger is created during startup.
        /// </summary>
        private static readonly String CCurrentVersionStr = "01.00.00.02";
        /// <summary>
        /// Prefix used in the debug-startup message boxes and in the bracketed method tag built by
        /// _Log.
        /// </summary>
        private static String CClassname = "A0300A1600" + "." + "App";

        #endregion //constant variables

        #region Private variables

        // Splash Screen
        private System.Windows.SplashScreen _SplashScreen;

        #endregion  //private variables

        #region Private methods
        /// <summary>
        /// The order of the gates matters. The settings objects must exist before any path or file
        /// name is read from them, and the internet flag must be set before it is passed to the
        /// requirements check and to the launch arguments. The mutex check runs twice because
        /// requirement installation and verification dialogs can take long. Numbered debug message
        /// boxes mark each stage when PDebugStartup is set.
        /// </summary>
        private void OnStartup(object sender, StartupEventArgs e)
        {
            try
            {
                // Open a Splash Screen
                _SplashScreen = new SplashScreen("_20_Resources/_10_Images/Logo-GalraLio-large.png");
                // With autoClose off, the splash stays up until Close is called, so every exit
                // path and Application_Exit close it explicitly.
                _SplashScreen.Show(autoClose: false, topMost: true);

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(100)");

                // Use the current culture for the user interface as well
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;

                // Closing the splash or a dialog will not end the application; it ends only
                // through Current.Shutdown or Environment.Exit on each path below.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;

                // Analyze command line arguments
                if (e.Args.Length >= 1)
                {
                    // Only the first argument is read, as the instance identifier; any further
                    // arguments are ignored.
                    JSGItems.PInstanceIdentifier = e.Args[0];
                }  // if (e.Args.Length >= 1)
                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(110)");

                // Creating PrivPItems here publishes the shared instance that
                // ProjectInitialization and Application_Exit use.
                PrivPItems.PPrivPItems = new PrivPItems(new Version(0, 0, 0, 0));

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(120)");

                PrivPItems.PPrivPItems.ProjectInitialization();

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(130)");

                /* The name of the running process instance only has to start with
                   the name of the start program. */
                if (!Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).ToUpperInvariant().StartsWith(Path.GetFileNameWithoutExtension(JSGItems.PJSGItems.PFileNameOfStartApplication).ToUpperInvariant()))
                {
                    // The check is case-insensitive and prefix-only: a running file "FOO_2.EXE"
                    // passes when the start program is "foo.exe", but "BAR.EXE" ends the process
                    // with code -1.
                    Environment.Exit(-1);
                    return;
                }

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(135)");

                // Stored once so that the requirements check and the main-application arguments
                // see the same answer.
                JSGItems.PInternetAvailableAtStartup = JSGItems.IsInternetAvailable();

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(120)");

                // Verify the given instance identifier
                if (!JSGItems.PInstanceIdentifier.Equals(""))
                {
                    // Does it (the instance identifier directory) really exist in the registry?
                    if (!JSConfigManager.RegistryEntryExists(
                        sUseUserRelatedFirst: false,
                        sSubKey: "",
                        sValueKeyName: JSGItems.CKeyInstallationDirectory,
                        sIgnoreRegistryPermissions: true)
                        )
                    {
                        // The splash is topmost, so it is closed before the modal error dialog is
                        // shown.
                        _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300));
                        GenericDialog.ShowModalDialog(
                                "The given instance Identifier is not valid",
                                GenericDialog.ESymbolImage.Error,
                                JSGItems.EMessageButton.OK,
                                null, JSGItems.EDialogResult.OK);
                        Environment.Exit(-1);
                    }
                } // using an instance identifier

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(200)");

                if (JSGItems.PDebugmode)
                {
                    // The logger is created only in debug mode; _Log calls are made on every path
                    // regardless.
                    JSGItems.PJSGItems.CreateLogger(JSGItems.PDebugmode, JSGItems.PAtSelneto, "", JSGItems.PAuthorizationKey);
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "OnStartup", "Version " + CCurrentVersionStr);

                }

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(300)");

                // If an installation manager process is running, the launcher never continues. An
                // unreachable window is treated as an orphan and killed; a reachable one is
                // brought to the front and a translated notice is shown.
                if (JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication, ""))
                {
                    _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300));

                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest, "OnStartup", "An instance of the installation manager is currently being running.");

                    if (!JSGItems.BringOtherProcessWindowToFront(JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication))
                    {
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest, "OnStartup", "About to delete orphan " + JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication + " process");
                        JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication, "");

                        if (JSGItems.PDebugStartup)
                            MessageBox.Show(CClassname + ".OnStartup(310)");
                    }
                    else
                    {
                        GenericDialog.ShowModalDialog(
                                    JSGItems.Translate("SM0225"),
                                    GenericDialog.ESymbolImage.Exclamation,
                                        JSGItems.EMessageButton.OK,
                                        null, JSGItems.EDialogResult.OK);

                        if (JSGItems.PDebugStartup)
                            MessageBox.Show(CClassname + ".OnStartup(320)");
                    }

                    // The close is wrapped in a try block because the splash may already have been
                    // closed on this path.
                    try { _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300)); } catch { } // could have been closed by win32 code

                    JSGItems.Sleep(500);
                    Environment.Exit(-1);
                    JSGItems.Sleep(200); // we need this because Shutdown does not happen immediately.
                    Current.Shutdown();
                    return;
                }  // if an InstallationManager process is running, showActivatedApplication it upfront!

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(400)");

                // Runs before the single-instance checks, so it also happens on launches that end
                // because the main application is already running.
                JSGItems.PJSGItems.CopyUpdatedJSInstallationManager();

                // A mutex named after the main application means that application is already
                // running, so it is activated instead of started again.
                if (ProcessLock.MutexExists(JSGItems.PJSGItems.PInternalNameOfMainApplication))
                {
                    JSGItems.BringOtherProcessWindowToFront(JSGItems.PJSGItems.PFileNameOfMainApplication);
                    _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300));
                    JSGItems.Sleep(500);
                    Environment.Exit(-1);
                    JSGItems.Sleep(200); // we need this because Shutdown does not happen immediately.
                    Current.Shutdown();
                    return;
                } // if mutex exists

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(500)");

                // A process with this launcher's name whose window cannot be activated is treated
                // as orphaned. The main application, installation manager and start program are
                // killed by name, and startup continues after a 2000 ms wait. A reachable one
                // means a live duplicate, so this launcher exits.
                if (JSGItems.IsOtherProcessWithSameNameRunning(""))
                {
                    if (!JSGItems.BringOtherProcessWindowToFront(JSGItems.PJSGItems.PFileNameOfStartApplication))
                    {
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Highest, "OnStartup", "About to delete orphan " + JSGItems.PJSGItems.PFileNameOfMainApplication + " process");
                        JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfMainApplication, "");
                        JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication, "");
                        JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfStartApplication, "");

                        if (JSGItems.PDebugStartup)
                            MessageBox.Show(CClassname + ".OnStartup(610)");

                        System.Threading.Thread.Sleep(2000);
                    }
                    else //same instance
                    {
                        _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300));
                        JSGItems.Sleep(500);
                        Environment.Exit(-1);
                        JSGItems.Sleep(200); // we need this because Shutdown does not happen immediately.
                        Current.Shutdown();
                        return;
                    }
                } // other processes with supposal identical name!!!

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(700)");

                // Calling Value is valid because the flag was assigned earlier in this method. A
                // licence failure inside the check ends the process there, before this branch.
                if (!CheckMinimumRequirementsInstalled(JSGItems.PInternetAvailableAtStartup.Value))
                {
                    if (JSGItems.PDebugStartup)
                        MessageBox.Show(CClassname + ".OnStartup(710)");
                    _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300));
                    JSGItems.Sleep(500);
                    Environment.Exit(-1);
                    JSGItems.Sleep(200); // we need this because Shutdown does not happen immediately.
                    Current.Shutdown();
                    return;
                }
                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(800)");
                // Basic installation verification against the manifest
                #region checks for basic installation verification
                if (JSGItems.PJSGItems.PJSInstallationVerification)
                {
                    if (JSGItems.PDebugStartup)
                        MessageBox.Show(CClassname + ".OnStartup(810)");
                    // The installation counts as corrupt if the application directory is missing,
                    // the manifest check fails, or any listed file is not available. Optional
                    // updates are never downloaded during this check.
                    if (!Directory.Exists(JSGItems.PJSGItems.PAppDirPath) || 
                        !JSWPFGItems.PJSWPFGItems.PJSInstallationManager.VerifyAgainstManifest(
                            JSGItems.CombinePath(JSGItems.PJSGItems.PAppConfigDirPath, PrivPItems.CUpdateFileNameOfManifest),
                            JSGItems.PJSGItems.PAppDirPath,
                            JSGItems.PJSGItems.PAppDataDirectory,
                            JSGItems.PJSGItems.PAppUpdatesDirPath,
                            true,
                            JSInstallationManager.EOptionalUpdatesDownloadStatus.DownloadNever)
                    ||
                        JSWPFGItems.PJSWPFGItems.PJSInstallationManager.PCountOfFilesNotAvailable > 0)
                    {
                        if (JSGItems.PDebugStartup)
                            MessageBox.Show(CClassname + ".OnStartup(820)");

                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "OnStartup", "corrupt installation");
                        _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300));

                        // The status is recorded before the dialog so that shared code sees the
                        // corrupted state.
                        JSGItems.PJSGItems.PInstallationStatus = JSGItems.EInstallationStatus.InstallationCorrupted;

                        // Answering No, or any failure to start the repair, still reaches
                        // Environment.Exit(0), so a corrupt installation never launches the main
                        // application.
                        if (GenericDialog.ShowModalDialog(
                             JSGItems.Translate("SM0071").Replace("##directory##",JSGItems.PJSGItems.PAppDirPath),
                             GenericDialog.ESymbolImage.Error, 
                             JSGItems.EMessageButton.YesNo, 
                             null, 
                             JSGItems.EDialogResult.Yes).Equals(JSGItems.EDialogResult.Yes))
                        {
                            if (JSGItems.PDebugStartup)
                                MessageBox.Show(CClassname + ".OnStartup(830)");

                            if (!PrivPItems.IsInternetAvailable())
                            {
                                GenericDialog.ShowModalDialog(
                                    JSGItems.Translate("SM0107"),
                                    GenericDialog.ESymbolImage.DownloadWarning,
                                    JSGItems.EMessageButton.OK,
                                    null, JSGItems.EDialogResult.OK);
                            }
                            else
                            {
                                ProcessStartInfo processStartInfo = new ProcessStartInfo(); // code is based on http://www.dotnetperls.com/process-start
                                processStartInfo.UseShellExecute = true;
                                processStartInfo.WorkingDirectory = JSGItems.PJSGItems.PAppBinDirPath;
                                processStartInfo.FileName = JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication;
                                // The "runas" verb requests elevation and only works together with
                                // UseShellExecute = true.
                                processStartInfo.Verb = "runas";
                                // The arguments are positional. With identifier "X" the string
                                // becomes "TRUE NORMAL PerformInternetBasedRepair 0 DUMMY DUMMY
                                // DUMMY X"; an empty identifier leaves a trailing space.
                                processStartInfo.Arguments =
                                    "TRUE NORMAL " +
                                    JSInstallationManager.EA0400Action.PerformInternetBasedRepair.ToString() +
                                    " 0 DUMMY DUMMY DUMMY " +
                                    JSGItems.PInstanceIdentifier;
                                // The notice is shown before the elevation prompt, and only to
                                // users who are not already using administrator privileges.
                                if (!JSGItems.DoesCurrentUserUseAdministratorPrivileges())
                                    GenericDialog.ShowModalDialog(JSGItems.Translate("SM0231"), GenericDialog.ESymbolImage.Security, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK);
                                try
                                {
                                    // If the user cancels the elevation prompt, Process.Start
                                    // throws a Win32Exception, which the empty catch ignores.
                                    Process.Start(processStartInfo);
                                }
                                catch { }
                            }
                        }
                        Environment.Exit(0);
                        return;
                    }
                }
                #endregion // location for a conditional performing of the basic installation verification
                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".OnStartup(900)");

                // Remove the user data directory of the former Profiler application
                try
                {
                    // The directory is found by replacing one name inside the user data root path.
                    // A missing directory is skipped, and delete failures such as locked files are
                    // ignored.
                    if (Directory.Exists(Path.Combine(JSGItems.PJSGItems.PUserDataRootPath.Replace("S-Drive", "Profiler"))))
                        Directory.Delete(Path.Combine(JSGItems.PJSGItems.PUserDataRootPath.Replace("S-Drive", "Profiler")), true);
                }
                catch { }

                // Repeated because the requirement installation and verification steps can run
                // long; a main application started meanwhile is activated rather than launched
                // twice.
                if (ProcessLock.MutexExists(JSGItems.PJSGItems.PInternalNameOfMainApplication))
                {
                    JSGItems.BringOtherProcessWindowToFront(JSGItems.PJSGItems.PFileNameOfMainApplication);

                    try { _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300)); } catch { } // could have been closed by win32 code

                    // i do not want to panic - but when you try to activate the mutually locked process the OS does not allow you to do this instantly.
                    // for details see http://blogs.msdn.com/b/matt_beaumont/archive/2009/07/26/detailed-explanation-of-allowsetforegroundwindowsaccess-denied-error.aspx
                    JSGItems.Sleep(500);
                    Environment.Exit(-1);
                    JSGItems.Sleep(200); // we need this because Shutdown does not happen immediately.
                    Current.Shutdown();
                    return;
                }

                // Despite its name, this holds the full path of the main executable, and its
                // directory becomes the working directory.
                var appDirPath = Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfMainApplication);
                // Booleans format as True/False. With key "K", debug off, internet available and
                // no identifier, the string is "K False True " (with a trailing space).
                var launchArgs = JSGItems.PAuthorizationKey + " " + JSGItems.PDebugmode + " " + JSGItems.PInternetAvailableAtStartup + " " + JSGItems.PInstanceIdentifier;
                // If the executable is missing, nothing is started and the launcher still shuts
                // down below.
                if (File.Exists(appDirPath))
                {
                    var p = Process.Start(new ProcessStartInfo(appDirPath)
                    { WorkingDirectory = Path.GetDirectoryName(appDirPath), Arguments = launchArgs});
                    if (p != null) _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "OnStartup", "Main application process started.");
                    else _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "OnStartup", "Main application process could not be started.");
                    JSGItems.Sleep(100);
                } // if the main application exists...
                // Required because of OnExplicitShutdown; the launcher's job ends once the main
                // process has been started.
                Current.Shutdown();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here; the user sees no dialog from this handler.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "OnStartup", ex.Message);
            }
        }

        /// <summary>
        /// Closing an already closed splash throws, and the empty catch also covers failures in
        /// PrivPItems.OnClosing.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Make sure that the Splashscreen is closed
                _SplashScreen.Close(TimeSpan.FromMilliseconds(300));
                PrivPItems.PPrivPItems.OnClosing();
            }
            catch { }
        }
        #endregion  // Private methods

        #region Public methods
        /// <summary>
        /// The method name is wrapped with the class prefix, so "OnStartup" is tagged
        /// "&lt;A0300A1600.App.OnStartup&gt;". If LogIPC throws, the error is shown through
        /// ShowErrorMessage instead of being lost.
        /// </summary>
        public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
        {
            try
            {
                JSGItems.LogIPC(
                    sLogMsgType,
                    sLogPriority,
                    "<" + CClassname + "." + sMethodname + ">",
                    sMessage);
            }
            catch (Exception ex)
            {
                JSGItems.ShowErrorMessage(
                    JSGItems.ELogMsgType.Error,
                    JSGItems.ELogPriority.High,
                    "<" + CClassname + "._Log>",
                    ex.Message);
            }
        }

        /// <summary>
        /// First logs the detected runtime and net API versions. If either is below its configured
        /// minimum, it tries to install them from the bundled directories. It returns false only
        /// when the installation fails and a re-check still finds an older version. After that
        /// comes the licence check, whose failure ends the process from inside this method. Any
        /// exception is logged and yields false.
        /// </summary>
        public bool CheckMinimumRequirementsInstalled(bool sIsInternetAvailable)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckMinimumRequirementsInstalled", "");

            if (JSGItems.PDebugStartup)
                MessageBox.Show(CClassname + ".CheckMinimumRequirementsInstalled(10)");

            try
            {
                var tLocalWindRuntimeVersion = JSWIBU.DetermineWibuRuntimeVersion();
                // Versions are compared on their first three components; a result above zero is
                // logged as an installed version, anything else as not installed.
                if (JSGItems.GetVersionNumber(tLocalWindRuntimeVersion.ToString(), 3) > 0)
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "CheckMinimumRequirementsInstalled", "Determined WiBu Runtime version : " + tLocalWindRuntimeVersion);
                else
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "CheckMinimumRequirementsInstalled", "No WiBu Runtime installed.");

                var tLocalWindNetApiVersion = JSWIBU.DetermineWibuNetApiVersion();
                if (JSGItems.GetVersionNumber(tLocalWindNetApiVersion.ToString(), 3) > 0)
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "CheckMinimumRequirementsInstalled", "Determined WiBu Net Api version : " + tLocalWindNetApiVersion);
                else
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "CheckMinimumRequirementsInstalled", "No WiBu Net Api installed.");

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".CheckMinimumRequirementsInstalled(30)");

                try
                {
                    // Created before the comparison because the same instance performs both the
                    // installation and the licence check.
                    var tJSWibu = new JSWIBU();
                    if (JSGItems.GetVersionNumber(JSWIBU.DetermineWibuRuntimeVersion().ToString(), 3) < JSGItems.GetVersionNumber(JSGItems.PJSGItems.PMinCodeMeterRuntimeVersion.ToString(), 3) ||
                        JSGItems.GetVersionNumber(JSWIBU.DetermineWibuNetApiVersion().ToString(), 3) < JSGItems.GetVersionNumber(JSGItems.PJSGItems.PMinCodeMeterNetApiVersion.ToString(), 3))
                    {
                        var codeMeter32Path = "";
                        // Each install source path stays empty when its directory does not exist,
                        // so InstallCodeMeter receives "" rather than a missing path.
                        if (Directory.Exists(JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath)) codeMeter32Path = JSGItems.PJSGItems.PAppThirdPartySoftwareDirPath;

                        var codeMeterPath = JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CSetup3rdPartySoftwareDirName, "WiBuSystems");
                        if (!Directory.Exists(codeMeterPath)) codeMeterPath = "";

                        if (!tJSWibu.InstallCodeMeter(false, codeMeterPath, codeMeter32Path, JSGItems.PJSGItems.PCurrentLanguage,
                            JSGItems.PJSGItems.PMinCodeMeterRuntimeVersion,
                            JSGItems.PJSGItems.PMinCodeMeterNetApiVersion,
                            true))
                        {
                            // A failed installation is tolerated if the versions now meet the
                            // minimums, for example when a suitable version was installed by other
                            // means.
                            if (JSGItems.GetVersionNumber(JSWIBU.DetermineWibuRuntimeVersion().ToString(), 3) < JSGItems.GetVersionNumber(JSGItems.PJSGItems.PMinCodeMeterRuntimeVersion.ToString(), 3) ||
                                JSGItems.GetVersionNumber(JSWIBU.DetermineWibuNetApiVersion().ToString(), 3) < JSGItems.GetVersionNumber(JSGItems.PJSGItems.PMinCodeMeterNetApiVersion.ToString(), 3))
                            {
                                GenericDialog.ShowModalDialog(
                                    JSGItems.Translate("SM0033"),
                                    GenericDialog.ESymbolImage.Error,
                                    JSGItems.EMessageButton.OK,
                                    null, JSGItems.EDialogResult.OK);
                                return false;
                            }
                        }
                    }
                    // The internet flag from startup is passed on, together with the PC licence
                    // constant and three file names: a default licence file and two emergency
                    // alternatives.
                    if (!tJSWibu.CheckOrInstallLicense(
                        sIsInternetAvailable,
                        PrivPItems.CLicPC,
                        PrivPItems.CLicFileNameGeneralDefault,
                        PrivPItems.CLicFileNameGeneralEmergency01,
                        PrivPItems.CLicFileNameGeneralEmergency02))
                    {
                        GenericDialog.ShowModalDialog(JSGItems.Translate("TM0206"),
                            GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK);

                        try { _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 300)); } catch { }
                        JSGItems.Sleep(500);
                        // The process ends here rather than in the caller, so the false return
                        // below is not what stops startup in this case.
                        Environment.Exit(-1);
                        JSGItems.Sleep(200); // we need this because Shutdown does not happen immediately.
                        Current.Shutdown();
                        return false;
                    }
                }
                // A failure inside the licence check counts as no licence: the outer catch logs it
                // and returns false.
                catch { throw; }

                if (JSGItems.PDebugStartup)
                    MessageBox.Show(CClassname + ".CheckMinimumRequirementsInstalled(40)");
                // Reached only when both the version requirements and the licence check are
                // satisfied.
                return true;
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "CheckMinimumRequirementsInstalled", ex.Message);
                return false;
            }
        }
        #endregion  // Public methods
    }
}
