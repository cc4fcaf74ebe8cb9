using System;
using System.Collections;
using System.Threading;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// Runs a worker method on its own thread. The worker gets the parameter list with this object
    /// at index 0, reports through PThreadStatus, PErrorMessages and PReturnValues, and ends with
    /// SignalThreadIsCompleted; a worker that just returns counts as completed as well.
    /// </summary>
    public class JSWorkerThread
    {
        #region Constants and fields

        public static string CClassname = "JSWorkerThread";

        public delegate void DJSWorkerThreadCompleted(object sSender);

        /// <summary>
        /// Raised once, on the worker thread, when the worker signals completion or returns.
        /// </summary>
        public event DJSWorkerThreadCompleted EvJSWorkerThreadCompleted;

        private readonly ParameterizedThreadStart _Worker;
        private readonly ManualResetEvent _CompletedEvent = new ManualResetEvent(false);
        private int _Completed = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Set by the worker.
        /// </summary>
        public JSGItems.ETaskStatus PThreadStatus { get; set; } = JSGItems.ETaskStatus.UnsuccessfullWithoutErrors;

        public ArrayList PErrorMessages { get; } = ArrayList.Synchronized(new ArrayList());

        public ArrayList PReturnValues { get; } = ArrayList.Synchronized(new ArrayList());

        #endregion

        #region Constructor

        /// <summary>
        /// Puts itself into sParameters[0] and starts sWorker with sParameters. With
        /// sWaitUntilCompleted the constructor returns only after completion or after
        /// sTimeoutInMilliSeconds (-1: no limit). sSingleThreadedApartment is needed by workers that
        /// open WPF dialogs; sIsBackground lets the process end while the worker still runs. The
        /// window options, the wait message, the last flag and the owner are not used here: this
        /// class holds no WPF type.
        /// </summary>
        public JSWorkerThread(string sName, ParameterizedThreadStart sWorker, ref ArrayList sParameters, int sTimeoutInMilliSeconds,
                              bool sSingleThreadedApartment, bool sIsBackground,
                              JSGItems.EWindowWaitStateOption sWindowStateWhileWaiting, JSGItems.EWindowWaitStateOption sWindowStateAfterWaiting,
                              string sWaitMessage, bool sWaitUntilCompleted, bool sReserved, object sOwner)
        {
            _Worker = sWorker;
            sParameters[0] = this;

            Thread lThread = new Thread(RunWorker);
            lThread.Name = sName;
            lThread.IsBackground = sIsBackground;
            if (sSingleThreadedApartment)
            {
                lThread.SetApartmentState(ApartmentState.STA);
            }
            lThread.Start(sParameters);

            if (sWaitUntilCompleted)
            {
                _CompletedEvent.WaitOne(sTimeoutInMilliSeconds);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Marks the worker as completed, releases a waiting constructor and raises
        /// EvJSWorkerThreadCompleted; later calls do nothing.
        /// </summary>
        public void SignalThreadIsCompleted()
        {
            if (Interlocked.Exchange(ref _Completed, 1) == 1)
            {
                return;
            }
            _CompletedEvent.Set();

            DJSWorkerThreadCompleted lHandler = EvJSWorkerThreadCompleted;
            if (lHandler != null)
            {
                lHandler(this);
            }
        }

        private void RunWorker(object sParameters)
        {
            try
            {
                _Worker(sParameters);
            }
            finally
            {
                SignalThreadIsCompleted();
            }
        }

        #endregion
    }
}
