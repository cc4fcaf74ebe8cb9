/*
 * Startup, self-relocation, one-time product migration and shutdown for an installer application.
 * OnStartup stores the command-line arguments, shows a splash screen for argument-less launches
 * and arms a one-shot timer. StartupTimer_Tick does all the real work in order: it picks localized
 * fallback messages, copies the manager executable to the user's temp folder and relaunches it
 * elevated from there, runs a folder, registry and shortcut migration when a marker folder exists,
 * then parses the arguments, builds the main window, checks elevation and single-instance rules,
 * opens the IPC listener and starts the requested action. Every early exit goes through
 * StartCloseTimer, whose tick calls RequestApplicationShutdown, while AppExHandler logs unhandled
 * dispatcher exceptions and also shuts down outside debug mode. The instance fields and the static
 * JSGItems flags are the state these steps share.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Selneto.Framework.Common;
using Selneto.Framework.WPF;

namespace Selneto.Applications.A0400
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region - constant and readonly class variable declarations

        /// <summary>
        /// Class prefix used in every log and error text, so a method name appears as
        /// "&lt;A0400.App.StartupTimer_Tick&gt;".
        /// </summary>
        public static string CClassname = "A0400.App";

        /// <summary>
        /// Used to find this program's own file: its folder is compared with the updates directory,
        /// its path is relaunched elevated, and its file name is checked against the installation
        /// manager's name.
        /// </summary>
        public static readonly System.Reflection.Assembly CExecutingAssembly = System.Reflection.Assembly.GetExecutingAssembly();

        #endregion


        #region - private class variable declarations

        /// <summary>
        /// Raw command-line arguments, kept from OnStartup for StartupTimer_Tick. Null or empty
        /// marks an interactive launch: splash screen shown, stray manager copies killed by name
        /// and a stricter single-instance check. The index layout is described where the arguments
        /// are parsed.
        /// </summary>
        private string[] _StartupArgs;
        /// <summary>
        /// Only created for argument-less launches; closed with a zero-length fade just before a
        /// main window is shown, in either the migration path or the normal path.
        /// </summary>
        private System.Windows.SplashScreen _SplashScreen;
        private MainWindow _MainWindow;
        /// <summary>
        /// One-shot timer that moves the startup work out of the Startup event, so it runs once the
        /// dispatcher loop is running and the splash screen is visible.
        /// </summary>
        private DispatcherTimer _StartupTimer;
        /// <summary>
        /// Holds the most recent timer armed by StartCloseTimer; CloseTimer_Tick stops the one held
        /// here.
        /// </summary>
        private DispatcherTimer _CloseTimer;

        #endregion


        #region - private methods


        /// <summary>
        /// Handler for unhandled dispatcher exceptions: it logs the message through IPC and marks
        /// the exception handled, then, unless debug mode is on, queues a shutdown with return code
        /// 0.
        /// </summary>
        private void AppExHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // While the main window is closing, exceptions are neither logged nor marked
                // handled. The return still runs the finally block, so outside debug mode the
                // shutdown request is still made.
                if (JSGItems.PIsMainWindowClosing) return;
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "AppExHandler", e.Exception.Message);
                // Marking the exception handled stops WPF's default termination, so the process
                // ends only through the shutdown requested below, or keeps running in debug mode.
                e.Handled = true;
            }
            catch
            {
                // Fallback when logging itself throws: the message is shown directly instead.
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".AppExHandler>", e.Exception.Message);
            }
            finally
            {
                try
                {
                    // In debug mode the application keeps running after an unhandled exception;
                    // otherwise any such exception ends it.
                    if (!JSGItems.PDebugmode) RequestApplicationShutdown(0);
                }
                catch (Exception ex)
                {
                    if (JSGItems.PDebugmode) MessageBox.Show("Error in <" + CClassname + ".AppExHandler> : " + ex.Message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Tick of the close timer: the final step of every StartCloseTimer call.
        /// </summary>
        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Setting the closing flag first makes AppExHandler ignore exceptions thrown
                // during teardown instead of logging them.
                JSGItems.PIsMainWindowClosing = true;
                // Stopping the timer keeps the tick from repeating while the queued shutdown is
                // still pending.
                if (_CloseTimer != null) _CloseTimer.Stop(); 
                RequestApplicationShutdown(0);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Ends the process with the given return code. Besides the close timer, this method is
        /// also subscribed to the installation manager's shutdown request event during normal
        /// startup.
        /// </summary>
        private void RequestApplicationShutdown(int sReturnCode)
        {
            // The work is queued on the dispatcher rather than run inline, so the current handler
            // returns first. Environment.Exit after Shutdown forces the process to end even if
            // other threads are still running. Any exception here is swallowed.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate { try { System.Windows.Application.Current.Shutdown(sReturnCode); System.Environment.Exit(sReturnCode); } catch {} }));
        }

        /// <summary>
        /// Startup handler; it only records the arguments, shows the splash screen and arms the 20
        /// ms startup timer, and leaves all checks to StartupTimer_Tick.
        /// </summary>
        private void OnStartup(object sender, StartupEventArgs e)
        {
            try
            {
                _StartupArgs = e.Args;
                // Launches with any argument, such as a relaunch from the temp folder or an
                // elevated restart, skip the splash screen.
                if (_StartupArgs == null || _StartupArgs.Length <= 0)
                {
                    _SplashScreen = new System.Windows.SplashScreen("_20_Resources/_10_Images/Logo-GalraLio-large.png");
                    // autoClose is false and topmost is true, so the image stays on top until one
                    // of the explicit Close calls in StartupTimer_Tick.
                    _SplashScreen.Show(false, true);
                }

                // A 20 ms interval on normal priority: the tick fires once the dispatcher is idle
                // enough after startup.
                _StartupTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _StartupTimer.Interval = new TimeSpan(0, 0, 0, 0, 20);
                _StartupTimer.Tick += new EventHandler(StartupTimer_Tick);
                _StartupTimer.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in <" + CClassname + ".OnStartup> : " + ex.Message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// The whole startup sequence. Each failure path shows a message, arms the close timer and
        /// returns, and any exception that escapes ends up in the outer catch.
        /// </summary>
        private void StartupTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopped first so the sequence runs only once, even though the timer would
                // otherwise keep ticking.
                _StartupTimer.Stop();
                // Explicit shutdown mode keeps the temporary migration window from ending the
                // application when it is closed; the normal path switches back to
                // OnLastWindowClose.
                System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
                // The instance identifier (argument 7) is needed this early because the migration
                // folder and registry paths depend on it.
                if (_StartupArgs != null && _StartupArgs.Length >= 8) JSGItems.PInstanceIdentifier = _StartupArgs[7];

                string sCompanyName = "", sShortCompanyName = "", sApplicationShortName = "", sDefaultProductName = "", sRegKey = "";
                Int32 sOtherInstallationManagerProcessID = 0;
                string sSpecializedPMessageReInstallInProgressIMOK = "", sSpecializedPMessageReInstalledIMIsClosingNow = "", sSpecializedPMessageWaitState = "",
                       sSpecializedInstallationManagerWarningTitle = "";

                // Messages are chosen here without the translation system, because they can be
                // needed before the company items are initialized. Both Spanish variants share one
                // text, both Portuguese variants share one, and any unmatched language falls back
                // to English.
                var sSpecializedDefaultTranslationLanguage = JSGItems.DetermineDefaultLanguage(JSGItems.ELanguage.EnglishUK);
                if (sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.German))
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "Der aktuelle Benutzer besitzt keine Administratorrechte, die aber für den Start der Software benötigt werden.\n\nBitte starten Sie die Software erneut mit Administratorrechten.";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "Ihre laufende Installation wird geschlossen, wenn Sie 'OK' klicken, bitte sichern Sie Änderungen bevor Sie 'OK' klicken'!";
                    sSpecializedPMessageWaitState = "Bitte warten...";
                    sSpecializedInstallationManagerWarningTitle = "Warnung";
                }
                else if (sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.Dutch))
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "De huidige gebruiker heeft geen beheerdersrechten die nodig zijn om deze software te gebruiken.\n\nGelieve deze software opnieuw te starten met de juiste rechten.";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "Your running installation will be closed when you click OK, please save changes before clicking OK !";
                    sSpecializedPMessageWaitState = "Even geduld a.u.b....";
                    sSpecializedInstallationManagerWarningTitle = "Waarschuwing";
                }
                else if (sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.Danish))
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "Den aktuelle bruger har ikke administrator rettigheder på computeren, som er nødvendige for at køre denne software.\n\nGenstart denne software med de relevante rettigheder.";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "Installations processen vil blive lukket, når du klikker på OK. Gem ændringer før du klikker på OK !";
                    sSpecializedPMessageWaitState = "Vær venligst tålmodig...";
                    sSpecializedInstallationManagerWarningTitle = "Advarsel";
                }
                else if (sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.SpanishES) || sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.SpanishMX))
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "El usuario actual no tiene privilegios de administrador que son necesarios para ejecutar este programa.\n\nPor favor, reinicie este programa con los privilegios apropiados.";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "Su instalación se cerrará al hacer clic en Aceptar, guarde los cambios antes de hacer clic en Aceptar!";
                    sSpecializedPMessageWaitState = "Por favor espere";
                    sSpecializedInstallationManagerWarningTitle = "Advertencia";
                }
                else if (sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.Hungary))
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "A jelenlegi felhasználó nem rendelkezik adminisztrátori jogokkal, ami alapvető a program futtatásához.\n\nKérem indítsa újra a programot a megfelelő jogokkal.";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "";
                    sSpecializedPMessageWaitState = "Please wait...";
                    sSpecializedInstallationManagerWarningTitle = "Figyelmeztetés";
                }
                else if (sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.Chinese))
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "当前用户不具备运行该软件所必需的管理员权限。\n\n请在获取适当权限后重启本软件。";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "一旦点击确定，您正在运行着的分析器安装将会关闭，请在点击确定前保存所做的更改！";
                    sSpecializedPMessageWaitState = "请耐心等待...";
                    sSpecializedInstallationManagerWarningTitle = "警告";
                }
                else if (sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.PortugueseBR) || sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.PortuguesePT))
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "O utilizador atual não têm direitos de administrador os quais são requeridos para executar este software.\n\nPor favor, reinicie este software com os privilégios requeridos.";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "YA instância em execução irá ser encerrada ao clicar em OK, por favor salve todas as alterações antes de clicar em OK!";
                    sSpecializedPMessageWaitState = "Por favor aguarde...";
                    sSpecializedInstallationManagerWarningTitle = "Aviso";
                }
                else if (sSpecializedDefaultTranslationLanguage.Equals(JSGItems.ELanguage.Italian))
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "L'attuale utente non dispone dei privilegi di amministratore che sono necessari per eseguire il software.\n\nSi prega di riavviare il software con i privilegi appropriati.";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "L'installazione in esecuzione verrà interrotta cliccando su OK, si prega di salvare le modifiche prima di fare clic su OK!";
                    sSpecializedPMessageWaitState = "Si prega di attendere...";
                    sSpecializedInstallationManagerWarningTitle = "Attenzione";
                }
                else
                {
                    sSpecializedPMessageReInstallInProgressIMOK = "The current user does not have administrator privileges which are required to run this software.\n\nPlease restart this software with the appropriate privileges.";
                    sSpecializedPMessageReInstalledIMIsClosingNow = "Your running installation will be closed when you click OK, please save changes before clicking OK !";
                    sSpecializedPMessageWaitState = "Please be patient...";
                    sSpecializedInstallationManagerWarningTitle = "Warning";
                }

                // The manager copies itself into the user's temp folder and runs from there, so
                // without that folder it cannot continue.
                if (!System.IO.Directory.Exists(JSGItems.PUserTempPath))
                {
                    System.Windows.MessageBox.Show("The users Temp directory does not exist, cant continue !");
                    StartCloseTimer(200);
                    return;
                }

                var sFileNameOfInstallationManager = "";
                // Fixed file name of the manager executable that is copied to, and relaunched
                // from, the temp folder.
                sFileNameOfInstallationManager = "A0400A1600C2000.exe";

                // The paths are compared lower-cased and without a trailing backslash, so
                // "C:\Temp\" and "c:\temp" count as the same folder. The first branch runs from
                // the installed location, the else branch runs as the temp copy.
                if (!JSGItems.PStartupDirectory.ToLowerInvariant().TrimEnd('\\').Equals(JSGItems.PUserTempPath.ToLowerInvariant().TrimEnd('\\')))
                {
                    try
                    {
                        // Argument 3 is the process ID of a previous manager; a value that does
                        // not convert leaves the ID at 0, and then no process is killed.
                        if (_StartupArgs != null && _StartupArgs.Length >= 4)
                        {
                            try { sOtherInstallationManagerProcessID = Convert.ToInt32(_StartupArgs[3]); }
                            catch { }
                        }
                        if (sOtherInstallationManagerProcessID != 0) JSGItems.KillProcess(sOtherInstallationManagerProcessID, "", "");
                    }
                    catch { }

                    // On an argument-less launch, every process with the manager's file name is
                    // killed before the single-instance check below.
                    if (_StartupArgs == null || _StartupArgs.Length == 0)
                        JSGItems.KillProcess(0, sFileNameOfInstallationManager);
                    // Another process with this program's name still running stops the launch with
                    // the SM0024 message.
                    if (JSGItems.IsOtherProcessWithSameNameRunning(""))
                    {
                        GenericDialog.ShowModalDialog(JSGItems.Translate("SM0024"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
                        StartCloseTimer(500);
                        return;
                    }
                    try
                    {
                        // Any old copy in the temp folder is deleted before the copy, so the
                        // relaunch always uses the current executable.
                        if (File.Exists(Path.Combine(JSGItems.PUserTempPath, sFileNameOfInstallationManager)))
                            File.Delete(Path.Combine(JSGItems.PUserTempPath, sFileNameOfInstallationManager));
                        File.Copy(Path.Combine(JSGItems.PStartupDirectory, sFileNameOfInstallationManager), Path.Combine(JSGItems.PUserTempPath, sFileNameOfInstallationManager), true);
                        var sFI = new FileInfo(Path.Combine(JSGItems.PUserTempPath, sFileNameOfInstallationManager));
                        JSGItems.SetLastWriteTimeUTC(Path.Combine(JSGItems.PUserTempPath, sFileNameOfInstallationManager), sFI.LastWriteTimeUtc);

                        try
                        {
                            var sProcessStartInfo = new ProcessStartInfo();
                            sProcessStartInfo.UseShellExecute = true;
                            sProcessStartInfo.WorkingDirectory = JSGItems.PUserTempPath;
                            sProcessStartInfo.FileName = Path.Combine(JSGItems.PUserTempPath, sFileNameOfInstallationManager);
                            // "runas" makes the shell ask for elevation. Each argument is appended
                            // after a space, so { "TRUE", "Normal" } becomes " TRUE Normal".
                            sProcessStartInfo.Verb = "runas";
                            if (_StartupArgs != null)
                            {
                                foreach (var sStartupArg in _StartupArgs)
                                    sProcessStartInfo.Arguments = sProcessStartInfo.Arguments + " " + sStartupArg;
                            }
                            try
                            {
                                Process.Start(sProcessStartInfo);
                                // Once the temp copy has started, this instance closes after 2 ms
                                // and leaves the rest of startup to the copy, which takes the else
                                // branch below.
                                StartCloseTimer(2);
                                return;
                            }
                            catch
                            {
                                MessageBox.Show("Cant start the installation manager from the users temp directory !", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                StartCloseTimer(300);
                                return;
                            }
                        }
                        catch
                        {
                            MessageBox.Show("Cant start the installation manager from the users temp directory !", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            StartCloseTimer(300);
                            return;
                        }

                    }
                    catch
                    {
                        // A delete or copy failure stops launches that carry fewer than 4
                        // arguments; launches with 4 or more fall through and continue from the
                        // current folder.
                        if (_StartupArgs == null || _StartupArgs.Length < 4)
                        {
                            MessageBox.Show("Cant delete installation manager from the users temp directory !", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            StartCloseTimer(300);
                            return;
                        }
                    }
                }
                else
                {
                    // Running as the temp copy: a same-named process gets a grace period and a
                    // recheck, then processes with the manager file name are killed, and if one
                    // still remains the launch stops.
                    if (JSGItems.IsOtherProcessWithSameNameRunning(""))
                    {
                        JSGItems.Sleep(500, 10);
                        if (JSGItems.IsOtherProcessWithSameNameRunning(""))
                            JSGItems.KillProcess(0, sFileNameOfInstallationManager);
                        if (JSGItems.IsOtherProcessWithSameNameRunning(""))
                        {
                            MessageBox.Show("There is another Installation Manager running, cant continue !", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            StartCloseTimer(300);
                            return;
                        }
                    }
                }

                // Marker folder for the migration: a folder under the shared application data
                // folder named after the old product, with "-" and the instance identifier
                // appended when one is set.
                String sCheckFolderExistence = JSGItems.CombinePath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "GalraLio", "Profiler");
                if (!JSGItems.PInstanceIdentifier.Trim().Equals(""))
                    sCheckFolderExistence = sCheckFolderExistence + "-" + JSGItems.PInstanceIdentifier.Trim();
                try
                {
                    if (Directory.Exists(sCheckFolderExistence))
                    {
                        // An empty marker folder is removed and the path cleared, so the migration
                        // below is skipped.
                        if (JSGItems.GetDirectorySize(sCheckFolderExistence) < 1)
                        {
                            Directory.Delete(sCheckFolderExistence, true);
                            sCheckFolderExistence = "";
                        }
                        else
                        {
                            // Registry key of the new product under Wow6432Node on 64-bit Windows.
                            // If its recorded data folder already holds data, the migration counts
                            // as done and is skipped. If that data folder exists but is empty, the
                            // new installation and data folders are deleted so the migration can
                            // run again.
                            var sRegistryRoot = "Software\\Wow6432Node\\GalraLio\\S-Drive";
                            if (!JSGItems.Is64BitOS()) sRegistryRoot = "Software\\GalraLio\\S-Drive";
                            if (!JSGItems.PInstanceIdentifier.Equals(""))
                                sRegistryRoot = sRegistryRoot + "-" + JSGItems.PInstanceIdentifier;
                            var sInstallationDirectoryCont = JSConfigManager.ReadStringRegistryKey(false, sRegistryRoot, JSGItems.CKeyInstallationDirectory);
                            var sDataDirectoryCont = JSConfigManager.ReadStringRegistryKey(false, sRegistryRoot, JSGItems.CKeyDataDirectory);
                            if (Directory.Exists(sDataDirectoryCont))
                            {
                                if (JSGItems.GetDirectorySize(sDataDirectoryCont) > 0)
                                {
                                    sCheckFolderExistence = "";
                                }
                                else
                                {
                                    Directory.Delete(sInstallationDirectoryCont, true);
                                    Directory.Delete(sDataDirectoryCont, true);
                                }
                            }
                        }
                    }
                }
                catch { }

                MainWindow sMainWindow;
                string sTargetCompanyRegistryRoot;
                string sSourceCompanyRegistryRoot;
                string sTargetInstallationDirectory;
                string sTargetDataDirectory;
                string sTargetUserDataDirectory;
                string sSourceInstallationDirectory;
                string sSourceDataDirectory;
                string sSourceUserDataDirectory;
                ArrayList sNewContents;
                string[] sTextFileContents;
                string sStartMenuFolderName;
                string sSourceRegistryRoot;
                string sSuffixOfRegistryRoot;
                // The migration runs only while the marker path still names an existing folder; a
                // cleared path never exists.
                if (Directory.Exists(sCheckFolderExistence))
                {
                    // A temporary company setup and main window exist only to show progress during
                    // the migration; they are torn down again before the normal startup.
                    Selneto.Applications.CompanySpecificItems.PrivPItems.RudimentaryInitialization(ref sCompanyName, ref sShortCompanyName, ref sApplicationShortName, ref sDefaultProductName, ref sRegKey);
                    Selneto.Applications.CompanySpecificItems.PrivPItems.PPrivPItems = new Selneto.Applications.CompanySpecificItems.PrivPItems(new Version(0, 0, 0, 0));
                    JSGItems.PJSGItems.PNameOfCompanyLong = sCompanyName;
                    JSGItems.PJSGItems.PNameOfCompanyShort = sShortCompanyName;
                    JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort = sApplicationShortName;
                    JSGItems.PJSGItems.PAppRegistryMainKey = sRegKey;
                    sMainWindow = new MainWindow("Selneto.Applications.A0400.Logo-GalraLio.ico", sCompanyName, sApplicationShortName, sApplicationShortName + " Installer");
                    JSInstallationManager.PMainWindowState = JSGItems.EWindowState.Normal;
                    JSInstallationManager.PMainWindowVisible = true;
                    if (_SplashScreen != null) _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 0));
                    // The window's own startup routine is called directly before Show, the same
                    // order the normal path uses later.
                    sMainWindow.StartupTimer_Tick(sMainWindow, null);
                    sMainWindow.Show();
                    JSGItems.LogImportantStatusMessage(sSpecializedPMessageWaitState);
                    // This modal warning blocks until the user clicks OK; only after that are the
                    // running applications killed.
                    System.Windows.Forms.MessageBox.Show(sSpecializedPMessageReInstalledIMIsClosingNow, sSpecializedInstallationManagerWarningTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    // The old applications are ended by file name so that their folders can be
                    // copied and deleted.
                    JSGItems.KillProcess(0, "Profiler.exe");
                    JSGItems.KillProcess(0, "A1600C2000.exe");
                    // Target root is the Wow6432Node key on 64-bit Windows; the source root is the
                    // key without that node. On 32-bit Windows both roots are the same string.
                    sTargetCompanyRegistryRoot = "Software\\Wow6432Node\\GalraLio\\Profiler";
                    if (!JSGItems.Is64BitOS()) sTargetCompanyRegistryRoot = "Software\\GalraLio\\Profiler";

                    sSourceCompanyRegistryRoot = "Software\\GalraLio\\Profiler";
                    if (!JSGItems.PInstanceIdentifier.Equals(""))
                    {
                        sTargetCompanyRegistryRoot = sTargetCompanyRegistryRoot + "-" + JSGItems.PInstanceIdentifier;
                        sSourceCompanyRegistryRoot = sSourceCompanyRegistryRoot + "-" + JSGItems.PInstanceIdentifier;
                    }

                    // On 64-bit Windows, when the old installation is recorded only in the
                    // non-redirected key, its three values are copied into the Wow6432Node key so
                    // the reads below find them.
                    if (JSGItems.Is64BitOS() && Directory.Exists(JSConfigManager.ReadStringRegistryKey(false, sSourceCompanyRegistryRoot, JSGItems.CKeyInstallationDirectory)) && !Directory.Exists(JSConfigManager.ReadStringRegistryKey(false, sTargetCompanyRegistryRoot, JSGItems.CKeyInstallationDirectory)))
                    {
                        JSConfigManager.SetStringRegistryKey(false, sTargetCompanyRegistryRoot, JSGItems.CKeyInstallationDirectory, JSConfigManager.ReadStringRegistryKey(false, sSourceCompanyRegistryRoot, JSGItems.CKeyInstallationDirectory));
                        JSConfigManager.SetStringRegistryKey(false, sTargetCompanyRegistryRoot, JSGItems.CKeyDataDirectory, JSConfigManager.ReadStringRegistryKey(false, sSourceCompanyRegistryRoot, JSGItems.CKeyDataDirectory));
                        JSConfigManager.SetStringRegistryKey(false, sTargetCompanyRegistryRoot, JSGItems.CKeyJSUpdateControlFilePrefix, JSConfigManager.ReadStringRegistryKey(false, sSourceCompanyRegistryRoot, JSGItems.CKeyJSUpdateControlFilePrefix));
                        JSGItems.PJSGItems.PAppRegistryMainKey = sTargetCompanyRegistryRoot;
                    }
                    // New paths come from replacing every occurrence of the old product name with
                    // the new one, not only in the last folder. If the name does not occur, the
                    // target equals the source, which the checks below reject.
                    sSourceInstallationDirectory = JSConfigManager.ReadStringRegistryKey(false, sTargetCompanyRegistryRoot, JSGItems.CKeyInstallationDirectory);
                    sTargetInstallationDirectory = sSourceInstallationDirectory.Replace("Profiler", "S-Drive");

                    sSourceDataDirectory = JSConfigManager.ReadStringRegistryKey(false, sTargetCompanyRegistryRoot, JSGItems.CKeyDataDirectory);
                    sTargetDataDirectory = sSourceDataDirectory.Replace("Profiler", "S-Drive");

                    // User data lives in the roaming application data folder, with the instance
                    // identifier appended when one is set.
                    sSourceUserDataDirectory = "";
                    if (!JSGItems.PInstanceIdentifier.Equals(""))
                    {
                        sSourceUserDataDirectory = JSGItems.CombinePath(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GalraLio", "Profiler-" + JSGItems.PInstanceIdentifier);
                    }
                    else
                    {
                        sSourceUserDataDirectory = JSGItems.CombinePath(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GalraLio", "Profiler");
                    }

                    sTargetUserDataDirectory = sSourceUserDataDirectory.Replace("Profiler", "S-Drive");

                    // Both old folders must exist before anything is copied; otherwise the run
                    // stops with nothing changed.
                    if (!Directory.Exists(sSourceInstallationDirectory))
                    {
                        System.Windows.Forms.MessageBox.Show("The old profiler installation directory (" + sSourceInstallationDirectory + ")does not exists, please contact out support team !");
                        StartCloseTimer(500);
                        return;
                    }

                    if (!Directory.Exists(sSourceDataDirectory))
                    {
                        System.Windows.Forms.MessageBox.Show("The old profiler data directory (" + sSourceDataDirectory + ") does not exists, please contact our support team !");
                        StartCloseTimer(500);
                        return;
                    }

                    // An installation path without the old name would copy a folder onto itself,
                    // so the run stops here.
                    if (sSourceInstallationDirectory.Equals(sTargetInstallationDirectory))
                    {
                        System.Windows.Forms.MessageBox.Show("The old profiler installation directory has the same name as the intended new S-Drive directory, please contact our support team !");
                        StartCloseTimer(500);
                        return;
                    }

                    try
                    {
                        // The new data folder must not exist yet; copying is never merged into an
                        // existing folder. A data path without the old name also stops here,
                        // because it is the existing source.
                        if (Directory.Exists(sTargetDataDirectory))
                        {
                            System.Windows.Forms.MessageBox.Show("New data directory already exists, please contact our support team !");
                            StartCloseTimer(500);
                            return;
                        }
                        // Creation is checked afterwards by testing that the folder exists, not by
                        // the result of the call.
                        JSFileHelper.CreateDirectory(sTargetDataDirectory);
                        if (!Directory.Exists(sTargetDataDirectory))
                        {
                            System.Windows.Forms.MessageBox.Show("New data directory could not be created, please contact our support team !");
                            StartCloseTimer(500);
                            return;
                        }
                        JSGItems.SetDirectoryWritePermission("", "", JSGItems.EBuiltInWindowsAccount.Everybody, Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "GalraLio"));
                        // The copy source is the data path from the registry, the folder that is
                        // deleted further down. The old folders are only deleted further down,
                        // after all three copies have succeeded.
                        if (!JSGItems.CopyDirectory(sSourceDataDirectory, sTargetDataDirectory))
                        {
                            System.Windows.Forms.MessageBox.Show("Existing data directory could not be copied, please contact our support team !");
                            StartCloseTimer(500);
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        System.Windows.Forms.MessageBox.Show("Unexpected exception when trying to copy the data directory, please contact our support team !");
                        StartCloseTimer(500);
                        return;
                    }

                    // The installation folder follows the same rules as the data folder: it must
                    // be new, it must be created, and it must be copied completely.
                    try
                    {
                        if (Directory.Exists(sTargetInstallationDirectory))
                        {
                            System.Windows.Forms.MessageBox.Show("New S-Drive installation directory already exists, please contact our support team !");
                            StartCloseTimer(500);
                            return;
                        }
                        JSFileHelper.CreateDirectory(sTargetInstallationDirectory);
                        if (!Directory.Exists(sTargetInstallationDirectory))
                        {
                            System.Windows.Forms.MessageBox.Show("New installation directory could not be created, please contact our support team !");
                            StartCloseTimer(500);
                            return;
                        }
                        if (!JSGItems.CopyDirectory(sSourceInstallationDirectory, sTargetInstallationDirectory))
                        {
                            System.Windows.Forms.MessageBox.Show("Existing installation directory could not be copied, please contact our support team !");
                            StartCloseTimer(500);
                            return;
                        }
                        // Driver and firmware subfolders named after the old product are removed
                        // from the new copy; a missing folder is ignored.
                        try { Directory.Delete(Path.Combine(sTargetInstallationDirectory, "Resources\\Devices\\Driver\\Profiler", ""), true); }
                        catch { }
                        try { Directory.Delete(Path.Combine(sTargetInstallationDirectory, "Resources\\Devices\\Firmware\\Profiler", ""), true); }
                        catch { }
                    }
                    catch (Exception)
                    {
                        System.Windows.Forms.MessageBox.Show("Unexpected exception when trying to copy the installation directory, please contact our support team !");
                        StartCloseTimer(500);
                        return;
                    }
                    // The user data folder is created if needed; copying only happens when the old
                    // user data folder exists, so a missing one is not an error.
                    try
                    {
                        if (!Directory.Exists(sTargetUserDataDirectory)) JSFileHelper.CreateDirectory(sTargetUserDataDirectory);
                        if (Directory.Exists(sTargetUserDataDirectory))
                        {
                            JSGItems.SetDirectoryWritePermission("", "", JSGItems.EBuiltInWindowsAccount.Everybody, sTargetUserDataDirectory);
                            // A failed user-data copy stops the run, so the old user-data folder
                            // is not deleted below.
                            if (Directory.Exists(sSourceUserDataDirectory) && !JSGItems.CopyDirectory(sSourceUserDataDirectory, sTargetUserDataDirectory))
                            {
                                System.Windows.Forms.MessageBox.Show("Existing user data directory could not be copied, please contact our support team !");
                                StartCloseTimer(500);
                                return;
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("New user data directory could not be created, please contact our support team !");
                            StartCloseTimer(500);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show("Unexpected exception when trying to copy the user data directory, please contact our support team ! (" + ex.Message + ")");
                        StartCloseTimer(500);
                        return;
                    }

                    // The copied config file is rewritten in the new data folder without the
                    // shortcut and driver entries; any failure here is ignored and the migration
                    // goes on.
                    sNewContents = new ArrayList();
                    sTextFileContents = null;
                    try
                    {
                        sTextFileContents = JSFileHelper.FileReadAllLines(Path.Combine(sTargetDataDirectory, "A1600C2000.config"));
                        if (sTextFileContents != null)
                        {
                            foreach (var sTextFileContent in sTextFileContents)
                            {
                                // A line is dropped when it contains any of the five keys
                                // anywhere, not only as a key name.
                                if (!sTextFileContent.Contains("ManualDesktopShortcut") && !sTextFileContent.Contains("ManualStartmenuAllUsersShortcut") && !sTextFileContent.Contains("Profiler01Driver") && !sTextFileContent.Contains("StartApplicationDesktopShortcut") && !sTextFileContent.Contains("StartApplicationStartmenuAllUsersShortcut"))
                                    sNewContents.Add(sTextFileContent);
                            }
                        }
                        // If reading returned null, the file is still deleted and recreated with
                        // no lines, written as UTF-8.
                        File.Delete(Path.Combine(sTargetDataDirectory, "A1600C2000.config"));
                        JSFileHelper.CreateFile(Path.Combine(sTargetDataDirectory, "A1600C2000.config"), (String[])sNewContents.ToArray(typeof(String)), true, true, Encoding.UTF8);
                    }
                    catch { }
                    try { Directory.Delete(sSourceUserDataDirectory, true); }
                    catch { }
                    try { Directory.Delete(sSourceDataDirectory, true); }
                    catch { }
                    try { Directory.Delete(sSourceInstallationDirectory, true); }
                    catch { }
                    // Shortcuts on the shared desktop are tried with and without ".lnk", and with
                    // a space or a hyphen before the instance identifier. With an empty identifier
                    // those names end in a space or hyphen and simply do not match.
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Profiler.lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Profiler " + JSGItems.PInstanceIdentifier + ".lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Profiler " + JSGItems.PInstanceIdentifier)); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Profiler-" + JSGItems.PInstanceIdentifier + ".lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Profiler-" + JSGItems.PInstanceIdentifier)); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Profiler Help.lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Profiler Help")); }
                    catch { }
                    // The same set of names is then removed from the current user's desktop.
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Profiler.lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Profiler " + JSGItems.PInstanceIdentifier + ".lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Profiler " + JSGItems.PInstanceIdentifier)); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Profiler-" + JSGItems.PInstanceIdentifier + ".lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Profiler-" + JSGItems.PInstanceIdentifier)); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Profiler Help.lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Profiler Help")); }
                    catch { }
                    // This deletes the whole GalraLio folder in the shared Start menu, including
                    // anything else the vendor put there.
                    try { Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "GalraLio"), true); }
                    catch { }
                    // Start-menu entries are removed under both the shared Start menu and the
                    // shared Programs folder, as folders and as single shortcuts.
                    try { Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Profiler"), true); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Profiler.lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Profiler")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "Profiler.lnk")); }
                    catch { }
                    try { File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "Profiler")); }
                    catch { }

                    sStartMenuFolderName = "";
                    sStartMenuFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "GalraLio");
                    try { Directory.Delete(sStartMenuFolderName, true); }
                    catch { }
                    // Each Programs subfolder is deleted on its own, so one failure does not stop
                    // the others.
                    sStartMenuFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "GalraLio - Profiler");
                    try { Directory.Delete(sStartMenuFolderName, true); }
                    catch { }
                    sStartMenuFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "Profiler");
                    try { Directory.Delete(sStartMenuFolderName, true); }
                    catch { }

                    // Registry migration: the old product subkey under the vendor key is renamed
                    // to the new name with the same instance suffix, then the new folder paths are
                    // written into it.
                    sSourceRegistryRoot = "Software\\Wow6432Node\\GalraLio";
                    if (!JSGItems.Is64BitOS()) sSourceRegistryRoot = "Software\\GalraLio";

                    sSuffixOfRegistryRoot = "";
                    if (!JSGItems.PInstanceIdentifier.Equals(""))
                        sSuffixOfRegistryRoot = "-" + JSGItems.PInstanceIdentifier;
                    // Renaming carries over every value of the old key; only the two directory
                    // values are overwritten afterwards.
                    JSConfigManager.RenameRegistrySubKey(false, sSourceRegistryRoot, "Profiler" + sSuffixOfRegistryRoot, "S-Drive" + sSuffixOfRegistryRoot);
                    JSConfigManager.SetStringRegistryKey(false, sSourceRegistryRoot + "\\S-Drive" + sSuffixOfRegistryRoot, JSGItems.CKeyInstallationDirectory, sTargetInstallationDirectory);
                    JSConfigManager.SetStringRegistryKey(false, sSourceRegistryRoot + "\\S-Drive" + sSuffixOfRegistryRoot, JSGItems.CKeyDataDirectory, sTargetDataDirectory);
                    // The third-party component subtree is dropped from the renamed key; a missing
                    // subtree is ignored.
                    try
                    { JSConfigManager.DeleteRegistrySubKeyTree(false, sSourceRegistryRoot + "\\S-Drive" + sSuffixOfRegistryRoot, "Installed3rdPartyComponents"); }
                    catch { }
                    try
                    {
                        // The static singletons are reset so the normal initialization below
                        // starts from scratch. PSilentClose is set before Close, and explicit
                        // shutdown mode keeps the close from ending the application.
                        Selneto.Applications.CompanySpecificItems.PrivPItems.PAlreadyExecutePreInitialization = false;
                        Selneto.Applications.CompanySpecificItems.PrivPItems.PPrivPItems = null;
                        JSGItems.PJSGItems = null;
                        JSWPFGItems.PJSWPFGItems = null;
                        sMainWindow.PSilentClose = true;
                        sMainWindow.Hide();
                        sMainWindow.Close();
                    }
                    catch { }
                }

                // Normal startup, reached after a migration or when none was needed; the company
                // setup is read again because the migration may have changed it.
                Selneto.Applications.CompanySpecificItems.PrivPItems.RudimentaryInitialization(ref sCompanyName, ref sShortCompanyName, ref sApplicationShortName, ref sDefaultProductName, ref sRegKey);
                {
                    // A registry flag, false by default, turns on the numbered "Pos" message boxes
                    // that trace how far startup got.
                    var sDebugStartupDialogs = JSConfigManager.ReadBoolRegistryKey(false, sRegKey, JSGItems.CKeyJSDebugStartup, false).Value;
                    if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 1)>");
                    // The UI culture is aligned with the current culture before any window or
                    // translation is created.
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
                    System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnLastWindowClose;
                    // Sending to the logger stays off until it is known that the logger process is
                    // running.
                    JSGItems.PSendLogMessagesToLogger = false;
                    if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 2)>");
                    if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 4)>");
                    {
                        var sVisible = true;
                        var sWindowState = JSGItems.EWindowState.Normal;
                        var sA0400Action = JSInstallationManager.EA0400Action.Unknown.ToString().ToUpperInvariant();
                        var sWhichUpdateSource = JSGItems.EWhichUpdateSource.Unknown;

                        // Argument layout: 0 = visible ("FALSE" hides the window), 1 = window
                        // state, 2 = action, 3 = PID of the previous manager, 4 = update source as
                        // an integer, 5 = IPC receiver of the status messages, 6 = subscribed
                        // messages (read below, once the installation manager exists), 7 =
                        // instance identifier. Missing or unreadable arguments keep the defaults.
                        if (_StartupArgs != null && _StartupArgs.Length >= 1)
                        {
                            // Argument 0 equal to "FALSE" in any case hides the window; any other
                            // value keeps it visible.
                            try { if (_StartupArgs[0].ToUpperInvariant() == "FALSE") sVisible = false; }
                            catch { }

                            if (_StartupArgs.Length >= 2)
                            {
                                // Argument 1 is matched case-insensitively against three
                                // window-state names; anything else leaves Normal.
                                try { if (_StartupArgs[1].ToUpperInvariant() == JSGItems.EWindowState.Minimized.ToString().ToUpperInvariant()) sWindowState = JSGItems.EWindowState.Minimized; }
                                catch { }
                                try { if (_StartupArgs[1].ToUpperInvariant() == JSGItems.EWindowState.Maximized.ToString().ToUpperInvariant()) sWindowState = JSGItems.EWindowState.Maximized; }
                                catch { }
                                try { if (_StartupArgs[1].ToUpperInvariant() == JSGItems.EWindowState.TrayIcon.ToString().ToUpperInvariant()) sWindowState = JSGItems.EWindowState.TrayIcon; }
                                catch { }
                            }
                            // The action is kept upper-cased because it is compared with
                            // upper-cased enum names later; the default "UNKNOWN" is not "IDLE",
                            // so it still starts the manager.
                            if (_StartupArgs.Length >= 3) try { sA0400Action = _StartupArgs[2].ToUpperInvariant(); }
                                catch { }
                            if (_StartupArgs.Length >= 4) try { sOtherInstallationManagerProcessID = Convert.ToInt32(_StartupArgs[3]); }
                                catch { }
                            // Argument 4 must be an integer; Enum.ToObject also accepts numbers
                            // that no enum member defines.
                            if (_StartupArgs.Length >= 5) try { sWhichUpdateSource = (JSGItems.EWhichUpdateSource)Enum.ToObject(typeof(JSGItems.EWhichUpdateSource), Convert.ToInt32(_StartupArgs[4])); }
                                catch { }
                            // An empty argument 7 does not clear an identifier that was already
                            // set.
                            if (_StartupArgs.Length >= 8) try { if (!_StartupArgs[7].Equals("")) JSGItems.PInstanceIdentifier = _StartupArgs[7]; }
                                catch { }
                        }

                        if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 5)>");

                        {
                            // The icon is addressed as an embedded resource name: the default
                            // namespace without its trailing dot, a dot, then the icon file name.
                            var sInstallerWindow = new MainWindow(JSGItems.PDefaultNamespace.TrimEnd('.') + "." + Selneto.Applications.CompanySpecificItems.PrivPItems.CFilenameApplicationIcon, sCompanyName, sApplicationShortName, sApplicationShortName + " Installer");
                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 6)>");
                            JSInstallationManager.PMainWindowState = sWindowState;
                            JSInstallationManager.PMainWindowVisible = sVisible;
                            // The splash screen is closed before the window may appear, so it
                            // cannot stay on top of it.
                            try { if (_SplashScreen != null) _SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 0)); }
                            catch { }
                            if (sVisible) sInstallerWindow.Show();
                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 7)>");
                            // The company items are built after the window exists; the name and
                            // registry values are then copied into the freshly created global
                            // items.
                            Selneto.Applications.CompanySpecificItems.PrivPItems.PPrivPItems = new Selneto.Applications.CompanySpecificItems.PrivPItems(new Version(0, 0, 0, 0));
                            JSGItems.PJSGItems.PNameOfCompanyLong = sCompanyName;
                            JSGItems.PJSGItems.PNameOfCompanyShort = sShortCompanyName;
                            JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort = sApplicationShortName;
                            JSGItems.PJSGItems.PAppRegistryMainKey = sRegKey;
                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 7a)>");
                            Selneto.Applications.CompanySpecificItems.PrivPItems.PPrivPItems.ProjectInitialization();
                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 7b)>");
                            // Log messages go to the logger only when its process is found
                            // running.
                            if (JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
                            {
                                JSGItems.PSendLogMessagesToLogger = true;
                            }
                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 7c)>");
                            // Lets the installation manager end this application through the same
                            // queued shutdown used by the close timer.
                            JSWPFGItems.PJSWPFGItems.PJSInstallationManager.EvRequestApplicationShutdown += new JSGItems.DOneIntHandler(RequestApplicationShutdown);
                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 8)>");
                            // Running from the updates folder is refused; the folder names are
                            // compared upper-cased without a trailing backslash.
                            if (Path.GetDirectoryName(CExecutingAssembly.Location).ToUpperInvariant().Equals(JSGItems.PJSGItems.PAppUpdatesDirPath.TrimEnd('\\').ToUpperInvariant()))
                            {
                                GenericDialog.ShowModalDialog(JSGItems.Translate("SM0163"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
                                StartCloseTimer(500);
                                return;
                            }

                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 9a)>");
                            // Without administrator rights, the user is told with SM0231 and this
                            // executable is started again elevated with the same arguments; this
                            // instance closes after 700 ms whether or not that start succeeded.
                            if (!JSGItems.DoesCurrentUserUseAdministratorPrivileges())
                            {
                                if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 9b)>");
                                var sProcessStartInfo = new ProcessStartInfo();
                                sProcessStartInfo.UseShellExecute = true;
                                sProcessStartInfo.WorkingDirectory = Path.GetDirectoryName(CExecutingAssembly.Location);
                                sProcessStartInfo.FileName = CExecutingAssembly.Location;
                                sProcessStartInfo.Verb = "runas";

                                // The dialog is modal, so the elevation prompt only appears after
                                // the user confirms it.
                                GenericDialog.ShowModalDialog(JSGItems.Translate("SM0231"), GenericDialog.ESymbolImage.Security, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);

                                if (_StartupArgs != null)
                                {
                                    foreach (var sStartupArg in _StartupArgs)
                                        sProcessStartInfo.Arguments = sProcessStartInfo.Arguments + " " + sStartupArg;
                                }
                                try
                                {
                                    // If the start fails, for example when the elevation prompt is
                                    // declined, the localized fallback warning is shown instead.
                                    Process.Start(sProcessStartInfo);
                                }
                                catch
                                {
                                    MessageBox.Show(sSpecializedPMessageReInstallInProgressIMOK, sSpecializedInstallationManagerWarningTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                StartCloseTimer(700);
                                return;
                            }
                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 10)>");

                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 11a)>");
                            // Only an executable whose file name begins with the installation
                            // manager's base name carries on; any other name closes silently after
                            // 500 ms.
                            if (!Path.GetFileName(CExecutingAssembly.Location).ToUpperInvariant().StartsWith(Path.GetFileNameWithoutExtension(JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication).ToUpperInvariant()))
                            {
                                if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 11b)>");
                                StartCloseTimer(500);
                                return;
                            }

                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 12)>");
                            // An argument-less launch may not run beside another instance of this
                            // program.
                            if (e == null || _StartupArgs.Length < 1)
                            {
                                if (JSGItems.IsOtherProcessWithSameNameRunning(""))
                                {
                                    GenericDialog.ShowModalDialog(JSGItems.Translate("SM0024"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
                                    StartCloseTimer(200);
                                    return;
                                }
                            }

                            // "DUMMY" stands for an empty argument 5 or 6.
                            if (_StartupArgs != null && _StartupArgs.Length >= 7)
                            {
                                // Argument 5 names an IPC receiver of status messages.
                                if (!_StartupArgs[5].ToUpperInvariant().Equals("DUMMY")) JSInstallationManager.PSubscriberOfStatusMessagesViaIPC.Add(_StartupArgs[5]);
                                // Argument 6 holds several message names joined by the parameter
                                // separator; empty parts are skipped and each remaining one is
                                // subscribed unless it is "DUMMY".
                                foreach (string sSubscribedMessage in _StartupArgs[6].Split(new string[] { JSGItems.CParameterSeperator }, StringSplitOptions.RemoveEmptyEntries))
                                    if (!sSubscribedMessage.ToUpperInvariant().Equals("DUMMY")) JSWPFGItems.PJSWPFGItems.PJSInstallationManager.AddSubsriberOfIPCMessages(sSubscribedMessage);
                            }

                            if (JSGItems.PDebugmode) _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "<" + CClassname + ".StartupTimer_Tick>", "InstallationManager Version " + JSInstallationManager.CVersionStr + " started from : " + JSGItems.PStartupDirectory + ", Visible = " + sVisible + ", WindowState = " + sWindowState + ", Action = " + sA0400Action + ", ID of old InstallationManager = " + sOtherInstallationManagerProcessID + ", WhichUpdateSource = " + sWhichUpdateSource + ", IPCReceivers = " + JSInstallationManager.PSubscriberOfStatusMessagesViaIPC.Count + ", Subscribed IPC Message = " + JSInstallationManager.PSubscribedStatusMessagesViaIPC.Count);


                            // A previous manager named by argument 3 is killed by ID, and then any
                            // remaining processes with the manager's file name are killed as well.
                            if (sOtherInstallationManagerProcessID != 0)
                            {
                                JSGItems.KillProcess(sOtherInstallationManagerProcessID, "", "");
                                JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfInstallationManagerApplication);
                            }

                            // This check runs for every launch, after the kills above, so only a
                            // process that survived them blocks startup.
                            if (JSGItems.IsOtherProcessWithSameNameRunning(""))
                            {
                                GenericDialog.ShowModalDialog(JSGItems.Translate("SM0024"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, null, JSGItems.EDialogResult.OK, 0);
                                StartCloseTimer(500);
                                return;
                            }

                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 12)>");

                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 13)>");

                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 14)>");
                            // The window's startup routine runs before the IPC listener is opened,
                            // so requests only arrive once the window is ready.
                            sInstallerWindow.StartupTimer_Tick(sInstallerWindow, null);
                            // While the installation manager runs, it answers IPC requests (terminate,
                            // workload state, update check, window commands) under its listener name.
                            JSWPFGItems.PJSWPFGItems.PJSInstallationManager.CreateIPCListener(JSGItems.PJSGItems.PA0400IPCListenerName);
                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 15)>");

                            // With the "IDLE" action only the window and the IPC listener run; any
                            // other action, including the default "UNKNOWN", starts the
                            // installation manager.
                            if (sA0400Action != JSInstallationManager.EA0400Action.Idle.ToString().ToUpperInvariant())
                            {
                                JSWPFGItems.PJSWPFGItems.PJSInstallationManager.StartUp(JSGItems.EVerboseType.AllMessages, true, sA0400Action, sWhichUpdateSource, Selneto.Applications.CompanySpecificItems.PrivPItems.CNETFrameworkInstallationFile, true);
                            }

                            if (sDebugStartupDialogs) System.Windows.MessageBox.Show("<" + CClassname + ".StartupTimer_Tick(Pos 16)>");
                        }
                    }
                }
            }
            catch(Exception ex)
            {
             	// If the exception is thrown before the shutdown mode is switched back, the mode
             	// stays explicit and the application does not end by itself when its windows
             	// close.
             	JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + ".StartupTimer_Tick>", ex.Message);
            }
        }

        #endregion


        #region - public methods

        /// <summary>
        /// Logging entry point shared by this class: the method name is wrapped with the class
        /// prefix and sent through IPC, and any failure is swallowed so a logging error never
        /// reaches the caller.
        /// </summary>
        public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
        {
            try
            {
#pragma warning disable 614
                JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage);
#pragma warning restore 614
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Schedules the shutdown after the given number of milliseconds. The tick runs on the
        /// dispatcher, so StartCloseTimer(500) ends the process about half a second after the
        /// current handler returns, always with return code 0.
        /// </summary>
        public void StartCloseTimer(int sClosingTimeInMilliSeconds)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartCloseTimer", "");
                // Each call creates a new timer and stores it in the field, replacing the
                // reference to any earlier one.
                _CloseTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _CloseTimer.Interval = new TimeSpan(0, 0, 0, 0, sClosingTimeInMilliSeconds);
                _CloseTimer.Tick += new EventHandler(CloseTimer_Tick);
                _CloseTimer.Start();
            }
            catch (Exception ex)
            {
                if (JSGItems.PDebugmode) MessageBox.Show("Error in <" + CClassname + ".StartCloseTimer> : " + ex.Message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }


        #endregion
    }
}
#pragma warning restore 1591
