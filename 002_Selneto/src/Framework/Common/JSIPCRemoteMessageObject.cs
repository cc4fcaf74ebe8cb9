/*
 * Serves as the remote object behind a JSIPC listener: each incoming IPCSendMessage call hands its
 * arguments unchanged to the static EvIPCNewMessage event. The event is static because the
 * listener creates a new instance per call, so subscribers never hold the instance. Handlers run
 * on the thread serving the remote call, not necessarily the UI thread.
 */
using System;

#region Using WPF

using System.Windows;

#endregion

namespace Selneto.Framework.Common
{
    #region Public Class : JSIPCRemoteMessageObject

    public class JSIPCRemoteMessageObject : MarshalByRefObject, JSIIPCSharedObjectInterface
    {
        #region Constant

        public static string CClassname = "JSIPCRemoteMessageObject";


        #endregion

        #region Delegates

        public delegate void DIPCMessageEventHandler(string Sender, string Receiver, string MessageType, int LogMsgType, int LogPriority, string SenderPosition, long SendtimeInTicks, string Message);

        #endregion

        #region Events

        public static event DIPCMessageEventHandler EvIPCNewMessage;

        #endregion

        #region Public IPC Functions

        public bool IPCSendMessage(string Sender, string Receiver, string MessageType, int LogMsgType, int LogPriority, string SenderPosition, long SendtimeInTicks, string Message)
        {
            try
            {
                // With no subscriber the message is dropped but the sender still gets true.
                if (EvIPCNewMessage != null)
                {
                    EvIPCNewMessage(Sender, Receiver, MessageType, LogMsgType, LogPriority, SenderPosition, SendtimeInTicks, Message);
                }

                return true;
            }
            catch (Exception)
            {
                // A handler exception is swallowed and reported to the caller only as false.
                return false;
            }
        }

        #endregion
    }

    #endregion
}
