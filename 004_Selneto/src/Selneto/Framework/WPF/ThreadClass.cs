using System;
using System.Threading;
using System.Diagnostics;  

namespace Selneto.Framework.WPF
{
    // Summary: provides a thread class that polls a message store and raises an event with the new messages
    public class ThreadClass : IDisposable
    {
        private bool _disposed = false;  
        
        /// <summary>
        /// Milliseconds Dispose waits for the loop to exit before aborting it.
        /// </summary>
        private int _exitTimeout = 100;
        public int ExitTimeout { get { return _exitTimeout; } set { _exitTimeout = value; } }

        protected ThreadMessages _Messages;  // set by the call to method GetEntries of ThreadMessageStore 

        private Thread _thread;  
        private ManualResetEvent _closeEvent;     // to cancel the thread
        public ManualResetEvent CloseEvent { get { return _closeEvent; } }
        protected ThreadMessageStore _msgStore;   // message store

        public event MessagesEvent _newMessagesEvent; // signalling new messages that is waiting for receiver

        //
        // Summary: creates an instance of the class
        // Parameters:
        //   msgStore: message store.
        //
        public ThreadClass(ThreadMessageStore msgStore)
        {
            _closeEvent = new ManualResetEvent(false);
            _msgStore = msgStore;
        }

        //
        // Summary: the destructor
        //
        ~ThreadClass()
        {
            // The finalizer only releases resources and does not stop the thread.
            this.Cleanup();
        }

        //
        // public method for cleanup
        //
        public void Dispose()
        {
            lock (this)
            {
                if (!_disposed)
                {
                    // The thread is stopped before Cleanup closes the event it waits on.
                    this.StopThread(_exitTimeout);

                    // call derived classes function
                    this.Cleanup();

                    _disposed = true;

                    GC.SuppressFinalize(this);
                }
            }
        }

        //
        // destructor helper function
        //
        protected virtual void Cleanup()
        {
            if (_closeEvent != null)
            {
                _closeEvent.Close();
                _closeEvent = null;
            }
            _msgStore = null;
        }

        //
        // start the thread
        //
        public void Run()
        {
            // Run does not start a thread; it records the calling thread and blocks in the loop
            // until CloseEvent is set, so StopThread must be called from another thread.
            _thread = Thread.CurrentThread;
            try
            {
                ThreadFunction();
            }
            finally
            {
                _thread = null;
            }
        }

        //
        // thread function
        // 
        protected virtual void ThreadFunction()
        {
            Trace.WriteLine(string.Format("th:{0} starts...", Thread.CurrentThread.GetHashCode()));

            while (true)
            {
                // waiting for the cancel event
                if (CloseEvent.WaitOne(100, false))
                {
                    return;   // close the thread
                }

                if (_msgStore != null)
                {
                    if ((_Messages = _msgStore.GetEntries()) != null)
                    {
                        if (_Messages != null)    // it should newer be null
                        {
                            // invoke called event
                            if (_newMessagesEvent != null)
                            {
                                // Listeners run on this thread and must finish with the batch
                                // here, because it is cleared right after they return.
                                _newMessagesEvent(this, _Messages);
                            }

                            _Messages.Clear();   // clears all the objects
                        }
                    }
                }
            }
        }

        //
        //  stops the thread 
        //
        public void StopThread(int milliseconds)
        {
            if ((_thread != null) && (_thread.IsAlive == true))
            {
                try
                {
                    _closeEvent.Set();

                    // If the loop has not seen the event within the timeout, the thread is
                    // aborted; with the default 100 ms this is roughly one poll interval.
                    if (!_thread.Join(milliseconds))
                    {
                        _thread.Abort();
                    }
                }
                finally
                {
                    // Resetting lets the same instance be run and stopped again.
                    _closeEvent.Reset();
                }
            }
        }
    }
}
