using System;

#region Using UI

#region WPF

using System.Windows;

#endregion 

#endregion

namespace Selneto.Framework.Common
{
    public class JSIPC
    {
        #region Constants

        /// <summary>
        /// Used to build the location tag in error reports, e.g.
        /// "&lt;JSIPC.CreateMessageListener&gt;".
        /// </summary>
        public static string CClassname = "JSIPC";

        #endregion

        #region Private Types

        private JSIPCRemoteMessageObject _RemoteMessageObject;

        /// <summary>
        /// Null means no listener is registered; PMessageListenerCreated and the create/remove
        /// methods test this.
        /// </summary>
        private System.Runtime.Remoting.Channels.Ipc.IpcChannel _LocalListenerChannel;

        /// <summary>
        /// An empty name makes CreateMessageListener refuse to start.
        /// </summary>
        private string _LocalListenerName = "";
        private string _LocalClientName = "";

        #endregion

        #region Public Properties

        public JSIPCRemoteMessageObject RemoteMessageObject { get { return _RemoteMessageObject; } }

        public string PLocalListenerName { get { return _LocalListenerName; } }

        public bool PMessageListenerCreated { get { return _LocalListenerChannel != null; } }

        #endregion

        #region Constructors

        /// <summary>
        /// CreateMessageListener catches its own errors and its result is ignored here, so the
        /// object is built even if listening failed; check PMessageListenerCreated afterward.
        /// </summary>
        public JSIPC(string LocalListenerName, JSGItems.EVerboseType sVerboseType)
        {
            try
            {
                _LocalListenerName = LocalListenerName;

                CreateMessageListener(sVerboseType);
            }
            catch (Exception Ex)
            {
                // For any other verbose type the error is dropped silently.
                if (sVerboseType.Equals(JSGItems.EVerboseType.AllMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyConfirmationAndWarningAndErrorMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyErrorMessages))
                {
                    JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + "." + CClassname + ">", Ex.Message);
                }
            }
        }

        #endregion

        #region Public Functions

        private bool CreateMessageListener(JSGItems.EVerboseType sVerboseType)
        {
            try
            {

                // A null name throws here; the catch below turns that into false.
                if (_LocalListenerName.Equals(""))
                {
                    if (sVerboseType.Equals(JSGItems.EVerboseType.AllMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyConfirmationAndWarningAndErrorMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyErrorMessages))
                    {
                        JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + ".CreateMessageListener>", "LocalListenerName must be set before starting an IPC Message Listener !");
                    }

                    return false;
                }

                // A second call with a channel already open skips registration and just returns
                // true.
                if (_LocalListenerChannel == null)
                {
                    System.Collections.IDictionary sChannelProperties = new System.Collections.Hashtable();
                    // Senders must use this same string as RemoteListenerName, since it is both
                    // the pipe port and the object URI.
                    sChannelProperties["portName"] = _LocalListenerName;
                    // Limits connections to the account the current process runs under.
                    sChannelProperties["authorizedGroup"] = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

                    System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider sServerSinkProvider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
                    // Low filtering is enough for the strings, ints and long that IPCSendMessage
                    // carries.
                    sServerSinkProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

                    System.Runtime.Remoting.Channels.Ipc.IpcChannel sListenerChannel = new System.Runtime.Remoting.Channels.Ipc.IpcChannel(sChannelProperties, new System.Runtime.Remoting.Channels.BinaryClientFormatterSinkProvider(), sServerSinkProvider);
                    System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(sListenerChannel, false);
                    // Stored only after RegisterChannel succeeds, so a failed registration leaves
                    // the listener null.
                    _LocalListenerChannel = sListenerChannel;
                    // SingleCall creates a fresh object for every incoming call, which is why
                    // delivery goes through a static event.
                    System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(typeof(JSIPCRemoteMessageObject), _LocalListenerName, System.Runtime.Remoting.WellKnownObjectMode.SingleCall);
                }

                return _LocalListenerChannel != null;
            }
            catch (Exception Ex)
            {
                if (sVerboseType.Equals(JSGItems.EVerboseType.AllMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyConfirmationAndWarningAndErrorMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyErrorMessages))
                {
                    JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + ".CreateMessageListener>", "ListenerName : " + _LocalListenerName + ", Error : " + Ex.Message);
                }

                return false;
            }
        }

        public bool RemoveMessageListener(JSGItems.EVerboseType sVerboseType)
        {
            try
            {
                // Returns true even when no listener existed; clearing the field lets
                // CreateMessageListener open a new one later.
                if (_LocalListenerChannel != null)
                {
                    _LocalListenerChannel.StopListening(null);
                    System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(_LocalListenerChannel);
                    _LocalListenerChannel = null;
                }

                return true;
            }
            catch (Exception Ex)
            {
                if (sVerboseType.Equals(JSGItems.EVerboseType.AllMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyConfirmationAndWarningAndErrorMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyErrorMessages))
                {
                    JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + ".RemoveMessageListener>", "Error : " + Ex.Message);
                }

                return false;
            }
        }

        public static bool SendMessage(string LocalListenerName, string RemoteListenerName, string MessageType, long SendtimeInTicks, string CallingPosition, JSGItems.ELogMsgType LogMsgType, JSGItems.ELogPriority LogPriority, string Message, JSGItems.EVerboseType sVerboseType)
        {
            try
            {
                // Names of length 0 or 1 return false without any attempt; a null name throws and
                // becomes false below.
                if (RemoteListenerName.Equals("") == false && RemoteListenerName.Length > 1)
                {
                    JSIIPCSharedObjectInterface sJSIIPCSharedObjectInterface = (JSIIPCSharedObjectInterface)Activator.GetObject(typeof(JSIIPCSharedObjectInterface), "ipc://" + RemoteListenerName + "/" + RemoteListenerName);
                    // The enums are passed as their int values. True is returned once the call
                    // completes, whatever bool the receiver returns.
                    sJSIIPCSharedObjectInterface.IPCSendMessage(LocalListenerName, RemoteListenerName, MessageType, (int)(Enum.Parse(typeof(JSGItems.ELogMsgType), LogMsgType.ToString())), (int)(Enum.Parse(typeof(JSGItems.ELogPriority), LogPriority.ToString())), CallingPosition, SendtimeInTicks, Message);

                    return true;
                }

                return false;
            }
            catch (Exception Ex)
            {
                if (sVerboseType.Equals(JSGItems.EVerboseType.AllMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyConfirmationAndWarningAndErrorMessages) || sVerboseType.Equals(JSGItems.EVerboseType.OnlyErrorMessages))
                {
                    JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + ".SendMessage>", "Error : " + Ex.Message);
                }

                return false;
            }
        }

        #endregion
    }
}
