#region Using directives
using System;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using System.Net.Sockets;
using System.Threading;
using System.IO.Compression;
using System.Xml.XPath;

#endregion
namespace Selneto.Framework.WPF 
{
    /// <summary>
    /// Polls a shared message store and forwards new entries to subscribers until stopped or
    /// disposed.
    /// </summary>
    public class ThreadClass : IDisposable
    {
        #region Flags
        private bool _disposed = false;			// Flag: Has Dispose already been called?
        #endregion

        #region Vars
        protected ThreadMessages _Messages = null;
        //Threading
        private Thread _thread = null;
        private ManualResetEvent _closeEvent = null;
        protected ThreadMessageStore _msgStore;
        public event MessagesEvent _newMessagesEvent;
        #endregion

        #region Properties
        public ManualResetEvent CloseEvent
        {
            get { return _closeEvent; }
        }

        //Get or sets the timeout that should occur when a thread
        //is stopped or terminated
        private int _exitTimeout = 100;
        public int ExitTimeout
        {
            get { return _exitTimeout; }
            set { _exitTimeout = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// A null store is allowed; the loop then just waits for the close event.
        /// </summary>
        public ThreadClass(ThreadMessageStore msgStore)
        {
            _closeEvent = new ManualResetEvent(false);
            _msgStore = msgStore;
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method 
        // does not get called.
        ~ThreadClass()      
        {
            // The finalizer only calls Cleanup and never stops the thread.
            Cleanup();      // Cleanup our stuff
        }
        #endregion

        #region IDisposable Members

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            lock (this)
            {
                if (!_disposed)
                {
                    // Stopping comes before Cleanup because the loop reads CloseEvent, and Cleanup
                    // closes and nulls that event.
                    StopThread(_exitTimeout);

                    Cleanup();      // Cleanup our stuff

                    _disposed = true;
                    GC.SuppressFinalize(this);  
                }
            }
        }

        // Releases the close event and the message store reference.
        protected virtual void Cleanup()
        {
            if (_closeEvent != null)
            {
                _closeEvent.Close();
                _closeEvent = null;
            }

            _msgStore = null;
        }
        
        
        #endregion

        #region Methods
        public void Run()
        {
            // Run blocks the calling thread; StopThread must be called from another thread, since
            // joining the current thread would wait on itself.
            _thread = Thread.CurrentThread;
            try
            {
                ThreadFunction(); //start the thread function
            }
            finally
            {
                _thread = null;
            }
        }


     
        //Every thread class should override this 
        //method for its thread function
        protected virtual void ThreadFunction()
        {

            while (true)
            {
                // Polls at most every 100 ms; a set close event ends the loop before the store is
                // read again.
                if (CloseEvent.WaitOne(100, false)) { break; }
                if (_msgStore != null)
                {
                    if ((_Messages = _msgStore.GetEntries()) != null)
                    {
                        if (_Messages != null)
                        {
                            if (_newMessagesEvent != null)
                            {
                                _newMessagesEvent(this, _Messages);
                            }
                            // Entries are cleared whether or not any listener is attached, so
                            // messages arriving with no subscriber are dropped.
                            _Messages.Clear();
                        }
                    }
                }
            }
        }

        public void StopThread(int milliseconds)
        {
            if (_thread != null && _thread.IsAlive)
            {
                try
                {
                    // Signals the loop to exit. If Join returns within the timeout, the thread
                    // ended on its own; otherwise it is aborted.
                    _closeEvent.Set();
                    // Wait for the thread terminates
                    if (!_thread.Join(milliseconds))
                    {
                        // kill the thread
                        _thread.Abort();
                    }
                }
                finally
                {
                    // Resetting in finally leaves the event unsignalled even if Join or Abort
                    // throws, so a later Run does not exit at once.
                    _closeEvent.Reset();
                }
            }
        }

        #endregion
        
    }
}
