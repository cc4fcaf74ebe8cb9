/*
 * Defines messages passed between threads, each of which flattens its data into one delimited
 * string through GetData. The generic message carries sender, receiver, message text and an
 * arbitrary object. The logger message adds log type, priority, method tag and log text, and sends
 * those in place of the object. The dialog message carries only a description.
 */
using System;
using Selneto.Framework.Common;

namespace Selneto.Framework.WPF
{
    /// <summary>
    /// Base class for messages exchanged between threads
    /// </summary>
    [Serializable]
    public abstract class ThreadMessage
    {
        /// <summary>
        /// Implementations decide which fields are included and in what order, so sender and
        /// receiver must agree on the layout for each message type.
        /// </summary>
        public abstract string GetData(string delimiter);
    }

    /// <summary>
    /// What need to be transferred through the pipes
    /// </summary>
    public class GenericInterThreadMessage : ThreadMessage
    {
        /// <summary>
        /// These four public fields are set by the constructor and can be changed afterwards.
        /// </summary>
        public string Sender;
        public string Receiver;
        public string Message;
        public object MessageObject;

        public GenericInterThreadMessage(string sSender, string sReceiver, string sMessage, object sMessageObject)
        {
            Sender = sSender;
            Receiver = sReceiver;
            Message = sMessage;
            MessageObject = sMessageObject;
        }

        /// <summary>
        /// With Separator "|" and values "A", "B", "M" and 42, the result is "A|B|M|42".
        /// MessageObject must not be null here, because ToString is called on it.
        /// </summary>
        public override string GetData(string Separator)
        {
            return
                Sender + Separator +
                Receiver + Separator +
                Message + Separator +
                MessageObject.ToString();
        }
    }

    /// <summary>
    /// What need to be transferred through the pipes
    /// </summary>
    public class LoggerThreadMessage : GenericInterThreadMessage
    {
        /// <summary>
        /// These defaults are always replaced by the constructor, since it assigns all four fields.
        /// </summary>
        public JSGItems.ELogMsgType LogMsgType = JSGItems.ELogMsgType.Debug;
        public JSGItems.ELogPriority LogPriority = JSGItems.ELogPriority.Normal;
        public string ClassAndMethodname = "";
        public string LogMessage = "";

        public LoggerThreadMessage(
            string sSender, string sReceiver, string sMessage, object sMessageObject,
            JSGItems.ELogMsgType sLogMsgType,
            JSGItems.ELogPriority sLogPriority,
            string sClassAndMethodname,
            string sLogMessage)
            : base(sSender, sReceiver, sMessage, sMessageObject)
        {
            LogMsgType = sLogMsgType;
            LogPriority = sLogPriority;
            ClassAndMethodname = sClassAndMethodname;
            LogMessage = sLogMessage;
        }

        /// <summary>
        /// MessageObject is left out, so a null object is fine here. An example result is
        /// "A|B|M|Debug|Normal|&lt;C.M&gt;|text", with the enum values written by name.
        /// </summary>
        public override string GetData(string Separator)
        {
            return
                Sender + Separator +
                Receiver + Separator +
                Message + Separator +
                LogMsgType.ToString() + Separator +
                LogPriority.ToString() + Separator +
                ClassAndMethodname + Separator +
                LogMessage;
        }
    }

    /// <summary>
    /// Unlike the other messages, it has no sender or receiver, and its text is fixed after
    /// construction.
    /// </summary>
    public class GenericDialogThreadMessage : ThreadMessage
    {
        public readonly string Description;

        /// <summary>
        /// Message carrying the text of a dialog
        /// </summary>
        /// <param name="description"></param>
        public GenericDialogThreadMessage(
            string description
            )
        {
            Description = description;
        }

        /// <summary>
        /// The separator is ignored because there is only one field to send.
        /// </summary>
        public override string GetData(string separator)
        {
            return Description;
        }

    }
}
