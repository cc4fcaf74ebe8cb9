/*
 * Manages CodeMeter licensing: replacing the CodeMeter runtime and .NET API through msiexec or
 * bundled setups, registering CmAct license files, and enumerating license containers.
 * GetAllBoxInfos clears and refills PCMSticks and PMaxBoxTime. GetActiveLicense, M000,
 * BuildSerialNoHashtable, GetMaxBoxTime and RemoveCMActUsagePeriodLicenses enumerate only when
 * that list is empty, so they reuse cached results until someone enumerates again.
 * CheckOrInstallLicense chains enumeration, license lookup and license file registration. A shared
 * instance behind PJSWibu is rebuilt once 90 minutes have passed since the last construction, and
 * each constructed instance starts a 30-minute timer that performs a crypt call on a container.
 */
using System;
using System.Text;

using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using CodeMeter;
using Selneto.Framework.Common;

namespace Selneto.Framework.WPF
{
    /// <summary>
    /// State lives in the instance fields below plus the static _CreationTime and _PJSWibu. Static
    /// helpers that take a JSWIBU argument create a fresh instance when given null, and that
    /// construction also resets _CreationTime for the shared accessor.
    /// </summary>
    public class JSWIBU
    {
        /// <summary>
        /// _Log places this name in front of every logged method name. The constructor passes it as
        /// the method name too, producing the tag &lt;JSWIBU.JSWIBU&gt;.
        /// </summary>
        public static String CClassname = "JSWIBU";
        public static String CVersionStr = "01.00.00.00";
        /// <summary>
        /// Product code of the general application license. CheckOrInstallLicense searches for and
        /// validates it, and KeepAliveTick passes it to M000 to pick the container entry used for
        /// the crypt call.
        /// </summary>
        public static readonly UInt32 CLicPCJSGeneral = 5000;
        /// <summary>
        /// Firm code for USB containers. GetAllBoxInfos assigns it to boxes whose mask is 125 or
        /// lower, and UpdateCertifiedTime picks the USB box scope when sFC equals it.
        /// </summary>
        public static readonly UInt32 CJSFirmCodeStick = 100800;
        /// <summary>
        /// Firm code for CmAct containers. GetAllBoxInfos assigns it to boxes with a mask above
        /// 125, and RemoveCMActUsagePeriodLicenses only touches sticks carrying it.
        /// </summary>
        public static readonly UInt32 CJSFirmCodeAct = 5000004;
        /// <summary>
        /// CheckOrInstallLicense hands this service name to the JSGItems stop, start and running
        /// checks when no container is found. InstallCodeMeter uses JSGItems.CCodemeterServiceName
        /// instead.
        /// </summary>
        public static readonly String CCodemeterServiceName = "CodeMeter.exe";
        public static readonly char[] CHexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        /// <summary>
        /// Initial key for the CmCrypt calls in M000 and ActiveLicenseWithUsagePeriod. Both clone
        /// it, so nothing done through a CmCrypt's InitKey can alter this shared static array.
        /// </summary>
        public static readonly byte[] CX01 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        public static readonly String CX00 = "137003067171194241158184047234097063122132102154075179191229173152124010183174012045157062141170";
        public static readonly String CX05 = "062113236029071052147188105082144056017036199051243099075244128232186045017225197232242125052109";
        public static readonly String CX10 = "133250106168228123138092121101098221202050139160075179191229173152124010183174012045157062141170";
        public static readonly String CX15 = "062113236029071052147188105082144056017036199051243099075244128232186045017225197232242125052109";
        public static readonly String CX20 = "062113236029071052147188105082144056017036199051243099075244128232186045017225197232242125052109";
        public static readonly String CX25 = "180022034238168068135105179249114194235231191252122170087126071110247238029164096187198050107069";
        public static readonly String CX30 = "005102244043210241043157037251238024075229019245077136099196014172146246206112005228206077194238";
        public static readonly String CX35 = "110251217255026243076223077034125053022053025254186014172076246066017255088159041166025250212012";

        /// <summary>
        /// This field is static but every constructor sets it. Constructing any instance, including
        /// the temporary ones made by the static helpers, restarts the 90-minute lifetime that
        /// PJSWibu checks for the shared instance.
        /// </summary>
        private static DateTime _CreationTime;
        /// <summary>
        /// Holds JSCMStick objects. GetAllBoxInfos clears and refills it, SyncLicenseUsage updates
        /// the product items in place, and the lookup methods read it.
        /// </summary>
        private ArrayList _PCMSticks;
        /// <summary>
        /// Kept in a field so the System.Threading timer stays referenced for the life of the
        /// instance. It calls KeepAliveTick on a thread-pool thread, not on the WPF UI thread.
        /// </summary>
        private Timer _KeepAliveTimer;
        /// <summary>
        /// Out buffer for the M000 call in KeepAliveTick.
        /// </summary>
        private byte[] _Dummy;

        /// <summary>
        /// Shared accessor. It returns the stored instance unless more than 90 minutes have passed
        /// since _CreationTime; in that case it builds and stores a new one.
        /// </summary>
        public static JSWIBU PJSWibu
        {
            get
            {
                // On first use _PJSWibu is null and _CreationTime is still DateTime.MinValue, so
                // MinValue plus 90 minutes lies in the past and an instance is created. Later, an
                // instance built at 10:00 is replaced on the first read after 11:30.
                if (_CreationTime.AddMinutes(90) < DateTime.Now)
                {
                    _PJSWibu = new JSWIBU();
                }
                return _PJSWibu;
            }
            set
            {
                // Replaces the shared instance without touching _CreationTime. The 90-minute check
                // therefore still counts from the last constructor run, and an assigned instance
                // is swapped out once that window ends.
                _PJSWibu = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. Its contents are whatever the last GetAllBoxInfos
        /// call on this instance produced, as later modified by SyncLicenseUsage or RemoveActStick.
        /// </summary>
        public ArrayList PCMSticks
        {
            get { return _PCMSticks; }
        }

        /// <summary>
        /// Latest box time found by the last GetAllBoxInfos call. Until one has run, each read
        /// returns the current clock, so two reads can differ. StickContainsLicense and
        /// BuildSerialNoHashtable compare license validity against this value.
        /// </summary>
        public DateTime PMaxBoxTime
        {
            get
            {
                if (!_PMaxBoxTime.HasValue)
                    return DateTime.Now;
                else
                    return _PMaxBoxTime.Value;
            }
            set
            {
                _PMaxBoxTime = value;
            }
        }

        /// <summary>
        /// Access option chosen by the most recent GetAllBoxInfos call. SyncLicenseUsage reuses it
        /// so usage counts come from the same local or network scope the sticks were enumerated
        /// from.
        /// </summary>
        private CmAccessOption _LastUsedCmAccessOption = CmAccessOption.CMACCESS_LOCALLAN;
        /// <summary>
        /// Null means no enumeration has finished yet. The finally block of GetAllBoxInfos always
        /// assigns it.
        /// </summary>
        private DateTime? _PMaxBoxTime = null;
        /// <summary>
        /// Result of the M000 call in KeepAliveTick, overwritten on every tick.
        /// </summary>
        private String _DummyString = "";
        /// <summary>
        /// Selects where GetAllBoxInfos and UpdateCertifiedTime look for containers. The two-part
        /// values search both scopes in the listed order.
        /// </summary>
        public enum EStickSearchOrder
        {
            Local = 0,                          // CmAccessOption.CMACCESS_LOCAL
            LocalLAN = 1,                       // CmAccessOption.CMACCESS_LOCALLAN
            LAN = 2,                            // CmAccessOption.CMACCESS_LAN
            LANLocal = 3                        // CmAccessOption.CMACCESS_LANLOCAL
        }
        /// <summary>
        /// Backing field for PJSWibu; it stays null until the getter is first read.
        /// </summary>
        private static JSWIBU _PJSWibu = null;
        /// <summary>
        /// Any exception during setup is only logged, which can leave _PCMSticks or the timer
        /// unassigned. The static _CreationTime is set before both, so the shared accessor's
        /// 90-minute window restarts even when setup fails.
        /// </summary>
        public JSWIBU()
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "");
            try
            {
                _CreationTime = DateTime.Now;
                _PCMSticks = new ArrayList();
                // 1800000 ms is 30 minutes and serves as both the first delay and the repeat
                // interval. The first tick therefore comes 30 minutes after construction, not
                // immediately.
                _KeepAliveTimer = new Timer(KeepAliveTick, null, 1800000, 1800000);		// a 30 minute timer
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, CClassname, e.Message);
            }
        }

        /// <summary>
        /// Runs on the timer thread every 30 minutes. It goes through the shared PJSWibu instance,
        /// not this one, so ticks from several instances all act on whatever instance PJSWibu
        /// currently returns. Reading PJSWibu here can itself construct a new instance once the
        /// 90-minute window has passed.
        /// </summary>
        public void KeepAliveTick(object stateInfo)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "KeepAliveTick");
            try
            {
                // Uses decrypt mode (sM400 false) with the general product code. M000 enumerates
                // containers if the shared list is empty, opens a session on the matching entry
                // and runs CmCrypt. Any exception is swallowed, so a missing container cannot stop
                // the timer.
                _DummyString = PJSWibu.M000("063121096053154085231175166039044190252131043167075179191229173152124010183174012045157062141170",
                                                CLicPCJSGeneral, Encoding.UTF8, false, out _Dummy);
            }
            catch { }
        }

        /// <summary>
        /// Wraps JSGItems.LogIPC and tags the message as &lt;JSWIBU.method&gt;. If logging itself
        /// throws, the exception text goes to JSGItems.ShowErrorMessage at highest priority instead
        /// of propagating to the caller.
        /// </summary>
        public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, String sMethodname, String sMessage)
        {
            try
            {
                JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + JSWIBU.CClassname + "." + sMethodname + ">", sMessage, true);
            }
            catch (Exception e)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + JSWIBU.CClassname + "._Log>", e.Message);
            }
        }

        public static Version DetermineWibuRuntimeVersion()
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "DetermineWibuRuntimeVersion", "");
            try
            {
                if (JSConfigManager.PRegistryMachineReadsEnabled)
                {
                    return JSGItems.ValidateVersion(JSConfigManager.ReadStringRegistryKey(false, @"Software\WIBU-SYSTEMS\CodeMeter", "RuntimeVersion", "", true));
                }
                else
                {
                    return new Version(0, 0, 0, 0);
                }
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "DetermineWibuRuntimeVersion", e.Message);
            }
            return new Version(0, 0, 0, 0);
        }

        public static Version DetermineWibuNetApiVersion()
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "DetermineWibuNetApiVersion", "");
            try
            {
                Assembly lAss = null;
                try
                {
                    // The first attempt uses the assembly name configured in
                    // PSetupCodeMeterNetAssemblyVersionString. Each load attempt swallows its own
                    // exception so the next one can run.
                    lAss = Assembly.Load(JSGItems.PJSGItems.PSetupCodeMeterNetAssemblyVersionString);
                    if (lAss != null) Console.WriteLine(lAss.FullName);
                }
                catch { }
                if (lAss == null)
                {
                    try
                    {
                        // LoadFrom with a bare file name resolves against the current working
                        // directory, so the application bin directory is tried next as a separate
                        // path.
                        lAss = Assembly.LoadFrom("WibuCmNET.dll");
                        if (lAss != null) Console.WriteLine(lAss.FullName);
                    }
                    catch { }
                    if (lAss == null)
                    {
                        try
                        {
                            lAss = Assembly.LoadFrom(System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, "WibuCmNET.dll"));
                            if (lAss != null) Console.WriteLine(lAss.FullName);
                        }
                        catch { }
                    }
                    try
                    {
                        if (lAss == null)
                        {
                            // Last fallback, by partial name. It only runs when all three earlier
                            // attempts left lAss null.
                            lAss = Assembly.LoadWithPartialName("WibuCmNET");
                        }
                        if (lAss != null) Console.WriteLine(lAss.FullName);
                    }
                    catch { }
                }
                if (lAss != null)
                {
                    // Activator creates an instance of the type from the loaded assembly, so the
                    // reflection path below has a target to invoke CmGetVersion on.
                    Type lType = lAss.GetType("CodeMeter.Api");
                    if (lType != null)
                    {
                        object obj = Activator.CreateInstance(lType);
                        Version lVersion = null;
                        try
                        {
                            CodeMeter.Api lApi = new CodeMeter.Api();
                            
                            lVersion = lApi.CmGetVersion(null);
                            // A direct call through the compile-time Api type is accepted only
                            // when its major version is above 5. Lower or failed results fall
                            // through to reflection on the loaded assembly.
                            if (lVersion.Major > 5)
                            {
                                return JSGItems.ValidateVersion(lVersion.ToString());
                            }
                        }
                        catch { }
                        System.Reflection.MethodInfo lMethodInfo = null;
                        try
                        {
                            lMethodInfo = lType.GetMethod("CmGetVersion", new Type[] { lAss.GetType("CodeMeter.HCMSysEntry") });
                        }
                        catch { }
                        if (lMethodInfo == null)
                        {
                            lMethodInfo = lType.GetMethod("CmGetVersion");
                        }
                        if (lMethodInfo != null)
                        {
                            object[] lParams = new object[] { null };
                            // Invoked with a null argument, like the direct call above. The
                            // result's ToString goes through ValidateVersion.
                            return JSGItems.ValidateVersion(lMethodInfo.Invoke(obj, lParams).ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "DetermineWibuNetApiVersion", e.Message);
            }
            return new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// Removes one CodeMeter package in two stages. First, if the product code has an Uninstall
        /// registry entry, msiexec /x runs on that code, and the method returns true once the
        /// re-read version is 0. Otherwise it falls back to the installer file at sFilePath2 or
        /// sFilePath1. It returns false only when an exception escapes; a skipped or failed
        /// uninstall still returns true, so callers re-read the installed version instead of
        /// trusting the result.
        /// </summary>
        private bool UninstallCodemeterSoftware(String sWindowsProductID, String sFilePath1, String sFilePath2, String sProductLogMessageString, Boolean sIsNETApi, JSGItems.ELanguage sCurrentLanguage, Boolean sIgnoreRegistryPermissions)
        {
            bool lSuccessFlag = true;
            ProcessStartInfo lProcessStartInfo = null;
            Process lSetupProcess = null;
            string lProcessID="";
            try
            {
                // Checks the 64-bit Uninstall key and the Wow6432Node key, where 32-bit installers
                // register on 64-bit Windows. A hit in either starts the uninstall by product
                // code.
                if (JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + sWindowsProductID, "", sIgnoreRegistryPermissions) ||
                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + sWindowsProductID, "", sIgnoreRegistryPermissions) ||
                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + sWindowsProductID, "", sIgnoreRegistryPermissions))
                {
                    lProcessStartInfo = new ProcessStartInfo("msiexec");
                    // Debug mode uses /qb for a basic progress UI; otherwise /quiet runs with no
                    // UI. In both cases /norestart tells msiexec not to reboot the machine.
                    if (JSGItems.PDebugmode)
                    {
                        lProcessStartInfo.Arguments = " /x " + sWindowsProductID + " /qb /norestart ";
                    }
                    else
                    {
                        lProcessStartInfo.Arguments = " /x " + sWindowsProductID + " /quiet /norestart ";
                    }
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "MSIExec " + lProcessStartInfo.Arguments);
                    if (JSGItems.PDebugStartup)
                    {
                        System.Windows.MessageBox.Show("SetupWindow.UninstallCodemeterSoftware " + sProductLogMessageString);
                    }
                    lSetupProcess = Process.Start(lProcessStartInfo);
                    // When Process.Start returns null, the id stays -1 and the wait loop below is
                    // skipped because lSetupProcess is null.
                    lProcessID = "-1";
                    if (lSetupProcess != null){
                        lProcessID = lSetupProcess.Id.ToString();
                    }
                    // Waits at most 240 seconds, polling every 100 ms while JSGItems reports an
                    // MSIExec process with this id. A stalled msiexec here delays setup by four
                    // minutes at most, unlike the file-based waits below, which have no timeout.
                    DateTime lTimeout = DateTime.Now.AddSeconds(240);
                    while (lSetupProcess!=null && JSGItems.IsProcessRunning("MSIExec", lProcessID ) && lTimeout > DateTime.Now)
                    {
                        JSGItems.Sleep(100, 50, false);
                    }
                    JSGItems.Sleep(1000, 100, false);
                    // sIsNETApi decides which probe judges success: the .NET API assembly or the
                    // runtime registry value. Only a reading of 0, meaning the product is gone,
                    // ends the method here; any other reading continues to the file-based
                    // uninstall.
                    if ((sIsNETApi && JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4) == 0) ||
                        (!sIsNETApi && JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4) == 0))
                    {
                        return true;
                    }
                }
                String lMsiFilePath = "";
                // Runtime path (sIsNETApi false). sFilePath2 wins when both files exist; with only
                // sFilePath1 present, that file is used.
                if (sIsNETApi == false)
                {
                    if (System.IO.File.Exists(sFilePath1) || System.IO.File.Exists(sFilePath2))
                    {
                        JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0204"));
                        JSGItems.Sleep(200, 50, true);
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "The WiBu Codemeter Runtime path 1 : " + sFilePath1);
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "The WiBu Codemeter Runtime path 2 : " + sFilePath2);
                        if (System.IO.File.Exists(sFilePath2))
                        {
                            lMsiFilePath = sFilePath2;
                        }
                        else
                        {
                            lMsiFilePath = sFilePath1;
                        }
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "The WiBu Codemeter Runtime will be uninstalled now with " + lMsiFilePath);
                        if (JSGItems.PDebugStartup)
                        {
                            System.Windows.MessageBox.Show("SetupWindow.InstallCodeMeter(15)");
                        }
                        // Below this threshold the installer file itself is started with /x,
                        // matching the .exe setups the callers pass for the older runtime
                        // releases. At or above it, the file is handed to msiexec /x as a package.
                        if (JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4) < 4001002050000)
                        {
                            lProcessStartInfo = new ProcessStartInfo(lMsiFilePath);
                            lProcessStartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(lMsiFilePath);
                            if (JSGItems.PDebugmode)
                            {
                                lProcessStartInfo.Arguments = " /passive /norestart /x";
                            }
                            else
                            {
                                lProcessStartInfo.Arguments = " /quiet /norestart /x";
                            }
                            // Both English variants and German start the uninstaller directly. For
                            // any other language a modal info dialog, showing the translation of
                            // an empty key, blocks until the user confirms.
                            switch (sCurrentLanguage)
                            {
                                case JSGItems.ELanguage.EnglishUK: break;
                                case JSGItems.ELanguage.EnglishUS: break;
                                case JSGItems.ELanguage.German:
                                    break;
                                default:
                                    // Hinweismeldung an Anwender hier anzeigen
                                    GenericDialog.ShowModalDialog(JSGItems.Translate(""),
                                    GenericDialog.ESymbolImage.Idea,
                                    JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                                    break;
                            }
                        }
                        else
                        {
                            // At or above the threshold the file is treated as an MSI package, and
                            // the working directory is set to its folder.
                            lProcessStartInfo = new ProcessStartInfo("msiexec");
                            lProcessStartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(lMsiFilePath);
                            if (JSGItems.PDebugmode)
                            {
                                lProcessStartInfo.Arguments = " /x \"" + lMsiFilePath + "\" /qb /norestart ";
                            }
                            else
                            {
                                lProcessStartInfo.Arguments = " /x \"" + lMsiFilePath + "\" /quiet /norestart ";
                            }
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "MSIExec " + lProcessStartInfo.Arguments);
                            if (JSGItems.PDebugStartup)
                            {
                                System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(20)");
                            }
                        }
                        lSetupProcess = Process.Start(lProcessStartInfo);
                        // Waits without a timeout until the started process exits, polling every
                        // 100 ms through JSGItems.Sleep.
                        while (lSetupProcess != null && !lSetupProcess.HasExited) { JSGItems.Sleep(100, 50, false); }
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Runtime should be uninstalled now");
                        JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0205"));
                        JSGItems.Sleep(1000, 50, true);
                    }
                    else
                    {
                        // Neither file exists, so only both paths are logged; the method still
                        // returns true.
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Runtime Installer file not found in :\n" + sFilePath1);
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Runtime Installer file not found in :\n" + sFilePath2);
                        if (JSGItems.PDebugStartup)
                        {
                            System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(25) - Wibu Runtime uninstall finshed");
                        }
                    }
                }
                else
                {
                    // The .NET API path always uses msiexec /x with the package file and, like the
                    // runtime path, prefers sFilePath2.
                    if (System.IO.File.Exists(sFilePath1) || System.IO.File.Exists(sFilePath2))
                    {
                        JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0206"));
                        JSGItems.Sleep(200, 50, true);
                        if (System.IO.File.Exists(sFilePath2))
                        {
                            lMsiFilePath = sFilePath2;
                        }
                        else
                        {
                            lMsiFilePath = sFilePath1;
                        }
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "Try to uninstall the WiBu NET Assembly now with " + lMsiFilePath);
                        if (JSGItems.PDebugStartup)
                        {
                            System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(50)");
                        }
                        lProcessStartInfo = new ProcessStartInfo("msiexec");
                        lProcessStartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(lMsiFilePath);
                        if (JSGItems.PDebugmode)
                        {
                            lProcessStartInfo.Arguments = " /x \"" + lMsiFilePath + "\" /qb /norestart ";
                        }
                        else
                        {
                            lProcessStartInfo.Arguments = " /x \"" + lMsiFilePath + "\" /quiet /norestart ";
                        }
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "MSIExec " + lProcessStartInfo.Arguments);
                        lSetupProcess = Process.Start(lProcessStartInfo);
                        while (lSetupProcess != null && !lSetupProcess.HasExited) { JSGItems.Sleep(100, 50, false); }
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Net Assembly should be uninstalled now.");
                        JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0207"));
                        JSGItems.Sleep(1000, 50, true);
                    }
                }
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "UninstallCodemeterSoftware", e.Message);
                lSuccessFlag = false;
            }
            // True unless an exception was caught; see the method comment for what that does not
            // guarantee.
            return lSuccessFlag;
        }

        /// <summary>
        /// Brings the CodeMeter .NET API and runtime up to the given minimum versions. For each one
        /// below its minimum, it requires administrator rights and removes every older release it
        /// can detect; for the runtime it then installs the bundled setup and verifies the result.
        /// It returns false when rights are missing, the runtime setup file is missing or cannot
        /// start, the verified runtime is still too old, or an exception escapes; otherwise it
        /// returns true. No step here installs a new .NET API; that block only uninstalls.
        /// </summary>
        public bool InstallCodeMeter(bool sQuiet, String sInstallationSourceDir1, String sInstallationSourceDir2, JSGItems.ELanguage sCurrentLanguage, Version sMinWiBuRuntimeVersion, Version sMinWiBuNetApiVersion, Boolean sIgnoreRegistryPermissions)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "");
            try
            {
                // PDebugmode shows both source directories and the installed and required versions
                // before anything changes.
                if (JSGItems.PDebugmode)
                {
                    System.Windows.MessageBox.Show("SetupWindow.InstallCodeMeter(1)" +
                                "\nSetup Wibu Dir     : " + sInstallationSourceDir1 +
                                "\nApp-ThirdParty-Dir : " + sInstallationSourceDir2 +
                                "\nLanguage           : " + sCurrentLanguage.ToString() +
                                "\nInstall CM-Runtime : " + DetermineWibuRuntimeVersion().ToString() +
                                "\nNewest  CM-Runtime : " + sMinWiBuRuntimeVersion.ToString() +
                                "\nInstall CM-Net Api : " + DetermineWibuNetApiVersion().ToString() +
                                "\nNewest  CM-Net Api : " + sMinWiBuNetApiVersion.ToString()
                                );
                }
                Process lSetupProcess = null;
                ProcessStartInfo lProcessStartInfo = null;
                UInt64 lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                UInt64 lOldestWiBuNetApiVersion = JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4);
                String lUninstallMsiFilePath = "";
                String lUninstallMsiFilePath2 = "";
                String lProductCode = "";
                String lMsiFilePath = "";
                String lMsiFilePath2 = "";
                String lOSSubfolderName = "";
                Boolean lOperatingSystemIs64Bit = false;
                // Bitness sets lOSSubfolderName, which only applies to paths under
                // sInstallationSourceDir1; sInstallationSourceDir2 holds the files directly. A
                // 64-bit process on an OS not reported as 64-bit leaves the subfolder empty and
                // lOperatingSystemIs64Bit false.
                if (JSGItems.Is64BitOS())
                {
                    lOperatingSystemIs64Bit = true;
                    lOSSubfolderName = JSGItems.CSetup64BitOSDirName;
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "Operating system is 64 bit");
                }
                else
                {
                    if (IntPtr.Size == 4)
                    {
                        lOperatingSystemIs64Bit = false;
                        lOSSubfolderName = JSGItems.CSetup32BitOSDirName;
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "Operating system is 32 bit");
                    }
                }
                // The .NET API block runs only when the installed version number is below the
                // required minimum.
                if (lOldestWiBuNetApiVersion < JSGItems.GetVersionNumber(sMinWiBuNetApiVersion.ToString(), 4))
                {
                    // Uninstalling machine-wide packages needs administrator rights. Without them
                    // the method stops here with SM0119, shown in a dialog unless sQuiet is set.
                    if (JSGItems.DoesCurrentUserUseAdministratorPrivileges() == false)
                    {
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", JSGItems.Translate("SM0119"));
                        if (!sQuiet)
                            GenericDialog.ShowModalDialog(JSGItems.Translate("SM0119"),
                                                            GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                        return false;
                    }
                    // A version of 0 means nothing is installed, so the uninstall chain is
                    // skipped.
                    if (lOldestWiBuNetApiVersion > 0)
                    {
                        // Uninstall all older WiBu Codemeter Net Api versions
                        try
                        {
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "Codemeter Net Api version " + DetermineWibuNetApiVersion().ToString() + " found, try to uninstall");
                            if (JSGItems.PDebugStartup)
                            {
                                System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(45)");
                            }
                            lUninstallMsiFilePath = "";
                            lUninstallMsiFilePath2 = "";
                            // Each step runs when the current version is at or below that
                            // release's threshold and above 0, or when that release's product code
                            // still has an Uninstall entry. Once a step removes the product and
                            // the re-read version drops to 0, later steps run only where their
                            // registry entry still exists.
                            if ((lOldestWiBuNetApiVersion <= 4000000420500 && lOldestWiBuNetApiVersion > 0) ||
                                JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{23E6DC66-1DED-4F46-B1CA-10144BFEBA6B}", "", sIgnoreRegistryPermissions))
                            {
                                lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, "WibuCmNET-400.msi");
                                lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WibuCmNET-400.msi");
                                lProductCode = "{23E6DC66-1DED-4F46-B1CA-10144BFEBA6B}";
                                UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter NET Api V 4.00", true, sCurrentLanguage, sIgnoreRegistryPermissions);
                                // Re-reading after every step lets the next test see the state
                                // this uninstall left, not the starting version.
                                lOldestWiBuNetApiVersion = JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4);
                            }
                            if ((lOldestWiBuNetApiVersion <= 4000100450500 && lOldestWiBuNetApiVersion > 0) ||
                                JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}", "", sIgnoreRegistryPermissions))
                            {
                                lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, "WibuCmNET-401.msi");
                                lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WibuCmNET-401.msi");
                                lProductCode = "{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}";
                                UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter NET Api V 4.01", true, sCurrentLanguage, sIgnoreRegistryPermissions);
                                lOldestWiBuNetApiVersion = JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4);
                            }
                            // Several steps share one product code but name different package
                            // files. While that registry entry remains, the registry test alone
                            // keeps them running one after another, each passing its own file name
                            // for the file-based fallback.
                            if ((lOldestWiBuNetApiVersion <= 4001000580500 && lOldestWiBuNetApiVersion > 0) ||
                                JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}", "", sIgnoreRegistryPermissions))
                            {
                                lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, "WibuCmNET-410.msi");
                                lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WibuCmNET-410.msi");
                                lProductCode = "{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}";
                                UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter NET Api V 4.10", true, sCurrentLanguage, sIgnoreRegistryPermissions);
                                lOldestWiBuNetApiVersion = JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4);
                            }
                            if ((lOldestWiBuNetApiVersion <= 4001000580500 && lOldestWiBuNetApiVersion > 0) ||
                                JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}", "", sIgnoreRegistryPermissions))
                            {
                                lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, "WibuCmNET-410a.msi");
                                lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WibuCmNET-410a.msi");
                                lProductCode = "{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}";
                                UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter NET Api V 4.10a", true, sCurrentLanguage, sIgnoreRegistryPermissions);
                                lOldestWiBuNetApiVersion = JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4);
                            }
                            if ((lOldestWiBuNetApiVersion <= 4001000580500 && lOldestWiBuNetApiVersion > 0) ||
                                JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}", "", sIgnoreRegistryPermissions))
                            {
                                lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, "WibuCmNET-410b.msi");
                                lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WibuCmNET-410b.msi");
                                lProductCode = "{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}";
                                UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter NET Api V 4.10b", true, sCurrentLanguage, sIgnoreRegistryPermissions);
                                lOldestWiBuNetApiVersion = JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4);
                            }
                            if ((lOldestWiBuNetApiVersion <= 4002000730500 && lOldestWiBuNetApiVersion > 0) ||
                                JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}", "", sIgnoreRegistryPermissions))
                            {
                                lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, "WibuCmNET-420.msi");
                                lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WibuCmNET-420.msi");
                                lProductCode = "{14CABDA3-A6BF-4FC4-90AC-22EF7025B727}";
                                UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter NET Api V 4.20", true, sCurrentLanguage, sIgnoreRegistryPermissions);
                                lOldestWiBuNetApiVersion = JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4);
                            }
                            if ((lOldestWiBuNetApiVersion <= 4002003060503 && lOldestWiBuNetApiVersion > 0) ||
                                JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9ACF4083-D012-4D85-951C-DCFC0B9F2633}", "", sIgnoreRegistryPermissions))
                            {
                                lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, "WibuCmNET-420c.msi");
                                lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WibuCmNET-420c.msi");
                                lProductCode = "{9ACF4083-D012-4D85-951C-DCFC0B9F2633}";
                                UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter NET Api V 4.20c", true, sCurrentLanguage, sIgnoreRegistryPermissions);
                                lOldestWiBuNetApiVersion = JSGItems.GetVersionNumber(DetermineWibuNetApiVersion().ToString(), 4);
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception in the chain is logged and swallowed, so the runtime
                            // block below still runs.
                            _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "InstallCodeMeter", "Error during uninstall of old codemeter Net Api software, message : " + e.Message);
                        }
                    }
                    else
                    {
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "No need to uninstall WiBu Codemeter Net Api");
                    }
                }
                else
                {
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Net Api version " + DetermineWibuNetApiVersion().ToString() + " is already installed.");
                }
                if (JSGItems.PDebugStartup)
                {
                    System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(65)");
                }
                // The runtime block follows the .NET API pattern, but it also installs the new
                // runtime and checks the result.
                if (lOldestWiBuRuntimeVersion < JSGItems.GetVersionNumber(sMinWiBuRuntimeVersion.ToString(), 4))
                {
                    if (JSGItems.DoesCurrentUserUseAdministratorPrivileges() == false)
                    {
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", JSGItems.Translate("SM0119"));
                        if (!sQuiet)
                            GenericDialog.ShowModalDialog(JSGItems.Translate("SM0119"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                        return false;
                    }
                    // With no runtime detected, the service stop and uninstall chain are skipped
                    // and installation starts directly.
                    if (lOldestWiBuRuntimeVersion > 0)
                    {
                        // Uninstall all older WiBu Codemeter Runtime versions
                        try
                        {
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "Codemeter software version " + DetermineWibuRuntimeVersion().ToString() + " found, try to uninstall");
                            if (JSGItems.PDebugStartup)
                            {
                                System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(5)");
                            }
                            try
                            {
                                // Stops the CodeMeter service before any uninstall, passing 20 to
                                // StopService. A failure to stop is ignored and the uninstalls
                                // proceed.
                                JSGItems.StopService(JSGItems.CCodemeterServiceName, 20);
                            }
                            catch { }
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "Old running WiBu codemeter software should be terminated now.");
                            if (JSGItems.PDebugStartup)
                            {
                                System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(10)");
                            }
                            lUninstallMsiFilePath = "";
                            lUninstallMsiFilePath2 = "";
                            lProductCode = "";
                            // 64-bit and 32-bit releases have separate product codes and setup
                            // file names, so the chain follows the bitness found above. The
                            // thresholds match between the chains except for the 4.40a step.
                            if (lOperatingSystemIs64Bit)
                            {
                                if ((lOldestWiBuRuntimeVersion <= 4000001200501 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{27402748-856E-4F26-806C-130E66B53B4A}", "", sIgnoreRegistryPermissions))
                                {
                                    // Older releases are .exe setups and later ones .msi.
                                    // UninstallCodemeterSoftware chooses how to run the file from
                                    // the current runtime version, not from this extension.
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-400.exe");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-400.exe");
                                    lProductCode = "{27402748-856E-4F26-806C-130E66B53B4A}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.00", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4000101690500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FB74148-70B2-4357-9A9E-3B3C44E25D97}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-401.exe");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-401.exe");
                                    lProductCode = "{8FB74148-70B2-4357-9A9E-3B3C44E25D97}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.01", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4000101730501 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EFE4C1D9-3E0B-4ECB-92DA-63AFB2C72ABD}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-401a.exe");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-401a.exe");
                                    lProductCode = "{EFE4C1D9-3E0B-4ECB-92DA-63AFB2C72ABD}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.01a", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4001001960500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BB9A55EE-B8C5-4E12-B949-937873693784}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-410.exe");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-410.exe");
                                    lProductCode = "{BB9A55EE-B8C5-4E12-B949-937873693784}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.10", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                // From this step on the runtime files are .msi packages. This
                                // threshold equals the one UninstallCodemeterSoftware uses to
                                // choose between starting the file directly and using msiexec.
                                if ((lOldestWiBuRuntimeVersion <= 4001002050000 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7139D34E-5261-458E-96DC-9643D04356CB}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-410a.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-410a.msi");
                                    lProductCode = "{7139D34E-5261-458E-96DC-9643D04356CB}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.10a", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4001002170502 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4D951380-644C-4450-8F43-55D53397B4BA}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-410b.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-410b.msi");
                                    lProductCode = "{4D951380-644C-4450-8F43-55D53397B4BA}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.10b", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4002002640500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C0C33054-2D24-4971-8913-B89E32D7A7D3}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-420.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-420.msi");
                                    lProductCode = "{C0C33054-2D24-4971-8913-B89E32D7A7D3}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.20", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4002003060503 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A19F0AC8-83B7-47D2-AE66-A3FFE9367891}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-420c.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-420c.msi");
                                    lProductCode = "{A19F0AC8-83B7-47D2-AE66-A3FFE9367891}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.20c", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4004006870500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7D9E3150-3D8F-4F2F-A7C1-19BB127A53C1}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-440.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-440.msi");
                                    lProductCode = "{7D9E3150-3D8F-4F2F-A7C1-19BB127A53C1}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.40", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4004006960501 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4505746D-2C73-498F-B5CB-73051D2E7A11}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-440a.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-440a.msi");
                                    lProductCode = "{4505746D-2C73-498F-B5CB-73051D2E7A11}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.40a", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4004006980502 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F476D5F6-1424-4BB5-9C16-AB24E2818CE6}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-440b.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-440b.msi");
                                    lProductCode = "{F476D5F6-1424-4BB5-9C16-AB24E2818CE6}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.40b", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4005009010502 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CC6C8E0B-51BC-40EF-856D-7172AEC4E60D}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-450b.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-450b.msi");
                                    lProductCode = "{CC6C8E0B-51BC-40EF-856D-7172AEC4E60D}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.50b", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4005009060503 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D2ABD3EE-94BD-48BB-A6C6-E4FFDA64001E}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-450c.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-450c.msi");
                                    lProductCode = "{D2ABD3EE-94BD-48BB-A6C6-E4FFDA64001E}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 4.50c", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 5000010670502 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6D0787B0-D394-4331-A6B2-20F025D06F3B}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-500b.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-500b.msi");
                                    lProductCode = "{6D0787B0-D394-4331-A6B2-20F025D06F3B}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 5.00b", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 5000010770504 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4CA0DF14-35A8-42F0-B391-D75B082162A6}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-500d.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-500d.msi");
                                    lProductCode = "{4CA0DF14-35A8-42F0-B391-D75B082162A6}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 5.00d", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 5001012410503 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EBCC5C48-6D71-4587-A6CA-BE76056EFAFC}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-510c.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-510c.msi");
                                    lProductCode = "{EBCC5C48-6D71-4587-A6CA-BE76056EFAFC}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 5.10c", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 5002114780500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A76221C3-613E-42A6-A4E3-C7CAE65A3B10}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime64-521.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime64-521.msi");
                                    lProductCode = "{A76221C3-613E-42A6-A4E3-C7CAE65A3B10}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (64bit) V 5.21", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                            }
                            else
                            {
                                // The 32-bit chain runs the same sequence with the 32-bit product
                                // codes and file names.
                                if ((lOldestWiBuRuntimeVersion <= 4000001200501 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5B0C582F-761C-4F23-B79F-9F3C2345E9F2}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-400.exe");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-400.exe");
                                    lProductCode = "{5B0C582F-761C-4F23-B79F-9F3C2345E9F2}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.00", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4000101690500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26B46206-DF80-4DA2-AEAB-FF146320C344}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-401.exe");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-401.exe");
                                    lProductCode = "{26B46206-DF80-4DA2-AEAB-FF146320C344}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.01", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4000101730501 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9C0C90D-3147-4F79-8553-CAC529C54DDE}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-401a.exe");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-401a.exe");
                                    lProductCode = "{B9C0C90D-3147-4F79-8553-CAC529C54DDE}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.01a", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4001001960500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9CDC2733-8D5C-4A67-904B-800637FFB75A}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-410.exe");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-410.exe");
                                    lProductCode = "{9CDC2733-8D5C-4A67-904B-800637FFB75A}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.10", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4001002050000 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B22CE542-B0A1-42AD-955D-7455B7C9ED74}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-410a.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-410a.msi");
                                    lProductCode = "{B22CE542-B0A1-42AD-955D-7455B7C9ED74}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.10a", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4001002170502 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ED978A7E-229E-4714-89F5-0CD27D72E306}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-410b.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-410b.msi");
                                    lProductCode = "{ED978A7E-229E-4714-89F5-0CD27D72E306}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.10b", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4002002640500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D3FA739F-B301-480A-B791-36BFBCB5241C}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-420.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-420.msi");
                                    lProductCode = "{D3FA739F-B301-480A-B791-36BFBCB5241C}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.20", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4002003060503 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{04D8B190-C62B-419F-82C6-72963554ECDB}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-420c.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-420c.msi");
                                    lProductCode = "{04D8B190-C62B-419F-82C6-72963554ECDB}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.20c", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4004006870500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D54FF0DE-61B6-4436-AB3C-6F41B7D2A197}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-440.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-440.msi");
                                    lProductCode = "{D54FF0DE-61B6-4436-AB3C-6F41B7D2A197}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.40", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4004006960500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4925B64C-B500-4279-BF47-74C90C2EDF2E}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-440a.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-440a.msi");
                                    lProductCode = "{4925B64C-B500-4279-BF47-74C90C2EDF2E}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.40a", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4004006980502 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DAC0C4B1-0D3D-4FFE-AFEB-0AA5B4066379}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-440b.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-440b.msi");
                                    lProductCode = "{DAC0C4B1-0D3D-4FFE-AFEB-0AA5B4066379}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.40b", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4005009010502 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DCC1DE01-B633-4CEE-8B6D-35B0BBA6AEE6}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-450b.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-450b.msi");
                                    lProductCode = "{DCC1DE01-B633-4CEE-8B6D-35B0BBA6AEE6}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.50b", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 4005009060503 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{03114884-9ECB-43D4-91DB-C41F670FBCFF}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-450c.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-450c.msi");
                                    lProductCode = "{03114884-9ECB-43D4-91DB-C41F670FBCFF}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 4.50c", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 5000010670502 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3286071-1292-45E6-BD75-2F6FE7CCA33A}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-500b.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-500b.msi");
                                    lProductCode = "{A3286071-1292-45E6-BD75-2F6FE7CCA33A}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 5.00b", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 5000010770504 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BD99EC5B-B9DA-407A-AEA4-DFEE2477004D}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-500d.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-500d.msi");
                                    lProductCode = "{BD99EC5B-B9DA-407A-AEA4-DFEE2477004D}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 5.00d", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 5001012410503 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{166290F3-E92B-47AF-A247-A2A3D8DB2BF6}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-510c.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-510c.msi");
                                    lProductCode = "{166290F3-E92B-47AF-A247-A2A3D8DB2BF6}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 5.10c", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                                if ((lOldestWiBuRuntimeVersion <= 5002114780500 && lOldestWiBuRuntimeVersion > 0) ||
                                    JSConfigManager.RegistryEntryExists(false, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A193AEF8-1837-4878-8AEE-8F68BB435853}", "", sIgnoreRegistryPermissions))
                                {
                                    lUninstallMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, "WiBuCodeMeterRuntime32-521.msi");
                                    lUninstallMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, "WiBuCodeMeterRuntime32-521.msi");
                                    lProductCode = "{A193AEF8-1837-4878-8AEE-8F68BB435853}";
                                    UninstallCodemeterSoftware(lProductCode, lUninstallMsiFilePath, lUninstallMsiFilePath2, "WiBu Codemeter Runtime (32bit) V 5.21", false, sCurrentLanguage, sIgnoreRegistryPermissions);
                                    lOldestWiBuRuntimeVersion = JSGItems.GetVersionNumber(DetermineWibuRuntimeVersion().ToString(), 4);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "InstallCodeMeter", "Error during uninstall of old codemeter runtime software, message : " + e.Message);
                        }
                    }
                    else
                    {
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "No existing Codemeter runtime software found ");
                    }
                    // Picks the configured runtime setup file name for the OS bitness. The first
                    // path lies under the bitness subfolder of sInstallationSourceDir1, the second
                    // directly in sInstallationSourceDir2.
                    if (lOperatingSystemIs64Bit)
                    {
                        lMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, JSGItems.PJSGItems.PSetupFileNameCodeMeterRuntime64);
                        lMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, JSGItems.PJSGItems.PSetupFileNameCodeMeterRuntime64);
                    }
                    else
                    {
                        lMsiFilePath = JSGItems.CombinePath(sInstallationSourceDir1, lOSSubfolderName, JSGItems.PJSGItems.PSetupFileNameCodeMeterRuntime32);
                        lMsiFilePath2 = JSGItems.CombinePath(sInstallationSourceDir2, JSGItems.PJSGItems.PSetupFileNameCodeMeterRuntime32);
                    }
                    if (System.IO.File.Exists(lMsiFilePath) || System.IO.File.Exists(lMsiFilePath2))
                    {
                        JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0208")); 
                        JSGItems.Sleep(200, 50, true);
                        String lLoadedSetupFilepath;
                        // The second directory wins when both files exist, as in the uninstall
                        // helper.
                        if (System.IO.File.Exists(lMsiFilePath2))
                        {
                            lLoadedSetupFilepath = lMsiFilePath2;
                        }
                        else
                        {
                            lLoadedSetupFilepath = lMsiFilePath;
                        }
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "The WiBu Codemeter Runtime will be installed now");
                        // An .msi goes through msiexec /i; anything else is started directly with
                        // /q (or /qb in debug mode) and /nosplash. The extension test is
                        // case-insensitive, so SETUP.MSI also goes to msiexec.
                        if (lLoadedSetupFilepath.ToLowerInvariant().EndsWith(".msi"))
                        {
                            lProcessStartInfo = new ProcessStartInfo("msiexec");
                            lProcessStartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(lLoadedSetupFilepath);
                            if (JSGItems.PDebugmode)
                            {
                                lProcessStartInfo.Arguments = " /i \"" + lLoadedSetupFilepath + "\" /qb /norestart ";
                            }
                            else
                            {
                                lProcessStartInfo.Arguments = " /i \"" + lLoadedSetupFilepath + "\" /quiet /norestart ";
                            }
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "MSIExec " + lProcessStartInfo.Arguments);
                            if (JSGItems.PDebugStartup)
                            {
                                System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(30)");
                            }
                        }
                        else
                        {
                            lProcessStartInfo = new ProcessStartInfo(lLoadedSetupFilepath);
                            // UseShellExecute false starts the executable directly with its
                            // arguments instead of going through the shell.
                            lProcessStartInfo.UseShellExecute = false;
                            if (JSGItems.PDebugmode)
                            {
                                lProcessStartInfo.Arguments = " /qb /nosplash ";
                            }
                            else
                            {
                                lProcessStartInfo.Arguments = " /q /nosplash ";
                            }
                        }
                        lSetupProcess = Process.Start(lProcessStartInfo);
                        // Process.Start returns null when no process was started, which ends the
                        // method with SM0121.
                        if (lSetupProcess == null)
                        {
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", JSGItems.Translate("SM0121"));
                            if (!sQuiet)
                                GenericDialog.ShowModalDialog(JSGItems.Translate("SM0121"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                            return false;
                        }
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Runtime setup started");
                        // Waits without a timeout for the setup to exit, then pumps WPF events
                        // twice around a half-second pause before the version is read.
                        while (lSetupProcess != null && !lSetupProcess.HasExited) { JSGItems.Sleep(100, 50, false); }
                        JSWPFGItems.DoEvents(false);
                        System.Threading.Thread.Sleep(500);
                        JSWPFGItems.DoEvents(false);
                        Version lInstalledVersion = DetermineWibuRuntimeVersion();
                        // Success is judged only by the re-read version. If the minimum is 5.21
                        // and the registry still reports 5.10 after setup, the method fails with
                        // SM0122 even though the setup exited.
                        if (JSGItems.GetVersionNumber(lInstalledVersion.ToString(), 4) < JSGItems.GetVersionNumber(sMinWiBuRuntimeVersion.ToString(), 4))
                        {
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", JSGItems.Translate("SM0122"));
                            if (!sQuiet)
                                GenericDialog.ShowModalDialog(JSGItems.Translate("SM0122"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                            return false;
                        }
                        else
                        {
                            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Runtime version " + lInstalledVersion.ToString() + " installed");
                            JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0209"));
                            JSGItems.Sleep(1000, 50, true);
                        }
                        if (JSGItems.PDebugStartup)
                        {
                            System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(35)");
                        }
                    }
                    else
                    {
                        // Both candidate setup paths are missing: both are logged, SM0120 is shown
                        // unless sQuiet is set, and false is returned.
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Runtime setup file not found in :\n" + lMsiFilePath);
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Runtime setup file not found in :\n" + lMsiFilePath2);
                        if (!sQuiet)
                            GenericDialog.ShowModalDialog(JSGItems.Translate("SM0120"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, JSWPFGItems.PMainWindow, JSGItems.EDialogResult.OK, 0);
                        return false;
                    }
                }
                else
                {
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InstallCodeMeter", "WiBu Codemeter Runtime version " + DetermineWibuRuntimeVersion().ToString() + " is already installed.");
                }
                if (JSGItems.PDebugStartup)
                {
                    System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(40) - Wibu Runtime checks finshed");
                }

                if (JSGItems.PDebugStartup)
                {
                    System.Windows.MessageBox.Show(JSWIBU.CClassname + ".InstallCodeMeter(70)");
                }
                // Reached when both components already met their minimums, or when the runtime was
                // installed and verified.
                return true;
            }
            catch (Exception e)
            {
                // Any exception not caught earlier, including one from the version probes or the
                // debug dialogs, ends in false.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "InstallCodeMeter", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Imports a CmAct license file into the local CodeMeter subsystem. It returns false when
        /// the file is missing, no local session opens, the import fails or an exception occurs.
        /// sQuiet only lowers failure log entries from error or highest priority to method-call or
        /// debug entries; this method shows no dialog itself.
        /// </summary>
        public static bool RegisterCMActLicense(bool sQuiet, String sLicenseFilePath)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "RegisterCMActLicense", "");
            // A missing file fails before any CodeMeter session is opened. The log shows only the
            // file name, not its directory.
            if (!System.IO.File.Exists(sLicenseFilePath))
            {
                if (sQuiet)
                {
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "RegisterCMActLicense", "CMAct license file " + System.IO.Path.GetFileName(sLicenseFilePath) + " not found.");
                }
                else
                {
                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "RegisterCMActLicense", "CMAct license file " + System.IO.Path.GetFileName(sLicenseFilePath) + " not found.");
                }
                return false;
            }
            CodeMeter.HCMSysEntry lSession = null;
            CodeMeter.Api lApi = new CodeMeter.Api();
            try
            {
                CmActFileInfo lActInfoOut = null;
                CodeMeter.CmAccess lCMAccess = new CmAccess();
                // Opens a local session on the CodeMeter subsystem itself (device only, firm code
                // 0) rather than on a specific container. The import call below runs on this
                // session.
                lCMAccess.Ctrl = CodeMeter.CmAccess.Option.CMACC_CTRL_CODEMETER_DEVICE_ONLY | CodeMeter.CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE;
                lCMAccess.FirmCode = 0;
                // A null session is logged together with the CodeMeter last error code.
                lSession = lApi.CmAccess((CmAccessOption.CMACCESS_LOCAL), lCMAccess);
                if (lSession == null)
                {
                    if (sQuiet)
                    {
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, ( "RegisterCMActLicense" ), ( "Error accessing local codemeter subsystem, Error : " + lApi.CmGetLastErrorCode().ToString() ));
                    }
                    else
                    {
                        _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, ( "RegisterCMActLicense" ), ( "Error accessing local codemeter subsystem, error : " + lApi.CmGetLastErrorCode().ToString() ));
                    }
                    return false;
                }
                // Reads the whole file into memory. Convert.ToInt32 throws for files of 2 GB or
                // more, which ends in the catch. The array allocated first is replaced by the
                // ReadBytes result.
                System.IO.FileStream lFileStream = System.IO.File.OpenRead( sLicenseFilePath );
                System.IO.BinaryReader lBinaryReader = new System.IO.BinaryReader( lFileStream );
                byte[] lActInfoIn = new byte[ lFileStream.Length ];
                lActInfoIn = lBinaryReader.ReadBytes( System.Convert.ToInt32( lFileStream.Length ) );
                lBinaryReader.Close();
                lFileStream.Close();
                // Passes the raw file bytes to CmActLicenseControl with the LOCAL_ONLY and
                // CONT_SET_PERIOD options. Its boolean result alone decides success.
                bool lSuccessFlag = lApi.CmActLicenseControl( lSession, ( CmActLicenseControlOption.CMACT_CTRL_LOCAL_ONLY | CmActLicenseControlOption.CMACT_CTRL_CONT_SET_PERIOD ), lActInfoIn, out lActInfoOut );
                if (!lSuccessFlag)
                {
                    if (sQuiet)
                    {
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "RegisterCMActLicense", "Error registering new license , error : " + lApi.CmGetLastErrorCode().ToString());
                    }
                    else
                    {
                        _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "RegisterCMActLicense", "Error registering new license , error : " + lApi.CmGetLastErrorCode().ToString());
                    }
                    return false;
                }
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "RegisterCMActLicense", "Successfully registered new license.");
                return true;
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "RegisterCMActLicense", e.Message);
                if (!sQuiet)
                {
                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "RegisterActLicense", "Could not register CMAct license " + System.IO.Path.GetFileName(sLicenseFilePath));
                }
                return false;
            }
            finally
            {
                // The session is released in every outcome, including the early returns inside the
                // try.
                if(lSession!=null)
                    lApi.CmRelease(lSession);
            }
        }

        /// <summary>
        /// Makes sure a general license is usable. First it enumerates local containers; if there
        /// are none, it registers the default license file and enumerates again. If there are still
        /// none, it restarts the CodeMeter service and exits the application when the service will
        /// not run. It then looks for an active license, and if none is found it tries the default,
        /// first emergency and second emergency files in turn. As a last resort the user picks a
        /// file. It returns true as soon as a license is found or a file registers.
        /// </summary>
        public bool CheckOrInstallLicense(bool sIsInternetAvailable, UInt32 sLicPC, String sLicFileNameGeneralDefault, String sLicFileNameGeneralEmergency01, String sLicFileNameGeneralEmergency02,
            Boolean sQuiet = false)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "");
            try
            {
                JSCMProductItem lJSActiveLicenseWithZeroUsers = null;
                String lLicenseSearchPath = "";
                Boolean lSuccessflag = false;

                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "Before retrieving all available WIBU sticks");
                if (JSGItems.PDebugStartup)
                {
                    System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(1)");
                }
                DateTime lMaxTime;
                // sIsInternetAvailable is passed as the update flag and, inverted, as the
                // check-required flag. Certified time is therefore updated exactly when the caller
                // says internet is available: true gives an update without a check, false gives no
                // update. Both sLicPC and CLicPCJSGeneral act as product filters.
                GetAllBoxInfos(false, JSWIBU.EStickSearchOrder.Local, true, true, true, sLicPC, CLicPCJSGeneral, null, sIsInternetAvailable, !sIsInternetAvailable, out lMaxTime);

                // No matching local container was found. If the default license file exists and
                // imports, enumeration is repeated so PCMSticks reflects the new container.
                if (PCMSticks.Count == 0)
                {
                    lLicenseSearchPath = DetermineCMActLicensesSearchPath(sLicFileNameGeneralDefault);
                    if (System.IO.File.Exists(System.IO.Path.Combine(lLicenseSearchPath, sLicFileNameGeneralDefault)) &&
                        RegisterCMActLicense(sQuiet, System.IO.Path.Combine(lLicenseSearchPath, sLicFileNameGeneralDefault)))
                    {
                        GetAllBoxInfos(false, JSWIBU.EStickSearchOrder.Local, true, true, true, sLicPC, CLicPCJSGeneral, null, sIsInternetAvailable, !sIsInternetAvailable, out lMaxTime);
                    }
                }
                // Checked again after the registration attempt, which may have produced a
                // container.
                if (PCMSticks.Count == 0)
                {
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "No WIBU sticks could be found !");
                    if (JSGItems.PDebugStartup)
                    {
                        System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(2)");
                    }
                    // Restarts the CodeMeter service, passing 30 to each step. This runs whenever
                    // there is still no container.
                    JSGItems.StopService(CCodemeterServiceName, 30);
                    JSGItems.StartService(CCodemeterServiceName, 30);
                    if (!JSGItems.IsServiceRunning(CCodemeterServiceName))
                    {
                        _Log(JSGItems.ELogMsgType.UserError, JSGItems.ELogPriority.Highest, "CheckOrInstallLicense", JSGItems.Translate("SM0102"));
                        // If the service does not come back, the WPF application is shut down and
                        // the process exits with code 0. The return after Exit is never reached.
                        System.Windows.Application.Current.Shutdown();
                        System.Environment.Exit(0);
                        return false;
                    }
                    else
                    {
                        // A third enumeration, now with sOnlyRetrieveActiveBoxes false, so
                        // containers whose status is not active are listed too.
                        GetAllBoxInfos(false, JSWIBU.EStickSearchOrder.Local, false, true, true, sLicPC, CLicPCJSGeneral, null, sIsInternetAvailable, !sIsInternetAvailable, out lMaxTime);
                    }
                }
                else
                {
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "Found " + PCMSticks.Count.ToString() + " WIBU sticks.");
                }
                if (JSGItems.PDebugStartup)
                {
                    System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(6)");
                }
                // GetActiveLicense enumerates only when this instance's list is empty, so it
                // normally reuses the Local-only results above even though LocalLAN is passed.
                // sQuiet is the inverse of debug mode. A candidate needs at least one free license
                // or must sit on the allocated stick.
                lJSActiveLicenseWithZeroUsers = GetActiveLicense(!JSGItems.PDebugmode, this, JSWIBU.EStickSearchOrder.LocalLAN, true, true, CLicPCJSGeneral, null, null, false, false, 1);
                if (lJSActiveLicenseWithZeroUsers != null)
                {
                    lSuccessflag = true;
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "Found an active selneto general license (PC " + CLicPCJSGeneral.ToString() + ")");
                    if (JSGItems.PDebugStartup)
                    {
                        System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(10)");
                    }
                }
                else
                {
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "Could not find an active selneto general license (PC " + CLicPCJSGeneral.ToString() + ")");
                    if (JSGItems.PDebugStartup)
                    {
                        System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(11)");
                    }
                    // Each registration below returns true as soon as its import succeeds. The
                    // list is not enumerated again before the method returns.
                    lLicenseSearchPath = DetermineCMActLicensesSearchPath(sLicFileNameGeneralDefault);
                    if (System.IO.File.Exists(System.IO.Path.Combine(lLicenseSearchPath, sLicFileNameGeneralDefault)) &&
                        RegisterCMActLicense(sQuiet, System.IO.Path.Combine(lLicenseSearchPath, sLicFileNameGeneralDefault)))
                    {
                        lSuccessflag = true;
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "Successfully register default selneto general license (PC " + CLicPCJSGeneral.ToString() + ")");
                        if (JSGItems.PDebugStartup)
                        {
                            System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(12)");
                        }
                    }
                    if (!lSuccessflag)
                    {
                        // Tried only when the default file was missing or failed to import.
                        lLicenseSearchPath = DetermineCMActLicensesSearchPath(sLicFileNameGeneralEmergency01);
                        if (System.IO.File.Exists(System.IO.Path.Combine(lLicenseSearchPath, sLicFileNameGeneralEmergency01)) &&
                                    RegisterCMActLicense(sQuiet, System.IO.Path.Combine(lLicenseSearchPath, sLicFileNameGeneralEmergency01)))
                        {
                            lSuccessflag = true;
                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "Successfully register first emergency selneto general license (PC " + CLicPCJSGeneral.ToString() + ")");
                            if (JSGItems.PDebugStartup)
                            {
                                System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(13)");
                            }
                        }
                    }
                    if (!lSuccessflag)
                    {
                        lLicenseSearchPath = DetermineCMActLicensesSearchPath(sLicFileNameGeneralEmergency02);
                        // Unlike the previous two steps, this one also logs when the file exists
                        // but fails to import.
                        if (System.IO.File.Exists(System.IO.Path.Combine(lLicenseSearchPath, sLicFileNameGeneralEmergency02)))
                        {
                            if (RegisterCMActLicense(sQuiet, System.IO.Path.Combine(lLicenseSearchPath, sLicFileNameGeneralEmergency02)))
                            {
                                lSuccessflag = true;
                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "Successfully register second emergency selneto general license (PC " + sLicPC.ToString() + ")");
                                if (JSGItems.PDebugStartup)
                                {
                                    System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(14)");
                                }
                            }
                            else
                            {
                                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "No selneto general license (PC " + sLicPC.ToString() + ") could be registered.");
                                if (JSGItems.PDebugStartup)
                                {
                                    System.Windows.MessageBox.Show(JSWIBU.CClassname + ".CheckOrInstallLicense(15)");
                                }
                            }
                        }
                    }
                }
                if (lSuccessflag)
                    return true;
                else
                {
                    try
                    {
                        // The dialog starts in the license directory under the application
                        // directory and filters by the default license file's extension. A
                        // cancelled dialog gives null or an empty array, which leads to an empty
                        // path that File.Exists rejects.
                        string lPerhapsCanceledPath = JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppConfigLicenseDirPath, "");
                        string[] lLicenseFileName = GenericDialog.ShowModalFileOpenDialog(JSGItems.Translate("SM0141"), GenericDialog.ESymbolImage.Search, null, HorizontalAlignment.Left, null, "", "", "", JSGItems.Translate("SL0063"), lPerhapsCanceledPath, "", JSGItems.Translate("SL0064"), System.IO.Path.GetExtension(sLicFileNameGeneralDefault), false, true);
                        if (lLicenseFileName != null && lLicenseFileName.Length >= 1)
                        {
                            lPerhapsCanceledPath = lLicenseFileName[0];
                        }
                        else
                        {
                            lPerhapsCanceledPath = "";
                        }
                        if (System.IO.File.Exists(lPerhapsCanceledPath))
                        {
                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "About to register license in " + lPerhapsCanceledPath);
                            // The import result for the picked file is the final result; the list
                            // is not re-enumerated.
                            lSuccessflag = RegisterCMActLicense(sQuiet, lPerhapsCanceledPath);
                            return lSuccessflag;
                        }
                        else
                        {
                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "CheckOrInstallLicense", "License file could not be found in " + lPerhapsCanceledPath);
                        }
                    }
                    catch (Exception e)
                    {
                        _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "CheckOrInstallLicense(16)", e.Message);
                    }
                }
                // Reached when the user picked nothing usable or the dialog threw.
                return false;
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "CheckOrInstallLicense(17)", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the first directory that holds the given license file. It checks the license
        /// folder under the application directory, then the updates folder there, then the company
        /// and application folder under the setup root. When none holds the file, or on an
        /// exception, it returns an empty string.
        /// </summary>
        private String DetermineCMActLicensesSearchPath(String sCMActLicenseFileName)
        {
            String lLicenseSearchPath = "";
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "DetermineCMActLicensesSearchPath", "");
                lLicenseSearchPath = JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppConfigLicenseDirPath, ""); 

                if (!System.IO.File.Exists(System.IO.Path.Combine(lLicenseSearchPath, sCMActLicenseFileName)))
                {
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "DetermineCMActLicensesSearchPath(1)", "The license (" + sCMActLicenseFileName + ")is not available in the installation target directory.");
                    if (System.IO.File.Exists(JSGItems.CombinePath(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppUpdatesDirName, sCMActLicenseFileName)))
                    {
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "DetermineCMActLicensesSearchPath(2)", "The license (" + sCMActLicenseFileName + ")is available in installation target updates directory.");
                        lLicenseSearchPath = System.IO.Path.Combine(JSGItems.PJSGItems.PAppDirPath, JSGItems.CAppUpdatesDirName);
                    }
                    else
                    {
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "DetermineCMActLicensesSearchPath(3)", "The license (" + sCMActLicenseFileName + ")is not available in installation target updates directory.");
                        if (System.IO.File.Exists(System.IO.Path.Combine(JSGItems.CombinePath(JSGItems.PInstallationSetupRootPath, JSGItems.PJSGItems.PSetupCompanyInstallationDirName, JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort), sCMActLicenseFileName)))
                        {
                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "DetermineCMActLicensesSearchPath(4)", "The license (" + sCMActLicenseFileName + ")is available in Setup directory.");
                            lLicenseSearchPath = JSGItems.CombinePath(JSGItems.PInstallationSetupRootPath, JSGItems.PJSGItems.PSetupCompanyInstallationDirName, JSGItems.PJSGItems.PNameOfApplicationInSoftwareShort);
                        }
                        else
                        {
                            _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "DetermineCMActLicensesSearchPath(5)", "The license (" + sCMActLicenseFileName + ")is not available in setup directory.");
                            // Callers combine this empty result with the file name. Path.Combine
                            // with an empty first part yields the bare name, so File.Exists then
                            // checks the current working directory.
                            lLicenseSearchPath = "";
                        }
                    }
                }
                else
                {
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "DetermineCMActLicensesSearchPath(6)", "The license (" + sCMActLicenseFileName + ")is available in installation target directory.");
                }
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "DetermineCMActLicensesSearchPath", e.Message);
                lLicenseSearchPath = "";
            }
            return lLicenseSearchPath;
        }

        /// <summary>
        /// Removes CmAct containers (firm code CJSFirmCodeAct) that carry a matching product item.
        /// With sOnlyUsagePeriodLicenses false every matching item qualifies. With it true the item
        /// needs a usage period above 0, and if sOnlyElapsedUsagePeriodLicenses is also true, its
        /// PValidUntil must be at or before lMaxTime. The method returns true when the loop
        /// finishes, whatever RemoveActStick reports, and false only on an exception.
        /// </summary>
        public static Boolean RemoveCMActUsagePeriodLicenses(bool sQuiet, JSWIBU sJSWIBU, JSWIBU.EStickSearchOrder sEStickSearchOrder,
            UInt32? sOnlyWhichHasProductCode1, UInt32? sOnlyWhichHasProductCode2, UInt32? sOnlyWhichHasProductCode3,
            Boolean sUpdateCertifiedTime, Boolean sInternetCheckRequired, Boolean sOnlyUsagePeriodLicenses, Boolean sOnlyElapsedUsagePeriodLicenses)
        {
            DateTime lMaxTime;
            JSWIBU lJSWIBU;
            Boolean lRetValue;
            try
            {
                lMaxTime = DateTime.Now;
                lJSWIBU = sJSWIBU;
                if (lJSWIBU == null)
                {
                    lJSWIBU = new JSWIBU();
                }
                // Enumerates only when the list is empty, searching CmAct containers only and
                // including inactive ones. Otherwise lMaxTime stays at the current clock.
                if (lJSWIBU.PCMSticks.Count == 0)
                {
                    lJSWIBU.GetAllBoxInfos(sQuiet, sEStickSearchOrder, false, false, true, sOnlyWhichHasProductCode1, sOnlyWhichHasProductCode2, sOnlyWhichHasProductCode3, sUpdateCertifiedTime, sInternetCheckRequired, out lMaxTime);
                }
                foreach (JSCMStick lJSCMStick in lJSWIBU.PCMSticks)
                {
                    // Only CmAct containers qualify, so USB sticks are never passed on;
                    // RemoveActStick would refuse them anyway.
                    if (lJSCMStick.PFirmCode == JSWIBU.CJSFirmCodeAct)
                    {
                        foreach (JSCMProductItem lProductItem in lJSCMStick.PCMProductItems)
                        {
                            // When any product filter is set, an item must equal one of the three
                            // codes; a null filter never matches. With filters (5000, null, null),
                            // an item with code 5000 is kept and one with 6000 is skipped.
                            if (sOnlyWhichHasProductCode1 != null || sOnlyWhichHasProductCode2 != null || sOnlyWhichHasProductCode3 != null)
                            {
                                if (lProductItem.PProductCode != sOnlyWhichHasProductCode1 &&
                                    lProductItem.PProductCode != sOnlyWhichHasProductCode2 &&
                                    lProductItem.PProductCode != sOnlyWhichHasProductCode3)
                                {
                                    continue;
                                }
                            }

                            // With both flags true, an item with a 30-day usage period whose
                            // PValidUntil is one hour before lMaxTime is removed. An item with no
                            // usage period (0 seconds), or one still valid, is kept.
                            if (!sOnlyUsagePeriodLicenses ||
                               (sOnlyUsagePeriodLicenses && (lProductItem.PUsagePeriodInSecs > 0 &&
                                                               (!sOnlyElapsedUsagePeriodLicenses ||
                                                                (sOnlyElapsedUsagePeriodLicenses && lProductItem.PValidUntil <= lMaxTime)))))
                            {
                                // RemoveActStick acts on the whole container, so a container with
                                // two qualifying items is passed to it twice.
                                RemoveActStick(lJSCMStick);
                            }
                        }
                    }
                }
                lRetValue = true ;
            }
            catch (Exception e)
            {
                lRetValue = false; // Something unexpected should have happened. It is considered as an error.
            }
            return lRetValue;
        }

        /// <summary>
        /// Deletes one CmAct container; USB containers are refused at once. The container is opened
        /// by its box info, the opened box's serial must equal the stick's serial, and its status
        /// must show neither time manipulation flag nor NOT_FIRST. Only then is CMACT_CTRL_REMOVE
        /// issued. On success the stick is marked inactive and true is returned; every other path,
        /// including exceptions, returns false.
        /// </summary>
        public static bool RemoveActStick(
            JSCMStick sJSCMStick)
        {
            if (sJSCMStick.PIsUSBStick)
            {
                return false;
            }
            CodeMeter.Api lApi = new CodeMeter.Api();
            CodeMeter.HCMSysEntry lSession = null;
            try
            {
                CodeMeter.CmAccess lCMAccess = new CodeMeter.CmAccess();
                lCMAccess.Ctrl = CodeMeter.CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE | CodeMeter.CmAccess.Option.CMACC_CTRL_CODE_CONTAINER_ONLY;
                lCMAccess.FirmCode = 0;
                lCMAccess.ProductCode = 0;
                lCMAccess.BoxInfo = sJSCMStick.PCMBoxInfo;
                // PLocalLicense, set during enumeration, decides whether the container is reached
                // locally or over the network.
                if (sJSCMStick.PLocalLicense == true)
                {
                    lSession = lApi.CmAccess((CmAccessOption.CMACCESS_LOCAL), lCMAccess);
                }
                else
                {
                    lSession = lApi.CmAccess((CmAccessOption.CMACCESS_LAN), lCMAccess);
                }
                if (lSession != null)
                {
                    CodeMeter.CmBoxInfo lCurrentBoxInfo = (CodeMeter.CmBoxInfo)lApi.CmGetInfo(lSession, CodeMeter.CmGetInfoOption.CMGETINFO_BOXINFO);
                    // Serials are compared as mask-serial strings, the same form GetAllBoxInfos
                    // stores: 130-12345 for mask 130 and serial 12345.
                    if (sJSCMStick.PSerialNo == lCurrentBoxInfo.BoxMask + "-" + lCurrentBoxInfo.SerialNumber)
                    {
                        CmBoxStatus lBoxStatus = (CmBoxStatus)lApi.CmGetInfo(lSession, CmGetInfoOption.CMGETINFO_BOXSTATUS);
                        if (lBoxStatus != null)
                        {
                            bool lIsTimeManipulated = ((lBoxStatus.Status & CmBoxStatusCode.CM_BOX_STATUS_TIME_MANIP_1) == CmBoxStatusCode.CM_BOX_STATUS_TIME_MANIP_1);
                            bool lIsTimeManipulated2 = ((lBoxStatus.Status & CmBoxStatusCode.CM_BOX_STATUS_TIME_MANIP_3) == CmBoxStatusCode.CM_BOX_STATUS_TIME_MANIP_3);
                            bool lIsNotFirst = ((lBoxStatus.Status & CmBoxStatusCode.CM_BOX_STATUS_NOT_FIRST) == CmBoxStatusCode.CM_BOX_STATUS_NOT_FIRST);
                            // Removal is attempted only when the status passes the same three-flag
                            // test GetAllBoxInfos uses to mark a box active.
                            if (!lIsTimeManipulated && !lIsTimeManipulated2 && !lIsNotFirst)
                            {
                                UInt32 lAddReduceTime = 1;
                                // REACCESS_DISABLE is combined with REMOVE, and 1 is passed as the
                                // add/reduce time value. A false result is logged with the last
                                // CodeMeter error code.
                                bool lSuccessflag = lApi.CmActLicenseControl(lSession, CmActLicenseControlOption.CMACT_CTRL_REMOVE | CmActLicenseControlOption.CMACT_CTRL_REACCESS_DISABLE, lAddReduceTime);
                                if (!lSuccessflag)
                                {
                                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "RemoveActLicense", "Error removing CMAct-Stick (" + sJSCMStick.PSerialNo + "), error : " + lApi.CmGetLastErrorCode().ToString());
                                }
                                else
                                {
                                    // Marking the in-memory stick inactive makes lookups that skip
                                    // inactive sticks stop using it without a new enumeration.
                                    sJSCMStick.PIsBoxActive = false;
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                lApi.CmRelease(lSession);
            }
        }

        /// <summary>
        /// Clears PCMSticks and rebuilds it from the containers reachable under the given search
        /// order, then fills in license usage through SyncLicenseUsage. It returns the number of
        /// entries in PCMSticks, or -1 for an unknown search order, a failed box query or an
        /// exception. sMaxBoxTime receives the latest box time seen, or the current clock when none
        /// was read, and is copied to PMaxBoxTime in every case.
        /// </summary>
        public int GetAllBoxInfos(bool sQuiet, EStickSearchOrder sEStickSearchOrder, Boolean sOnlyRetrieveActiveBoxes, Boolean sRetrieveCMSticks, Boolean sRetrieveCMAct,
            UInt32? sOnlyWhichHasProductCode1, UInt32? sOnlyWhichHasProductCode2, UInt32? sOnlyWhichHasProductCode3,
            Boolean sUpdateCertifiedTime, Boolean sInternetCheckRequired, out System.DateTime sMaxBoxTime)
        {
            CodeMeter.Api lApi = new CodeMeter.Api();
            CodeMeter.HCMSysEntry lSession = null;
            CodeMeter.HCMSysEntry lSession2 = null;
            CodeMeter.HCMSysEntry lSession3 = null;
            CodeMeter.HCMSysEntry lSession4 = null;
            sMaxBoxTime = DateTime.MinValue;
            try
            {
                // Because the list is cleared first, a failed run leaves it empty or partly
                // filled. Callers that enumerate only on an empty list will then try again on
                // their next call.
                PCMSticks.Clear();
                bool lUpdateCertifiedTime = false;
                // Certified time is updated only when requested and, if an internet check is
                // required, only when JSGItems.IsInternetAvailable succeeds.
                if (sUpdateCertifiedTime)
                {
                    if (sInternetCheckRequired)
                    {
                        if (JSGItems.IsInternetAvailable(InternetConnectivity.EWhichConnectionTestLogic.Default, -1, "", "", true, true))
                        {
                            lUpdateCertifiedTime = true;
                        }
                    }
                    else
                    {
                        lUpdateCertifiedTime = true;
                    }
                }

                CodeMeter.CmAccess lCMAccess = new CodeMeter.CmAccess();
                CodeMeter.CmBoxInfo[] lRetrievedBoxes = null;
                CodeMeter.CmAccessOption lCMAccessOption;
                bool lIsLocal = false;
                int lNrOfLoops;
                // Local and LAN run one pass each. LocalLAN runs a local pass and then a network
                // pass, and LANLocal the reverse. lCMAccessOption keeps the combined option and is
                // used for the per-box sessions in both passes.
                if (sEStickSearchOrder == EStickSearchOrder.Local) 
                {
                    lCMAccessOption = CmAccessOption.CMACCESS_LOCAL;
                    lIsLocal = true;
                    lNrOfLoops = 1;
                }
                else
                {
                    if (sEStickSearchOrder == EStickSearchOrder.LocalLAN) 
                    {
                        lCMAccessOption = CmAccessOption.CMACCESS_LOCALLAN;
                        lIsLocal = true;
                        lNrOfLoops = 2;
                    }
                    else
                    {
                        if (sEStickSearchOrder == EStickSearchOrder.LAN) 
                        {
                            lCMAccessOption = CmAccessOption.CMACCESS_LAN;
                            lIsLocal = false;
                            lNrOfLoops = 1;
                        }
                        else
                        {
                            if (sEStickSearchOrder == EStickSearchOrder.LANLocal)
                            {
                                lCMAccessOption = CmAccessOption.CMACCESS_LANLOCAL;
                                lIsLocal = false;
                                lNrOfLoops = 2;
                            }
                            else
                            {
                                return -1;
                            }
                        }
                    }
                }
                // Stored for SyncLicenseUsage, which runs at the end of this method.
                _LastUsedCmAccessOption = lCMAccessOption;
                for (int lCount = 0; lCount < lNrOfLoops; lCount++)
                {
                    // The second pass flips the scope: LocalLAN goes from local to LAN, and
                    // LANLocal from LAN to local.
                    if (lCount == 1)
                    {
                        lIsLocal = !lIsLocal;
                    }
                    // Firm code 0 with device-only access opens the CodeMeter subsystem for this
                    // scope, and the boxes are listed from that session.
                    lCMAccess.FirmCode = 0;
                    lCMAccess.Ctrl = CodeMeter.CmAccess.Option.CMACC_CTRL_CODEMETER_DEVICE_ONLY | CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE;
                    if (lIsLocal)
                    {
                        lSession = lApi.CmAccess((CmAccessOption.CMACCESS_LOCAL), lCMAccess);
                    }
                    else
                    {
                        lSession = lApi.CmAccess((CmAccessOption.CMACCESS_LAN), lCMAccess);
                    }
                    // A scope whose subsystem session cannot be opened is skipped, and the other
                    // pass still runs.
                    if (lSession == null)
                    {
                        continue;
                    }

                    // Both container kinds use the CodeMeter-types scope, sticks alone the USB
                    // scope, and CmAct alone the other-local scope. With neither flag no query is
                    // made, and lRetrievedBoxes keeps its previous value, which is null on the
                    // first pass.
                    if (sRetrieveCMSticks && sRetrieveCMAct != false)
                    {
                        lRetrievedBoxes = lApi.CmGetBoxes(lSession, CmGetBoxesOption.CM_GETBOX_SCOPE_CODEMETER_TYPES);
                    }
                    else if (sRetrieveCMSticks)
                    {
                        lRetrievedBoxes = lApi.CmGetBoxes(lSession, CmGetBoxesOption.CM_GETBOX_SCOPE_USB);
                    }
                    else if (sRetrieveCMAct)
                    {
                        lRetrievedBoxes = lApi.CmGetBoxes(lSession, CmGetBoxesOption.CM_GETBOX_SCOPE_OTHER_LOCAL);
                    }
                    if (lRetrievedBoxes == null || lRetrievedBoxes.Length == 0)
                    {
                        // An empty result because no containers exist just moves on to the next
                        // pass. Any other failure ends the whole run with -1 and keeps whatever
                        // earlier passes added.
                        if (((int)UCmResult.CMERROR_OLGA_NOCONTAINERS) == ((int)lApi.CmGetLastErrorCode()))
                        {
                            continue;
                        }
                        lApi.CmRelease(lSession);
                        return -1;
                    }

                    foreach (CmBoxInfo lBoxInfo in lRetrievedBoxes)
                    {
                        CmAccess lBoxCMAccess = new CmAccess();
                        lSession2 = null;
                        JSCMStick lJSCMStick = new JSCMStick();
                        // This mask-serial string is the identity the class uses everywhere to
                        // match sticks, cluster info and the allocated license.
                        lJSCMStick.PSerialNo = lBoxInfo.BoxMask + "-" + lBoxInfo.SerialNumber;
                        lJSCMStick.PLocalLicense = lIsLocal;
                        lJSCMStick.PIsBoxActive = false;
                        lJSCMStick.PCMBoxInfo = lBoxInfo;
                        // Masks up to 125 count as USB sticks and get firm code CJSFirmCodeStick
                        // below. Higher masks count as CmAct containers and get CJSFirmCodeAct.
                        if (lBoxInfo.BoxMask <= 125)
                            lJSCMStick.PIsUSBStick = true;
                        else
                            lJSCMStick.PIsUSBStick = false;

                        lBoxCMAccess.Ctrl = CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE | CmAccess.Option.CMACC_CTRL_CODE_CONTAINER_ONLY;
                        lBoxCMAccess.FirmCode = 0;
                        lBoxCMAccess.ProductCode = 0;
                        lBoxCMAccess.BoxInfo = lBoxInfo;
                        // A box that cannot be opened is skipped and never added.
                        lSession2 = lApi.CmAccess(lCMAccessOption, lBoxCMAccess);
                        if (lSession2 == null)
                        {
                            continue;
                        }
                        // The result of the certified time update is not checked; the box is read
                        // either way.
                        if (lUpdateCertifiedTime)
                        {
                            lApi.CmSetCertifiedTimeUpdate(lSession2, null);
                        }
                        CmBoxStatus lBoxStatus = (CmBoxStatus)lApi.CmGetInfo(lSession2, CmGetInfoOption.CMGETINFO_BOXSTATUS);
                        if (lBoxStatus != null)
                        {
                            bool lIsTimeManipulated = ((lBoxStatus.Status & CmBoxStatusCode.CM_BOX_STATUS_TIME_MANIP_1) == CmBoxStatusCode.CM_BOX_STATUS_TIME_MANIP_1);
                            bool lIsTimeManipulated2 = ((lBoxStatus.Status & CmBoxStatusCode.CM_BOX_STATUS_TIME_MANIP_3) == CmBoxStatusCode.CM_BOX_STATUS_TIME_MANIP_3);
                            bool lIsNotFirst = ((lBoxStatus.Status & CmBoxStatusCode.CM_BOX_STATUS_NOT_FIRST) == CmBoxStatusCode.CM_BOX_STATUS_NOT_FIRST);
                            // A box counts as active only when neither time manipulation flag nor
                            // NOT_FIRST is set. A missing status leaves it inactive.
                            if (!lIsTimeManipulated && !lIsTimeManipulated2 && !lIsNotFirst)
                            {
                                lJSCMStick.PIsBoxActive = true;
                            }
                        }

                        // With sOnlyRetrieveActiveBoxes set, inactive boxes are dropped here
                        // without being read or added.
                        if (!sOnlyRetrieveActiveBoxes || (sOnlyRetrieveActiveBoxes && lJSCMStick.PIsBoxActive))
                        {
                            CmBoxTime lCmBoxTime = (CmBoxTime)lApi.CmGetInfo(lSession2, CmGetInfoOption.CMGETINFO_FULLYEAR);
                            if (lCmBoxTime != null)
                            {
                                lJSCMStick.PSystemTime = lCmBoxTime.SystemTime.GetDateTime();
                                lJSCMStick.PBoxTime = lCmBoxTime.BoxTime.GetDateTime();

                                lJSCMStick.PCertifiedTime = lCmBoxTime.CertifiedTime.GetDateTime();

                                // Tracks the largest box time across all boxes and both passes;
                                // boxes at 10:02 and 10:05 give 10:05.
                                if (lJSCMStick.PBoxTime > sMaxBoxTime)
                                {
                                    sMaxBoxTime = lJSCMStick.PBoxTime;
                                }
                            }

                            CmAccess lCMAccess2 = new CmAccess();
                            lCMAccess2.Ctrl = CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE |
                                                CmAccess.Option.CMACC_CTRL_PRODUCTCODE_ACTIVE |
                                                CmAccess.Option.CMACC_CTRL_CODE_CONTAINER_ONLY;
                            lCMAccess2.BoxInfo = lBoxInfo;
                            if (lJSCMStick.PIsUSBStick)
                            {
                                lCMAccess2.FirmCode = CJSFirmCodeStick;
                            }
                            else
                            {
                                lCMAccess2.FirmCode = CJSFirmCodeAct;
                            }
                            lSession3 = lApi.CmAccess(lCMAccessOption, lCMAccess2);
                            if (lSession3 != null)
                            {
                                // Lists the entries for the firm code chosen above. An empty list
                                // adds nothing for this box.
                                CmBoxEntry[] lBoxEntries = lApi.CmGetBoxContents(lSession3, CmGetBoxContentsOption.CMGETBOXCONT_ALLFIRM_VISIBLE, lCMAccess2.FirmCode, lBoxInfo);
                                if (lBoxEntries.Length > 0)
                                {
                                    foreach (CmBoxEntry lBoxEntry in lBoxEntries)
                                    {
                                        // Only entries under the two known firm codes are
                                        // considered. Each one sets the stick's firm code and
                                        // text, so the last such entry wins.
                                        if (lBoxEntry.FirmCode == CJSFirmCodeStick || lBoxEntry.FirmCode == CJSFirmCodeAct)
                                        {
                                            lJSCMStick.PFirmCode = lBoxEntry.FirmCode;
                                            lJSCMStick.PFirmItemText = lBoxEntry.FirmItemText;
                                            // The product filter works as in the other methods: a
                                            // non-null filter must match the entry's product code,
                                            // and three null filters accept every entry.
                                            if (((sOnlyWhichHasProductCode1 != null && lBoxEntry.ProductCode == sOnlyWhichHasProductCode1.Value) ||
                                                (sOnlyWhichHasProductCode2 != null && lBoxEntry.ProductCode == sOnlyWhichHasProductCode2.Value) ||
                                                (sOnlyWhichHasProductCode3 != null && lBoxEntry.ProductCode == sOnlyWhichHasProductCode3.Value) ||
                                                (sOnlyWhichHasProductCode1 == null && sOnlyWhichHasProductCode2 == null && sOnlyWhichHasProductCode3 == null)))
                                            {
                                                // Entries with no product item options set are not
                                                // read, but the stick can still be added below.
                                                if (lBoxEntry.SetPios != 0)
                                                {
                                                    CmAccess lCMAccess3 = new CmAccess();
                                                    lCMAccess3.Ctrl = CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE | CmAccess.Option.CMACC_CTRL_CODE_CONTAINER_ONLY;
                                                    lCMAccess3.FirmCode = lBoxEntry.FirmCode;
                                                    lCMAccess3.ProductCode = lBoxEntry.ProductCode;
                                                    lCMAccess3.BoxInfo = lBoxInfo;
                                                    // A separate session per product item is opened to
                                                    // read its PIO info and content list, and it is
                                                    // released right after.
                                                    lSession4 = lApi.CmAccess(lCMAccessOption, lCMAccess3);
                                                    if (lSession3 != null)
                                                    {
                                                        CmBoxEntry lCmBoxEntry = (CmBoxEntry)lApi.CmGetInfo(lSession4, CmGetInfoOption.CMGETINFO_PIOINFO);
                                                        if (lCmBoxEntry != null)
                                                        {
                                                            JSCMProductItem lCMProductItem = new JSCMProductItem();
                                                            lCMProductItem.PParentJSCMStick = lJSCMStick;

                                                            // Each field is copied only when its SetPios bit is
                                                            // set, so unset fields keep the JSCMProductItem
                                                            // defaults. The unit counter comes from the box
                                                            // content entry, not from the PIO info.
                                                            if ((lCmBoxEntry.SetPios & PiosInfo.CM_PIOS_PRODUCTCODE) != 0)
                                                            {
                                                                lCMProductItem.PProductCode = lCmBoxEntry.ProductCode;
                                                            }

                                                            if ((lCmBoxEntry.SetPios & PiosInfo.CM_PIOS_FEATUREMAP) != 0)
                                                            {
                                                                lCMProductItem.PFeatureMap = JSGItems.BuildBitmaskFromUInt(lCmBoxEntry.FeatureMap);
                                                            }

                                                            if ((lCmBoxEntry.SetPios & PiosInfo.CM_PIOS_USAGEPERIOD_START) != 0)
                                                            {
                                                                lCMProductItem.PActivationTime = lCmBoxEntry.ActivationTime.GetDateTime();
                                                            }

                                                            if ((lCmBoxEntry.SetPios & PiosInfo.CM_PIOS_EXPIRATIONTIME) != 0)
                                                            {
                                                                lCMProductItem.PExpirationTime = lCmBoxEntry.ExpirationTime.GetDateTime();
                                                            }
                                                            if ((lBoxEntry.SetPios & PiosInfo.CM_PIOS_UNITCOUNTER) != 0)
                                                            {
                                                                lCMProductItem.PUnitCounter = lBoxEntry.UnitCounter;
                                                            }

                                                            CodeMeter.CmEntryData[] lCMEntryDataList = (CodeMeter.CmEntryData[])lApi.CmGetInfo(lSession4, CodeMeter.CmGetInfoOption.CMGETINFO_CONTENTLIST);
                                                            if (lCMEntryDataList.Length == 0)
                                                            {
                                                                lApi.CmGetLastErrorCode();
                                                            }
                                                            for (int lEntryIndex = 0; lEntryIndex < lCMEntryDataList.Length; lEntryIndex++)
                                                            {
                                                                String lInfo = "";
                                                                // Only usage-period entries are decoded. Firm,
                                                                // product and PIOv3 entries, and any other type, are
                                                                // ignored.
                                                                switch (CodeMeter.CmConvert.ToGlobalEntryOption((lCMEntryDataList[lEntryIndex].Ctrl & CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption.CM_GE_ALL))))
                                                                {
                                                                    case CodeMeter.GlobalEntryOption.CM_GE_FIRM:
                                                                        break;
                                                                    case CodeMeter.GlobalEntryOption.CM_GE_PRODUCT:
                                                                        break;
                                                                    case CodeMeter.GlobalEntryOption.CM_GE_PIOV3:
                                                                        break;
                                                                    case CodeMeter.GlobalEntryOption.CM_GE_USAGE_PERIOD:
                                                                        CodeMeter.CmUsagePeriod lUsagePeriod = new CodeMeter.CmUsagePeriod();
                                                                        lUsagePeriod.ReadFrom(lCMEntryDataList[lEntryIndex]);
                                                                        // The period is in seconds. For example, 2592000
                                                                        // seconds shows as 30 days in the log text, since
                                                                        // 2592000 / 86400 = 30.
                                                                        lCMProductItem.PUsagePeriodInSecs = System.Convert.ToUInt64(lUsagePeriod.Period);
                                                                        lInfo = String.Format("Usage Period (#={0}, Dependency: 0x{1:X2}): Interval = {2} days ({3} seconds); ", lCMEntryDataList[lEntryIndex].DataLen, lCMEntryDataList[lEntryIndex].Dependency, System.Convert.ToUInt32(lUsagePeriod.Period) / 86400, lUsagePeriod.Period);

                                                                        // A start time of 0 seconds means the period has not
                                                                        // started yet, so PUsagePeriodStarttime stays null
                                                                        // and the text says inactive.
                                                                        if (System.Convert.ToInt32(lUsagePeriod.StartTime.SecondsSince01_01_2000) != 0)
                                                                        {
                                                                            lInfo += String.Format("StartTime = " + lUsagePeriod.StartTime.GetDateTime().ToString());
                                                                            lCMProductItem.PUsagePeriodStarttime = lUsagePeriod.StartTime.GetDateTime();
                                                                        }
                                                                        else
                                                                        {
                                                                            lInfo += "inactive";
                                                                            lCMProductItem.PUsagePeriodStarttime = null;
                                                                        }
                                                                        break;
                                                                    default:
                                                                        break;
                                                                }
                                                            }
                                                            // With sOnlyRetrieveActiveBoxes set, items whose
                                                            // PValidUntil is not after the current clock are not
                                                            // kept.
                                                            if (!sOnlyRetrieveActiveBoxes || (sOnlyRetrieveActiveBoxes && lCMProductItem.PValidUntil > System.DateTime.Now))
                                                            {
                                                                lJSCMStick.PCMProductItems.Add(lCMProductItem);
                                                            }
                                                        } // if (lCmBoxEntry!=null)
                                                    } // if (lSession3!=null)
                                                    lApi.CmRelease(lSession4);
                                                } // if (lBoxEntry.SetPios != 0)
                                            } // if any product with valid pios
                                            // This add sits inside the entry loop, so the stick is
                                            // added once per qualifying entry and can appear
                                            // several times. With a product filter, it is added
                                            // only once it holds at least one item.
                                            if ((sOnlyWhichHasProductCode1 == null && sOnlyWhichHasProductCode2 == null && sOnlyWhichHasProductCode3 == null)
                                                || lJSCMStick.PCMProductItems.Count > 0)
                                            {
                                                PCMSticks.Add(lJSCMStick);
                                            }
                                        } // if( lBoxEntry.FirmCode == CJSFirmCodeStick || lBoxEntry.FirmCode == CJSFirmCodeAct )
                                    } // foreach
                                }// if (lBoxEntries.Length > 0) // Entries found
                                lApi.CmRelease(lSession3);
                            } // if (lSession3!=null)
                            lApi.CmRelease(lSession2);
                        } // if (!sOnlyRetrieveActiveBoxes || (sOnlyRetrieveActiveBoxes && lJSCMStick.PIsBoxActive))
                    }  // Loop through all newly retrieved boxes
                    lApi.CmRelease(lSession);
                }
                // Usage counts are filled in for all collected items before the count is returned;
                // the sync result is not checked.
                SyncLicenseUsage(sQuiet);
                return PCMSticks.Count;
            }
            catch (Exception e)
            {
                return -1;
            }
            finally
            {
                // The handle variables are not cleared after the releases inside the loop, so
                // these calls can hit handles that were already released. Each call is wrapped so
                // an exception here cannot replace the method's result.
                if (lSession != null)
                {
                    try { lApi.CmRelease(lSession); }
                    catch { }
                }
                if (lSession2 != null)
                {
                    try { lApi.CmRelease(lSession2); }
                    catch { }
                }
                if (lSession3 != null)
                {
                    try { lApi.CmRelease(lSession3); }
                    catch { }
                }
                if (lSession4 != null)
                {
                    try { lApi.CmRelease(lSession4); }
                    catch { }
                }
                // An empty run yields the current clock instead of DateTime.MinValue, so
                // PMaxBoxTime never holds MinValue after an enumeration.
                if (sMaxBoxTime == System.DateTime.MinValue)
                {
                    sMaxBoxTime = System.DateTime.Now;
                }
                PMaxBoxTime = sMaxBoxTime;
            }
        }

        /// <summary>
        /// Fills license quantity and usage counters on the product items in PCMSticks from
        /// CodeMeter's cluster info. An empty list returns true without opening a session. A failed
        /// session, missing cluster info or any exception returns false.
        /// </summary>
        public Boolean SyncLicenseUsage(bool sQuiet)
        {
            CodeMeter.Api lApi = new CodeMeter.Api();
            CodeMeter.HCMSysEntry lSession = null;
            try
            {
                if (PCMSticks.Count == 0)
                {
                    return true;
                }
                CodeMeter.CmAccess lCMAccess = new CodeMeter.CmAccess();
                CodeMeter.CmNetInfoCluster[] lCmNetInfoClusterArray = null;
                lCMAccess.FirmCode = 0;
                lCMAccess.Ctrl = CodeMeter.CmAccess.Option.CMACC_CTRL_CODEMETER_DEVICE_ONLY | CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE;
                // Opened with the access option of the last GetAllBoxInfos run, so counts come
                // from the same scope. Before any run the option defaults to LOCALLAN.
                lSession = lApi.CmAccess(_LastUsedCmAccessOption, lCMAccess);
                if (lSession == null)
                {
                    return false;
                }
                lCmNetInfoClusterArray = (CodeMeter.CmNetInfoCluster[])lApi.CmGetInfo(lSession, CodeMeter.CmGetInfoOption.CMGETINFO_INFO_CLUSTER);
                if (lCmNetInfoClusterArray == null)
                {
                    return false;
                }
                foreach (CodeMeter.CmNetInfoCluster lCmNetInfoCluster in lCmNetInfoClusterArray)
                {
                    foreach (JSCMStick lJSCMStick in PCMSticks)
                    {
                        // A cluster entry matches a stick by mask-serial and firm code, then a
                        // product item by product code. Every matching item is updated, so nested
                        // loops cover clusters times sticks times items.
                        if (lJSCMStick.PSerialNo == lCmNetInfoCluster.Mask + "-" + lCmNetInfoCluster.Serial && lJSCMStick.PFirmCode == lCmNetInfoCluster.FirmCode)
                        {
                            foreach (JSCMProductItem lJSCMProductItem in lJSCMStick.PCMProductItems)
                            {
                                if (lJSCMProductItem.PProductCode == lCmNetInfoCluster.ProductCode)
                                {
                                    lJSCMProductItem.PLicenseQuantity = lCmNetInfoCluster.LicenseQuantity;
                                    lJSCMProductItem.PTotalLicenses = lCmNetInfoCluster.TotalLicenses;
                                    lJSCMProductItem.PUsedLicenses = lCmNetInfoCluster.UsedLicenses;
                                    lJSCMProductItem.PFreeLicenses = lCmNetInfoCluster.FreeLicenses;
                                    lJSCMProductItem.PExclusiveLicenses = lCmNetInfoCluster.ExclusiveLicenses;
                                    lJSCMProductItem.PNoUserLimitLicenses = lCmNetInfoCluster.NoUserLimitLicenses;
                                    lJSCMProductItem.PStationShareLicenses = lCmNetInfoCluster.StationShareLicenses;
                                    lJSCMProductItem.PUserLimitLicenses = lCmNetInfoCluster.UserLimitLicenses;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                if (lSession != null)
                {
                    lApi.CmRelease(lSession);
                }
            }
        }

        /// <summary>
        /// Triggers a certified time update on one container and returns its new certified time as
        /// DateTime ticks. It returns 0 for an unknown search order. It returns -1 when the
        /// internet check fails, no session or box is found, no update succeeds or an exception
        /// occurs. A null sSerialNo throws inside the try and also ends in -1.
        /// </summary>
        public static Int64 UpdateCertifiedTime(
            bool sQuiet, bool sInternetCheckRequired, EStickSearchOrder sEStickSearchOrder, String sSerialNo, UInt32? sFC)
        {
            CodeMeter.Api lApi = new CodeMeter.Api();
            CodeMeter.HCMSysEntry lSession = null;
            CodeMeter.HCMSysEntry lSession2 = null;
            try
            {
                Boolean lInternetAvailableCheckOKFlag = false;
                // With no check required the update proceeds unconditionally; otherwise a failed
                // check skips straight to the final -1.
                if (sInternetCheckRequired)
                {
                    lInternetAvailableCheckOKFlag = JSGItems.IsInternetAvailable(InternetConnectivity.EWhichConnectionTestLogic.Default, -1, "", "", true, true);
                }
                else 
                {
                    lInternetAvailableCheckOKFlag = true;
                }
                if(lInternetAvailableCheckOKFlag)
                {
                    CodeMeter.CmAccess lCMAccess = new CodeMeter.CmAccess();
                    CodeMeter.CmBoxInfo[] lBoxes = null;
                    CodeMeter.CmBoxInfo lJSBoxInfo = null;

                    lCMAccess.Ctrl = CodeMeter.CmAccess.Option.CMACC_CTRL_CODEMETER_DEVICE_ONLY | CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE;
                    lCMAccess.FirmCode = 0;
                    // CMACCESS_ALL is only the starting value. Every defined search order replaces
                    // it, and any other value returns 0 before a session is opened.
                    CodeMeter.CmAccessOption lCMAccessOption = CmAccessOption.CMACCESS_ALL;
                    if (sEStickSearchOrder == EStickSearchOrder.Local)
                    {
                        lCMAccessOption = CmAccessOption.CMACCESS_LOCAL;
                    }
                    else
                    {
                        if (sEStickSearchOrder == EStickSearchOrder.LocalLAN)
                        {
                            lCMAccessOption = CmAccessOption.CMACCESS_LOCALLAN;
                        }
                        else
                        {
                            if (sEStickSearchOrder == EStickSearchOrder.LAN)
                            {
                                lCMAccessOption = CmAccessOption.CMACCESS_LAN;
                            }
                            else
                            {
                                if (sEStickSearchOrder == EStickSearchOrder.LANLocal)
                                {
                                    lCMAccessOption = CmAccessOption.CMACCESS_LANLOCAL;
                                }
                                else
                                {
                                    return 0;
                                }
                            }
                        }
                    }
                    lSession = lApi.CmAccess(lCMAccessOption, lCMAccess);

                    if (lSession == null)
                    {
                        return -1;
                    }
                    // When a serial is given, its prefix picks the scope: 1-... queries USB
                    // containers, any other serial the other-local scope. Without a serial, sFC
                    // decides: null queries all CodeMeter types, CJSFirmCodeStick the USB scope,
                    // any other firm code the other-local scope.
                    if (sSerialNo.ToString() != "")
                    {
                        if (sSerialNo.StartsWith("1-"))
                        {
                            lBoxes = lApi.CmGetBoxes(lSession, CodeMeter.CmGetBoxesOption.CM_GETBOX_SCOPE_USB);
                        }
                        else
                        {
                            lBoxes = lApi.CmGetBoxes(lSession, CodeMeter.CmGetBoxesOption.CM_GETBOX_SCOPE_OTHER_LOCAL);
                        }
                    }
                    else if( sFC == null )
                    {
                        lBoxes = lApi.CmGetBoxes(lSession, CodeMeter.CmGetBoxesOption.CM_GETBOX_SCOPE_CODEMETER_TYPES);
                    }
                    else if( sFC.Value == JSWIBU.CJSFirmCodeStick )
                    {
                        lBoxes = lApi.CmGetBoxes(lSession, CodeMeter.CmGetBoxesOption.CM_GETBOX_SCOPE_USB);
                    }
                    else
                    {
                        lBoxes = lApi.CmGetBoxes(lSession, CodeMeter.CmGetBoxesOption.CM_GETBOX_SCOPE_OTHER_LOCAL);
                    }
                    // No boxes in the chosen scope returns -1.
                    if (lBoxes == null || lBoxes.Length == 0)
                    {
                        lApi.CmGetLastErrorCode();
                        return -1;
                    }
                    foreach (CodeMeter.CmBoxInfo lBoxInfo in lBoxes)
                    {
                        // An empty serial accepts every box; otherwise only the box whose
                        // mask-serial equals it is tried. For example, 3-1234 matches only mask 3
                        // with serial 1234.
                        if ((sSerialNo != "" && sSerialNo == ( lBoxInfo.BoxMask + "-" + lBoxInfo.SerialNumber ) ) || sSerialNo == "")
                        {
                            lJSBoxInfo = lBoxInfo;
                            lCMAccess = new CodeMeter.CmAccess();
                            lCMAccess.Ctrl = CodeMeter.CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE | CodeMeter.CmAccess.Option.CMACC_CTRL_CODE_CONTAINER_ONLY;
                            // With sFC given, only FirmCode and ProductCode are set and BoxInfo is
                            // left unset. Without sFC, the session is bound to this box's info.
                            if (sFC != null)
                            {
                                lCMAccess.FirmCode = sFC.Value;
                                lCMAccess.ProductCode = 0;
                            }
                            else
                            {
                                lCMAccess.BoxInfo = lJSBoxInfo;
                            }

                            lSession2 = lApi.CmAccess(lCMAccessOption, lCMAccess);
                            if (lSession2 != null)
                            {
                                // The certified time is read back only when the update call
                                // reports success.
                                bool lOK = lApi.CmSetCertifiedTimeUpdate(lSession2, null);
                                if (lOK)
                                {
                                    CodeMeter.CmBoxTime lCmBoxTime = (CodeMeter.CmBoxTime)lApi.CmGetInfo(lSession2, CodeMeter.CmGetInfoOption.CMGETINFO_FULLYEAR);
                                    if (lCmBoxTime != null)
                                    {
                                        // Returns on the first box whose update succeeds and whose
                                        // time can be read. A failure on one box moves on to the
                                        // next.
                                        return lCmBoxTime.CertifiedTime.GetDateTime().Ticks;
                                    }
                                }
                            }
                        }
                    }
                }
                return -1;
            }
            catch (Exception e)
            {
                return -1;
            }
            finally
            {
                if (lSession2 != null)
                {
                    lApi.CmRelease(lSession2);
                }
                if (lSession != null)
                {
                    lApi.CmRelease(lSession);
                }
            }
        }

        /// <summary>
        /// Returns the latest box time across the containers in the instance's list. If the list is
        /// empty, it first enumerates LocalLAN with a certified time update. With sM100 true the
        /// result is never earlier than the current clock. With it false the raw maximum is
        /// returned, which stays DateTime.MinValue if an exception occurs before any stick is read.
        /// </summary>
        public static DateTime GetMaxBoxTime(
            JSWIBU sJSWIBU,
            Boolean sM100,
            Boolean sInternetCheckRequired
            )
        {
            DateTime lMaxTime = DateTime.MinValue;
            try
            {
                JSWIBU lJSWIBU = sJSWIBU;
                if (lJSWIBU == null)
                {
                    lJSWIBU = new JSWIBU();
                }
                // A pre-filled list is used as it is, with no certified time update; only an empty
                // list triggers enumeration with the update.
                if (lJSWIBU.PCMSticks.Count == 0)
                {
                    lJSWIBU.GetAllBoxInfos(true, EStickSearchOrder.LocalLAN, true, true, true, null, null, null, true, sInternetCheckRequired, out lMaxTime);
                }
                foreach (JSCMStick lJSCMStick in lJSWIBU.PCMSticks)
                {
                    if (lJSCMStick.PBoxTime.Ticks > lMaxTime.Ticks)
                        lMaxTime = lJSCMStick.PBoxTime;
                }
            }
            catch (Exception e)
            {
            }
            // With sM100 true, a box time five minutes ahead of the clock is returned unchanged. A
            // box time in the past, or none at all, gives the current clock.
            if (sM100)
            {
                if (lMaxTime > DateTime.MinValue && System.DateTime.Now < lMaxTime)
                {
                    return lMaxTime;
                }
                else
                {
                    return System.DateTime.Now;
                }
            }
            else
            {
                return lMaxTime;
            }
        }

        /// <summary>
        /// Picks the product item to use for the first product code, or the optional second and
        /// third. It first asks WupiEngine which stick is currently allocated. Candidates are items
        /// on active sticks whose code matches and that either sit on that allocated stick or have
        /// at least sMinimumNumberOfFreeLicenses free. Among the candidates, the one with the
        /// latest PValidUntil wins. Returns null when nothing qualifies or an exception occurs.
        /// </summary>
        public static JSCMProductItem GetActiveLicense(bool sQuiet, JSWIBU sJSWIBU, JSWIBU.EStickSearchOrder sEStickSearchOrder, bool sRetrieveCMSticks,
            bool sRetrieveCMAct, uint sOnlyWhichHasProductCode1, uint? sOnlyWhichHasProductCode2 = null, uint? sOnlyWhichHasProductCode3 = null,
            bool sUpdateCertifiedTime = false, bool sInternetCheckRequired = false
            , UInt32 sMinimumNumberOfFreeLicenses = 1
            )
        {
            JSCMProductItem lJSCMProductItem = null;
            // First check, if allocated license exists
            String lSerialNo = "";
            // Only the serial is used; the returned handle is discarded. When nothing is allocated
            // the serial is empty and matches no stick, so the free-license test alone decides.
            AllocateCurrentLicense(out lSerialNo);
            try
            {
                DateTime lMaxTime =  System.DateTime.Now;
                JSWIBU lJSWIBU = sJSWIBU;
                if (lJSWIBU == null)
                {
                    lJSWIBU = new JSWIBU();
                }
                // Enumerates with sOnlyRetrieveActiveBoxes true, and only if the list is empty. A
                // list filled earlier with another search order or filter is used as it is.
                if (lJSWIBU.PCMSticks.Count == 0)
                {
                    lJSWIBU.GetAllBoxInfos(sQuiet, sEStickSearchOrder, true, sRetrieveCMSticks, sRetrieveCMAct, sOnlyWhichHasProductCode1, sOnlyWhichHasProductCode2, sOnlyWhichHasProductCode3, sUpdateCertifiedTime, sInternetCheckRequired, out lMaxTime);
                }
                if (lJSWIBU.PCMSticks.Count > 0)
                {
                    foreach (JSCMStick lJSCMStick in lJSWIBU.PCMSticks)
                    {
                        if (lJSCMStick.PIsBoxActive)
                        {
                            foreach (JSCMProductItem lJSCMProductItemTmp in lJSCMStick.PCMProductItems)
                            {
                                // Null optional codes compare unequal to any product code, so they
                                // never match.
                                if ((lJSCMProductItemTmp.PProductCode == sOnlyWhichHasProductCode1) || (lJSCMProductItemTmp.PProductCode == sOnlyWhichHasProductCode2) || (lJSCMProductItemTmp.PProductCode == sOnlyWhichHasProductCode3))
                                {
                                    // With the default minimum of 1, an item on the allocated
                                    // stick with 0 free licenses still qualifies through the
                                    // serial test. An item on any other stick with 0 free licenses
                                    // does not.
                                    if (lSerialNo == lJSCMProductItemTmp.PParentJSCMStick.PSerialNo
                                            || lJSCMProductItemTmp.PFreeLicenses >= sMinimumNumberOfFreeLicenses)
                                    {
                                        // Bei mehreren Lizenzen, immer die nehmen, die später abläuft !
                                        if (lJSCMProductItem != null)
                                        {
                                            // Ties keep the earlier candidate, since only a
                                            // strictly later PValidUntil replaces it.
                                            if (lJSCMProductItemTmp.PValidUntil > lJSCMProductItem.PValidUntil)
                                            {
                                                lJSCMProductItem = lJSCMProductItemTmp;
                                            }
                                        }
                                        else
                                        {
                                            lJSCMProductItem = lJSCMProductItemTmp;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "GetActiveLicense", "No active license could be found.");
                }
            }
            catch (Exception e)
            {
            }
            return lJSCMProductItem;
        }

        /// <summary>
        /// Encrypts or decrypts a string with the container entry that holds product code sM200.
        /// With sM400 true, sM100 is padded to 32 characters, encoded with sM300, encrypted and
        /// returned as a byte string. With it false, sM100 is parsed as a byte string, decrypted
        /// and decoded with sM300, with trailing spaces trimmed. sM500 receives the buffer passed
        /// to CmCrypt, or null if no session opened. Any failure, including no matching active
        /// entry, returns an empty string.
        /// </summary>
        public String M000(String sM100, UInt32 sM200, Encoding sM300, Boolean sM400, out byte[] sM500)
        {
            String lRet = "";
            sM500 = null;
            CodeMeter.Api lApi = new CodeMeter.Api();
            CodeMeter.HCMSysEntry lSession = null;
            try
            {
                DateTime lMaxTime = System.DateTime.Now;
                // Enumerates with only active boxes and product filter sM200 when the list is null
                // or empty. A list filled earlier with other filters is used as it is, so the
                // wanted product may be missing from it.
                if (PCMSticks == null || PCMSticks.Count == 0)
                {
                    GetAllBoxInfos(true, JSWIBU.EStickSearchOrder.LocalLAN, true, true, true, sM200, null, null, false, false, out lMaxTime);
                }
                JSCMProductItem lJSCMProductItem = null;
                if (PCMSticks.Count > 0)
                {
                    foreach (JSCMStick lJSCMStick in PCMSticks)
                    {
                        if (lJSCMStick.PIsBoxActive)
                        {
                            // The first active stick with a known firm code that holds an item for
                            // sM200 is used; later sticks are not considered.
                            if(lJSCMStick.PFirmCode == JSWIBU.CJSFirmCodeStick || lJSCMStick.PFirmCode == JSWIBU.CJSFirmCodeAct)
                            {
                                foreach (JSCMProductItem lJSCMProductItemTmp in lJSCMStick.PCMProductItems)
                                {
                                    // Items without a parent stick are skipped, because the parent
                                    // supplies the firm code and box info for the session.
                                    if (lJSCMProductItemTmp.PProductCode == sM200 && lJSCMProductItemTmp.PParentJSCMStick != null)
                                    {
                                        lJSCMProductItem = lJSCMProductItemTmp;
                                        break;
                                    }
                                }
                            }
                        }
                        if (lJSCMProductItem != null)
                        {
                            break;
                        }
                    }
                }
                if (lJSCMProductItem != null && lJSCMProductItem.PParentJSCMStick != null)
                {
                    JSCMStick lParent = lJSCMProductItem.PParentJSCMStick;
                    if (lParent != null)
                    {
                        // The session is bound to the item's firm code, product code and
                        // container, reached locally or over the network as recorded during
                        // enumeration.
                        CodeMeter.CmAccess lCMAccess = new CodeMeter.CmAccess();
                        lCMAccess.FirmCode = lParent.PFirmCode;
                        lCMAccess.ProductCode = lJSCMProductItem.PProductCode;
                        lCMAccess.BoxInfo = lParent.PCMBoxInfo;

                        if (lParent.PLocalLicense)
                        {
                            lSession = lApi.CmAccess(CmAccessOption.CMACCESS_LOCAL, lCMAccess);
                        }
                        else
                        {
                            lSession = lApi.CmAccess(CmAccessOption.CMACCESS_LAN, lCMAccess);
                        }
                        if (lSession != null)
                        {
                            CodeMeter.CmBaseCrypt lCryptBase = new CmBaseCrypt();
                            // Changing any of these crypt settings or the initial key changes the
                            // output, so strings encrypted earlier would no longer decrypt to the
                            // same text.
                            lCryptBase.Ctrl |= CmBaseCrypt.Option.CM_CRYPT_NONCONFIG;
                            lCryptBase.Ctrl |= CmBaseCrypt.Option.CM_CRYPT_DEFAULT_KEX_ENC_VALUE;
                            lCryptBase.KeyExtType = 0;
                            lCryptBase.EncryptionCodeOptions |= CmBaseCrypt.EncryptionCodeOption.CM_CRYPT_UCCHECK;
                            lCryptBase.EncryptionCodeOptions |= CmBaseCrypt.EncryptionCodeOption.CM_CRYPT_UCCHECK;
                            lCryptBase.EncryptionCodeOptions |= CmBaseCrypt.EncryptionCodeOption.CM_CRYPT_UCCHECK;
                            lCryptBase.EncryptionCodeOptions |= CmBaseCrypt.EncryptionCodeOption.CM_CRYPT_UCCHECK;
                            CodeMeter.CmCrypt lCmCrypt = new CodeMeter.CmCrypt();
                            lCmCrypt.BaseCrypt = lCryptBase;
                            lCmCrypt.InitKey = ( byte[] ) CX01.Clone();
                            if (sM400)
                            {
                                // PadRight only affects strings shorter than 32 characters: abc
                                // becomes abc plus 29 spaces, which is 32 bytes in UTF-8. Longer
                                // strings are passed unpadded.
                                sM500 = sM300.GetBytes( sM100.PadRight( 32, ' ') );
                            }
                            else
                            {
                                // Decrypt input arrives in the byte string form that the encrypt
                                // branch produces through ByteArrayToByteString.
                                sM500 = JSGItems.ByteStringToByteArray( sM100 );
                            }
                            bool lOK = false;
                            if (sM400)
                            {
                                lOK = lApi.CmCrypt(lSession, CodeMeter.CmCryptOption.CMCRYPT_ENCRYPT, lCmCrypt, sM500); 
                            }
                            else
                            {
                                lOK = lApi.CmCrypt(lSession, CodeMeter.CmCryptOption.CMCRYPT_DECRYPT, lCmCrypt, sM500);
                            }
                            // The result is built from sM500 after the call, so CmCrypt's output
                            // is expected in that same array. A false result leaves lRet empty.
                            if (lOK)
                            {
                                if (sM400)
                                {
                                    lRet = ( JSGItems.ByteArrayToByteString( sM500, 0, sM500.Length ) );
                                }
                                else
                                {
                                    // TrimEnd removes the padding added on encrypt. A round trip
                                    // of abc returns abc, but text that itself ended in spaces
                                    // loses them.
                                    lRet = sM300.GetString( sM500 ).TrimEnd( ' ' );
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (lSession != null)
                {
                    lApi.CmRelease(lSession);
                }
            }
            return lRet;
        }

        /// <summary>
        /// Opens an entry-only session on the item's firm code, product code and container, then
        /// runs a sign-challenge CmCrypt on a fixed 32-byte input. The CmCrypt result is not
        /// checked, so true only means the session opened. A null item, a missing parent, a failed
        /// session or an exception returns false.
        /// </summary>
        public Boolean ActiveLicenseWithUsagePeriod(JSCMProductItem sJSCMProductItem)
        {
            if (sJSCMProductItem == null || sJSCMProductItem.PParentJSCMStick == null)
            {
                return false;
            }
            CodeMeter.Api lApi = new CodeMeter.Api();
            CodeMeter.HCMSysEntry lSession = null;
            try
            {
                CodeMeter.CmAccess lCMAccess = new CodeMeter.CmAccess();
                // ENTRY_ONLY is requested here, while the other sessions in this class use
                // CODE_CONTAINER_ONLY or DEVICE_ONLY.
                lCMAccess.Ctrl = CodeMeter.CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE | CodeMeter.CmAccess.Option.CMACC_CTRL_ENTRY_ONLY;
                lCMAccess.FirmCode = sJSCMProductItem.PParentJSCMStick.PFirmCode;
                lCMAccess.ProductCode = sJSCMProductItem.PProductCode;
                lCMAccess.BoxInfo = sJSCMProductItem.PParentJSCMStick.PCMBoxInfo;

                if (sJSCMProductItem.PParentJSCMStick.PLocalLicense)
                {
                    lSession = lApi.CmAccess(CmAccessOption.CMACCESS_LOCAL, lCMAccess);
                }
                else
                {
                    lSession = lApi.CmAccess(CmAccessOption.CMACCESS_LAN, lCMAccess);
                }

                if (lSession != null)
                {
                    CodeMeter.CmBaseCrypt lCryptBase = new CmBaseCrypt();
                    lCryptBase.Ctrl |= CmBaseCrypt.Option.CM_CRYPT_AES;
                    lCryptBase.Ctrl |= CmBaseCrypt.Option.CM_CRYPT_AES;
                    lCryptBase.EncryptionCodeOptions |= CmBaseCrypt.EncryptionCodeOption.CM_CRYPT_UCCHECK;
                    lCryptBase.EncryptionCodeOptions |= CmBaseCrypt.EncryptionCodeOption.CM_CRYPT_UCCHECK;
                    lCryptBase.EncryptionCodeOptions |= CmBaseCrypt.EncryptionCodeOption.CM_CRYPT_UCCHECK;
                    lCryptBase.EncryptionCodeOptions |= CmBaseCrypt.EncryptionCodeOption.CM_CRYPT_UCCHECK;
                    CodeMeter.CmCrypt lCmCrypt = new CodeMeter.CmCrypt();
                    lCmCrypt.BaseCrypt = lCryptBase;
                    lCmCrypt.InitKey = (byte[])CX01.Clone();

                    // The challenge text is 32 ASCII digits, so its UTF-8 encoding is exactly 32
                    // bytes.
                    byte[] lInput = Encoding.UTF8.GetBytes("12345678901234567890123456789012");
                    lApi.CmCrypt(lSession, CodeMeter.CmCryptOption.CMCRYPT_SIGN_CHALLENGE, lCmCrypt, lInput);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                if (lSession != null)
                {
                    lApi.CmRelease(lSession);
                }
            }
        }

        /// <summary>
        /// Calls WupiEngine's AllocateLicense with 0 and, if that succeeds, reads the box info of
        /// the returned handle to build the mask-serial string. It returns that handle, which this
        /// method does not release, or null. sSerialNo stays empty on any failure, including
        /// exceptions.
        /// </summary>
        public static CodeMeter.HCMSysEntry AllocateCurrentLicense(out String sSerialNo)
        {
            CodeMeter.Api lApi = new CodeMeter.Api();
            CodeMeter.HCMSysEntry lReturnValue = null;
            sSerialNo = "";
            try
            {
                if (WupiEngine.Wupi.AllocateLicense(0))
                {
                    object lGenericSession = WupiEngine.Wupi.GetHandle(0);
                    if (lGenericSession != null)
                    {
                        CodeMeter.CmBoxInfo lCmBoxInfo = (CodeMeter.CmBoxInfo)lApi.CmGetInfo((CodeMeter.HCMSysEntry)lGenericSession, CodeMeter.CmGetInfoOption.CMGETINFO_BOXINFO);
                        // Uses the same mask-serial form as PSerialNo, so GetActiveLicense can
                        // compare the two directly.
                        sSerialNo = lCmBoxInfo.BoxMask + "-" + lCmBoxInfo.SerialNumber;
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "AllocateCurrentLicense", "Allocated currently used WIBU license with stick no. " + sSerialNo);
                        lReturnValue = (CodeMeter.HCMSysEntry)lGenericSession;
                    }
                    else
                    {
                        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "AllocateCurrentLicense", "Could not allocated currently used WIBU license.");
                    }
                }
            }
            catch (Exception e)
            {
            }
            return lReturnValue;
        }

        /// <summary>
        /// Finds an item with the given product code, on an active stick with the given serial,
        /// that is valid at PMaxBoxTime. Valid means its activation time is unset or not after
        /// PMaxBoxTime, and its PValidUntil is after it. Returns null if there is none or on an
        /// exception.
        /// </summary>
        public JSCMProductItem StickContainsLicense(String sSerialNo, UInt32 sProductCode)
        {
            JSCMProductItem lCMProductItem = null;
            try
            {
                if (PCMSticks.Count > 0)
                {
                    foreach (JSCMStick lJSCMStick in PCMSticks)
                    {
                        if (lJSCMStick.PIsBoxActive)
                        {
                            foreach (JSCMProductItem lJSCMProductItem in lJSCMStick.PCMProductItems)
                            {
                                if (lJSCMProductItem.PProductCode == sProductCode && lJSCMProductItem.PParentJSCMStick.PSerialNo==sSerialNo)
                                {
                                    // Comparing against PMaxBoxTime instead of the clock makes the
                                    // check follow the latest box time from the last enumeration.
                                    // Before any enumeration, PMaxBoxTime is the current clock.
                                    if ((lJSCMProductItem.PActivationTime == null ||
                                        lJSCMProductItem.PActivationTime <= PMaxBoxTime)
                                        && lJSCMProductItem.PValidUntil > PMaxBoxTime)
                                    {
                                        lCMProductItem = lJSCMProductItem;
                                        // The break leaves only the inner loop. The outer loop
                                        // keeps going, so a match on a later stick with the same
                                        // serial replaces this one.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return lCMProductItem;
        }

        /// <summary>
        /// Writes a CodeMeter remote context file for the local subsystem to the given path and
        /// returns whether CmGetRemoteContext succeeded; exceptions return false. The session is
        /// released only on success.
        /// </summary>
        public static bool CreateContextFile(String sCompleteFilePath)
        {
            bool lSuccessFlag = false;
            try
            {
                UInt32[] pResultClosureCode;
                uint[] lResultClosureCode = new uint[1];
                pResultClosureCode = lResultClosureCode;
                CodeMeter.Api lApi = new CodeMeter.Api();
                CodeMeter.CmAccess lCMAccess = new CodeMeter.CmAccess();
                lCMAccess.Ctrl = CodeMeter.CmAccess.Option.CMACC_CTRL_FIRMCODE_ACTIVE | CmAccess.Option.CMACC_CTRL_CODE_CONTAINER_ONLY;
                lCMAccess.FirmCode = 0;
                lCMAccess.ProductCode = 0;
                CodeMeter.HCMSysEntry lSession = lApi.CmAccess(CmAccessOption.CMACCESS_LOCAL, lCMAccess);
                lSuccessFlag = lApi.CmGetRemoteContext(lSession, sCompleteFilePath, CodeMeter.CmGetContextFileOption.CM_GRC_DEFAULT, pResultClosureCode);
                if (JSGItems.PAtSelneto && !lSuccessFlag)
                    System.Windows.MessageBox.Show(lApi.CmGetLastErrorText().ToString());
                if (lSuccessFlag && lSession != null)
                {
                    lApi.CmRelease(lSession);
                }
            }
            catch (Exception e)
            {
            }
            return lSuccessFlag;
        }

        /// <summary>
        /// Maps mask-serial to JSCMStick for active sticks holding an item with sProductCode that
        /// is valid after PMaxBoxTime. When the list is empty, it first enumerates LocalLAN with
        /// only active boxes and this product filter.
        /// </summary>
        public System.Collections.Hashtable BuildSerialNoHashtable(UInt32 sProductCode)
        {
            System.Collections.Hashtable lHashtable = new Hashtable(10);
            try
            {
                DateTime lMaxTime = System.DateTime.Now;
                if (PCMSticks.Count == 0)
                {
                    GetAllBoxInfos(true, JSWIBU.EStickSearchOrder.LocalLAN, true, true, true, sProductCode, null, null, false, false, out lMaxTime);
                }
                foreach (JSCMStick lJSCMStick in PCMSticks)
                {
                    if (lJSCMStick.PIsBoxActive)
                    {
                        foreach (JSCMProductItem lJSCMProductItem in lJSCMStick.PCMProductItems)
                        {
                            if (lJSCMProductItem.PValidUntil > PMaxBoxTime && lJSCMProductItem.PProductCode == sProductCode)
                            {
                                // Hashtable.Add throws on a duplicate key, for example when a
                                // stick holds two valid items with this code or appears twice in
                                // the list. The catch then returns the entries added before the
                                // duplicate.
                                lHashtable.Add(lJSCMStick.PSerialNo, lJSCMStick);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return lHashtable;
        }
    }
}
