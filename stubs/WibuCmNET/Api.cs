// Stand-in for the vendor's CodeMeter .NET licence API and its WUPI engine (not the real thing).
// It acts as a CodeMeter runtime with no container and no licence: every access, licence and crypt
// call fails, box and content lists are empty, and nothing in it can ever grant a licence.
// Written from the calls in Framework/WPF/JSWIBU.cs only.
using System;

namespace CodeMeter
{
  public class Api
  {
    public Version CmGetVersion(HCMSysEntry sSession)
    {
      return typeof(Api).Assembly.GetName().Version;
    }

    public HCMSysEntry CmAccess(CmAccessOption sOption, CmAccess sAccess)
    {
      return null;
    }

    public UCmResult CmGetLastErrorCode()
    {
      return UCmResult.CMERROR_OLGA_NOCONTAINERS;
    }

    public string CmGetLastErrorText()
    {
      return "No CodeMeter container found (licence API stand-in without containers).";
    }

    public bool CmActLicenseControl(HCMSysEntry sSession, CmActLicenseControlOption sOption, byte[] sActInfoIn, out CmActFileInfo sActInfoOut)
    {
      sActInfoOut = null;
      return false;
    }

    public bool CmActLicenseControl(HCMSysEntry sSession, CmActLicenseControlOption sOption, uint sTime)
    {
      return false;
    }

    public bool CmRelease(HCMSysEntry sSession)
    {
      return false;
    }

    public object CmGetInfo(HCMSysEntry sSession, CmGetInfoOption sOption)
    {
      return null;
    }

    public CmBoxInfo[] CmGetBoxes(HCMSysEntry sSession, CmGetBoxesOption sOption)
    {
      return new CmBoxInfo[0];
    }

    public CmBoxEntry[] CmGetBoxContents(HCMSysEntry sSession, CmGetBoxContentsOption sOption, uint sFirmCode, CmBoxInfo sBoxInfo)
    {
      return new CmBoxEntry[0];
    }

    public bool CmSetCertifiedTimeUpdate(HCMSysEntry sSession, object sUpdate)
    {
      return false;
    }

    public bool CmCrypt(HCMSysEntry sSession, CmCryptOption sOption, CmCrypt sCrypt, byte[] sData)
    {
      return false;
    }

    public bool CmGetRemoteContext(HCMSysEntry sSession, string sFilePath, CmGetContextFileOption sOption, uint[] sResultClosureCode)
    {
      return false;
    }
  }
}

namespace WupiEngine
{
  public static class Wupi
  {
    public static bool AllocateLicense(int sProductCode)
    {
      return false;
    }

    public static object GetHandle(int sProductCode)
    {
      return null;
    }
  }
}
