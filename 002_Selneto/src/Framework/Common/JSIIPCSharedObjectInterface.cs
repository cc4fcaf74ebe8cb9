/*
 * Contract shared by sender and listener: the remoting proxy is cast to it to deliver one message.
 */
namespace Selneto.Framework.Common
{
    #region Public Interface : JSIIPCSharedObjectInterface

    public interface JSIIPCSharedObjectInterface
    {
        bool IPCSendMessage(string Sender, string Receiver, string MessageType, int LogMsgType, int LogPriority, string SenderPosition, long SendtimeInTicks, string Message);
    }

    #endregion
}
