using System;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// One IPC message received by the installation manager (A0400), kept so that it can be
    /// answered. The answer goes back to the sender's listener with the same field layout as the
    /// requests: the response name first, then its details, joined by
    /// JSGItems.CParameterSeperator.
    /// </summary>
    public class JSA0400IPCMessageDetails
    {
        #region Constants

        public static string CClassname = "JSA0400IPCMessageDetails";

        #endregion

        #region Private Types

        private string _Sender = "";
        private string _Recipient = "";
        private long _SendtimeInTicks = 0;
        private string _SenderPosition = "";
        private JSGItems.ELogPriority _LogPriority;
        private string _Message = "";
        private JSGItems.EVerboseType _VerboseType;
        private bool _ResponseRequested;
        private int _SendRetries;

        #endregion

        #region Constructors

        /// <summary>
        /// sSender is the listener name of the requesting program, sRecipient the installation
        /// manager's own listener name. With sResponseRequested false, SendIPCResponse sends
        /// nothing; sSendRetries is the number of further attempts after a failed send.
        /// </summary>
        public JSA0400IPCMessageDetails(string sSender, string sRecipient, string sMessageType, long sSendtimeInTicks, string sSenderPosition, JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMessage, JSGItems.EVerboseType sVerboseType, bool sResponseRequested, int sSendRetries)
        {
            _Sender = sSender;
            _Recipient = sRecipient;
            _SendtimeInTicks = sSendtimeInTicks;
            _SenderPosition = sSenderPosition;
            _LogPriority = sLogPriority;
            _Message = sMessage;
            _VerboseType = sVerboseType;
            _ResponseRequested = sResponseRequested;
            _SendRetries = sSendRetries;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Sends "sResponse + separator + sResponseDetails" back to the sender. The log type of the
        /// message tells the outcome: Info when the request was accepted, Warning when it was
        /// declined (sRequestAccepted false, e.g. while busy), Error when sErrorMessage is set; the
        /// error text is then appended as a further field. Returns true once the message was
        /// delivered.
        /// </summary>
        public bool SendIPCResponse(JSGItems.EIPCMsgType sMsgType, JSInstallationManager.EA0400IPCResponseMessage sResponse, string sResponseDetails, string sErrorMessage, bool sRequestAccepted)
        {
            if (!_ResponseRequested)
            {
                return false;
            }

            string lMessage = sResponse.ToString() + JSGItems.CParameterSeperator + sResponseDetails;
            JSGItems.ELogMsgType lLogMsgType = sRequestAccepted ? JSGItems.ELogMsgType.Info : JSGItems.ELogMsgType.Warning;
            if (!string.IsNullOrEmpty(sErrorMessage))
            {
                lLogMsgType = JSGItems.ELogMsgType.Error;
                lMessage += JSGItems.CParameterSeperator + sErrorMessage;
            }

            for (int i = 0; i <= _SendRetries; i++)
            {
                if (JSIPC.SendMessage(_Recipient, _Sender, sMsgType.ToString(), DateTime.Now.Ticks, "<" + JSInstallationManager.CClassname + "." + sResponse.ToString() + ">", lLogMsgType, _LogPriority, lMessage, _VerboseType))
                {
                    return true;
                }
            }
            _Log(JSGItems.ELogMsgType.Warning, JSGItems.ELogPriority.Normal, "SendIPCResponse", sResponse.ToString() + " to '" + _Message + "' (sent " + new DateTime(_SendtimeInTicks).ToString() + " from " + _SenderPosition + ") could not be delivered to " + _Sender);
            return false;
        }

        // ############################################################################################
        private static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
        {
            try
            {
                JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
