/*
 * Holds data describing one box: its identity, its active and local flags, three clock readings,
 * firm data, the library's CmBoxInfo and a list of product items. Every property is a plain
 * get/set pair with no checks, and the constructor only logs and creates the empty item list.
 * Items are linked to a stick only by callers, through PCMProductItems and each item's
 * PParentJSCMStick.
 */
using System;
using System.Collections;
using CodeMeter;
using Selneto.Framework.Common;

namespace Selneto.Framework.WPF
{
  public class JSCMStick
  {
    public static string CClassname = "JSCMStick";
    public static string CVersionStr = "01.00.00.00";

    /// <summary>
    /// Both flags start true until a caller sets them otherwise.
    /// </summary>
    private bool _PIsBoxActive = true;
    private bool _PLocalLicense = true;

    private uint _PSortNumber;
    private string _PSerialNo = "";
    private bool _PIsUSBStick;
    /// <summary>
    /// These three fields have no access modifier, so they are private, and they hold
    /// default(DateTime), which is DateTime.MinValue, until set.
    /// </summary>
    DateTime _PSystemTime;
    DateTime _PBoxTime;
    DateTime _PCertifiedTime;
    private uint _PFirmCode;
    private string _PFirmItemText = "";
    /// <summary>
    /// Null until a caller sets it.
    /// </summary>
    private CmBoxInfo _PCMBoxInfo;

    /// <summary>
    /// Untyped, so elements come back as object and must be cast by the reader.
    /// </summary>
    private ArrayList _PCMProductItems;

    public bool PIsBoxActive
    {
      get
      {
        return _PIsBoxActive;
      }
      set
      {
        _PIsBoxActive = value;
      }
    }
    public bool PLocalLicense
    {
      get
      {
        return _PLocalLicense;
      }
      set
      {
        _PLocalLicense = value;
      }
    }

    public uint PSortNumber
    {
      get
      {
        return _PSortNumber;
      }
      set
      {
        _PSortNumber = value;
      }
    }

    public string PSerialNo
    {
      get
      {
        return _PSerialNo;
      }
      set
      {
        _PSerialNo = value;
      }
    }

    public bool PIsUSBStick
    {
      get
      {
        return _PIsUSBStick;
      }
      set
      {
        _PIsUSBStick = value;
      }
    }

    public DateTime PSystemTime
    {
      get
      {
        return _PSystemTime;
      }
      set
      {
        _PSystemTime = value;
      }
    }
    public DateTime PBoxTime
    {
      get
      {
        return _PBoxTime;
      }
      set
      {
        _PBoxTime = value;
      }
    }

    public DateTime PCertifiedTime
    {
      get
      {
        return _PCertifiedTime;
      }
      set
      {
        _PCertifiedTime = value;
      }
    }

    public uint PFirmCode
    {
      get
      {
        return _PFirmCode;
      }
      set
      {
        _PFirmCode = value;
      }
    }

    public string PFirmItemText
    {
      get
      {
        return _PFirmItemText;
      }
      set
      {
        _PFirmItemText = value;
      }
    }

    public CmBoxInfo PCMBoxInfo
    {
      get
      {
        return _PCMBoxInfo;
      }
      set
      {
        _PCMBoxInfo = value;
      }
    }


    public ArrayList PCMProductItems
    {
      get
      {
        return _PCMProductItems;
      }
      // The whole list can be replaced here, including with null, which would undo the empty list
      // the constructor creates.
      set
      {
        _PCMProductItems = value;
      }
    }


    public JSCMStick()
    {
      _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "");
      try
      {
        // Creating the list here lets callers Add without a null check; if this throws, the
        // exception is logged and the list stays null.
        PCMProductItems = new ArrayList();
      }
      catch (Exception ex)
      {
        _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, CClassname, ex.Message);
      }
    }

    /// <summary>
    /// Builds the label as &lt;JSCMStick.Method&gt;; if LogIPC throws, the message goes to
    /// ShowErrorMessage instead of propagating.
    /// </summary>
    public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
    {
      // just encapsulation of _LogIPC
      // function call with start parameters for logging: function(Log-Message-Type, Log-Message-Priority, Function, Message)
      // example: _Log(ELogMsgType.Debug, ELogPriority.Top, "ClassName.Function", "Error Message");
      try
      {
        JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + JSCMStick.CClassname + "." + sMethodname + ">", sMessage, true);
      }
      catch (Exception ex)
      {
        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + JSCMStick.CClassname + "._Log>", ex.Message);
      }
    }
  }
}
