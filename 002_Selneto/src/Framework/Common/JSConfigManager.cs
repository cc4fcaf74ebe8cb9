/*
 * Stores and reads application preferences either in the Windows registry or in two
 * appSettings-style XML config files, one machine-wide and one per user. The constructor that is
 * called fixes the archive type. The one-argument form selects the registry under a main key. The
 * long form selects config files and loads, repairs or creates both files. The typed
 * Get/Set…Preference methods dispatch on that type, either to the static HKCU/HKLM helpers or to
 * in-memory AppSettingsSection objects, which are written back by rewriting the file's appSettings
 * block as text. Six static flags, overwritten by each constructor and shared by all instances,
 * gate registry reads and writes unless a call asks to ignore them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using Selneto.Framework.Common;
using Microsoft.Win32;
using System.Windows.Media;

namespace Selneto.Framework.Common
{
public class JSConfigManager
{
	private object _Lock = new object();

	/// <summary>
	/// Used in every log tag and error message as "&lt;JSConfigManager.Method&gt;".
	/// </summary>
	public static string CClassname = "JSConfigManager";

	/// <summary>
	/// Neither dispatch branch in the preference methods matches Unkown, so with that value a
	/// getter returns its default and a setter returns false.
	/// </summary>
	public enum ETypeOfConfigArchive
	{
		Unkown = 0,
		RegistryBased = 1,
		ConfigFileBased = 2
	}

	/// <summary>
	/// Registry path relative to a hive root. In config-file mode it is also stripped from key
	/// names, so a registry-style path maps to a flat appSettings key.
	/// </summary>
	private string _PMainRegistryKey = "";

	private ETypeOfConfigArchive _PTypeOfConfigArchive;

	/// <summary>
	/// These six flags are static, so every instance and every static helper shares them, and the
	/// most recently constructed instance decides their values. The helpers consult them only when
	/// sIgnoreRegistryPermissions is false.
	/// </summary>
	private static bool _PEnableUserRegistryReads = false;

	private static bool _PEnableMachineRegistryReads = false;

	private static bool _PEnableUserRegistryWrites = false;

	private static bool _PEnableMachineRegistryWrites = false;

	private static bool _PRegistryClassesReadsEnabled = false;

	private static bool _PRegistryClassesWritesEnabled = false;

	/// <summary>
	/// Shared instance that the static registry helpers consult. When a helper gets an empty or
	/// all-backslash subkey and this is not null, its PMainRegistryKey is used instead.
	/// </summary>
	public static JSConfigManager PJSConfigManager = null;

	public string PMainRegistryKey
	{
		get
		{
			return _PMainRegistryKey;
		}
	}

	public ETypeOfConfigArchive PTypeOfConfigArchive
	{
		get
		{
			return _PTypeOfConfigArchive;
		}
	}

	public static bool PRegistryUserReadsEnabled
	{
		get
		{
			return _PEnableUserRegistryReads;
		}
	}

	public static bool PRegistryMachineReadsEnabled
	{
		get
		{
			return _PEnableMachineRegistryReads;
		}
	}

	public static bool PRegistryUserWritesEnabled
	{
		get
		{
			return _PEnableUserRegistryWrites;
		}
	}

	public static bool PRegistryMachineWritesEnabled
	{
		get
		{
			return _PEnableMachineRegistryWrites;
		}
	}

	public static bool PRegistryClassesReadsEnabled
	{
		get
		{
			return _PRegistryClassesReadsEnabled;
		}
	}

	public static bool PRegistryClassesWritesEnabled
	{
		get
		{
			return _PRegistryClassesWritesEnabled;
		}
	}

	/// <summary>
	/// Empty unless an existing file was assigned through the setter.
	/// </summary>
	private string _PApplicationConfigFilePath = "";

	/// <summary>
	/// The user and machine triples are set together by the path setters and are null whenever the
	/// matching path is empty. A method that reaches a null section throws inside its try and falls
	/// back to its default or to false.
	/// </summary>
	private ExeConfigurationFileMap _UserConfigExeConfigurationFileMap;

	private Configuration _UserConfiguration;

	private AppSettingsSection _UserAppSettingsSection;

	private ExeConfigurationFileMap _MachineConfigExeConfigurationFileMap;

	private Configuration _MachineConfiguration;

	private AppSettingsSection _MachineAppSettingsSection;

	private string[] _DefaultContentsOfApplicationSettingsFile;

	private string[] _DefaultContentsOfUserSettingsFile;

	public string PApplicationConfigFilePath
	{
		get
		{
			return _PApplicationConfigFilePath;
		}
		set
		{
			// A path that does not exist clears the path and all three machine objects instead of
			// throwing, so a missing file leaves the instance with no machine section.
			if (!File.Exists(value))
			{
				_PApplicationConfigFilePath = "";
				_MachineConfigExeConfigurationFileMap = null;
				_MachineConfiguration = null;
				_MachineAppSettingsSection = null;
				return;
			}
			_PApplicationConfigFilePath = value;
			_MachineConfigExeConfigurationFileMap = new ExeConfigurationFileMap();
			_MachineConfigExeConfigurationFileMap.ExeConfigFilename = _PApplicationConfigFilePath;
			// OpenMappedExeConfiguration parses the file, and malformed XML throws here. The
			// constructor relies on that exception to detect a corrupted file. With
			// ConfigurationUserLevel.None the mapped file is treated as the exe config itself.
			_MachineConfiguration = ConfigurationManager.OpenMappedExeConfiguration(_MachineConfigExeConfigurationFileMap, ConfigurationUserLevel.None);
			// Later reads and writes go through this section object in memory. Nothing reaches the
			// disk until SafeConfigFile or DeleteKeyInConfigFile rewrites the file.
			_MachineAppSettingsSection = (AppSettingsSection)_MachineConfiguration.GetSection("appSettings");
		}
	}

	private string _PUserConfigFilePath = "";

	public string PUserConfigFilePath
	{
		get
		{
			return _PUserConfigFilePath;
		}
		set
		{
			// Mirrors the machine setter for the user file: a missing path clears the user path
			// and all three user objects.
			if (!File.Exists(value))
			{
				_PUserConfigFilePath = "";
				_UserConfigExeConfigurationFileMap = null;
				_UserConfiguration = null;
				_UserAppSettingsSection = null;
				return;
			}
			_PUserConfigFilePath = value;
			_UserConfigExeConfigurationFileMap = new ExeConfigurationFileMap();
			_UserConfigExeConfigurationFileMap.ExeConfigFilename = _PUserConfigFilePath;
			_UserConfiguration = ConfigurationManager.OpenMappedExeConfiguration(_UserConfigExeConfigurationFileMap, ConfigurationUserLevel.None);
			_UserAppSettingsSection = (AppSettingsSection)_UserConfiguration.GetSection("appSettings");
		}
	}

	/// <summary>
	/// Registry mode: no config files are opened, and all six static permission flags are switched
	/// on for every instance.
	/// </summary>
	public JSConfigManager(string sMainRegistryKey)
	{
		_PTypeOfConfigArchive = ETypeOfConfigArchive.RegistryBased;
		_PMainRegistryKey = sMainRegistryKey;
		_PEnableUserRegistryReads = true;
		_PEnableUserRegistryWrites = true;
		_PEnableMachineRegistryReads = true;
		_PEnableMachineRegistryWrites = true;
		_PRegistryClassesReadsEnabled = true;
		_PRegistryClassesWritesEnabled = true;
	}

	/// <summary>
	/// Config-file mode. Each of the two files goes through the same order: try to load an existing
	/// file; if loading throws, move it aside as name.corrupted; create it from the default lines
	/// if it is now missing and its directory exists; then load it again and report problems unless
	/// sQuiet. The registry flags are stored as well, because the static registry helpers stay
	/// usable. The outer catch swallows anything left over, so construction does not throw.
	/// </summary>
	public JSConfigManager(string sApplicationConfigFilePath, string[] sDefaultContentsOfApplicationSettingsFile, string sUserConfigFilePath, string[] sDefaultContentsOfUserSettingsFile, string sMainRegistryKey, bool sEnableMachineRegistryReads, bool sEnableMachineRegistryWrites, bool sEnableUserRegistryReads, bool sEnableUserRegistryWrites, bool sEnableClassedRegistryReads, bool sEnableClassedRegistryWrites, bool sQuiet)
	{
		try
		{
			_PTypeOfConfigArchive = ETypeOfConfigArchive.ConfigFileBased;
			_DefaultContentsOfApplicationSettingsFile = sDefaultContentsOfApplicationSettingsFile;
			_DefaultContentsOfUserSettingsFile = sDefaultContentsOfUserSettingsFile;
			_PMainRegistryKey = sMainRegistryKey;
			_PEnableUserRegistryReads = sEnableUserRegistryReads;
			_PEnableMachineRegistryReads = sEnableMachineRegistryReads;
			_PEnableUserRegistryWrites = sEnableUserRegistryWrites;
			_PEnableMachineRegistryWrites = sEnableMachineRegistryWrites;
			_PRegistryClassesReadsEnabled = sEnableClassedRegistryReads;
			_PRegistryClassesWritesEnabled = sEnableClassedRegistryWrites;
			// This first load only probes whether the existing file parses.
			if (File.Exists(sApplicationConfigFilePath))
			{
				try
				{
					PApplicationConfigFilePath = sApplicationConfigFilePath;
				}
				catch
				{
					// Any earlier .corrupted copy is deleted first because File.Move fails when
					// the destination exists. Both steps swallow their own errors, so a locked
					// file does not stop construction.
					try
					{
						File.Delete(sApplicationConfigFilePath + ".corrupted");
					}
					catch
					{
					}
					try
					{
						File.Move(sApplicationConfigFilePath, sApplicationConfigFilePath + ".corrupted");
					}
					catch
					{
					}
				}
			}
			// Reached both when the file never existed and when it was just renamed to .corrupted,
			// so a corrupted file is replaced by one built from
			// sDefaultContentsOfApplicationSettingsFile. No file is created when the directory is
			// missing.
			if (!File.Exists(sApplicationConfigFilePath))
			{
				try
				{
					if (Directory.Exists(Path.GetDirectoryName(sApplicationConfigFilePath)) && !CreateConfigFile(sApplicationConfigFilePath, null, sDefaultContentsOfApplicationSettingsFile, false) && !sQuiet)
					{
						JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".JSConfigManager>", "The applications settings file could not be created !");
					}
				}
				catch
				{
				}
			}
			// The file is loaded again even when the first load succeeded, which reopens the
			// configuration. A failure at this point only produces a message.
			if (!File.Exists(sApplicationConfigFilePath) && !sQuiet)
			{
				JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".JSConfigManager>", "Application Config File / Path does not exist");
			}
			else
			{
			try
			{
				PApplicationConfigFilePath = sApplicationConfigFilePath;
			}
			catch
			{
				if (!sQuiet)
				{
					JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".JSConfigManager>", "The applications settings file has errors !");
				}
			}
			}
			// The user file goes through the same load, rename, create and reload sequence as the
			// application file.
			if (File.Exists(sUserConfigFilePath))
			{
				try
				{
					PUserConfigFilePath = sUserConfigFilePath;
				}
				catch
				{
					try
					{
						try
						{
							File.Delete(sUserConfigFilePath + ".corrupted");
						}
						catch
						{
						}
						try
						{
							File.Move(sUserConfigFilePath, sUserConfigFilePath + ".corrupted");
						}
						catch
						{
						}
					}
					catch
					{
					}
				}
			}
			if (!File.Exists(sUserConfigFilePath))
			{
				try
				{
					if (Directory.Exists(Path.GetDirectoryName(sUserConfigFilePath)) && !CreateConfigFile(sUserConfigFilePath, null, sDefaultContentsOfUserSettingsFile, false) && !sQuiet)
					{
						JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".JSConfigManager>", "The users settings file could not be created !");
					}
				}
				catch
				{
				}
			}
			if (!File.Exists(sUserConfigFilePath) && !sQuiet)
			{
				JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".JSConfigManager>", "User Config File / Path does not exist");
			}
			else
			{
			try
			{
				PUserConfigFilePath = sUserConfigFilePath;
			}
			catch
			{
				if (!sQuiet)
				{
					JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + ".JSConfigManager>", "The user settings file has errors !");
				}
			}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Logging helper shared by all methods. It tags the message with
	/// "&lt;JSConfigManager.method&gt;" and sends it through JSGItems.LogIPC. If that throws, the
	/// exception text is shown through JSGItems.ShowErrorMessage instead of propagating.
	/// </summary>
	public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
	{
		try
		{
			JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
		}
		catch (Exception ex)
		{
			JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + "._Log>", ex.Message);
		}
	}

	/// <summary>
	/// Adds an Allow rule for the well-known World SID, inherited by subkeys and values:
	/// FullControl on the user's key, read access only on the machine-wide key, so that no user
	/// but an administrator changes machine settings. An empty path means the main key. Any
	/// failure, including a missing key, returns false.
	/// </summary>
	public bool GrantAllAccessPermissionToRegistryKey(bool sUserRelated, string sRegistryPath)
	{
		bool result = false;
		try
		{
			SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			// Translating the World SID gives the group's account name in the system's language,
			// so the rule does not depend on a fixed account name.
			NTAccount nTAccount = securityIdentifier.Translate(typeof(NTAccount)) as NTAccount;
			string name = sRegistryPath;
			if (name.Equals(""))
			{
				name = PMainRegistryKey;
			}
			if (sUserRelated)
			{
				// OpenSubKey returns null for a missing key; GetAccessControl then throws and the
				// catch leaves the result false.
				using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(name, RegistryKeyPermissionCheck.ReadWriteSubTree))
				{
					RegistrySecurity accessControl = registryKey.GetAccessControl();
					RegistryAccessRule rule = new RegistryAccessRule(nTAccount.ToString(), RegistryRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
					accessControl.AddAccessRule(rule);
					registryKey.SetAccessControl(accessControl);
				}
				result = true;
			}
			else
			{
				using (RegistryKey registryKey2 = Registry.LocalMachine.OpenSubKey(name, RegistryKeyPermissionCheck.ReadWriteSubTree))
				{
					RegistrySecurity accessControl2 = registryKey2.GetAccessControl();
					RegistryAccessRule rule2 = new RegistryAccessRule(nTAccount.ToString(), RegistryRights.ReadKey, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
					accessControl2.AddAccessRule(rule2);
					registryKey2.SetAccessControl(accessControl2);
					result = true;
				}
			}
		}
		catch (Exception)
		{
		}
		return result;
	}

	/// <summary>
	/// Returns true only when the key opens and has neither values nor subkeys. A missing key, a
	/// refused read flag or any error also gives false, so false does not prove the key has
	/// content.
	/// </summary>
	public static bool IsRegistryKeyPathEmpty(bool sUseUserRelatedFirst, string sSubKey, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "IsRegistryKeyPathEmpty", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return false;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return false;
				}
			}
			RegistryKey registryKey = null;
			// Trailing backslashes are trimmed so "Software\App\" and "Software\App" open the same
			// key. An all-backslash subkey becomes empty and falls back to the main key. Every
			// helper below repeats this step.
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			registryKey = ((!sUseUserRelatedFirst) ? Registry.LocalMachine.OpenSubKey(text) : Registry.CurrentUser.OpenSubKey(text));
			if (registryKey != null)
			{
				string[] valueNames = registryKey.GetValueNames();
				string[] subKeyNames = registryKey.GetSubKeyNames();
				if ((valueNames == null || valueNames.Length <= 0) && (subKeyNames == null || subKeyNames.Length <= 0))
				{
					return true;
				}
				return false;
			}
			return false;
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "IsRegistryKeyPathEmpty", ex.Message);
			return false;
		}
	}

	/// <summary>
	/// With an empty sValueKeyName only the key's existence is tested; otherwise the value must
	/// exist too. Here sUseUserRelatedFirst only picks HKCU or HKLM, and the other hive is not
	/// tried.
	/// </summary>
	public static bool RegistryEntryExists(bool sUseUserRelatedFirst, string sSubKey, string sValueKeyName, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "RegistryKeyExists", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return false;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return false;
				}
			}
			RegistryKey registryKey = null;
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			registryKey = ((!sUseUserRelatedFirst) ? Registry.LocalMachine.OpenSubKey(text) : Registry.CurrentUser.OpenSubKey(text));
			if (registryKey != null)
			{
				if (!sValueKeyName.Equals(""))
				{
					// GetValue returns null only for a missing value, so a value holding an empty
					// string still counts as existing.
					object value = registryKey.GetValue(sValueKeyName);
					registryKey.Close();
					if (value != null)
					{
						return true;
					}
					return false;
				}
				registryKey.Close();
				return true;
			}
			return false;
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "RegistryKeyExists", ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Deleting a value that does not exist counts as success. False means a write flag refused the
	/// call or the delete threw.
	/// </summary>
	public static bool DeleteRegistryValue(bool sUserRelated, string sSubKey, string sValueKeyName, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "DeleteRegistryValue", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUserRelated && !PRegistryUserWritesEnabled)
				{
					return false;
				}
				if (!sUserRelated && !PRegistryMachineWritesEnabled)
				{
					return false;
				}
			}
			// Existence is checked first because RegistryKey.DeleteValue(name) throws on a missing
			// value.
			if (RegistryEntryExists(sUserRelated, sSubKey, sValueKeyName, sIgnoreRegistryPermissions))
			{
				RegistryKey registryKey = null;
				string text = sSubKey.TrimEnd('\\');
				if (text.Equals("") && PJSConfigManager != null)
				{
					text = PJSConfigManager.PMainRegistryKey;
				}
				// CreateSubKey is used to get a writable handle. The same trimmed path was just
				// found to exist, so nothing new is created.
				registryKey = ((!sUserRelated) ? Registry.LocalMachine.CreateSubKey(text) : Registry.CurrentUser.CreateSubKey(text));
				registryKey.DeleteValue(sValueKeyName);
				registryKey.Close();
				return true;
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Unlike most helpers, sIgnoreRegistryPermissions defaults to true, so callers that omit it
	/// bypass the write flags. An empty sKeyName is refused, so the whole parent is never handed to
	/// DeleteSubKeyTree. A missing subkey counts as success.
	/// </summary>
	public static bool DeleteRegistrySubKeyTree(bool sUserRelated, string sSubKey, string sKeyName, bool sIgnoreRegistryPermissions = true)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "DeleteRegistrySubKeyTree", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUserRelated && !PRegistryUserWritesEnabled)
				{
					return false;
				}
				if (!sUserRelated && !PRegistryMachineWritesEnabled)
				{
					return false;
				}
			}
			if (sKeyName.Equals(""))
			{
				return false;
			}
			// Path.Combine joins the parts with a backslash, matching registry syntax. For
			// example, "Software\App" and "Cache" give "Software\App\Cache".
			if (RegistryEntryExists(sUserRelated, System.IO.Path.Combine(sSubKey, sKeyName), "", sIgnoreRegistryPermissions))
			{
				RegistryKey registryKey = null;
				string text = sSubKey.TrimEnd('\\');
				if (text.Equals("") && PJSConfigManager != null)
				{
					text = PJSConfigManager.PMainRegistryKey;
				}
				registryKey = ((!sUserRelated) ? Registry.LocalMachine.CreateSubKey(text) : Registry.CurrentUser.CreateSubKey(text));
				if (registryKey != null)
				{
					registryKey.DeleteSubKeyTree(sKeyName);
					registryKey.Close();
				}
				return true;
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Looks for sToBeCheckedValue in a REG_MULTI_SZ value, ignoring case through ToUpperInvariant.
	/// With sUseUserRelatedFirst it searches HKCU first. It searches HKLM only when the user value
	/// is absent or not a string array; a user list that lacks the entry does not trigger the
	/// machine search. Any exception, such as a missing machine key, is logged and gives false.
	/// </summary>
	public static bool MultiLineStringRegistryKeyContainsEntry(bool sUseUserRelatedFirst, string sSubKey, string sValueKeyName, string sToBeCheckedValue, bool sIgnoreRegistryPermissions)
	{
		string[] array = null;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "MultiLineStringRegistryKeyContainsEntry", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return false;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return false;
				}
			}
			RegistryKey registryKey = null;
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			registryKey = ((!sUseUserRelatedFirst) ? Registry.LocalMachine.OpenSubKey(text) : Registry.CurrentUser.OpenSubKey(text));
			// The string[] test filters out other value kinds, so a REG_SZ with the same name is
			// treated as absent.
			if (registryKey != null && registryKey.GetValue(sValueKeyName) is string[])
			{
				array = (string[])registryKey.GetValue(sValueKeyName, array);
			}
			registryKey?.Close();
			if (array != null)
			{
				string[] array2 = array;
				foreach (string text2 in array2)
				{
					if (text2.ToUpperInvariant() == sToBeCheckedValue.ToUpperInvariant())
					{
						return true;
					}
				}
			}
			else if (sUseUserRelatedFirst)
			{
				registryKey = Registry.LocalMachine.OpenSubKey(text);
				if (registryKey.GetValueKind(sValueKeyName) == RegistryValueKind.MultiString)
				{
					array = (string[])registryKey.GetValue(sValueKeyName, array);
				}
				registryKey.Close();
				if (array != null)
				{
					string[] array3 = array;
					foreach (string text3 in array3)
					{
						if (text3.ToUpperInvariant() == sToBeCheckedValue.ToUpperInvariant())
						{
							return true;
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "MultiLineStringRegistryKeyContainsEntry", ex.Message);
		}
		return false;
	}

	/// <summary>
	/// Returns the REG_MULTI_SZ contents, or null when the value is missing, of another kind,
	/// blocked by a read flag, or unreadable. User-first falls back to HKLM only when the user
	/// value yields nothing. Errors are logged, and whatever array was read so far is returned.
	/// </summary>
	public static string[] ReadMultiLineStringRegistryKey(bool sUseUserRelatedFirst, string sSubKey, string sValueKeyName, bool sIgnoreRegistryPermissions)
	{
		string[] array = null;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ReadMultiLineStringRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return array;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return array;
				}
			}
			RegistryKey registryKey = null;
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			registryKey = ((!sUseUserRelatedFirst) ? Registry.LocalMachine.OpenSubKey(text) : Registry.CurrentUser.OpenSubKey(text));
			if (registryKey != null && registryKey.GetValue(sValueKeyName) is string[])
			{
				array = (string[])registryKey.GetValue(sValueKeyName, array);
			}
			registryKey?.Close();
			if (array == null && sUseUserRelatedFirst)
			{
				registryKey = Registry.LocalMachine.OpenSubKey(text);
				if (registryKey.GetValueKind(sValueKeyName) == RegistryValueKind.MultiString)
				{
					array = (string[])registryKey.GetValue(sValueKeyName, array);
				}
				registryKey.Close();
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "ReadMultiLineStringRegistryKey", ex.Message);
		}
		return array;
	}

	/// <summary>
	/// Reads from HKEY_CLASSES_ROOT and is gated only by PRegistryClassesReadsEnabled. "------"
	/// marks a missing value, so a stored value of exactly "------" also comes back as
	/// sDefaultValue. A missing key makes OpenSubKey return null, the next call throws, and the
	/// catch returns the default.
	/// </summary>
	public static string ReadClassesRegistryKey(string sSubKey, string sValueKeyName, string sDefaultValue, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ReadClassesRegistryKey", "");
			if (!sIgnoreRegistryPermissions && !PRegistryClassesReadsEnabled)
			{
				return sDefaultValue;
			}
			RegistryKey registryKey = null;
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			registryKey = Registry.ClassesRoot.OpenSubKey(text);
			string text2 = registryKey.GetValue(sValueKeyName, (object)"------").ToString();
			registryKey.Close();
			if (text2.Equals("------"))
			{
				return sDefaultValue;
			}
			return text2;
		}
		catch
		{
			return sDefaultValue;
		}
	}

	/// <summary>
	/// User-first reads HKCU and, when that yields an empty string, reads HKLM. Missing and empty
	/// values are not told apart; both fall through to sDefaultValue. Example: HKCU lacks the value
	/// and HKLM holds "5", so "5" is returned; if both lack it, sDefaultValue is returned.
	/// Non-string values come back through ToString, so a DWORD 7 reads as "7".
	/// sIgnoreRegistryPermissions defaults to true.
	/// </summary>
	public static string ReadStringRegistryKey(bool sUseUserRelatedFirst, string sSubKey, string sValueKeyName, string sDefaultValue = "", bool sIgnoreRegistryPermissions = true)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ReadStringRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return sDefaultValue;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return sDefaultValue;
				}
			}
			RegistryKey registryKey = null;
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			registryKey = ((!sUseUserRelatedFirst) ? Registry.LocalMachine.OpenSubKey(text) : Registry.CurrentUser.OpenSubKey(text));
			string text2 = "";
			if (registryKey != null)
			{
				text2 = registryKey.GetValue(sValueKeyName, (object)"").ToString();
				registryKey.Close();
			}
			if (text2.Equals("") && sUseUserRelatedFirst)
			{
				registryKey = Registry.LocalMachine.OpenSubKey(text);
				if (registryKey != null)
				{
					text2 = registryKey.GetValue(sValueKeyName, (object)"").ToString();
					registryKey.Close();
				}
			}
			if (text2.Equals(""))
			{
				return sDefaultValue;
			}
			return text2;
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "ReadStringRegistryKey", ex.Message);
			return sDefaultValue;
		}
	}

	/// <summary>
	/// Reads the value as text through ReadStringRegistryKey with "X" as the missing marker, then
	/// converts it. A missing value, a stored "X", text that JSGItems.IsInt rejects, or a failing
	/// conversion all give sDefaultValue. Example: "42" returns 42, and "4x" returns the default.
	/// </summary>
	public static int? ReadIntRegistryKey(bool sUseUserRelatedFirst, string sSubKey, string sValueKeyName, int? sDefaultValue, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ReadIntRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return sDefaultValue;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return sDefaultValue;
				}
			}
			string text = ReadStringRegistryKey(sUseUserRelatedFirst, sSubKey, sValueKeyName, "X", sIgnoreRegistryPermissions);
			if (text.Equals("X") || !JSGItems.IsInt(text))
			{
				return sDefaultValue;
			}
			return Convert.ToInt32(text);
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "ReadIntRegistryKey", ex.Message);
			return sDefaultValue;
		}
	}

	/// <summary>
	/// Follows the same text path as ReadIntRegistryKey and is screened by the same JSGItems.IsInt
	/// check before Convert.ToInt64.
	/// </summary>
	public static long? ReadLongRegistryKey(bool sUseUserRelatedFirst, string sSubKey, string sValueKeyName, long? sDefaultValue, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ReadLongRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return sDefaultValue;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return sDefaultValue;
				}
			}
			string text = ReadStringRegistryKey(sUseUserRelatedFirst, sSubKey, sValueKeyName, "X", sIgnoreRegistryPermissions);
			if (text.Equals("X") || !JSGItems.IsInt(text))
			{
				return sDefaultValue;
			}
			return Convert.ToInt64(text);
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "ReadLongRegistryKey", ex.Message);
			return sDefaultValue;
		}
	}

	/// <summary>
	/// Uses "X" as the missing marker and leaves the parsing of any other text to
	/// JSGItems.StringToBool. sIgnoreRegistryPermissions defaults to true.
	/// </summary>
	public static bool? ReadBoolRegistryKey(bool sUseUserRelatedFirst, string sSubKey, string sValueKeyName, bool? sDefaultValue, bool sIgnoreRegistryPermissions = true)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ReadBoolRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return sDefaultValue;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return sDefaultValue;
				}
			}
			string text = ReadStringRegistryKey(sUseUserRelatedFirst, sSubKey, sValueKeyName, "X", sIgnoreRegistryPermissions);
			if (text.Equals("X"))
			{
				return sDefaultValue;
			}
			return JSGItems.StringToBool(text);
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "ReadBoolRegistryKey", ex.Message);
			return sDefaultValue;
		}
	}

	/// <summary>
	/// SetValue with a string stores REG_SZ, and CreateSubKey first creates any missing keys along
	/// the path. sIgnoreRegistryPermissions defaults to true.
	/// </summary>
	public static bool SetStringRegistryKey(bool sUserRelated, string sSubKey, string sValueKeyName, string sKeyValue, bool sIgnoreRegistryPermissions = true)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetStringRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUserRelated && !PRegistryUserWritesEnabled)
				{
					return false;
				}
				if (!sUserRelated && !PRegistryMachineWritesEnabled)
				{
					return false;
				}
			}
			RegistryKey registryKey = null;
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			registryKey = ((!sUserRelated) ? Registry.LocalMachine.CreateSubKey(text) : Registry.CurrentUser.CreateSubKey(text));
			registryKey.SetValue(sValueKeyName, sKeyValue);
			registryKey.Close();
			return true;
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "SetStringRegistryKey", ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Three alternatives are tried in priority order. A non-null sAlternativ1AllValues replaces
	/// the whole list. Otherwise a non-empty sAlternativ2ValueToAddAnyWay is appended even if it is
	/// already present. Otherwise a non-empty sAlternativ3ValueToAddIfNotExists is appended only if
	/// no entry matches it, ignoring case. The method returns true whenever no exception occurs,
	/// including when nothing was written.
	/// </summary>
	public static bool SetMulitLineStringRegistryKey(bool sUserRelated, string sSubKey, string sValueKeyName, string[] sAlternativ1AllValues, string sAlternativ2ValueToAddAnyWay, string sAlternativ3ValueToAddIfNotExists, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetMulitLineStringRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUserRelated && !PRegistryUserWritesEnabled)
				{
					return false;
				}
				if (!sUserRelated && !PRegistryMachineWritesEnabled)
				{
					return false;
				}
			}
			RegistryKey registryKey = null;
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			string[] array = null;
			string[] array2 = null;
			registryKey = ((!sUserRelated) ? Registry.LocalMachine.CreateSubKey(text) : Registry.CurrentUser.CreateSubKey(text));
			if (sAlternativ1AllValues != null)
			{
				registryKey.SetValue(sValueKeyName, sAlternativ1AllValues);
			}
			else if (!sAlternativ2ValueToAddAnyWay.Equals(""))
			{
				// The current list is read with sUserRelated as user-first. For a user write with
				// no user value, the HKLM list is read, and the new user value becomes that list
				// plus the addition.
				array2 = ReadMultiLineStringRegistryKey(sUserRelated, sSubKey, sValueKeyName, sIgnoreRegistryPermissions);
				if (array2 != null)
				{
					array = new string[array2.Length + 1];
					array2.CopyTo(array, 0);
					array[array2.Length] = sAlternativ2ValueToAddAnyWay;
				}
				else
				{
					array = new string[1];
					array[0] = sAlternativ2ValueToAddAnyWay;
				}
				registryKey.SetValue(sValueKeyName, array);
			}
			else if (!sAlternativ3ValueToAddIfNotExists.Equals(""))
			{
				array2 = ReadMultiLineStringRegistryKey(sUserRelated, sSubKey, sValueKeyName, sIgnoreRegistryPermissions);
				if (array2 != null)
				{
					bool flag = false;
					string[] array3 = array2;
					// Example: existing {"A","B"} and value "b" match "B", so array stays null and
					// nothing is written; value "C" gives {"A","B","C"}.
					foreach (string text2 in array3)
					{
						if (text2.ToUpperInvariant() == sAlternativ3ValueToAddIfNotExists.ToUpperInvariant())
						{
							flag = true;
						}
					}
					if (!flag)
					{
						array = new string[array2.Length + 1];
						array2.CopyTo(array, 0);
						array[array2.Length] = sAlternativ3ValueToAddIfNotExists;
					}
				}
				else
				{
					array = new string[1];
					array[0] = sAlternativ3ValueToAddIfNotExists;
				}
				if (array != null)
				{
					registryKey.SetValue(sValueKeyName, array);
				}
			}
			registryKey.Close();
			return true;
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "SetMulitLineStringRegistryKey", ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Stores the number as decimal text in a REG_SZ value, the form ReadIntRegistryKey parses
	/// back. SetDWordRegistryKey is the method that writes a native DWORD.
	/// </summary>
	public static bool SetIntRegistryKey(bool sUserRelated, string sSubKey, string sValueKeyName, int sValue, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetIntRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUserRelated && !PRegistryUserWritesEnabled)
				{
					return false;
				}
				if (!sUserRelated && !PRegistryMachineWritesEnabled)
				{
					return false;
				}
			}
			return SetStringRegistryKey(sUserRelated, sSubKey, sValueKeyName, sValue.ToString(), sIgnoreRegistryPermissions);
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "SetIntRegistryKey", ex.Message);
			return false;
		}
	}

	public static bool SetLongRegistryKey(bool sUserRelated, string sSubKey, string sValueKeyName, long sValue, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetLongRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUserRelated && !PRegistryUserWritesEnabled)
				{
					return false;
				}
				if (!sUserRelated && !PRegistryMachineWritesEnabled)
				{
					return false;
				}
			}
			return SetStringRegistryKey(sUserRelated, sSubKey, sValueKeyName, sValue.ToString(), sIgnoreRegistryPermissions);
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "SetLongRegistryKey", ex.Message);
			return false;
		}
	}

	/// <summary>
	/// SetValue with an int stores a native REG_DWORD. No permission flag is consulted here.
	/// </summary>
	public static bool SetDWordRegistryKey(bool sUserRelated, string sSubKey, string sValueKeyName, int sValue, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetDWordRegistryKey", "");
			RegistryKey registryKey = null;
			string text = sSubKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			registryKey = ((!sUserRelated) ? Registry.LocalMachine.CreateSubKey(text) : Registry.CurrentUser.CreateSubKey(text));
			registryKey.SetValue(sValueKeyName, sValue);
			registryKey.Close();
			return true;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Null is written as "False", the same as false, so a later read cannot tell them apart. The
	/// stored strings are "True" and "False" from bool.ToString.
	/// </summary>
	public static bool SetBoolRegistryKey(bool sUserRelated, string sSubKey, string sValueKeyName, bool? sValue, bool sIgnoreRegistryPermissions)
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetBoolRegistryKey", "");
			if (!sIgnoreRegistryPermissions)
			{
				if (sUserRelated && !PRegistryUserWritesEnabled)
				{
					return false;
				}
				if (!sUserRelated && !PRegistryMachineWritesEnabled)
				{
					return false;
				}
			}
			if (sValue.HasValue && sValue.Value)
			{
				return SetStringRegistryKey(sUserRelated, sSubKey, sValueKeyName, true.ToString(), sIgnoreRegistryPermissions);
			}
			return SetStringRegistryKey(sUserRelated, sSubKey, sValueKeyName, false.ToString(), sIgnoreRegistryPermissions);
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "SetBoolRegistryKey", ex.Message);
			return false;
		}
	}

	/// <summary>
	/// RegistryKey has no rename operation, so this copies the subtree to the new name and then
	/// deletes the original. It refuses when the new name already exists or the old one is missing.
	/// Because copying comes first, an exception during the copy keeps the source, and the catch
	/// returns false. No permission flags are consulted.
	/// </summary>
	public static bool RenameRegistrySubKey(bool sUserRelated, string sParentKey, string sSubKeyName, string sNewSubKeyName)
	{
		try
		{
			RegistryKey registryKey = null;
			string text = sParentKey.TrimEnd('\\');
			if (text.Equals("") && PJSConfigManager != null)
			{
				text = PJSConfigManager.PMainRegistryKey;
			}
			if (sUserRelated)
			{
				registryKey = Registry.CurrentUser.OpenSubKey(System.IO.Path.Combine(text, sNewSubKeyName));
				if (registryKey != null)
				{
					registryKey.Close();
					return false;
				}
				registryKey = Registry.CurrentUser.OpenSubKey(System.IO.Path.Combine(text, sSubKeyName));
				if (registryKey == null)
				{
					return false;
				}
				registryKey.Close();
				// The parent is opened writable because both CreateSubKey for the copy and
				// DeleteSubKeyTree need write access.
				registryKey = Registry.CurrentUser.OpenSubKey(text, true);
			}
			else
			{
				registryKey = Registry.LocalMachine.OpenSubKey(System.IO.Path.Combine(text, sNewSubKeyName));
				if (registryKey != null)
				{
					registryKey.Close();
					return false;
				}
				registryKey = Registry.LocalMachine.OpenSubKey(System.IO.Path.Combine(text, sSubKeyName));
				if (registryKey == null)
				{
					return false;
				}
				registryKey.Close();
				registryKey = Registry.LocalMachine.OpenSubKey(text, true);
			}
			if (registryKey != null)
			{
				CopyKey(registryKey, sSubKeyName, sNewSubKeyName);
				// Deletion happens only after CopyKey has returned without throwing.
				registryKey.DeleteSubKeyTree(sSubKeyName);
				registryKey.Close();
				return true;
			}
			return false;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Creates sNewKeyName under sParentKey and fills it from sKeyNameToCopy. It returns true or
	/// throws; a missing source key makes the copy throw instead of returning false.
	/// </summary>
	public static bool CopyKey(RegistryKey sParentKey, string sKeyNameToCopy, string sNewKeyName)
	{
		RegistryKey destinationKey = sParentKey.CreateSubKey(sNewKeyName);
		RegistryKey registryKey = sParentKey.OpenSubKey(sKeyNameToCopy);
		RecurseCopyKey(registryKey, destinationKey);
		registryKey.Close();
		return true;
	}

	/// <summary>
	/// Depth-first copy: first all values of a key, each keeping its registry kind, then each
	/// subkey recursively. Destination subkeys are created as they are reached.
	/// </summary>
	private static void RecurseCopyKey(RegistryKey sSourceKey, RegistryKey sDestinationKey)
	{
		string[] valueNames = sSourceKey.GetValueNames();
		foreach (string text in valueNames)
		{
			object value = sSourceKey.GetValue(text);
			RegistryValueKind valueKind = sSourceKey.GetValueKind(text);
			sDestinationKey.SetValue(text, value, valueKind);
		}
		string[] subKeyNames = sSourceKey.GetSubKeyNames();
		foreach (string sKeyNameToCopy in subKeyNames)
		{
			RegistryKey registryKey = sSourceKey.OpenSubKey(sKeyNameToCopy);
			RegistryKey sDestinationKey2 = sDestinationKey.CreateSubKey(sKeyNameToCopy);
			RecurseCopyKey(registryKey, sDestinationKey2);
			registryKey.Close();
		}
	}

	/// <summary>
	/// Writes sDefaultContents as UTF-8 through JSFileHelper.CreateFile. It refuses an existing
	/// file unless sOverrideExistingFile is set, and returns true only when the file helper reports
	/// success.
	/// </summary>
	public static bool CreateConfigFile(string sCompleteConfigFilePath, Hashtable sSettings, string[] sDefaultContents, bool sOverrideExistingFile)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "CreateConfigFile", "");
			if (File.Exists(sCompleteConfigFilePath) && !sOverrideExistingFile)
			{
				return false;
			}
			if (!JSFileHelper.CreateFile(sCompleteConfigFilePath, sDefaultContents, sOverrideExistingFile, true, Encoding.UTF8))
			{
				return false;
			}
			result = true;
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "CreateConfigFile", ex.Message);
		}
		return result;
	}

	/// <summary>
	/// Takes a registry-style path and strips the main key prefix to get the appSettings key.
	/// Example: main key "Software\App" and path "Software\App\UI\Width" give key "UI\Width". A
	/// blank path, a missing key or an unloaded section gives false; the section case ends in a
	/// caught exception.
	/// </summary>
	public bool KeyExistsInConfigFile(bool sIsUserPreference, string sCompleteKeyPath)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "KeyExistsInConfigFile", "");
			if (sCompleteKeyPath.Trim().Equals(""))
			{
				return false;
			}
			object obj = null;
			// Replace removes every occurrence of the prefix, not only a leading one. TrimStart
			// then drops a backslash left at the front.
			string text = sCompleteKeyPath.Replace(PMainRegistryKey.TrimEnd('\\') + '\\', "");
			string empty = text.TrimStart('\\');
			if (sIsUserPreference)
			{
				try
				{
					if (_UserAppSettingsSection.Settings.AllKeys.Contains(empty))
					{
						obj = _UserAppSettingsSection.Settings[empty].Value;
					}
					if (obj != null)
					{
						result = true;
					}
					return result;
				}
				catch
				{
					return result;
				}
			}
			try
			{
				if (_MachineAppSettingsSection.Settings.AllKeys.Contains(empty))
				{
					obj = _MachineAppSettingsSection.Settings[empty].Value;
				}
				if (obj != null)
				{
					result = true;
				}
			}
			catch
			{
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "KeyExistsInConfigFile", ex.Message);
		}
		return result;
	}

	/// <summary>
	/// Writes the in-memory section back to disk by rewriting the file as text. Every line outside
	/// appSettings is copied unchanged. The lines inside are dropped and replaced by one add line
	/// per key, sorted with the invariant culture and XML-escaped with SecurityElement.Escape.
	/// Comments and layout inside the section are lost on each save.
	/// </summary>
	public bool SafeConfigFile(bool sUserConfigFile)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SafeConfigFile", "");
			ArrayList arrayList = new ArrayList();
			new ArrayList();
			bool flag = false;
			string text = "";
			string text2 = "";
			string text3 = "";
			if (sUserConfigFile)
			{
				text2 = _PUserConfigFilePath;
			}
			else
			{
				text2 = _PApplicationConfigFilePath;
			}
			if (!File.Exists(text2))
			{
				return false;
			}
			StreamReader streamReader = new StreamReader(text2, Encoding.UTF8);
			try
			{
				while (!streamReader.EndOfStream)
				{
					text = streamReader.ReadLine();
					// The column of the opening tag sets the indent: a tag at column 2 puts each
					// add line at column 4.
					int num = text.IndexOf("<appSettings>", 0);
					if (num >= 0)
					{
						arrayList.Add(text);
						arrayList.Add("");
						// While flag is true, original lines are skipped until the closing tag
						// turns it off.
						flag = true;
						string[] array = null;
						array = ((!sUserConfigFile) ? _MachineAppSettingsSection.Settings.AllKeys : _UserAppSettingsSection.Settings.AllKeys);
						Array.Sort(array, StringComparer.InvariantCulture);
						string[] array2 = array;
						foreach (string text4 in array2)
						{
							if (sUserConfigFile)
							{
								text3 = "<add key=\"" + SecurityElement.Escape(text4) + "\" value=\"" + SecurityElement.Escape(_UserAppSettingsSection.Settings[text4].Value) + "\" />";
								arrayList.Add("".PadRight(num + 2, ' ') + text3);
							}
							else
							{
								text3 = "<add key=\"" + SecurityElement.Escape(text4) + "\" value=\"" + SecurityElement.Escape(_MachineAppSettingsSection.Settings[text4].Value) + "\" />";
								arrayList.Add("".PadRight(num + 2, ' ') + text3);
							}
						}
					}
					else if (text.IndexOf("</appSettings>", 0) >= 0)
					{
						flag = false;
						// The blank lines framing the entries do not pile up across saves, because
						// the old section content, blank lines included, is dropped each time.
						arrayList.Add("");
						arrayList.Add(text);
					}
					else if (!flag)
					{
						arrayList.Add(text);
					}
				}
				// The reader is closed before CreateFile reopens the same path for writing.
				streamReader.Close();
			}
			finally
			{
				((System.IDisposable)streamReader)?.Dispose();
			}
			string[] sAllLines = (string[])arrayList.ToArray(typeof(string));
			result = JSFileHelper.CreateFile(text2, sAllLines, true, true, Encoding.UTF8);
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "SafeConfigFile", ex.Message);
		}
		return result;
	}

	/// <summary>
	/// Removes a key from the in-memory section and from the file text. Lines are dropped by
	/// substring match. An exact name becomes key="name" with the closing quote, so only that key
	/// matches. A prefix becomes key="prefix without the quote, so every key starting with it is
	/// dropped. Example: prefix "UI\" removes key="UI\Width" and key="UI\Height". The main key
	/// prefix is removed from both names first.
	/// </summary>
	public bool DeleteKeyInConfigFile(bool sIsUserPreference, string sKeyNameExact, string sKeyNameStartsWith = "")
	{
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "DeleteKeyInConfigFile", "");
			string text = "";
			if (!sKeyNameExact.Trim().Equals(""))
			{
				text = "key=\"" + sKeyNameExact.Replace(PMainRegistryKey.TrimEnd('\\') + '\\', "").TrimStart('\\') + "\"";
			}
			string text2 = "";
			if (!sKeyNameStartsWith.Trim().Equals(""))
			{
				text2 = "key=\"" + sKeyNameStartsWith.Replace(PMainRegistryKey.TrimEnd('\\').TrimStart('\\') + '\\', "");
			}
			ArrayList arrayList = new ArrayList();
			string text3 = "";
			string text4 = "";
			int num = 0;
			if (sIsUserPreference)
			{
				text4 = _PUserConfigFilePath;
				try
				{
					// Only the exact name is removed from the in-memory section; prefix matches
					// are removed from the file text alone.
					if (_UserAppSettingsSection.Settings.AllKeys.Contains(sKeyNameExact))
					{
						_UserAppSettingsSection.Settings.Remove(sKeyNameExact);
					}
				}
				catch
				{
				}
			}
			else
			{
				text4 = _PApplicationConfigFilePath;
				try
				{
					if (_MachineAppSettingsSection.Settings.AllKeys.Contains(sKeyNameExact))
					{
						_MachineAppSettingsSection.Settings.Remove(sKeyNameExact);
					}
				}
				catch
				{
				}
			}
			if (!File.Exists(text4))
			{
				return false;
			}
			StreamReader streamReader = new StreamReader(text4, Encoding.UTF8);
			try
			{
				while (!streamReader.EndOfStream)
				{
					text3 = streamReader.ReadLine();
					if (!text.Equals("") && text3.IndexOf(text, 0) >= 0)
					{
						continue;
					}
					if (!text2.Equals("") && text3.IndexOf(text2, 0) >= 0)
					{
						continue;
					}
					arrayList.Add(text3);
					num++;
				}
				streamReader.Close();
				JSGItems.Sleep(300, 10, false);
			}
			finally
			{
				((System.IDisposable)streamReader)?.Dispose();
			}
			// An empty result is not written, so a file whose lines would all be dropped stays
			// unchanged, and the method returns false.
			if (arrayList.Count <= 0)
			{
				return false;
			}
			string[] sAllLines = (string[])arrayList.ToArray(typeof(string));
			bool result = JSFileHelper.CreateFile(text4, sAllLines, true, true, Encoding.UTF8);
			// Called after the rewrite, for both the user and the machine file.
			JSGItems.ResetConfigMechanism();
			return result;
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "DeleteKeyInConfigFile", ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Turns sKeyPath and sValueKeyName into a flat appSettings key and reads it from the user or
	/// machine section. It falls back to sDefaultValue when the key is missing, the section is not
	/// loaded, or the value is blank and sDefaultValue is not null. Example: path "UI" and name
	/// "Width" give key "UI\Width", and an empty path gives just "Width". A blank value with a null
	/// default comes back as the stored string.
	/// </summary>
	public object GetSettingFromConfigFile(bool sIsUserPreference, string sKeyPath, string sValueKeyName, object sDefaultValue = null)
	{
		object result = null;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetSettingFromConfigFile", "");
			string text = System.IO.Path.Combine(sKeyPath, sValueKeyName);
			string text2 = PMainRegistryKey.TrimEnd('\\');
			// The main key is removed only in its "Software\App\" form with a trailing backslash.
			// The preference methods in this class already pass a relative path, so there it
			// usually matches nothing.
			string text3 = text.Replace(text2.TrimStart('\\') + '\\', "");
			if (sIsUserPreference)
			{
				try
				{
					if (_UserAppSettingsSection.Settings.AllKeys.Contains(text3))
					{
						result = _UserAppSettingsSection.Settings[text3].Value;
					}
					if (result == null)
					{
						result = sDefaultValue;
					}
				}
				catch
				{
					result = sDefaultValue;
				}
			}
			else
			{
				try
				{
					if (_MachineAppSettingsSection.Settings.AllKeys.Contains(text3))
					{
						result = _MachineAppSettingsSection.Settings[text3].Value;
					}
					if (result == null)
					{
						result = sDefaultValue;
					}
				}
				catch
				{
					result = sDefaultValue;
				}
			}
			// This last check also catches a whitespace-only value found in the section.
			if ((result == null || (result is string && ((string)result).Trim().Equals(""))) && sDefaultValue != null)
			{
				result = sDefaultValue;
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "GetSettingFromConfigFile", ex.Message);
		}
		return result;
	}

	/// <summary>
	/// Updates or adds the key in the in-memory section, persists it through SafeConfigFile and
	/// returns that result. For a missing key the collection indexer gives null, so .Value throws
	/// and the catch adds the key instead. Only machine writes call JSGItems.ResetConfigMechanism
	/// afterwards.
	/// </summary>
	public bool SetSettingInConfigFile(bool sIsUserPreference, string sKeyPath, string sValueKeyName, string sValue)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetSettingInConfigFile", "");
			string text = System.IO.Path.Combine(sKeyPath, sValueKeyName);
			string text2 = PMainRegistryKey.TrimEnd('\\');
			string text3 = text.Replace(text2.TrimStart('\\') + '\\', "");
			if (sIsUserPreference)
			{
				try
				{
					_UserAppSettingsSection.Settings[text3].Value = sValue;
					result = SafeConfigFile(sUserConfigFile: true);
				}
				catch
				{
					try
					{
						_UserAppSettingsSection.Settings.Add(text3, sValue);
						result = SafeConfigFile(sUserConfigFile: true);
					}
					catch (Exception)
					{
					}
				}
				return result;
			}
			try
			{
				_MachineAppSettingsSection.Settings[text3].Value = sValue;
				result = SafeConfigFile(sUserConfigFile: false);
				JSGItems.ResetConfigMechanism();
			}
			catch
			{
				try
				{
					_MachineAppSettingsSection.Settings.Add(text3, sValue);
					result = SafeConfigFile(sUserConfigFile: false);
					JSGItems.ResetConfigMechanism();
				}
				catch (Exception)
				{
				}
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "SetSettingInConfigFile", ex.Message);
		}
		return result;
	}

	/// <summary>
	/// In registry mode it checks the read flags and delegates to RegistryEntryExists. In
	/// config-file mode it delegates to KeyExistsInConfigFile, where sUseUserRelatedFirst picks the
	/// user or machine file and the flags play no part.
	/// </summary>
	public bool KeyExists(bool sUseUserRelatedFirst, string sKeyPath, string sValueKeyName, bool sIgnoreRegistryPermissions)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "KeyExists", "");
			if (_PTypeOfConfigArchive == ETypeOfConfigArchive.RegistryBased)
			{
				if (!sIgnoreRegistryPermissions)
				{
					if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
					{
						return false;
					}
					if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
					{
						return false;
					}
				}
				result = RegistryEntryExists(sUseUserRelatedFirst, sKeyPath, sValueKeyName, sIgnoreRegistryPermissions);
			}
			else
			{
				result = KeyExistsInConfigFile(sUseUserRelatedFirst, System.IO.Path.Combine(sKeyPath, sValueKeyName));
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "KeyExists", ex.Message);
		}
		return result;
	}

	/// <summary>
	/// In registry mode the read flags are checked here, and DeleteRegistryValue then applies its
	/// own write-flag check unless told to ignore it. In config-file mode the key is removed from
	/// the file by exact name only.
	/// </summary>
	public bool DeleteKeyExact(bool sUseUserRelatedFirst, string sKeyPath, string sKeyName, bool sIgnoreRegistryPermissions)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "DeleteKeyExact", "");
			if (_PTypeOfConfigArchive == ETypeOfConfigArchive.RegistryBased)
			{
				if (sUseUserRelatedFirst && !PRegistryUserReadsEnabled)
				{
					return false;
				}
				if (!sUseUserRelatedFirst && !PRegistryMachineReadsEnabled)
				{
					return false;
				}
				result = DeleteRegistryValue(sUseUserRelatedFirst, sKeyPath, sKeyName, sIgnoreRegistryPermissions);
			}
			else
			{
				result = DeleteKeyInConfigFile(sUseUserRelatedFirst, System.IO.Path.Combine(sKeyPath, sKeyName), "");
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "DeleteKeyExact", ex.Message);
		}
		return result;
	}

	/// <summary>
	/// Dispatches on the archive type. In registry mode the path is the main key combined with
	/// sKeyPath, with trailing backslashes trimmed, and the read flags apply. In config mode
	/// sKeyPath is used relative, trimmed of leading and trailing backslashes. If neither type
	/// matches, or an exception occurs, sDefaultValue is returned.
	/// </summary>
	public string GetStringPreference(bool sUseUserRelatedPreferenceFirst, string sKeyPath, string sValueKeyName, string sDefaultValue)
	{
		string text = sDefaultValue;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetStringPreference", "");
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				text = ReadStringRegistryKey(sUseUserRelatedPreferenceFirst, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, sDefaultValue, sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				// The cast holds because the section stores strings and sDefaultValue is itself a
				// string.
				text = (string)GetSettingFromConfigFile(sUseUserRelatedPreferenceFirst, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, sDefaultValue);
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "GetStringPreference", ex.Message);
		}
		return text;
	}

	/// <summary>
	/// Overload for a value directly under the main key, with an empty sKeyPath.
	/// </summary>
	public string GetStringPreference(bool sUseUserRelatedPreferenceFirst, string sValueKeyName, string sDefaultValue)
	{
		return GetStringPreference(sUseUserRelatedPreferenceFirst, "", sValueKeyName, sDefaultValue);
	}

	/// <summary>
	/// Writes to HKCU or HKLM under the main key, chosen by sIsUserPreference and subject to the
	/// write flags, or to the user or machine config file. It returns false when the archive type
	/// matches neither branch.
	/// </summary>
	public bool SetStringPreference(bool sIsUserPreference, string sKeyPath, string sValueKeyName, string sValue)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetStringPreference", "");
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				result = SetStringRegistryKey(sIsUserPreference, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, sValue, sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				result = SetSettingInConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, sValue);
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "SetStringPreference", ex.Message);
		}
		return result;
	}

	public bool SetStringPreference(bool sIsUserPreference, string sKeyName, string sValue)
	{
		return SetStringPreference(sIsUserPreference, "", sKeyName, sValue);
	}

	/// <summary>
	/// Registry mode parses text through ReadIntRegistryKey. Config mode passes sDefaultValue as
	/// the fallback, so a missing or blank value comes back as that default, boxed. An empty string
	/// left over, which happens only with a null default, maps to null, and unparsable text maps to
	/// sDefaultValue. Example: stored "abc" with default 5 gives 5; stored "" with default null
	/// gives null; stored "12" gives 12.
	/// </summary>
	public int? GetIntPreference(bool sUseUserRelatedPreferenceFirst, string sKeyPath, string sValueKeyName, int? sDefaultValue)
	{
		int? result = sDefaultValue;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetIntPreference", "");
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				result = ReadIntRegistryKey(sUseUserRelatedPreferenceFirst, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, sDefaultValue, sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				object settingFromConfigFile = GetSettingFromConfigFile(sUseUserRelatedPreferenceFirst, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, sDefaultValue);
				if (settingFromConfigFile != null)
				{
					try
					{
						if (settingFromConfigFile.ToString().Equals(""))
						{
							result = null;
						}
						else
						{
							result = Convert.ToInt32(settingFromConfigFile);
						}
					}
					catch
					{
						result = sDefaultValue;
					}
				}
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "GetIntPreference", ex.Message);
		}
		return result;
	}

	public int? GetIntPreference(bool sUseUserRelatedPreferenceFirst, string sValueKeyName, int? sDefaultValue)
	{
		return GetIntPreference(sUseUserRelatedPreferenceFirst, "", sValueKeyName, sDefaultValue);
	}

	/// <summary>
	/// A null value is stored as an empty string in both archives. On reading back, the registry
	/// path treats it as missing and returns the default. The config path returns the default when
	/// one is given and null otherwise.
	/// </summary>
	public bool SetIntPreference(bool sIsUserPreference, string sKeyPath, string sValueKeyName, int? sValue)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetIntPreference", "");
			string text = "";
			if (sValue.HasValue)
			{
				text = sValue.ToString();
			}
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				result = SetStringRegistryKey(sIsUserPreference, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, text, sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				result = ((!sValue.HasValue) ? SetSettingInConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, "") : SetSettingInConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, sValue.Value.ToString()));
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "SetIntPreference", ex.Message);
		}
		return result;
	}

	public bool SetIntPreference(bool sIsUserPreference, string sValueKeyName, int? sValue)
	{
		return SetIntPreference(sIsUserPreference, "", sValueKeyName, sValue);
	}

	/// <summary>
	/// Same flow as GetIntPreference but with Convert.ToInt64. sDefaultValue defaults to null, so
	/// an empty stored value reads as null.
	/// </summary>
	public long? GetLongPreference(bool sUseUserRelatedPreferenceFirst, string sKeyPath, string sValueKeyName, long? sDefaultValue = null)
	{
		long? result = sDefaultValue;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetLongPreference", "");
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				result = ReadLongRegistryKey(sUseUserRelatedPreferenceFirst, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, sDefaultValue, sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				object settingFromConfigFile = GetSettingFromConfigFile(sUseUserRelatedPreferenceFirst, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, sDefaultValue);
				if (settingFromConfigFile != null)
				{
					try
					{
						if (settingFromConfigFile.ToString().Equals(""))
						{
							result = null;
						}
						else
						{
							result = Convert.ToInt64(settingFromConfigFile);
						}
					}
					catch
					{
						result = sDefaultValue;
					}
				}
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "GetLongPreference", ex.Message);
		}
		return result;
	}

	public long? GetLongPreference(bool sUseUserRelatedPreferenceFirst, string sValueKeyName, long? sDefaultValue)
	{
		return GetLongPreference(sUseUserRelatedPreferenceFirst, "", sValueKeyName, sDefaultValue);
	}

	/// <summary>
	/// Null is stored as an empty string, with the same read-back behaviour as SetIntPreference.
	/// </summary>
	public bool SetLongPreference(bool sIsUserPreference, string sKeyPath, string sValueKeyName, long? sValue)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetLongPreference", "");
			string text = "";
			if (sValue.HasValue)
			{
				text = sValue.ToString();
			}
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				result = SetStringRegistryKey(sIsUserPreference, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, text, sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				result = ((!sValue.HasValue) ? SetSettingInConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, "") : SetSettingInConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, sValue.Value.ToString()));
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "SetLongPreference", ex.Message);
		}
		return result;
	}

	public bool SetLongPreference(bool sIsUserPreference, string sValueKeyName, long? sValue)
	{
		return SetLongPreference(sIsUserPreference, "", sValueKeyName, sValue);
	}

	/// <summary>
	/// Config mode converts with Convert.ToBoolean, which accepts "True" and "False" in any case,
	/// matching what the setters write. Other text throws, and the outer catch leaves the result at
	/// sDefaultValue.
	/// </summary>
	public bool? GetBoolPreference(bool sUseUserRelatedPreferenceFirst, string sKeyPath, string sValueKeyName, bool? sDefaultValue)
	{
		bool? result = sDefaultValue;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetBoolPreference", "");
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				result = ReadBoolRegistryKey(sUseUserRelatedPreferenceFirst, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, sDefaultValue, sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				object settingFromConfigFile = GetSettingFromConfigFile(sUseUserRelatedPreferenceFirst, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, sDefaultValue);
				if (settingFromConfigFile != null)
				{
					if (settingFromConfigFile.ToString().Equals(""))
					{
						result = null;
					}
					else
					{
						result = Convert.ToBoolean(settingFromConfigFile);
					}
				}
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "GetBoolPreference", ex.Message);
		}
		return result;
	}

	public bool? GetBoolPreference(bool sUseUserRelatedPreferenceFirst, string sValueKeyName, bool? sDefaultValue)
	{
		return GetBoolPreference(sUseUserRelatedPreferenceFirst, "", sValueKeyName, sDefaultValue);
	}

	/// <summary>
	/// Registry mode goes through SetBoolRegistryKey, which writes null as "False". Config mode
	/// writes null as an empty string, which reads back as null or as the default.
	/// </summary>
	public bool SetBoolPreference(bool sIsUserPreference, string sKeyPath, string sValueKeyName, bool? sValue)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetBoolPreference", "");
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				result = SetBoolRegistryKey(sIsUserPreference, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, sValue, sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				result = ((!sValue.HasValue) ? SetSettingInConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, "") : SetSettingInConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, sValue.Value.ToString()));
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "SetBoolPreference", ex.Message);
		}
		return result;
	}

	public bool SetBoolPreference(bool sIsUserPreference, string sValueKeyName, bool? sValue)
	{
		return SetBoolPreference(sIsUserPreference, "", sValueKeyName, sValue);
	}

	/// <summary>
	/// Both archives use "X" as the missing marker. In registry mode a missing value returns "X",
	/// which maps to sDefaultValue. In config mode a missing value leaves text empty, which also
	/// keeps sDefaultValue. Non-empty text goes to JSGItems.StringToColor, and any exception leaves
	/// sDefaultValue.
	/// </summary>
	public Color? GetColorPreference(bool sIsUserPreference, string sKeyPath, string sValueKeyName, Color? sDefaultValue)
	{
		Color? result = sDefaultValue;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetColorPreference", "");
			string text = "";
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				text = ReadStringRegistryKey(sIsUserPreference, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, "X", sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				object settingFromConfigFile = GetSettingFromConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, "X");
				if (settingFromConfigFile != null && !settingFromConfigFile.ToString().Equals("X"))
				{
					text = settingFromConfigFile.ToString();
				}
			}
			if (text.Equals("X"))
			{
				result = sDefaultValue;
			}
			else if (!text.Equals(""))
			{
				result = JSGItems.StringToColor(text, sDefaultValue).Value;
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "GetColorPreference", ex.Message);
		}
		return result;
	}

	/// <summary>
	/// This overload takes a non-nullable Color default, which converts implicitly to Color?.
	/// </summary>
	public Color? GetColorPreference(bool sIsUserPreference, string sValueKeyName, Color sDefaultValue)
	{
		return GetColorPreference(sIsUserPreference, "", sValueKeyName, sDefaultValue);
	}

	/// <summary>
	/// Both archives store the text produced by JSGItems.ColorToString, which GetColorPreference
	/// reads back through JSGItems.StringToColor.
	/// </summary>
	public bool SetColorPreference(bool sIsUserPreference, string sKeyPath, string sValueKeyName, Color? sValue)
	{
		bool result = false;
		try
		{
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetColorPreference", "");
			if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.RegistryBased))
			{
				result = SetStringRegistryKey(sIsUserPreference, System.IO.Path.Combine(PMainRegistryKey, sKeyPath).TrimEnd('\\'), sValueKeyName, JSGItems.ColorToString(sValue), sIgnoreRegistryPermissions: false);
			}
			else if (((object)_PTypeOfConfigArchive).Equals((object)ETypeOfConfigArchive.ConfigFileBased))
			{
				result = SetSettingInConfigFile(sIsUserPreference, sKeyPath.TrimEnd('\\').TrimStart('\\'), sValueKeyName, JSGItems.ColorToString(sValue));
			}
		}
		catch (Exception ex)
		{
			_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "SetColorPreference", ex.Message);
		}
		return result;
	}

	public bool SetColorPreference(bool sIsUserPreference, string sValueKeyName, Color? sValue)
	{
		return SetColorPreference(sIsUserPreference, "", sValueKeyName, sValue);
	}
}
}
