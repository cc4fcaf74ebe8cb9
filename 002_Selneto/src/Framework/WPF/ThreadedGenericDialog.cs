/*
 * Runs a GenericDialog window on its own STA background thread with its own dispatcher loop, so
 * the window stays responsive while the calling thread keeps working. Each constructor copies the
 * owner window's bounds into GenericDialog's static container properties, starts the thread on
 * Run, and blocks until ThreadFunction has created the window in _GD. Later calls from other
 * threads marshal their work onto that window's dispatcher with Dispatcher.Invoke and a two- or
 * three-second timeout, and they log or swallow errors instead of throwing. Stop ends the
 * dispatcher loop and waits on _StopAutoResetEvent, which ThreadFunction sets in its finally block
 * when it leaves.
 */
#region "Imports statements"
using System;
using System.Windows;
using System.Threading;
using System.Reflection;
using System.Windows.Threading;

using Selneto.Framework.Common;
#endregion

namespace Selneto.Framework.WPF
{
    /// <summary>
    /// Wraps one GenericDialog instance; the private fields below hold the second constructor's
    /// arguments until ThreadFunction passes them to the window's first ShowNonModalDialog call.
    /// </summary>
    public class ThreadedGenericDialog : ThreadClass
    {

        /// <summary>
        /// Lock taken in ThreadFunction around marking the thread as background and constructing
        /// the window; no other code in this class locks on it.
        /// </summary>
        private object _LogObject = new object();
        /// <summary>
        /// Prefix for log entries and error texts, so a log entry reads, for example,
        /// "&lt;ThreadedGenericDialog.ShowNonModalDialog&gt;".
        /// </summary>
        public static string CClassname = "ThreadedGenericDialog";
        /// <summary>
        /// An empty message tells ThreadFunction to skip the initial show; the first constructor
        /// never sets it, so its window is built but stays hidden until ShowNonModalDialog is
        /// called.
        /// </summary>
        private string _Message = "";
        private GenericDialog.ESymbolImage _ImageType = GenericDialog.ESymbolImage.None;
        private JSGItems.EMessageButton _MessageButton = JSGItems.EMessageButton.OK;
        private string _LogMessage = "";
        private string _EmbeddedResourceImagePath = "";
        private string _URIResourceImagePath = "";
        private string _ImageName = "";
        private GenericDialog.EAnimationType _AnimationType = GenericDialog.EAnimationType.None;
        private JSGItems.EDialogResult _DialogResult = JSGItems.EDialogResult.None;
        private JSGItems.EDialogResult _DefaultButton = JSGItems.EDialogResult.None;
        /// <summary>
        /// Set in ThreadFunction's finally block on every exit path; Stop waits on it for up to
        /// five seconds, twice, to learn that the dialog thread has left.
        /// </summary>
        private AutoResetEvent _StopAutoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Signalled by the PDialogResult setter each time a result other than None is stored;
        /// storing None leaves it unsignalled.
        /// </summary>
        private AutoResetEvent _DialogResultAutoResetEvent = new AutoResetEvent(false);

        public event MessageEvent EvNewMessage;

        /// <summary>
        /// Stop uses this thread to find the dispatcher it shuts down and to check IsAlive when the
        /// stop signal does not arrive in time.
        /// </summary>
        private Thread _Thread; // Instanz vom thread
        /// <summary>
        /// Set once by Stop so that the shutdown runs only once; while it is true, _Log drops
        /// messages and ShowNonModalDialog logs no errors.
        /// </summary>
        private bool _SignaledToAbortThread = false;
        /// <summary>
        /// Assigned on the dialog thread by ThreadFunction and read from caller threads; it is null
        /// before creation and again after Stop, and most public methods return early while it is
        /// null.
        /// </summary>
        private GenericDialog _GD;
        private Window _OwnerWindow;
        private System.Windows.HorizontalAlignment _HorizontalMessageAlignment;
        private bool _ShowProgressBar;
        private bool _RollingProgressBar;
        private Assembly _EmbeddedResourceAssembly;
        private bool _DisplayCenteredImage;
        private bool _AnimatedIcon;
        /// <summary>
        /// Passed to the window's initial ShowNonModalDialog call; later calls pass their own value
        /// instead.
        /// </summary>
        private bool _DisableOwnerWindow = false;

        /// <summary>
        /// The getter returns the last stored result; the setter stores it and signals
        /// _DialogResultAutoResetEvent only when the value is not None, so resetting to None clears
        /// the result without waking anything; exceptions in the setter are swallowed.
        /// </summary>
        public Selneto.Framework.Common.JSGItems.EDialogResult PDialogResult
        {
            get
            {
                return _DialogResult;
            }
            set
            {
                try
                {
                    _DialogResult = value;
                    if (!_DialogResult.Equals(JSGItems.EDialogResult.None))
                    {
                        if (_DialogResultAutoResetEvent != null)
                        {
                            _DialogResultAutoResetEvent.Set();
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads and writes the window's single checkbox on the dialog thread; when no window
        /// exists, the setter does nothing and the getter returns null.
        /// </summary>
        public bool? PSingleCheckboxChecked
        {
            set
            {
                if (_GD != null)
                {
                    // Invoke runs the assignment on the window's dispatcher and waits for at most
                    // three seconds; an error inside is shown only in debug mode.
                    _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                    {
                        try
                        {
                            _GD.PSingleCheckboxChecked = value;
                        }
                        catch (Exception ex)
                        {
                            if (JSGItems.PDebugmode)
                            {
                                System.Windows.MessageBox.Show("Error in " + CClassname + ".PSingleCheckboxChecked, Error : " + ex.Message);
                            }
                        }
                    }));
                }
            }
            get
            {
                if (_GD != null)
                {
                    // The value is read into this local on the dialog thread, because a caller
                    // thread may not touch the window's properties directly.
                    bool? _result = null;
                    _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                    {
                        try
                        {
                            _result = _GD.PSingleCheckboxChecked.Value;
                        }
                        catch (Exception ex)
                        {
                            if (JSGItems.PDebugmode)
                            {
                                System.Windows.MessageBox.Show("Error in " + CClassname + ".PSingleCheckboxChecked, Error : " + ex.Message);
                            }
                        }

                    }));
                    // Polls for up to one second in 10 ms steps while the value is still null; if
                    // the read inside Invoke failed, _result stays null, so the loop runs the full
                    // second and the getter returns null.
                    DateTime _DT = DateTime.Now.AddSeconds(1);
                    while (!(_result != null) && _DT > DateTime.Now)
                    {
                        JSGItems.Sleep(10, 10, false); // give the System the chace to execute the dispatcher changes
                    }
                    return _result;
                }
                else
                {
                    return null;
                }
            }
        }

        #region init
        /// <summary>
        /// Builds an empty, hidden dialog: _Message stays "", so ThreadFunction creates the window
        /// and starts its dispatcher but does not show anything until ShowNonModalDialog is called.
        /// </summary>
        public ThreadedGenericDialog(Window OwnerWindow) : base(null)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ThreadedGenericDialog", "");
                _SignaledToAbortThread = false;

                // Set the width and height of the window based on the window , that called the Constructor
                try
                {
                    // A container left or top of exactly -3000 is reset to 0, and a zero or
                    // negative width or height becomes the primary screen size. Then an owner with
                    // a laid-out size overrides all four values: an owner at 100,50 sized 800x600
                    // yields left 100, top 50, width 800, height 600. These are static properties,
                    // so they also apply to any GenericDialog created later.
                    if (GenericDialog.PContainerLeft.Equals(-3000))
                    {
                        GenericDialog.PContainerLeft = 0;
                    }
                    if (GenericDialog.PContainerTop.Equals(-3000))
                    {
                        GenericDialog.PContainerTop = 0;
                    }
                    if (GenericDialog.PContainerWidth <= 0)
                    {
                        GenericDialog.PContainerWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
                    }
                    if (GenericDialog.PContainerHeight <= 0)
                    {
                        GenericDialog.PContainerHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
                    }
                    if (OwnerWindow != null && OwnerWindow.ActualWidth > 0 && OwnerWindow.ActualHeight > 0)
                    {
                        GenericDialog.PContainerLeft = OwnerWindow.Left;
                        GenericDialog.PContainerWidth = OwnerWindow.ActualWidth;
                        GenericDialog.PContainerTop = OwnerWindow.Top;
                        GenericDialog.PContainerHeight = OwnerWindow.ActualHeight;
                    }
                }
                catch { }

                // The thread runs Run; the apartment state has to be set before Start, because WPF
                // windows need an STA thread.
                _Thread = new Thread(new ThreadStart(Run));
                // IsBackground lets the process exit without waiting for this thread.
                _Thread.SetApartmentState(ApartmentState.STA);
                _Thread.IsBackground = true;
                _Thread.Start();

                // There is no timeout: the constructor returns only after ThreadFunction has
                // assigned _GD, so later calls find a window to marshal to.
                while (_GD == null)
                {
                    JSGItems.Sleep(50, 50, true);
                }
            }
            catch (Exception E)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + ".ThreadedGenericDialog>(1)", E.Message);
            }
        }

        /// <summary>
        /// Copies every display argument into fields before the thread starts, because
        /// ThreadFunction reads them on the new thread to show the window as soon as it is built;
        /// setting them after Start could let the thread read the defaults.
        /// </summary>
        public ThreadedGenericDialog(string Message, GenericDialog.ESymbolImage ImageType, JSGItems.EMessageButton MessageButton, Window OwnerWindow, System.Windows.HorizontalAlignment HorizontalMessageAlignment, string LogMessage, bool ShowProgressBar, bool RollingProgressBar, System.Reflection.Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sImageName, bool DisplayCenteredImage, bool AnimatedIcon, GenericDialog.EAnimationType AnimationType, JSGItems.EDialogResult sDefaultButton, bool sDisableOwnerWindow) : base(null)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ThreadedGenericDialog", "");
                _Message = Message;
                _ImageType = ImageType;
                _MessageButton = MessageButton;
                _HorizontalMessageAlignment = HorizontalMessageAlignment;
                _LogMessage = LogMessage;
                _ShowProgressBar = ShowProgressBar;
                _RollingProgressBar = RollingProgressBar;
                _EmbeddedResourceAssembly = sEmbeddedResourceAssembly;
                _EmbeddedResourceImagePath = sEmbeddedResourceImagePath; // The names of the ImageFiles
                _URIResourceImagePath = sURIResourceImagePath; // The URI to the ImageFile
                _ImageName = sImageName;
                _DisplayCenteredImage = DisplayCenteredImage;
                _AnimatedIcon = AnimatedIcon;
                _AnimationType = AnimationType;
                _DefaultButton = sDefaultButton;
                _DisableOwnerWindow = sDisableOwnerWindow;
                // Clears the stop signal before the thread starts, so a later Stop waits for this
                // thread's exit.
                _StopAutoResetEvent.Reset();

                _SignaledToAbortThread = false;

                // Set the width and height of the window based on the window , that called the Constructor
                try
                {
                    // Same bounds rule as in the first constructor: -3000 resets to 0, a width or
                    // height of zero or less falls back to the screen size, and a laid-out owner
                    // window overrides all four values.
                    if (GenericDialog.PContainerLeft.Equals(-3000))
                    {
                        GenericDialog.PContainerLeft = 0;
                    }
                    if (GenericDialog.PContainerTop.Equals(-3000))
                    {
                        GenericDialog.PContainerTop = 0;
                    }
                    if (GenericDialog.PContainerWidth <= 0)
                    {
                        GenericDialog.PContainerWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
                    }
                    if (GenericDialog.PContainerHeight <= 0)
                    {
                        GenericDialog.PContainerHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
                    }
                    if (OwnerWindow != null && OwnerWindow.ActualWidth > 0 && OwnerWindow.ActualHeight > 0)
                    {
                        GenericDialog.PContainerLeft = OwnerWindow.Left;
                        GenericDialog.PContainerWidth = OwnerWindow.ActualWidth;
                        GenericDialog.PContainerTop = OwnerWindow.Top;
                        GenericDialog.PContainerHeight = OwnerWindow.ActualHeight;
                    }
                }
                catch { }

                // SetApartmentState is allowed before Start only, so the order of the two property
                // calls does not matter as long as both come first.
                _Thread = new Thread(new ThreadStart(Run));
                _Thread.IsBackground = true;
                _Thread.SetApartmentState(ApartmentState.STA);
                _Thread.Start();

                while (_GD == null)
                {
                    JSGItems.Sleep(50, 50, false); // wait until the window is constructed; otherwise, another ShowNonModalDialog-call may run into NullReference
                }

            }
            catch (Exception E)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + ".ThreadedGenericDialog>(2)", E.Message);
            }

        }
        #endregion

        #region private
        /// <summary>
        /// Drops the message once Stop has run or the main window is closing; otherwise it forwards
        /// it to JSGItems.LogIPC with the method name wrapped as
        /// "&lt;ThreadedGenericDialog.Name&gt;", and a failure in logging is reported through
        /// ShowErrorMessage instead of being thrown.
        /// </summary>
        private void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
        {
            try
            {
                if (_SignaledToAbortThread || JSGItems.PIsMainWindowClosing) { return; }
                JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
                return;
            }
            catch (Exception E)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "<" + CClassname + "._Log>", E.Message);
            }
        }
        #endregion

        /// <summary>
        /// Creates the window on the current thread, so that thread's dispatcher owns it and
        /// _GD.Dispatcher targets it. It shows the initial message if there is one, then pumps the
        /// dispatcher until it is shut down. The finally block sets _StopAutoResetEvent on every
        /// way out, including errors.
        /// </summary>
        protected override void ThreadFunction()
        {
            try
            {
                lock (_LogObject)
                {
                    Thread.CurrentThread.IsBackground = true;
                    _GD = new GenericDialog(null, this);
                }
                // When the window reports constructor errors, a plain MessageBox shows the message
                // instead and no dispatcher loop is started.
                if (_GD != null && _GD.PConstructorHasErrors == false)
                {
                    // An empty message means the first constructor was used; the window stays
                    // hidden.
                    if (!_Message.Equals(""))
                    {
                        _GD.ShowNonModalDialog(_Message, _ImageType, _MessageButton, null, _HorizontalMessageAlignment, _LogMessage, _ShowProgressBar, _RollingProgressBar, _EmbeddedResourceAssembly, _EmbeddedResourceImagePath, _URIResourceImagePath, _ImageName, _DisplayCenteredImage, _AnimatedIcon, _AnimationType, _DefaultButton, _DisableOwnerWindow, "");
                    }
                    // Dispatcher.Run blocks and processes the Invoke calls from other threads; it
                    // returns only after the dispatcher is shut down, which Stop requests with
                    // InvokeShutdown.
                    Dispatcher.Run();
                }
                else
                {
                    System.Windows.MessageBox.Show(_Message);
                }

            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.High, "ThreadFunction", E.Message);
            }
            finally
            {
                _StopAutoResetEvent.Set();
            }
        }

        #region "ShowNonModalDialog"
        /// <summary>
        /// Resets the result to None, waits up to two seconds for the window, can disable the owner
        /// window (or the main window when no owner is given) on the caller's thread, and then
        /// shows the message on the dialog thread. HideDialog with sReEnableMainWindow set enables
        /// the window again.
        /// </summary>
        public void ShowNonModalDialog(string Message, GenericDialog.ESymbolImage ImageType, JSGItems.EMessageButton MessageButton, Window OwnerWindow, System.Windows.HorizontalAlignment HorizontalMessageAlignment, string LogMessage, bool ShowProgressBar, bool RollingProgressBar, System.Reflection.Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath = "", string sURIResourceImagePath = "", string sImageName = "", bool DisplayCenteredImage = false, bool AnimatedIcon = false, GenericDialog.EAnimationType AnimationType = GenericDialog.EAnimationType.None, JSGItems.EDialogResult sDefaultButton = JSGItems.EDialogResult.None, bool sDisableOwnerWindow = true, string SingleCheckboxCaption = "")
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "ShowNonModalDialog", "");
                // Reset the Owner, because the owner has been changed maybe
                try { _GD.Owner = OwnerWindow; }
                catch { }
                // Writes the field directly rather than PDialogResult, so clearing the result does
                // not touch the result event.
                _DialogResult = JSGItems.EDialogResult.None;
                // Wait 2 seconds for a creation of the window, if not created skip to avoid program crash
                DateTime _Timeout = new DateTime();
                // The loop ends as soon as _GD is set or 2000 ms have passed; after a constructor
                // it is normally set, but after Stop it is null, and then nothing is shown.
                _Timeout = DateTime.Now.AddMilliseconds(2000);
                while (_GD == null && DateTime.Now < _Timeout)
                {
                    JSGItems.Sleep(50, 50, false);
                }

                if (_GD != null)
                {
                    if (sDisableOwnerWindow)
                    {
                        try
                        {
                            if (OwnerWindow != null)
                            {
                                // Acts only on a window that is still enabled; since
                                // sDisableOwnerWindow is true here, Focusable and IsEnabled are
                                // both set to false.
                                if (sDisableOwnerWindow && OwnerWindow.IsEnabled)
                                {
                                    OwnerWindow.Focusable = !sDisableOwnerWindow;
                                    OwnerWindow.IsEnabled = !sDisableOwnerWindow;
                                }
                            }
                            else if (JSWPFGItems.PMainWindow != null)
                            {
                                if (sDisableOwnerWindow && JSWPFGItems.PMainWindow.IsEnabled)
                                {
                                    JSWPFGItems.PMainWindow.Focusable = !sDisableOwnerWindow;
                                    JSWPFGItems.PMainWindow.IsEnabled = !sDisableOwnerWindow;
                                }
                            }
                        }
                        catch { }
                    }
                    // Invoke runs the show on the window's own dispatcher and returns when it is
                    // done or after three seconds; null is passed as owner, and errors inside are
                    // shown only in debug mode.
                    _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                    {
                        try
                        {
                            _GD.ShowNonModalDialog(Message, ImageType, MessageButton, null, HorizontalMessageAlignment, LogMessage, ShowProgressBar, RollingProgressBar, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sImageName, DisplayCenteredImage, AnimatedIcon, AnimationType, sDefaultButton, sDisableOwnerWindow, SingleCheckboxCaption);
                        }
                        catch (Exception ex)
                        {
                            if (JSGItems.PDebugmode)
                            {
                                System.Windows.MessageBox.Show("Error in " + CClassname + ".ShowNonModalDialog, Error : " + ex.Message);
                            }
                        }
                    }));
                }
            }
            catch (Exception E)
            {
                // After Stop, errors here are expected and are not logged.
                if (!_SignaledToAbortThread)
                {
                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "ShowNonModalDialog", E.Message);
                }
            }
        }
        #endregion

        #region "ShowModalDialog"
        /// <summary>
        /// Hides the non-modal window on its thread, runs GenericDialog's static modal dialog on
        /// the caller's thread, and can show the hidden window again afterwards. It returns the
        /// modal result, or Error if anything throws; a null _GD makes the first Invoke throw and
        /// so also ends in Error.
        /// </summary>
        public JSGItems.EDialogResult ShowModalDialog(string Message, GenericDialog.ESymbolImage ImageType, JSGItems.EMessageButton MessageButton, Window OwnerWindow, bool ShowPreviousDialogAfterModal, JSGItems.EDialogResult sDefaultButton)
        {
            JSGItems.EDialogResult _R;

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "ShowModalDialog(1)", "");
                _R = JSGItems.EDialogResult.None;

                _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                {
                    try
                    {
                        _GD.Hide();
                    }
                    catch (Exception ex)
                    {
                        if (JSGItems.PDebugmode)
                        {
                            System.Windows.MessageBox.Show("Error in " + CClassname + ".ShowModalDialog(1), Error : " + ex.Message);
                        }
                    }
                }));
                // Blocks the caller until the modal dialog closes; its result becomes the return
                // value.
                _R = GenericDialog.ShowModalDialog(Message, ImageType, MessageButton, OwnerWindow, sDefaultButton, 0);
                if (ShowPreviousDialogAfterModal)
                {
                    _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                    {
                        try
                        {
                            // Before re-showing, all buttons are enabled again and the stored
                            // modal result is cleared, so the restored window does not carry the
                            // earlier answer.
                            _GD.SetButtonStateForAll(true);
                            _GD.PModalResult = JSGItems.EDialogResult.None;
                            _GD.Show();
                        }
                        catch (Exception ex)
                        {
                            if (JSGItems.PDebugmode)
                            {
                                System.Windows.MessageBox.Show("Error in " + CClassname + ".ShowModalDialog(2), Error : " + ex.Message);
                            }
                        }
                    }));

                }
                // Clears the shared result on both the success and the error path, so a later
                // reader does not see a stale answer.
                PDialogResult = JSGItems.EDialogResult.None;
                return _R;
            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "ShowModalDialog(1)", E.Message);
                PDialogResult = JSGItems.EDialogResult.None;
                return JSGItems.EDialogResult.Error;
            }
        }

        /// <summary>
        /// Same hide, modal, re-show flow as the overload above, with alignment and image options
        /// passed on to the static modal dialog; it returns Error if anything throws.
        /// </summary>
        public JSGItems.EDialogResult ShowModalDialog(string Message, GenericDialog.ESymbolImage ImageType, JSGItems.EMessageButton MessageButton, Window OwnerWindow, System.Windows.HorizontalAlignment HorizontalMessageAlignment, System.Reflection.Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sImageName, bool DisplayCenteredImage, bool AnimatedIcon, GenericDialog.EAnimationType AnimationType, bool ShowPreviousDialogAfterModal, JSGItems.EDialogResult sDefaultButton)
        {
            JSGItems.EDialogResult _R;

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "ShowModalDialog(2)", "");
                _R = JSGItems.EDialogResult.None;

                _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                {
                    try
                    {
                        _GD.Hide();
                    }
                    catch (Exception ex)
                    {
                        if (JSGItems.PDebugmode)
                        {
                            System.Windows.MessageBox.Show("Error in " + CClassname + ".ShowModalDialog(3), Error : " + ex.Message);
                        }
                    }
                }));
                // The modal dialog runs on the caller's thread while the non-modal window stays
                // hidden on its own thread.
                _R = GenericDialog.ShowModalDialog(Message, ImageType, MessageButton, OwnerWindow, HorizontalMessageAlignment, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sImageName, DisplayCenteredImage, AnimatedIcon, AnimationType, sDefaultButton);
                if (ShowPreviousDialogAfterModal)
                {
                    _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                    {
                        try
                        {
                            _GD.SetButtonStateForAll(true);
                            _GD.PModalResult = JSGItems.EDialogResult.None;
                            _GD.Show();
                        }
                        catch (Exception ex)
                        {
                            if (JSGItems.PDebugmode)
                            {
                                System.Windows.MessageBox.Show("Error in " + CClassname + ".ShowModalDialog(4), Error : " + ex.Message);
                            }
                        }
                    }));

                }
                // Clears the shared result before returning, as in the overload above.
                PDialogResult = JSGItems.EDialogResult.None;
                return _R;
            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "ShowModalDialog(2)", E.Message);
                PDialogResult = JSGItems.EDialogResult.None;
                return JSGItems.EDialogResult.Error;
            }
        }
        #endregion

        #region "AppendLogMessage"
        /// <summary>
        /// Adds one line to the window's message box and scrolls to the end; for example "Step 1"
        /// is appended as "Step 1\r". Does nothing when there is no window.
        /// </summary>
        public void AppendLogMessage(string LogMessage)
        {
            if (_GD == null) { return; }
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "AppendLogMessage", "");

                // Send is the highest dispatcher priority, so the text is added before queued
                // lower-priority work; the caller waits at most two seconds.
                _GD.Dispatcher.Invoke(DispatcherPriority.Send, new TimeSpan(0, 0, 2), (ThreadStart)(() =>
                {
                    try
                    {
                        _GD.RTBMessages.AppendText(LogMessage + "\r");
                        _GD.RTBMessages.ScrollToEnd();
                    }
                    catch (Exception ex)
                    {
                        if (JSGItems.PDebugmode)
                        {
                            System.Windows.MessageBox.Show("Error in " + CClassname + ".AppendLogMessage, Error : " + ex.Message);
                        }
                    }
                }));

            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "AppendLogMessage", E.Message);
            }
        }
        #endregion

        #region "SetWindowPosition"
        /// <summary>
        /// Moves the window on its own thread. It returns false only when there is no window or the
        /// Invoke itself throws; an error while setting Left or Top is caught inside, so true is
        /// still returned.
        /// </summary>
        public bool SetWindowPosition(double Left, double Top)
        {
            if (_GD == null) { return false; }
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetWindowPosition", "");
                _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                {
                    try
                    {
                        _GD.Left = Left;
                        _GD.Top = Top;
                    }
                    catch (Exception ex)
                    {
                        if (JSGItems.PDebugmode)
                        {
                            System.Windows.MessageBox.Show("Error in " + CClassname + ".SetWindowPosition, Error : " + ex.Message);
                        }
                    }

                }));

                return true;
            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "SetWindowPosition", E.Message);
                return false;
            }


        }
        #endregion

        #region "SetProgressbarValue"
        /// <summary>
        /// Sets the progress bar value on the dialog thread; no range check is done here, and an
        /// error inside the delegate is ignored while true is still returned.
        /// </summary>
        public bool SetProgressbarValue(double NewValue)
        {
            if (_GD == null) { return false; }
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetProgressbarValue", "");
                _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                {
                    try
                    {
                        _GD.Progressbar1.Value = NewValue;
                    }
                    catch { }

                }));

                return true;
            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "SetProgressbarValue", E.Message);
                return false;
            }


        }
        #endregion

        #region "SetButtons"
        /// <summary>
        /// Replaces the window's buttons on the dialog thread; the out value from the window's
        /// SetButtons is not used, and true is returned once the Invoke has returned.
        /// </summary>
        public bool SetButtons(JSGItems.EMessageButton MessageButton)
        {
            if (_GD == null) { return false; }
            try
            {
                // Receives the out value of the window's SetButtons call; it is not read
                // afterwards.
                bool _DummyBool = false;
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "SetButtons", "");
                _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                {
                    try
                    {
                        _GD.SetButtons(MessageButton, out _DummyBool);
                    }
                    catch (Exception ex)
                    {
                        if (JSGItems.PDebugmode)
                        {
                            System.Windows.MessageBox.Show("Error in " + CClassname + ".SetButtons, Error : " + ex.Message);
                        }
                    }
                }));

                return true;
            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "SetButtons", E.Message);
                return false;
            }


        }
        #endregion

        #region "IsVisible"
        /// <summary>
        /// Reads IsVisible on the dialog thread; it returns false when there is no window or the
        /// read fails or times out.
        /// </summary>
        public bool IsVisible()
        {
            if (_GD == null) { return false; }
            bool _IsVisible = false;
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "IsVisible", "");
                _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                {
                    try
                    {
                        _IsVisible = _GD.IsVisible;
                    }
                    catch { }
                }));
                return _IsVisible;
            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "IsVisible", E.Message);
                return _IsVisible;
            }
        }
        #endregion

        #region "HideDialog"
        /// <summary>
        /// Hides the window on its own thread, and when sReEnableMainWindow is set it enables the
        /// given owner (or, without one, the main window) on the caller's thread, undoing what
        /// ShowNonModalDialog did when it disabled it.
        /// </summary>
        public bool HideDialog(Window sOwnerWindow, bool sReEnableMainWindow)
        {
            if (_GD == null) { return false; }
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "HideDialog", "");
                // Background priority lets work already queued on the dispatcher run first; the
                // caller waits at most two seconds.
                _GD.Dispatcher.Invoke(DispatcherPriority.Background, new TimeSpan(0, 0, 2), (ThreadStart)(() =>
                {
                    try
                    {
                        _GD.HideDialog();
                    }
                    catch { }
                }));

                if (sReEnableMainWindow)
                {
                    try
                    {
                        if (sOwnerWindow != null)
                        {
                            sOwnerWindow.Focusable = true;
                            sOwnerWindow.IsEnabled = true;
                        }
                        else if (JSWPFGItems.PMainWindow != null)
                        {
                            JSWPFGItems.PMainWindow.Focusable = true;
                            JSWPFGItems.PMainWindow.IsEnabled = true;
                        }
                    }
                    catch { }
                }
                return true;
            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "HideDialog", E.Message);
                return false;
            }


        }
        #endregion

        #region "Stop"
        /// <summary>
        /// Marks a visible window for silent closing, drops the _GD reference, and ends the dialog
        /// thread once. It then waits up to five seconds for ThreadFunction's finally signal, shuts
        /// the dispatcher down again and waits five more seconds if needed, and finally falls back
        /// on whether the thread is still alive, so it can take about ten seconds in the worst
        /// case.
        /// </summary>
        public bool Stop()
        {
            try
            {
                if (_GD != null)
                {
                    _GD.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 3), (ThreadStart)(() =>
                    {
                        try
                        {
                            if (_GD.IsVisible) // Only set the Window to silentclose true, if the window is visible, otherwise an Window NullReference-Exception can occur
                            {
                                _GD.PSilentClose = true;
                            }
                        }
                        catch { }
                    }));
                    // From here on, the public methods that check _GD return early or return
                    // false.
                    _GD = null;
                }

                try
                {
                    // The flag makes the shutdown and abort run only once per instance, even if
                    // Stop is called again.
                    if (_Thread != null && _Thread.IsAlive && _SignaledToAbortThread == false)
                    {
                        _SignaledToAbortThread = true;
                        if (_Thread != null && _Thread.IsAlive)
                        {
                            // InvokeShutdown makes Dispatcher.Run in ThreadFunction return, so its
                            // finally block can signal _StopAutoResetEvent.
                            Dispatcher.FromThread(_Thread).InvokeShutdown();
                            if (_Thread != null)
                            {
                                _Thread.Abort();
                            }
                        }
                    }
                }
                catch { }

                // WaitOne returns true when ThreadFunction signalled within 5000 ms.
                if (_StopAutoResetEvent.WaitOne(5000, false))
                {
                    return true;
                }
                else
                {
                    // A second shutdown request for a dispatcher that is still running, followed
                    // by another five-second wait.
                    Dispatcher.FromThread(_Thread).InvokeShutdown(); // Shutdown the thread, if it is still alive
                    if (_StopAutoResetEvent.WaitOne(5000, false))
                    {
                        return true;
                    }
                    else
                    {
                        if (_Thread != null)
                        {

                            // Without a signal, the result is true only when the thread has
                            // already ended.
                            return !_Thread.IsAlive;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                // On an unexpected error, the result likewise depends on whether the thread is
                // still running.
                if (_Thread != null)
                {
                    return !_Thread.IsAlive;
                }
                return true;
            }
            finally
            {
                try
                {
                    // Gives focus back to the main window if it can take focus; any error here,
                    // such as a missing main window, is ignored so it cannot change the return
                    // value.
                    if (JSWPFGItems.PMainWindow.Focusable)
                    {
                        JSWPFGItems.PMainWindow.Focus();
                    }
                }
                catch { }
            }
        }
        #endregion

        #region "ChangeProgressBarSubText"

        /// <summary>
        /// Replaces the text under the progress bar on the dialog thread at Background priority,
        /// waiting at most two seconds; it does nothing when there is no window, and errors inside
        /// the delegate are ignored.
        /// </summary>
        public void ChangeProgressBarSubText(string sNewText)
        {
            if (_GD == null) { return; }
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ChangeProgressBarSubText", "");

                _GD.Dispatcher.Invoke(DispatcherPriority.Background, new TimeSpan(0, 0, 2), (ThreadStart)(() =>
                {
                    try
                    {
                        _GD.TBProgressbarSubText.Text = sNewText;
                    }
                    catch { }
                }));

            }
            catch (Exception E)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "ChangeProgressBarSubText", E.Message);
            }
        }
        #endregion


    }
}
