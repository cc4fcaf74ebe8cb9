/*
 * Holds the settings and license counters of one product entry, together with a back-reference to
 * the JSCMStick that owns it. Every property is a plain get/set pair over a private field, except
 * PValidUntil, which derives one end-of-validity time from the expiration time or the usage
 * period. Nothing here checks values, fills them in or adds the item to its parent's list; callers
 * set everything.
 */
using System;
using CodeMeter;
using Selneto.Framework.Common;

namespace Selneto.Framework.WPF
{
  public class JSCMProductItem
  {
    public static string CClassname = "JSCMProductItem";
    public static string CVersionStr = "01.00.00.00";

    /// <summary>
    /// Back-reference only: setting it does not add this item to the stick's PCMProductItems.
    /// </summary>
    private JSCMStick _PParentJSCMStick;

    private uint _PProductCode;
    /// <summary>
    /// Null means no start is recorded, and PValidUntil then treats a set usage period as
    /// unlimited.
    /// </summary>
    private DateTime? _PUsagePeriodStarttime = null;
    private ulong _PUsagePeriodInSecs;
    private DateTime? _PActivationTime = null;
    /// <summary>
    /// When set, this alone decides PValidUntil, whatever the usage period holds.
    /// </summary>
    private DateTime? _PExpirationTime = null;
    /// <summary>
    /// Starts as a string of 32 '0' characters, but the setter accepts any string of any length, or
    /// null.
    /// </summary>
    private string _PFeatureMap = "".PadLeft(32, '0');
    private uint _PUnitCounter;
    private uint _PLicenseQuantity;
    /// <summary>
    /// These counters are stored as given; nothing keeps total, used and free licenses consistent
    /// with each other.
    /// </summary>
    private uint _PTotalLicenses;
    private uint _PUsedLicenses;
    private uint _PFreeLicenses;
    private uint _PExclusiveLicenses;
    private uint _PNoUserLimitLicenses;
    private uint _PStationShareLicenses;
    private uint _PUserLimitLicenses;


    public JSCMStick PParentJSCMStick
    {
      get
      {
        return _PParentJSCMStick;
      }
      set
      {
        _PParentJSCMStick = value;
      }
    }

    public uint PProductCode
    {
      get
      {
        return _PProductCode;
      }
      set
      {
        _PProductCode = value;
      }
    }
    public ulong PUsagePeriodInSecs
    {
      get
      {
        return _PUsagePeriodInSecs;
      }
      set
      {
        _PUsagePeriodInSecs = value;
      }
    }
    public DateTime? PUsagePeriodStarttime
    {
      get
      {
        return _PUsagePeriodStarttime;
      }
      set
      {
        _PUsagePeriodStarttime = value;
      }
    }
    public DateTime? PActivationTime
    {
      get
      {
        return _PActivationTime;
      }
      set
      {
        _PActivationTime = value;
      }
    }
    public DateTime? PExpirationTime
    {
      get
      {
        return _PExpirationTime;
      }
      set
      {
        _PExpirationTime = value;
      }
    }
    /// <summary>
    /// Order of precedence: a set expiration time wins. Otherwise a positive usage period counts
    /// from its start time. In every other case, including a period with no start, the result is
    /// DateTime.MaxValue, meaning no end. Example: start T with 86400 seconds gives T plus one day.
    /// A period large enough to pass DateTime.MaxValue makes AddSeconds throw.
    /// </summary>
    public DateTime PValidUntil
    {
      get
      {
        if (PExpirationTime != null)
        {
          // Reads the backing field directly; it holds the same value as PExpirationTime.
          return (DateTime)_PExpirationTime;
        }
        if (PUsagePeriodInSecs > 0)
        {
          if (PUsagePeriodStarttime == null)
          {
            return DateTime.MaxValue;
          }
          if (PUsagePeriodStarttime != null)
          {
            return PUsagePeriodStarttime.Value.AddSeconds(PUsagePeriodInSecs);
          }
        }
        return DateTime.MaxValue;
      }
    }
    public string PFeatureMap
    {
      get
      {
        return _PFeatureMap;
      }
      set
      {
        _PFeatureMap = value;
      }
    }
    public uint PUnitCounter
    {
      get
      {
        return _PUnitCounter;
      }
      set
      {
        _PUnitCounter = value;
      }
    }
    public uint PLicenseQuantity
    {
      get
      {
        return _PLicenseQuantity;
      }
      set
      {
        _PLicenseQuantity = value;
      }
    }
    public uint PTotalLicenses
    {
      get
      {
        return _PTotalLicenses;
      }
      set
      {
        _PTotalLicenses = value;
      }
    }
    public uint PUsedLicenses
    {
      get
      {
        return _PUsedLicenses;
      }
      set
      {
        _PUsedLicenses = value;
      }
    }
    public uint PFreeLicenses
    {
      get
      {
        return _PFreeLicenses;
      }
      set
      {
        _PFreeLicenses = value;
      }
    }
    public uint PExclusiveLicenses
    {
      get
      {
        return _PExclusiveLicenses;
      }
      set
      {
        _PExclusiveLicenses = value;
      }
    }
    public uint PNoUserLimitLicenses
    {
      get
      {
        return _PNoUserLimitLicenses;
      }
      set
      {
        _PNoUserLimitLicenses = value;
      }
    }
    public uint PStationShareLicenses
    {
      get
      {
        return _PStationShareLicenses;
      }
      set
      {
        _PStationShareLicenses = value;
      }
    }
    public uint PUserLimitLicenses
    {
      get
      {
        return _PUserLimitLicenses;
      }
      set
      {
        _PUserLimitLicenses = value;
      }
    }



    /// <summary>
    /// Logs with the class name as the method label, giving
    /// &lt;JSCMProductItem.JSCMProductItem&gt;; all fields keep their initial values.
    /// </summary>
    public JSCMProductItem()
    {
      _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "");
    }

    /// <summary>
    /// Same label scheme as the constructor's log: if LogIPC throws, the message goes to
    /// ShowErrorMessage instead of propagating.
    /// </summary>
    public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
    {
      // just encapsulation of _LogIPC
      // function call with start parameters for logging: function(Log-Message-Type, Log-Message-Priority, Function, Message)
      // example: _Log(ELogMsgType.Debug, ELogPriority.Top, "ClassName.Function", "Error Message");
      try
      {
        JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + JSCMProductItem.CClassname + "." + sMethodname + ">", sMessage, true);
      }
      catch (Exception ex)
      {
        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + JSCMProductItem.CClassname + "._Log>", ex.Message);
      }
    }
  }
}
