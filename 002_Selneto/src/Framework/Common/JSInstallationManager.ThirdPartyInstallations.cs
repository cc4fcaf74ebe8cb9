/*
 * Runs the third-party setup steps from a list of update items: entries for drivers, CodeMeter
 * components or default licenses, desktop or all-users start menu shortcuts, or firewall TCP ports
 * go one by one to the per-entry routine, and the first failure ends the run with false.
 */
using System;
using System.Collections;

namespace Selneto.Framework.Common
{
    public partial class JSInstallationManager
    {
        public bool CheckAndInstall3rdPartyInstallations(ArrayList sUpdateItemInfos, Version sCurrentApplicationVersion, bool sOnlyCheck, bool sIgnoreRegistryPermissions)
        {
            bool vRetVal = true;
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallations", "");

                // Each element is cast to UpdateItemInfo, so a wrong element type or a null list
                // throws, and the catch below turns that into false.
                foreach (UpdateItemInfo vUpdateItemInfo in sUpdateItemInfos)
                {
                    // Other types are skipped, so an empty list or one with none of these types
                    // returns true.
                    if (  (vUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentUnsignedDriver)) || (vUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentSignedDriver))
                        || (vUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentCodemeter))
                        || (vUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallCodemeterDefaultLicense))
                        || (vUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.CreateShortcutOnDesktop))
                        || (vUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.CreateShortcutInAllUsersStartmenu))
                        || (vUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.OpenWindowsFirewallTCPPort))
                        )
                    {
                        // Later items are not visited once one entry reports failure.
                        if (false == CheckAndInstall3rdPartyInstallationEntry(vUpdateItemInfo, sCurrentApplicationVersion, sOnlyCheck, sIgnoreRegistryPermissions))
                        {
                            return false; // if there is a problem
                        }
                    }
                }
	        }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "CheckAndInstall3rdPartyInstallationEntry", ex.Message);
                vRetVal = false;
            }
            return vRetVal;
        }        
    }
}
