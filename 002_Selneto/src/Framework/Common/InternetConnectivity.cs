/*
 * Decides whether the machine can reach the internet and caches the answer for the whole process.
 * CheckInternetConnectivity reuses a recent result when it may; otherwise it packs the chosen test
 * logic, timeout, server name and fallback flags into an ArrayList and runs InternetCheckWorker
 * through a JSWorkerThread. It then maps the thread's status to Connected or NotConnected. The
 * worker ranks three fixed test servers by the local UTC offset and runs one probe family: ping,
 * TcpClient, Socket, HTTP request, web client or the NCSI lookup. If that fails it falls back to
 * the NCSI check and then an NTP query. Each probe catches its own exceptions and returns plain
 * true or false, while the cached state, its timestamp and the stored custom URL are static and
 * shared by every caller.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;
using System.Reflection;
using System.Security.Authentication;
using Selneto.Framework.Common;

namespace Selneto.Framework.Common
{
  /// <summary>
  /// All members are static, so the cached state and the configuration fields are shared by every
  /// caller in the process.
  /// </summary>
  public static class InternetConnectivity
  {
    /// <summary>
    /// Used by _Log to build the method label, e.g. &lt;InternetConnectivity.Ping&gt;.
    /// </summary>
    public static string CClassname = "InternetConnectivity";
    
    // Time limit for responding of ping or http-requests, default = 5000 ms = 5 seconds
    public static int CDefaultTimeoutInMillisecondsForInternetCheck = 5000;
    /// <summary>
    /// Cache window: a non-Unknown result younger than this many milliseconds is returned without
    /// probing, so a check finished 10 s ago is reused and one from 31 s ago is not.
    /// </summary>
    public static int CDefaultTimeInMilliSecondsBeforeNextInternetCheck = 30000;
    /// <summary>
    /// Used when the caller passes Default or Unknown. With this logic, the HTTP branch only probes
    /// when CAlwaysReachableCustomUrl is non-empty, so with no URL set the result rests on the NCSI
    /// and NTP fallbacks.
    /// </summary>
    public static InternetConnectivity.EWhichConnectionTestLogic CDefaultWhichInternetConnectionTestLogic = EWhichConnectionTestLogic.TryHttpWebRequest;

    /// <summary>
    /// Empty means the two HTTP-based logics have no target and probe nothing. Any non-empty URL
    /// passed to CheckInternetConnectivity replaces it for all later calls.
    /// </summary>
    public static string CAlwaysReachableCustomUrl = "";
    
    public static bool CTryNTPAsAlternative = true;
    
    /// <summary>
    /// The worker ranks these three hosts as nearest, mid and furthest by UTC offset, and the Ping,
    /// TcpClient and Socket logics try them in that order.
    /// </summary>
    public static string CTestWebServerWest = "www.flychicago.com";
    public static string CTestWebServerCentral = "www.frankfurt-airport.de";
    public static string CTestWebServerEast = "www.hongkongairport.com";
    
    /// <summary>
    /// Unknown is both the start value and the marker for no cached result; the setter of
    /// PLastConnectionState treats it differently from the other two values.
    /// </summary>
    public enum EConnectionState
    {
      Unknown     = 0,
      NotConnected  = 1,
      Connected   = 2
    }
    
    /// <summary>
    /// Default and Unknown are replaced by CDefaultWhichInternetConnectionTestLogic before the
    /// worker runs; the worker has one branch for each of the other six values.
    /// </summary>
    public enum EWhichConnectionTestLogic
    {
      Unknown     = 0,
      Default     = 10,
      Ping      = 20,
      TryTCPClientConnect = 30,
      TrySocketConnect = 40,
      TryHttpWebRequest = 50,
      TryHttpWebClient = 60,
      TryMicrosoftNCSI = 70
    }
    
    /// <summary>
    /// Starts Unknown, so the first call of CheckInternetConnectivity always probes.
    /// </summary>
    private static EConnectionState _PLastConnectionState = EConnectionState.Unknown;
    public static EConnectionState PLastConnectionState
    {
      get
      {
        return _PLastConnectionState;
      }
      set
      {
        _PLastConnectionState = value;
        
        // Only a real result refreshes the timestamp, so the Unknown set at the start of a check
        // does not extend the cache window.
        if (_PLastConnectionState != EConnectionState.Unknown)
        {
          _TimestampUtcLastConnectivityCheck = DateTime.UtcNow;
        }
        
        // Anything but Connected, including the Unknown set before each probe, clears the
        // remembered fastest URL.
        if (_PLastConnectionState != EConnectionState.Connected)
        {
          _UrlWithFastestInternetCheck = "";
        }
      }
    }
    
    /// <summary>
    /// Stays MinValue until the first Connected or NotConnected result; the cache test reads it
    /// only when the state is not Unknown.
    /// </summary>
    private static DateTime _TimestampUtcLastConnectivityCheck = DateTime.MinValue;
    private static string _UrlWithFastestInternetCheck = "";

    /// <summary>
    /// If LogIPC throws, the message goes to ShowErrorMessage instead of propagating from this
    /// call.
    /// </summary>
    public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
      {
        // just encapsulation of _LogIPC
        // function call with start parameters for logging: function(Log-Message-Type, Log-Message-Priority, Function, Message)
        // example: _Log(ELogMsgType.Debug, ELogPriority.Top, "ClassName.Function", "Error Message");
        try
        {
          JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
        }
        catch (Exception ex)
        {
          JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + "._Log>", ex.Message);
        }
      }
    
    /// <summary>
    /// Returns the cached state when it is recent and no new custom URL is given; otherwise it runs
    /// a fresh check in a worker thread and stores the result. At their defaults, the parameters
    /// mean the class default logic, the class default timeout, no extra server, the stored custom
    /// URL, and both NCSI and NTP fallbacks enabled.
    /// </summary>
    public static EConnectionState CheckInternetConnectivity (EWhichConnectionTestLogic sEWhichConnectionTestLogic = EWhichConnectionTestLogic.Default, int sTimeoutInMilliSeconds = -1, string sServername = "", 
                                                                string sAlwaysReachableCustomUrl = "", bool sTryMSNCSIAsAlternative = true, bool sTryNTPAsAlternative = true)
    {
      try     
      {
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, "(1)");  

        if ( PLastConnectionState != EConnectionState.Unknown)
        {
          // A different non-empty custom URL skips the cache so that the new target is really
          // tested; an empty or unchanged URL may reuse the cached result.
          if (sAlwaysReachableCustomUrl.Equals(CAlwaysReachableCustomUrl) || sAlwaysReachableCustomUrl.Equals(""))
          {
            // Example: a result stamped at time T, with the 30000 ms window, is returned for any
            // call made before T plus 30 s.
            if (_TimestampUtcLastConnectivityCheck.AddMilliseconds(CDefaultTimeInMilliSecondsBeforeNextInternetCheck) > DateTime.UtcNow)
            {
              return PLastConnectionState;
            }
          }
        }
        
        if (!sAlwaysReachableCustomUrl.Equals(""))
        {
          // Kept in the static field, so it also becomes the target of later calls that pass no
          // URL.
          CAlwaysReachableCustomUrl = sAlwaysReachableCustomUrl;
        }
        
        int _MillisecondsToUse = CDefaultTimeoutInMillisecondsForInternetCheck;
        // Values of 2000 ms or less, including the -1 default, fall back to the class default:
        // 1500 gives 5000, while 8000 stays 8000.
        if (sTimeoutInMilliSeconds > 2000)
        {
          _MillisecondsToUse = sTimeoutInMilliSeconds;
        }

        EWhichConnectionTestLogic _WhichConnectionTestLogicToUse = sEWhichConnectionTestLogic;
        if (_WhichConnectionTestLogicToUse == EWhichConnectionTestLogic.Default || _WhichConnectionTestLogicToUse == EWhichConnectionTestLogic.Unknown)
        {
          _WhichConnectionTestLogicToUse = CDefaultWhichInternetConnectionTestLogic;
        }
        
        // Reset before probing: this leaves the timestamp alone but clears the fastest URL, and
        // any reader during the check sees Unknown.
        PLastConnectionState = EConnectionState.Unknown; 
        
        // Slot order is a contract with InternetCheckWorker, which reads slots 2 to 6 by index.
        // The worker casts slot 0 to JSWorkerThread, so that slot must hold the thread object by
        // the time the worker runs; the worker does not read slot 1.
        ArrayList _WorkerThreadFunctionParameters = new ArrayList(7);
        _WorkerThreadFunctionParameters.Add("WorkerThreadPlaceholder");
        _WorkerThreadFunctionParameters.Add("WorkerReturnParametersPlaceholder");
        _WorkerThreadFunctionParameters.Add(_WhichConnectionTestLogicToUse);
        _WorkerThreadFunctionParameters.Add(_MillisecondsToUse);
        _WorkerThreadFunctionParameters.Add(sServername);
        _WorkerThreadFunctionParameters.Add(sTryMSNCSIAsAlternative);
        _WorkerThreadFunctionParameters.Add(sTryNTPAsAlternative);
                
        // The tick count gives each check a distinct thread name, and the same timeout is passed
        // to the thread as to each probe.
        JSWorkerThread _JSWorkerThreadInternetCheck = new JSWorkerThread("InternetCheckWorker" + DateTime.Now.Ticks.ToString(), InternetCheckWorker, ref _WorkerThreadFunctionParameters, _MillisecondsToUse, false, false,
                                                                          JSGItems.EWindowWaitStateOption.Unknown, JSGItems.EWindowWaitStateOption.Unknown, "", true, false, null);
        // Only SuccessfullWithoutErrors counts as connected; an unsuccessful run, a failed run or
        // any other status becomes NotConnected.
        if (_JSWorkerThreadInternetCheck.PThreadStatus == JSGItems.ETaskStatus.SuccessfullWithoutErrors)
        {
          PLastConnectionState = EConnectionState.Connected;
        }
        else
        {
          PLastConnectionState = EConnectionState.NotConnected;
        }
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, "(2) PLastConnectionState : " + PLastConnectionState.ToString());  
      }
      catch (Exception ex)
      {
        // An exception in the check itself is logged and stored as NotConnected, which stamps the
        // time, so the failure is also cached for the window.
        _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, MethodBase.GetCurrentMethod().Name, ex.Message);
        PLastConnectionState = EConnectionState.NotConnected;
      }

      return PLastConnectionState;
    }
    
    /// <summary>
    /// Runs inside the JSWorkerThread and reports only through the status of the thread object in
    /// slot 0. Probes run one after another, each with the full timeout, so with Ping, a server
    /// name and 5000 ms the four pings alone can take 20 s before the fallbacks start.
    /// </summary>
    public static void InternetCheckWorker(object sParameters)
    {
      // Read before the try so that the catch and finally below can reach the thread object.
      JSWorkerThread _WorkerThreadToReturn = (JSWorkerThread)((ArrayList)sParameters)[0];
      
      try
      {
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, ""); 

        EWhichConnectionTestLogic _WhichConnectionTestLogicToUse = (EWhichConnectionTestLogic)((ArrayList)sParameters)[2];
        int _TimeoutInMsToUse = (int)(((ArrayList)sParameters)[3]);
        string _Servername = (string)(((ArrayList)sParameters)[4]);
        bool _TryMicrosoftNCSI = (bool)(((ArrayList)sParameters)[5]);
        bool _TryNTPAsAlternative = (bool)(((ArrayList)sParameters)[6]);
        
        bool _ConnectionEstablished = false;
        
        // It depends the used locale time zone, which test web server are quickest 
        TimeSpan _LocalTimeZoneOffsetInHours = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
        string _NearestTestWebServer = "";
        string _MidTestWebServer = "";
        string _FurthestTestWebServer = "";
        // Only the whole-hour part of the offset is compared. UTC-5 ranks West, Central, East;
        // UTC-11 ranks West, East, Central; UTC+8 ranks East, Central, West; UTC-1 through UTC+4
        // rank Central, West, East. Half-hour offsets truncate, so +5:30 counts as 5.
        if (_LocalTimeZoneOffsetInHours.Hours < -1)
        {
          _NearestTestWebServer = CTestWebServerWest;
          if (_LocalTimeZoneOffsetInHours.Hours < -10)
          {
            _MidTestWebServer = CTestWebServerEast;
            _FurthestTestWebServer = CTestWebServerCentral;
          }
          else
          {
            _MidTestWebServer = CTestWebServerCentral;
            _FurthestTestWebServer = CTestWebServerEast;
            }
        }
        else if (_LocalTimeZoneOffsetInHours.Hours > 4)
        {
          _NearestTestWebServer = CTestWebServerEast;
          _MidTestWebServer = CTestWebServerCentral;
          _FurthestTestWebServer = CTestWebServerWest;
        }
        else
        {
          _NearestTestWebServer = CTestWebServerCentral;
          _MidTestWebServer = CTestWebServerWest;
          _FurthestTestWebServer = CTestWebServerEast;
        }

        // Each connect-style logic tries its targets in order and stops at the first success, with
        // the caller's server name tried first when it is not empty.
        if (_WhichConnectionTestLogicToUse == EWhichConnectionTestLogic.Ping)
        {
          // 1. Ping given server
          if (_Servername.Equals("") == false)
          {
            _ConnectionEstablished = Ping(_Servername, _TimeoutInMsToUse);
          }
          
          // 2. Nearest test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = Ping(_NearestTestWebServer, _TimeoutInMsToUse);
          }
          
          // 3. Mid test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = Ping(_MidTestWebServer, _TimeoutInMsToUse);
          }
          
          // 4. Furthest test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = Ping(_FurthestTestWebServer, _TimeoutInMsToUse);
          }
        }
        else if (_WhichConnectionTestLogicToUse == EWhichConnectionTestLogic.TryTCPClientConnect)
        {
          // 1. Connection check to port 80 using TcpClient of given server
          if (_Servername.Equals("") == false)
          {
            // Port 80 is fixed for both the TcpClient and the Socket logic.
            _ConnectionEstablished = TryTCPClientConnect(_Servername, 80, _TimeoutInMsToUse);
          }
          
          // 2. Nearest test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = TryTCPClientConnect(_NearestTestWebServer, 80, _TimeoutInMsToUse);
          }
          
          // 3. Mid test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = TryTCPClientConnect(_MidTestWebServer, 80, _TimeoutInMsToUse);
          }
          
          // 4. Furthest test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = TryTCPClientConnect(_FurthestTestWebServer, 80, _TimeoutInMsToUse);
          }
        }
        else if (_WhichConnectionTestLogicToUse == EWhichConnectionTestLogic.TrySocketConnect)
        {
          // 1. Connection check to port 80 using Socket of given server
          if (_Servername.Equals("") == false)
          {
            _ConnectionEstablished = TrySocketConnect(_Servername, 80, _TimeoutInMsToUse);
          }
          
          // 2. Nearest test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = TrySocketConnect(_NearestTestWebServer, 80, _TimeoutInMsToUse);
          }
          
          // 3. Mid test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = TrySocketConnect(_MidTestWebServer, 80, _TimeoutInMsToUse);
          }
          
          // 4. Furthest test web server
          if (_ConnectionEstablished == false)
          {
            _ConnectionEstablished = TrySocketConnect(_FurthestTestWebServer, 80, _TimeoutInMsToUse);
          }
        }
        else if (_WhichConnectionTestLogicToUse == EWhichConnectionTestLogic.TryHttpWebRequest)
        {
          // Both HTTP logics test only the stored custom URL, never the three test servers, and
          // leave the result false when it is empty.
          if (CAlwaysReachableCustomUrl.Equals("") == false)
          {
            _ConnectionEstablished = TryHttpWebRequest(CAlwaysReachableCustomUrl, _TimeoutInMsToUse);
          }
        }
        else if (_WhichConnectionTestLogicToUse == EWhichConnectionTestLogic.TryHttpWebClient)
        {
          if (CAlwaysReachableCustomUrl.Equals("") == false)
          {
            _ConnectionEstablished = TryHttpWebClient(CAlwaysReachableCustomUrl, _TimeoutInMsToUse);
          }
        }
        else if (_WhichConnectionTestLogicToUse == EWhichConnectionTestLogic.TryMicrosoftNCSI)
        {
          // When NCSI is the chosen logic, the NCSI fallback below is skipped so it does not run
          // twice.
          _ConnectionEstablished = TryMicrosoftNCSI();
        }
          
        // ConnectionCheck using MicrosoftNCSI as alternative
        if (_ConnectionEstablished == false)
        {
          if (_TryMicrosoftNCSI == true)
          {
            if (_WhichConnectionTestLogicToUse != EWhichConnectionTestLogic.TryMicrosoftNCSI)
            {
              _ConnectionEstablished = TryMicrosoftNCSI();
            }
          }
        }
        
        // ConnectionCheck using NTP as alternative
        if (_ConnectionEstablished == false)
        {
          if (_TryNTPAsAlternative == true)
          {
            // Only a null return counts as failure here; any returned time means the network was
            // reached.
            _ConnectionEstablished = (JSTimeSync.GetNetworkTimeUtcFromNtpOrg(_TimeoutInMsToUse) != null);
          }
        }

        // UnsuccessfullWithoutErrors means every selected probe ran without throwing but none
        // succeeded, as distinct from the exception path below.
        if (_ConnectionEstablished)
        {
          _WorkerThreadToReturn.PThreadStatus = JSGItems.ETaskStatus.SuccessfullWithoutErrors;
        }
        else
        {
          _WorkerThreadToReturn.PThreadStatus = JSGItems.ETaskStatus.UnsuccessfullWithoutErrors;
        }
      }
      catch (Exception ex)
      {
        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, ex.Message);

        if (_WorkerThreadToReturn != null)
        {
          // An exception marks the run as failed with errors, and its message is recorded on the
          // thread object.
          _WorkerThreadToReturn.PThreadStatus = JSGItems.ETaskStatus.UnsuccessfullWithErrors;
        }
        _WorkerThreadToReturn.PErrorMessages.Add(ex.Message);
      }
      finally
      {
        try
        {
          if (_WorkerThreadToReturn != null)
          {
            // Signalling happens in finally so the thread object learns the run has ended even
            // after an exception; a failure while signalling is ignored.
            _WorkerThreadToReturn.SignalThreadIsCompleted();
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Returns true only for an IPStatus.Success reply within the timeout; a timeout, an
    /// unreachable host or any exception, which is logged, gives false.
    /// </summary>
    public static bool Ping(string sIPAddressOrHostname, int sTimeoutInMilliseconds)
    {
      try
      {
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, "");

        System.Net.NetworkInformation.Ping _Ping = new System.Net.NetworkInformation.Ping();
        PingReply _PingReply = _Ping.Send(sIPAddressOrHostname, sTimeoutInMilliseconds);
        
        if (_PingReply.Status == IPStatus.Success)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      catch (Exception ex)
      {
        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Starts an asynchronous connect and waits at most the timeout; the result is the client's
    /// Connected flag once the wait ends in time. A timeout or a failed connect lands in the catch,
    /// so the method returns false rather than throwing.
    /// </summary>
    public static bool TryTCPClientConnect(string sIPAddressOrHostname, int sPortNumber, int sTimeoutInMilliseconds)
    {
      bool _ConnectionEstablishedLastCheck = false;
      
      try
      {
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, "");
        
        using (TcpClient _TcpClient = new TcpClient())
        {
          IAsyncResult _IAsyncResultConnect = _TcpClient.BeginConnect(sIPAddressOrHostname, sPortNumber, null, null);
          System.Threading.WaitHandle _WaitHandle = _IAsyncResultConnect.AsyncWaitHandle;
          try
          {
            if (!_WaitHandle.WaitOne(TimeSpan.FromMilliseconds(sTimeoutInMilliseconds), false))
            {
              // Closing first ends the pending connect, so EndConnect throws at once instead of
              // waiting for it.
              _TcpClient.Close();
              _TcpClient.EndConnect(_IAsyncResultConnect);
              // Reached only if EndConnect did not throw; either way the timeout ends in the catch
              // with a false result.
              throw new SocketException();
            }

            // Connected is read before EndConnect: if the connect failed it is false, and
            // EndConnect then throws into the catch.
            _ConnectionEstablishedLastCheck = _TcpClient.Connected;
            _TcpClient.EndConnect(_IAsyncResultConnect);
          }
          finally
          {
            // The wait handle is closed on every path, whether the wait timed out or not.
            _WaitHandle.Close();
          }
        }
      }
      catch (Exception ex)
      {
        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, ex.Message);
      }

      return _ConnectionEstablishedLastCheck;
    }
    
    /// <summary>
    /// Works like TryTCPClientConnect but with a raw IPv4 (InterNetwork) stream socket. The result
    /// is the socket's Connected flag after waiting up to the timeout, so a wait that times out
    /// leaves it false.
    /// </summary>
    public static bool TrySocketConnect(string sIPAddressOrHostname, int sPortNumber, int sTimeoutInMilliSeconds)
    {
      bool _ConnectionEstablishedLastCheck = false;
      
      try
      {
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, "");
                
        using (Socket _Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
        {
          IAsyncResult _IAsyncResultConnect = _Socket.BeginConnect(sIPAddressOrHostname, sPortNumber, null, null);
          _ConnectionEstablishedLastCheck = _IAsyncResultConnect.AsyncWaitHandle.WaitOne(sTimeoutInMilliSeconds, true);
          _ConnectionEstablishedLastCheck = _Socket.Connected;
          _Socket.Close();
        }
      }
      catch (Exception ex)
      {
        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, ex.Message);
      }

      return _ConnectionEstablishedLastCheck;
    }

    /// <summary>
    /// Success means a 200 response after any redirects; another 2xx status such as 204 returns
    /// false. GetResponse throws on error statuses and timeouts, and those are logged and give
    /// false. Default credentials are sent, and only the response stream is opened; the body is not
    /// read.
    /// </summary>
    public static bool TryHttpWebRequest(string sUrl, int sTimeoutInMilliSeconds)
    {
      bool _ConnectionEstablishedLastCheck = false;
      HttpWebRequest _HttpWebRequest = null;
      
      try
      {
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, "");
        
        _HttpWebRequest = (HttpWebRequest)HttpWebRequest.Create(sUrl);
        _HttpWebRequest.Timeout = sTimeoutInMilliSeconds;
        _HttpWebRequest.AllowAutoRedirect = true;
        _HttpWebRequest.PreAuthenticate = true;
        _HttpWebRequest.UserAgent = "Mozilla/5.0 Windows NT 6.3 Trident/7.0 rv:11.0 like Gecko";
        _HttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
      
        HttpWebResponse _WebResponse = (HttpWebResponse)_HttpWebRequest.GetResponse();
        if (_WebResponse.StatusCode != HttpStatusCode.OK)
        {
          return false;
        }

        using (StreamReader _StreamReader = new StreamReader(_WebResponse.GetResponseStream()))
        {
          _ConnectionEstablishedLastCheck = true;
        }
      }
      catch (Exception ex)
      {
        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, ex.Message);
      }

      return _ConnectionEstablishedLastCheck;
    }
    
    /// <summary>
    /// Success means OpenRead returned a stream; neither status nor content is checked.
    /// </summary>
    public static bool TryHttpWebClient(string sUrl, int sTimeoutInMilliSeconds)
    {
      bool _ConnectionEstablishedLastCheck = false;
      
      try
      { 
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "InternetCheckWebClient", "");
        
        SslProtocols _SslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12;
                
        // This sets the protocol for every later ServicePointManager connection in the process,
        // not just this call. The cast works because both enums use the same values for TLS 1.1
        // and 1.2.
        ServicePointManager.SecurityProtocol = (SecurityProtocolType)((int)_SslProtocols);
        
        // JSWebClient is given the timeout, and the using blocks dispose the client and the stream
        // on every path.
        using (JSWebClient _JSWebClient = new JSWebClient(sTimeoutInMilliSeconds))
        {
          using (Stream _StreamData = _JSWebClient.OpenRead(sUrl))
          {
            _ConnectionEstablishedLastCheck = true;
          }
        }
      }
      catch (Exception ex)
      {
        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "InternetCheckWebClient", ex.Message);
      }
      
      return _ConnectionEstablishedLastCheck;
    }
    
    /// <summary>
    /// Two stages must both pass: a DNS lookup whose first address equals the fixed literal, then
    /// an HTTP GET whose whole body equals the fixed text. The GET uses the class default timeout,
    /// not a caller value, and any failure or exception gives false.
    /// </summary>
    public static bool TryMicrosoftNCSI()
    {
      try
      {
        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, "(1)");

        IPHostEntry hostEntry;
      
            hostEntry = Dns.GetHostEntry("dns.msftncsi.com");
      
            // Rejected first because indexing an empty list at 0 would throw.
            if (hostEntry.AddressList.Length == 0)
            {
                return false;
            }
      
            // Only the first address is compared, in its string form.
            if (!hostEntry.AddressList[0].ToString().Equals("131.107.255.255"))
            {
                return false;
            }
          
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, MethodBase.GetCurrentMethod().Name, "(2)");
            
        HttpWebRequest _HttpWebRequest = (HttpWebRequest)WebRequest.Create("http://www.msftncsi.com/ncsi.txt");
        _HttpWebRequest.Timeout = CDefaultTimeoutInMillisecondsForInternetCheck;
        HttpWebResponse _WebResponse = (HttpWebResponse)_HttpWebRequest.GetResponse();
        if (_WebResponse.StatusCode != HttpStatusCode.OK)
        {
          return false;
        }

        using (StreamReader sr = new StreamReader(_WebResponse.GetResponseStream()))
        {
          // The whole body is compared without trimming, so extra whitespace or a different case
          // fails.
          if (sr.ReadToEnd().Equals("Microsoft NCSI"))
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
        catch (Exception ex)
        {
        _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "TryMicrosoftNCSI(3)", ex.Message);
      }

      return false;
    }
  }
}
