using System;
using System.Collections;
using System.Windows.Controls;
using JSGItems = Selneto.Framework.Common.JSGlobalClassesAndItems;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// Methods for handling an update of the application.
    /// </summary>
    public partial class JSInstallationManager
    {
        /// <summary>
        /// Checks and installs the third-party components of the application.
        /// </summary>
        /// <param name="sUpdateItemInfos">Array containing all installation-entries.</param>
        /// <param name="sCurrentApplicationVersion">Current application-version.</param>
        /// <param name="sOnlyCheck">If true, the entries are only checked, nothing is installed.</param>
        /// <param name="sIgnoreRegistryPermissions">If true, everything will be installed.</param>
        /// <returns>true, if action and check was done successful.</returns>
        public bool CheckAndInstall3rdPartyInstallations(ArrayList sUpdateItemInfos, Version sCurrentApplicationVersion, bool sOnlyCheck, bool sIgnoreRegistryPermissions)
        {
            // Stays true when no entry matches, including when the list is empty.
            var result = true;
            UpdateItemInfo myUpdateItemInfo;

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CheckAndInstall3rdPartyInstallations", "");

                // Entries are processed in list order, and the first entry that fails ends the
                // loop with false, so later entries are not attempted.
                foreach (var value in sUpdateItemInfos)
                {
                    // The cast throws if an element is not an UpdateItemInfo; the catch below then
                    // logs the error and the method returns false.
                    myUpdateItemInfo = (UpdateItemInfo)value;

                    // Only these seven entry types are handled here; all other types are skipped
                    // and do not affect the result.
                    if ((myUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentUnsignedDriver)) ||
                        (myUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentSignedDriver)) ||
                        (myUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallComponentCodemeter)) ||
                        (myUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.InstallCodemeterDefaultLicense)) ||
                        (myUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.CreateShortcutOnDesktop)) ||
                        (myUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.CreateShortcutInAllUsersStartmenu)) ||
                        (myUpdateItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.OpenWindowsFirewallTCPPort)))
                        if (!CheckAndInstall3rdPartyInstallationEntry(myUpdateItemInfo, sCurrentApplicationVersion, sOnlyCheck, sIgnoreRegistryPermissions)) return false;

                }
            }
            catch (Exception ex)
            {
                // The logged method name is that of the entry method, not of this method.
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "CheckAndInstall3rdPartyInstallationEntry", ex.Message);
                result = false;
            }
            return result;
        }
    }
}
