/*
 * Keeps a record of which third-party components and Windows Firewall TCP ports have been
 * installed or opened, and starts the startup work on a worker thread. The record is kept as
 * string preferences in JSConfigManager. RegisterInstalledComponent writes it and
 * IsComponentAlreadyInstalled reads it back. Ports go into one comma-separated list. Components go
 * under a subkey named after the source name, and any name beginning with "wibucodemeterruntime"
 * is folded into one shared subkey. StartUp packs its arguments for DoStartupWork and, when the
 * worker completes, starts the close timer.
 */
using System;
using System.Collections;
using System.IO;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {
        #region Public Methods

        /// <summary>
        /// Check if a component is already installed, but do not install it!
        /// </summary>
        public bool IsComponentAlreadyInstalled(
            UpdateItemInfo sEntry, 
            out Version sInstalledVersion)
        {
            // Zero version is what callers get when no record is found or an exception occurs.
            sInstalledVersion = new Version(0,0,0,0);
            Boolean aR = false;
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodInfo.GetCurrentMethod().Name, "");
                if (sEntry.Type == UpdateItemInfo.EUpdateEntryType.OpenWindowsFirewallTCPPort)
                {
                    // Trailing commas are trimmed and exactly one is appended, so with the leading
                    // comma added below every entry is fenced by commas: stored "80,443" becomes
                    // ",80,443,", which matches ",443," but not ",44,".
                    string aKnownOpenWindosFirePorts = JSConfigManager.PJSConfigManager.GetStringPreference(false, "", JSGItems.CKeyInstallationOpenedWindowsFirewallPorts, "").TrimEnd(',') + ",";
                    string aPorts = sEntry.DestinationName.TrimEnd(',') + ",";

                    int anint = 1;
                    string aport = JSGItems.GiveStringElement(aPorts, ",", anint);
                    // An empty first element, e.g. an empty DestinationName, counts as not
                    // installed.
                    if (aport.Equals(""))
                    {
                        return false;
                    }

                    while (!aport.Equals(""))
                    {
                        if (("," + aKnownOpenWindosFirePorts).IndexOf("," + aport + ",") < 0)
                        {
                            return false;
                        }
                        anint++;
                        aport = JSGItems.GiveStringElement(aPorts, ",", anint);
                    }
                    sInstalledVersion = new Version(1, 0, 0, 0);
                    return true;
                }
                else
                {
                    String aSourceName = sEntry.SourceName;
                    if (aSourceName.ToLowerInvariant().StartsWith("wibucodemeterruntime"))
                    {
                        aSourceName = "WiBuCodeMeterRuntime";
                    }
                    String aOldVersion = "";
                    // Without a config manager nothing can be read, so the component counts as not
                    // installed.
                    if (JSConfigManager.PJSConfigManager != null)
                    {
                        aOldVersion = JSConfigManager.PJSConfigManager.GetStringPreference(false, Path.Combine(JSGItems.CKeyInstalled3rdPartyComponents, aSourceName), JSGItems.CKeyInstalled3rdPartyComponentsVersion, "");
                    }
                    if (!aOldVersion.Equals(""))
                    {
                        aR = true;
                        if (aOldVersion.Length==11)
                        {
                            sInstalledVersion = JSGItems.StringToVersion(aOldVersion, 2);
                        }
                        else
                        {
                            sInstalledVersion = JSGItems.StringToVersion(aOldVersion, 4);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and the method returns aR, which is true only if the
                // stored version was already found.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "IsComponentAlreadyInstalled", e.Message);
            }
            return aR;
        }

        /// <summary>
        /// Writes the record that IsComponentAlreadyInstalled checks, so later calls for the same
        /// entry return true. When no config manager exists, nothing is stored.
        /// </summary>
        public void RegisterInstalledComponent(UpdateItemInfo sEntry)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodInfo.GetCurrentMethod().Name, "");
                if (JSConfigManager.PJSConfigManager != null)
                {
                    if (sEntry.Type == UpdateItemInfo.EUpdateEntryType.OpenWindowsFirewallTCPPort)
                    {
                        String aKnownOpenWindosFirePorts = JSConfigManager.PJSConfigManager.GetStringPreference(false, "", JSGItems.CKeyInstallationOpenedWindowsFirewallPorts, "").TrimEnd(',') + ",";
                        // The list is rebuilt with one trailing comma only when it is non-empty,
                        // so the saved value never starts with a comma.
                        string anewOpenWindosFirePorts = aKnownOpenWindosFirePorts.TrimEnd(',');
                        if (!anewOpenWindosFirePorts.Equals(""))
                        {
                            anewOpenWindosFirePorts += ",";
                        }
                        String aPorts = sEntry.DestinationName.TrimEnd(',') + ",";

                        int anint = 1;
                        string aport = JSGItems.GiveStringElement(aPorts, ",", anint);
                        while (!aport.Equals(""))
                        {
                            // Only ports not already listed are appended, so registering again
                            // adds no duplicates: stored "80" plus DestinationName "80,443" saves
                            // "80,443".
                            if (("," + anewOpenWindosFirePorts).IndexOf("," + aport + ",") < 0)
                            {
                                anewOpenWindosFirePorts += aport + ",";
                            }
                            anint++;
                            aport = JSGItems.GiveStringElement(aPorts, ",", anint);
                        }
                        // The trailing comma is removed before saving, giving the same format that
                        // the check normalises when it reads the list.
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, "", JSGItems.CKeyInstallationOpenedWindowsFirewallPorts, anewOpenWindosFirePorts.TrimEnd(','));
                    }
                    else
                    {
                        String aSourceName = sEntry.SourceName;
                        if (aSourceName.ToLowerInvariant().StartsWith("wibucodemeterruntime"))
                        {
                            aSourceName = "WiBuCodeMeterRuntime";
                        }
                        // Four values are stored under the component subkey, with trailing
                        // backslashes stripped from the file and directory. Of these, only Version
                        // is read by IsComponentAlreadyInstalled.
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, Path.Combine(JSGItems.CKeyInstalled3rdPartyComponents, aSourceName), JSGItems.CKeyInstalled3rdPartyComponentsInstallerFile, sEntry.DestinationName.TrimEnd('\\'));
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, Path.Combine(JSGItems.CKeyInstalled3rdPartyComponents, aSourceName), JSGItems.CKeyInstalled3rdPartyComponentsInstallerPath, sEntry.DestinationDir.TrimEnd('\\'));
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, Path.Combine(JSGItems.CKeyInstalled3rdPartyComponents, aSourceName), JSGItems.CKeyInstalled3rdPartyComponentsPlattform, sEntry.Plattform);
                        JSConfigManager.PJSConfigManager.SetStringPreference(false, Path.Combine(JSGItems.CKeyInstalled3rdPartyComponents, aSourceName), JSGItems.CKeyInstalled3rdPartyComponentsVersion, sEntry.Version);
                    }
                }
            }
            catch (Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "RegisterInstalledComponent", e.Message);
            }
        }
        #endregion Public Methods

        #region Public Startup

        /// <summary>
        /// Returns the worker thread that runs DoStartupWork, or null if building it throws (the
        /// error is logged).
        /// </summary>
        public JSWorkerThread StartUp(
            JSGItems.EVerboseType sVerboseType,
            bool sDisplayDownloadMessages,
            String sAction,
            JSGItems.EWhichUpdateSource sWhichUpdateSource,
            string sNETFrameworkInstallationFile,
            bool sIgnoreRegistryPermissions)
        {
            String aMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, aMethod, "");
            JSWorkerThread aaJSWorkerThread = null;
            try
            {
                // Slot order matters because DoStartupWork receives this list. The first two
                // entries are placeholders, followed by the six parameters in declaration order.
                // ArrayList grows past its initial capacity of 6 to hold all eight.
                ArrayList aArrayList = new ArrayList(6);
                aArrayList.Add("WorkerThreadPlaceholder");
                aArrayList.Add("WorkerReturnParametersPlaceholder");
                aArrayList.Add(sVerboseType);
                aArrayList.Add(sDisplayDownloadMessages);
                aArrayList.Add(sAction);
                aArrayList.Add(sWhichUpdateSource);
                aArrayList.Add(sNETFrameworkInstallationFile);
                aArrayList.Add(sIgnoreRegistryPermissions);

                // The tick count makes each startup worker name distinct.
                aaJSWorkerThread = new JSWorkerThread("Startup" + DateTime.Now.Ticks.ToString(),
                    DoStartupWork,
                    ref aArrayList,
                    -1,
                    true,
                    true,
                    JSGItems.EWindowWaitStateOption.Unknown,
                    JSGItems.EWindowWaitStateOption.Unknown,
                    "",
                    false,
                     false,
                    null);
                // The handler is attached after construction and runs StartCloseTimer when the
                // worker reports completion.
                aaJSWorkerThread.EvJSWorkerThreadCompleted += Result_EvJSWorkerThreadCompleted;
            }
            catch (System.Exception e)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, aMethod, e.Message);
            }
            return aaJSWorkerThread;
        }

        /// <summary>
        /// Starts the close timer on every completion, without looking at the sender or any result.
        /// </summary>
        void Result_EvJSWorkerThreadCompleted(object sSender)
        {
            StartCloseTimer();
        }
        #endregion Public Startup
    }
}
