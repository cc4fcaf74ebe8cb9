// Stand-in for the data types and option values of the vendor's CodeMeter .NET licence API (not the
// real thing). Only what Framework/WPF/JSWIBU.cs, JSCMStick.cs and JSCMProductItem.cs use; the
// stand-in Api never fills any of them, as it has no container.
using System;

namespace CodeMeter
{
  public class HCMSysEntry { }

  public class CmActFileInfo { }

  public class CmAccess
  {
    [Flags]
    public enum Option : uint
    {
      CMACC_CTRL_CODEMETER_DEVICE_ONLY = 1, CMACC_CTRL_FIRMCODE_ACTIVE = 2, CMACC_CTRL_CODE_CONTAINER_ONLY = 4,
      CMACC_CTRL_PRODUCTCODE_ACTIVE = 8, CMACC_CTRL_ENTRY_ONLY = 16
    }
    public Option Ctrl;
    public uint FirmCode;
    public uint ProductCode;
    public CmBoxInfo BoxInfo;
  }

  public class CmBoxInfo
  {
    public uint BoxMask;
    public uint SerialNumber;
  }

  public class CmBoxStatus
  {
    public CmBoxStatusCode Status;
  }

  public class CmTime
  {
    public uint SecondsSince01_01_2000;
    public DateTime GetDateTime()
    {
      return new DateTime(2000, 1, 1).AddSeconds(SecondsSince01_01_2000);
    }
  }

  public class CmBoxTime
  {
    public CmTime SystemTime = new CmTime();
    public CmTime BoxTime = new CmTime();
    public CmTime CertifiedTime = new CmTime();
  }

  public class CmBoxEntry
  {
    public uint FirmCode;
    public string FirmItemText = "";
    public uint ProductCode;
    public uint UnitCounter;
    public uint FeatureMap;
    public CmTime ActivationTime = new CmTime();
    public CmTime ExpirationTime = new CmTime();
    public PiosInfo SetPios;
  }

  public class CmEntryData
  {
    public uint Ctrl;
    public uint DataLen;
    public uint Dependency;
  }

  public static class CmConvert
  {
    public static uint Cast(GlobalEntryOption sOption)
    {
      return (uint)sOption;
    }

    public static GlobalEntryOption ToGlobalEntryOption(uint sCtrl)
    {
      return (GlobalEntryOption)sCtrl;
    }
  }

  public class CmUsagePeriod
  {
    public uint Period;
    public CmTime StartTime = new CmTime();
    // The stand-in hands out no entry data, so there is nothing to read.
    public void ReadFrom(CmEntryData sEntryData) { }
  }

  public class CmNetInfoCluster
  {
    public uint Mask, Serial, FirmCode, ProductCode, LicenseQuantity, TotalLicenses, UsedLicenses, FreeLicenses,
      ExclusiveLicenses, NoUserLimitLicenses, StationShareLicenses, UserLimitLicenses;
  }

  public class CmBaseCrypt
  {
    [Flags]
    public enum Option : uint { CM_CRYPT_NONCONFIG = 1, CM_CRYPT_DEFAULT_KEX_ENC_VALUE = 2, CM_CRYPT_AES = 4 }
    [Flags]
    public enum EncryptionCodeOption : uint { CM_CRYPT_UCCHECK = 1 }
    public Option Ctrl;
    public uint KeyExtType;
    public EncryptionCodeOption EncryptionCodeOptions;
  }

  public class CmCrypt
  {
    public CmBaseCrypt BaseCrypt;
    public byte[] InitKey;
  }

  [Flags]
  public enum CmBoxStatusCode : uint { CM_BOX_STATUS_TIME_MANIP_1 = 1, CM_BOX_STATUS_TIME_MANIP_3 = 2, CM_BOX_STATUS_NOT_FIRST = 4 }

  [Flags]
  public enum PiosInfo : uint
  {
    CM_PIOS_PRODUCTCODE = 1, CM_PIOS_FEATUREMAP = 2, CM_PIOS_USAGEPERIOD_START = 4, CM_PIOS_EXPIRATIONTIME = 8, CM_PIOS_UNITCOUNTER = 16
  }

  public enum GlobalEntryOption : uint { CM_GE_FIRM = 1, CM_GE_PRODUCT, CM_GE_PIOV3, CM_GE_USAGE_PERIOD, CM_GE_ALL = 0xFF }

  public enum CmAccessOption { CMACCESS_LOCAL, CMACCESS_LAN, CMACCESS_LOCALLAN, CMACCESS_LANLOCAL, CMACCESS_ALL }

  public enum CmGetInfoOption
  {
    CMGETINFO_BOXINFO, CMGETINFO_BOXSTATUS, CMGETINFO_FULLYEAR, CMGETINFO_PIOINFO, CMGETINFO_CONTENTLIST, CMGETINFO_INFO_CLUSTER
  }

  public enum CmGetBoxesOption { CM_GETBOX_SCOPE_CODEMETER_TYPES, CM_GETBOX_SCOPE_USB, CM_GETBOX_SCOPE_OTHER_LOCAL }

  public enum CmGetBoxContentsOption { CMGETBOXCONT_ALLFIRM_VISIBLE }

  [Flags]
  public enum CmActLicenseControlOption : uint
  {
    CMACT_CTRL_LOCAL_ONLY = 1, CMACT_CTRL_CONT_SET_PERIOD = 2, CMACT_CTRL_REMOVE = 4, CMACT_CTRL_REACCESS_DISABLE = 8
  }

  public enum CmCryptOption { CMCRYPT_ENCRYPT, CMCRYPT_DECRYPT, CMCRYPT_SIGN_CHALLENGE }

  public enum CmGetContextFileOption { CM_GRC_DEFAULT }

  public enum UCmResult { CMERROR_OLGA_NOCONTAINERS = 1 }
}
