using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Selneto.Framework.WPF
{
    /// <summary>
    /// Handler shapes for passing one or a batch of messages between threads.
    /// </summary>
    public delegate void MessageEvent(object sender, ThreadMessage message);
    public delegate void MessagesEvent(object sender, ThreadMessages messages);

    /// <summary>
    /// A batch of messages, handed to MessagesEvent subscribers in one call.
    /// </summary>
    public class ThreadMessages : List<ThreadMessage>
    {
    }

    /// <summary>
    /// Collects messages from any thread until ThreadClass polls them as one batch.
    /// </summary>
    public class ThreadMessageStore
    {
        private readonly object _Lock = new object();
        private ThreadMessages _PendingMessages = new ThreadMessages();

        /// <summary>
        /// Adds a message to the pending batch.
        /// </summary>
        public void AddEntry(ThreadMessage sMessage)
        {
            lock (_Lock)
            {
                _PendingMessages.Add(sMessage);
            }
        }

        /// <summary>
        /// Moves the pending messages out as a new batch, so the poller may clear it without
        /// losing later entries. Returns null when nothing is pending.
        /// </summary>
        public ThreadMessages GetEntries()
        {
            lock (_Lock)
            {
                if (_PendingMessages.Count == 0)
                {
                    return null;
                }
                ThreadMessages wEntries = _PendingMessages;
                _PendingMessages = new ThreadMessages();
                return wEntries;
            }
        }
    }
}
