/*
 * Runs the A0400 main window, which shows a status text, three progress bars and, in debug mode, a
 * log pane, and reacts to events from the shared JSInstallationManager and JSGItems. The
 * constructor leaves the window disabled. StartupTimer_Tick, attached in Window_Loaded to the
 * timer created there, checks for a second running instance, subscribes the transfer, IPC, status
 * and log handlers, adds an assembly resolver and then enables the window. Handlers called from
 * other threads move their UI work onto the Dispatcher thread. PIsBusy drives SetWindowState,
 * which fades a wait adorner over MyWorkSpace in or out and can block closing, and Window_Closing
 * checks that block before it asks for confirmation.
 */
using Selneto.Framework.Common;
using Selneto.Framework.WPF;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Selneto.Applications.A0400
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Decide if you want to use the internet
		/// </summary>
		public static bool CUseInternet = true;
		/// <summary>
		/// Prefix for every log and error tag this class builds; _Log turns a method name
		/// "Window_Loaded" into "&lt;MainWindow.Window_Loaded&gt;".
		/// </summary>
		public static string CClassname = "MainWindow";
		public static readonly Assembly CExecutingAssembly = Assembly.GetExecutingAssembly();

		/// <summary>
		/// Looked up from MyWorkSpace on the first SetWindowStateExecute call and reused after
		/// that; Window_SizeChanged also removes the wait adorner from it.
		/// </summary>
		AdornerLayer _WindowAdornerLayer;
		/// <summary>
		/// The wait overlay. It is null until SetWindowStateExecute first needs it, and is set back
		/// to null by Window_SizeChanged (after removal) and by JSGItems_EvDebugmodeChanged, so the
		/// next wait builds a new one at the current workspace size.
		/// </summary>
		GridTextBlockAdorner _WaitGridTextBlockAdorner;

		/// <summary>
		/// True while a wait state that was asked to block closing is active; Window_Closing
		/// cancels every close attempt while it is set, without a prompt.
		/// </summary>
		bool _DisableCloseMainWindow = false;
		private bool _PMainWindowIsHitTestVisible = true;

		private string _NameOfNewUpdateControlFileAmazonS3 = "";
		private string _NameOfNewUpdateControlFileServer1 = "";
		private string _NameOfNewUpdateControlFileServer2 = "";
		private string _StagingPathOfNewVersion = "";
		private string _UpdateControlFilePrefix = "";

		/// <summary>
		/// The new value is stored at once and then applied to MyWorkSpace. From a non-UI thread
		/// the assignment is queued at Background priority, so the getter can report the new value
		/// before the element shows it. Failures on either path are swallowed.
		/// </summary>
		public bool PMainWindowIsHitTestVisible {
			get { return _PMainWindowIsHitTestVisible; }
			set {
				_PMainWindowIsHitTestVisible = value;
				try {
					if (!(Dispatcher.Thread.Equals(Thread.CurrentThread))) {
						Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
							try {
								MyWorkSpace.IsHitTestVisible = value;
							}
							catch {
							}
						}));
					}
					else {
						MyWorkSpace.IsHitTestVisible = value;
					}
				}
				catch {
				}
			}
		}

		/// <summary>
		/// True only when the adorner exists and is not Collapsed. A Hidden adorner still counts as
		/// showing, and any exception reads as false.
		/// </summary>
		public bool PIsWaitAdornerShowing {
			get {
				try {
					if ((_WaitGridTextBlockAdorner == null) || (_WaitGridTextBlockAdorner.Visibility).Equals(Visibility.Collapsed)) {
						return false;
					}
					else {
						return true;
					}
				}
				catch {
					return false;
				}
			}
		}

		bool _PIsBusy = false;
		/// <summary>
		/// A real change starts the wait state: true calls SetWindowState(true, true), which shows
		/// the default wait text and blocks closing, and false removes both. Setting the value it
		/// already has does nothing, so repeated sets don't restart the fade animations.
		/// </summary>
		public Boolean PIsBusy {
			get { return _PIsBusy; }
			set {
				if (!(_PIsBusy == value)) {
					_PIsBusy = value;
					if (_PIsBusy) {
						SetWindowState(true, true);
					}
					else {
						SetWindowState(false, false);
					}
				}
			}
		}

		/// <summary>
		/// Taken from JSWPFGItems in StartupTimer_Tick. If that source is null, this field stays
		/// null and no transfer handler is subscribed, so the transfer handlers only run while it
		/// is set.
		/// </summary>
		JSInstallationManager _JSInstallationManager;

		/// <summary>
		/// Log text shown in RTBLogMessages. RedirectedLog puts each entry in front, so the newest
		/// line comes first; the field is null until the first entry arrives.
		/// </summary>
		string _DebugLog;
		DispatcherTimer _StartupTimer;

		/// <summary>
		/// When true, Window_Closing returns at once: no busy check, no confirmation and no
		/// company-specific OnClosing call.
		/// </summary>
		public bool PSilentClose = false;

		/// <summary>
		/// MainWindow
		/// </summary>
		/// <param name="sPathToIconResource"></param>
		/// <param name="sNameOfCompanyLong"></param>
		/// <param name="sNameOfApplicationInSoftware"></param>
		/// <param name="sTitle"></param>
		public MainWindow(string sPathToIconResource, string sNameOfCompanyLong, string sNameOfApplicationInSoftware, string sTitle)
		{
			string _Methodname = "MainWindow";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			try {
				// Sets the UI culture of this thread to its formatting culture, so both resolve
				// through the same culture from here on.
				System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;

				InitializeComponent();

				// In debug mode the window starts wider to make room for the log pane;
				// JSGItems_EvDebugmodeChanged later sets the final size.
				if (JSGItems.PDebugmode) {
					Width = 1000;
				}

				CBSelneto.Visibility = Visibility.Hidden;
				// Stays disabled until StartupTimer_Tick has finished its setup; if that setup
				// throws, the window stays disabled.
				IsEnabled = false;
				Progressbar1.Visibility = Visibility.Hidden;
				Progressbar1.Tag = "";

				// Registers this window as the shared main window before the icon is read from the
				// embedded resource stream at sPathToIconResource.
				JSWPFGItems.PMainWindow = this;
				Icon = JSWPFGItems.GetApplicationIconResource(JSWPFGItems.CExecutingAssembly.GetManifestResourceStream(sPathToIconResource));

				LblCompanyName.Content = sNameOfCompanyLong;
				LblNameOfSoftware.Content = sNameOfApplicationInSoftware;
				Title = sTitle;
			}
			catch (Exception ex) {
				JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + "><" + CClassname + ">", ex.Message);
			}
		}

		/// <summary>
		/// Window_Loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			string _Methodname = "Window_Loaded";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			try {
				// Only prepares the startup timer. StartupTimer_Tick stops it on entry, so the
				// startup work runs once per start.
				_StartupTimer = new DispatcherTimer(DispatcherPriority.Normal);
				// When this value is too low, the window is not finished rendered when ShowWarning is opened
				// and the window is not placed correctly
				_StartupTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
				_StartupTimer.Tick += new EventHandler(StartupTimer_Tick);

			}
			catch (Exception ex) {
				JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + "><Window_Loaded>", ex.Message);
			}
		}

		/// <summary>
		/// Window_SizeChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_SizeChanged(System.Object sender, System.Windows.SizeChangedEventArgs e)
		{
			// Keeps a visible wait overlay at the size of MyWorkSpace. A collapsed one is taken
			// off the layer and dropped, so the next wait state builds a new one at the new size
			// instead of resizing it.
			try {
				_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "Window_SizeChanged", "");
				JSWPFGItems.PMainWindow = this;
				if (!(_WaitGridTextBlockAdorner == null)) {
					if (PIsWaitAdornerShowing) {
						_WaitGridTextBlockAdorner.PBackgroundGrid.Width = MyWorkSpace.ActualWidth;
						_WaitGridTextBlockAdorner.PBackgroundGrid.Height = MyWorkSpace.ActualHeight;
						_WaitGridTextBlockAdorner.PPositioningGrid.Width = MyWorkSpace.ActualWidth;
						_WaitGridTextBlockAdorner.PPositioningGrid.Height = MyWorkSpace.ActualHeight;
					}
					else {
						_WindowAdornerLayer.Remove(_WaitGridTextBlockAdorner);
						_WaitGridTextBlockAdorner = null;
					}
				}
			}
			catch (Exception ex) {
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "Window_SizeChanged", ex.Message);
			}
		}

		/// <summary>
		/// Window_LocationChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_LocationChanged(Object sender, EventArgs e)
		{
			try {
				// Only a visible window re-registers itself as JSWPFGItems.PMainWindow after a
				// move.
				if (IsVisible) {
					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "Window_LocationChanged", "");
					JSWPFGItems.PMainWindow = this;
				}
			}
			catch (Exception ex) {
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "Window_LocationChanged", ex.Message);
			}
		}

		/// <summary>
		/// Window_Closing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (PSilentClose) {
				return;
			}
			string _Methodname = "Window_Closing";
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");

			// While a wait state blocks closing, the close is cancelled quietly and the user gets
			// no prompt.
			if (_DisableCloseMainWindow) {
				e.Cancel = true;
				return;
			}

			try {
				// Confirmation with No as the default answer. No cancels the close and clears
				// PIsBusy, which removes any wait overlay; only Yes goes on to OnClosing.
				if (GenericDialog.ShowModalDialog(JSGItems.Translate("SM0023"), GenericDialog.ESymbolImage.Question, JSGItems.EMessageButton.YesNo, this, JSGItems.EDialogResult.No, 0) == JSGItems.EDialogResult.No) {
					PIsBusy = false;
					e.Cancel = true;
					return;
				}

				// Company-specific cleanup runs only after confirmation. An exception here is
				// logged and does not cancel the close.
				CompanySpecificItems.PrivPItems.PPrivPItems.OnClosing();
			}
			catch (Exception ex) {
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, _Methodname, ex.Message);
			}
		}

		public void StartupTimer_Tick(System.Object sender, System.EventArgs e)
		{
			// Stopping first keeps the timer from firing again during or after this method. The
			// null check covers a call to this public method before Window_Loaded has created the
			// timer.
			if (!(_StartupTimer == null)) {
				_StartupTimer.Stop();
			}

			string _Methodname = "StartupTimer_Tick";
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");

			try {
				// If a second instance is found, an error is shown and the window closes. Close()
				// passes through Window_Closing, so its confirmation prompt still appears unless
				// PSilentClose is set. The return skips every subscription below.
				if (JSGItems.IsOtherProcessWithSameNameRunning("", true)) {
					GenericDialog.ShowModalDialog(JSGItems.Translate("SM0024"), GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, this);
					Close();
					return;
				}

				// From here on, debug-mode changes and log messages from other processes reach
				// this window; RedirectedLog fills the debug pane.
				JSGItems.EvDebugmodeChanged += new JSGItems.DOneBoolHandler(JSGItems_EvDebugmodeChanged);
				JSGItems.EvReceiveIPCLogMessages += new JSGItems.DLogIPCHandler(RedirectedLog);

				_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "Version " + JSInstallationManager.CVersionStr);
				// The directory lines are logged only when the shared JSGItems instance exists.
				if (JSGItems.PJSGItems != null) {
					_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "Installation Directory : " + JSGItems.PJSGItems.PAppDirPath);
					_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "Data Directory         : " + JSGItems.PJSGItems.PAppDataDirectory);
					_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "User Data Directory    : " + JSGItems.PJSGItems.PUserDataRootPath);
					_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "User Temp Directory    : " + JSGItems.PUserTempPath);
				}


				// The two transfer clients report through separate events. Client 1 progress
				// drives Progressbar1 and ProgressbarLeft, while ProgressbarRight gets client 1's
				// per-file completion and all of client 2's progress.
				if (JSWPFGItems.PJSWPFGItems != null && JSWPFGItems.PJSWPFGItems.PJSInstallationManager != null) {
					_JSInstallationManager = JSWPFGItems.PJSWPFGItems.PJSInstallationManager;
					_JSInstallationManager.EvTransferProgressChangedClient1 += new JSInstallationManager.DTransferProgressChanged(EvTransferProgressChangedClient1Handler);
					_JSInstallationManager.EvTransferOfOneFileFinishedClient1 += new JSInstallationManager.DTransferOfOneFileFinished(EvTransferOfOneFileFinishedClient1Handler);
					_JSInstallationManager.EvTransferOfAllFilesFinishedClient1 += new JSInstallationManager.DTransferOfAllFilesFinished(EvTransferOfAllFilesFinishedClient1Handler);
					_JSInstallationManager.EvFileTransferErrorClient1 += new JSInstallationManager.DFileTransferError(EvFileTransferErrorClient1Handler);
					_JSInstallationManager.EvTransferProgressChangedClient2 += new JSInstallationManager.DTransferProgressChanged(EvTransferProgressChangedClient2Handler);
					_JSInstallationManager.EvTransferOfOneFileFinishedClient2 += new JSInstallationManager.DTransferOfOneFileFinished(EvTransferOfOneFileFinishedClient2Handler);
					_JSInstallationManager.EvTransferOfAllFilesFinishedClient2 += new JSInstallationManager.DTransferOfAllFilesFinished(EvTransferOfAllFilesFinishedClient2Handler);
					_JSInstallationManager.EvFileTransferErrorClient2 += new JSInstallationManager.DFileTransferError(EvFileTransferErrorClient2Handler);
					_JSInstallationManager.EvSetProgressbarVisibilty += new JSGItems.DOneBoolHandler(EvSetProgressbarVisibiltyHandler);
					_JSInstallationManager.EvIPCCommandMessage += new JSGItems.DOneStringHandler(IPCCommandMessageHandler);
				}

				JSGItems.EvImportantStatusMessage += new JSGItems.DOneStringHandler(EvImportantStatusMessageHandler);

				JSWPFGItems.PMainWindow = this;

				// Applies the current debug mode once, so size, resize mode and log row match it
				// before the window is enabled.
				JSGItems_EvDebugmodeChanged(JSGItems.PDebugmode);

				AppDomain currentDomain = AppDomain.CurrentDomain;
				// From here on, failed assembly loads in this AppDomain are retried by
				// CurrentDomain_AssemblyResolve from the bin or updates directory.
				currentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);											// to find the AssemblyFile dynamically

				// Enabling is the last step, so an exception anywhere above is logged and leaves
				// the window disabled.
				IsEnabled = true;
			}
			catch (Exception ex) {
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, _Methodname, ex.Message);
			}
		}

		/// <summary>
		/// Reads JSGItems.PDebugmode and ignores the sValue argument. Entering debug mode grows a
		/// window still at compact size (ActualHeight up to 351, just above the 350 set below) to
		/// 1000 x 600 and gives the log row star height. Leaving it collapses that row to 0 pixels
		/// and restores a fixed 500 x 350.
		/// </summary>
		private void JSGItems_EvDebugmodeChanged(bool sValue)
		{
			try {
				if (JSGItems.PDebugmode) {
					if (this.ActualHeight <= 351) {
						Height = 600;
						Width = 1000;
						MainGridRow3.Height = new GridLength(1, GridUnitType.Star);
					}

					// Switches to a resizable window only on the change into debug mode. The
					// version line is written then, and only while the log pane is still empty.
					if (ResizeMode != ResizeMode.CanResizeWithGrip) {
						ResizeMode = ResizeMode.CanResizeWithGrip;

						if (_DebugLog == null || _DebugLog.Length < 1) {
							_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "Version " + JSInstallationManager.CVersionStr);
						}
					}
				}
				else {
					MainGridRow3.Height = new GridLength(0, GridUnitType.Pixel);
					Height = 350;
					Width = 500;
					//no WindowStyle possible in this case
					ResizeMode = ResizeMode.NoResize;
				}

				// Drops the adorner reference so the next wait state builds a new adorner at the
				// workspace size after the resize.
				_WaitGridTextBlockAdorner = null;
			}
			catch (Exception ex) {
				JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + ".JSGItems_EvDebugmodeChanged>", ex.Message);
			}
		}

		/// <summary>
		/// AssemblyResolve Handler
		/// Example:https://stackoverflow.com/questions/1373100/how-to-add-folder-to-assembly-search-path-at-runtime-in-net
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			string _Methodname = "CurrentDomain_AssemblyResolve";
			Assembly resultAssembly = null;
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			string assemblyPath = "";

			try {
				_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");

				AssemblyName[] referencedAssemblies = thisAssembly.GetReferencedAssemblies();
				string sRequestedFileNameWithoutExtension = args.Name.ToLowerInvariant();
				if (sRequestedFileNameWithoutExtension.IndexOf(",") >= 0) {
					sRequestedFileNameWithoutExtension = sRequestedFileNameWithoutExtension.Substring(0, sRequestedFileNameWithoutExtension.IndexOf(","));
				}

				// Only assemblies this assembly references directly are resolved. The first
				// matching reference ends the search; the bin directory is tried first, with the
				// updates directory as fallback.
				foreach (var referencedAssembly in referencedAssemblies) {
					try {
						// A reference name with no comma makes Substring throw. The inner catch
						// then skips that entry and reports it only in debug mode.
						if ((referencedAssembly.FullName.Substring(0, referencedAssembly.FullName.IndexOf(",")).ToLowerInvariant()) == sRequestedFileNameWithoutExtension) {
							assemblyPath = System.IO.Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, sRequestedFileNameWithoutExtension + ".dll");
							if (!System.IO.File.Exists(assemblyPath)) {
								assemblyPath = System.IO.Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, sRequestedFileNameWithoutExtension + ".dll");
							}
							break;
						}
					}
					catch (Exception ex) {
						//do nothing in release mode
						if (JSGItems.PDebugmode) {
							JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + "><" + _Methodname + "(1)>", "AssemblyPath=" + assemblyPath + ",\n" + ex.Message);
						}
					}
				}
				// Loads only when a path was found and the file exists; otherwise null is returned
				// and the runtime raises its normal load failure. The outer catch also ends in
				// null.
				if (!assemblyPath.Equals("") && System.IO.File.Exists(assemblyPath)) {
					resultAssembly = Assembly.LoadFrom(assemblyPath);
				}
			}
			catch (Exception) {
			}
			return resultAssembly;
		}

		private void IPCCommandMessageHandler(string sIPCMessageWithParameters)
		{
			string _Methodname = "IPCCommandMessageHandler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			try {
				// The command runs later on the UI thread at Background priority, and this method
				// returns before it does. The try around BeginInvoke guards only the queuing, not
				// the queued code. A command matches by a case-insensitive prefix equal to the
				// enum member name.
				Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
					if (sIPCMessageWithParameters.ToUpperInvariant().StartsWith(JSInstallationManager.EA0400IPCCommandMessage.SetVisibility.ToString().ToUpperInvariant())) {
						string vValue = JSGItems.GiveStringElement(sIPCMessageWithParameters, "<->", 2).ToUpperInvariant();

						// Every value other than TRUE (compared case-insensitively) hides the
						// window.
						if (vValue == "TRUE") {
							Visibility = Visibility.Visible;
						}
						else {
							Visibility = Visibility.Hidden;
						}
						// The resulting visibility is copied into JSInstallationManager, so its
						// state follows the window.
						JSInstallationManager.PMainWindowVisible = (Visibility == Visibility.Visible);
						return;
					}
					if (sIPCMessageWithParameters.ToUpperInvariant().StartsWith(JSInstallationManager.EA0400IPCCommandMessage.SetWindowState.ToString().ToUpperInvariant())) {
						string vValue = JSGItems.GiveStringElement(sIPCMessageWithParameters, "<->", 2).ToUpperInvariant();
						// A value that matches none of Normal, Minimized or Maximized changes
						// nothing, but the command still counts as handled.
						if (vValue == JSGItems.EWindowState.Normal.ToString().ToUpperInvariant()) {
							WindowState = WindowState.Normal;
							JSInstallationManager.PMainWindowState = JSGItems.EWindowState.Normal;
						}
						if (vValue == JSGItems.EWindowState.Minimized.ToString().ToUpperInvariant()) {
							WindowState = WindowState.Minimized;
							JSInstallationManager.PMainWindowState = JSGItems.EWindowState.Minimized;
						}
						if (vValue == JSGItems.EWindowState.Maximized.ToString().ToUpperInvariant()) {
							WindowState = WindowState.Maximized;
							JSInstallationManager.PMainWindowState = JSGItems.EWindowState.Maximized;
						}
						return;
					}
				}));
			}
			catch (Exception ex) {
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, _Methodname, ex.Message);
			}
		}

		/// <summary>
		/// Rechter Mausklick auf Stackpanel bedeutet Debug umschalten
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StackPanel_MouseRightButtonDown(System.Object sender, MouseButtonEventArgs e)
		{
			string _Methodname = "StackPanel_MouseRightButtonDown";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, _Methodname, "");
			try {
				// Switches debug mode by height: a compact window (ActualHeight up to 351,
				// matching the 350 set when debug is off) turns it on, and a taller one turns it
				// off.
				JSGItems.PDebugmode = this.ActualHeight <= 351;
			}
			catch (Exception ex) {
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, CClassname + "." + _Methodname, ex.Message);
			}
		}

		private void EvImportantStatusMessageHandler(string sStatusMessage)
		{
			string _Methodname = "EvImportantStatusMessageHandler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, _Methodname, "");
			try {
				// Uses synchronous Invoke, so a caller on another thread waits until the text is
				// set. The status block is made visible first if it is not already.
				if (!(Dispatcher.Thread.Equals(Thread.CurrentThread))) {
					Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate {
						try {
							if (TBActionStatus.Visibility != Visibility.Visible) {
								TBActionStatus.Visibility = Visibility.Visible;
							}
							TBActionStatus.Text = sStatusMessage;
						}
						catch {
						}
					}));
				}
				else {
					if (TBActionStatus.Visibility != Visibility.Visible) {
						TBActionStatus.Visibility = Visibility.Visible;
					}
					TBActionStatus.Text = sStatusMessage;
				}
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// EvSetProgressbarVisibiltyHandler
		/// </summary>
		/// <param name="sValue"></param>
		/// <remarks></remarks>
		private void EvSetProgressbarVisibiltyHandler(bool sValue)
		{
			string _Methodname = "EvSetProgressbarVisibiltyHandler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, _Methodname, "");
			// Progress resets to 0 only when the bar changes from hidden to visible, so a second
			// true keeps the value it has.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
				try {
					if (sValue) {
						if (Progressbar1.Visibility != Visibility.Visible) {
							Progressbar1.Value = 0;
						}
						Progressbar1.Visibility = Visibility.Visible;
					}
					else {
						Progressbar1.Visibility = Visibility.Hidden;
					}
				}
				catch (Exception) {
				}
			}));
		}

		/// <summary>
		/// EvTransferProgressChangedClient1Handler, called repeatedly during transfer for updates to the progress bar
		/// </summary>
		/// <param name="sSourceFilename"></param>
		/// <param name="sPercentage"></param>
		/// <param name="sUserToken"></param>
		private void EvTransferProgressChangedClient1Handler(string sSourceFilename, int sPercentage, string sUserToken)
		{
			string _Methodname = "EvTransferProgressChangedClient1Handler";

			// Synchronous Invoke at Normal priority, unlike the other transfer handlers, which
			// queue at Background; each progress value is applied before the transfer thread goes
			// on. Bars that are not visible keep their values.
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate {
				try {

					if (Progressbar1.Visibility == Visibility.Visible) {
						Progressbar1.Value = sPercentage;
					}
					if (ProgressbarLeft.Visibility == Visibility.Visible) {
						ProgressbarLeft.Value = sPercentage;
					}
					// _JSInstallationManager is never null here, because this handler is only
					// subscribed once that field is set.
					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, _Methodname, "Client 1 : " + sSourceFilename + " : " + _JSInstallationManager.PClient1SizeOfFilesAlreadyTransfered.ToString() + " / " + _JSInstallationManager.PClient1SizeOfFilesToBeTransfered + ", Percentage(Total) : " + sPercentage.ToString() + ", Token : " + sUserToken + "\n");
				}
				catch (Exception) {
				}

			}));
		}

		/// <summary>
		/// EvTransferOfOneFileFinishedClient1Handler
		/// </summary>
		/// <param name="sSourceFilename"></param>
		/// <param name="sPercentage"></param>
		/// <param name="sUserToken"></param>
		private void EvTransferOfOneFileFinishedClient1Handler(string sSourceFilename, int sPercentage, string sUserToken)
		{
			string _Methodname = "EvTransferOfOneFileFinishedClient1Handler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
				try {
					// Client 1's per-file completion percentage goes to ProgressbarRight, and only
					// while that bar is visible.
					if (ProgressbarRight.Visibility == Visibility.Visible) {
						ProgressbarRight.Value = sPercentage;
					}

					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, _Methodname, "Downloaded : " + sSourceFilename + "\n");
				}
				catch (Exception) {
				}
			}));
		}

		/// <summary>
		/// EvTransferOfAllFilesFinishedClient1Handler
		/// </summary>
		private void EvTransferOfAllFilesFinishedClient1Handler()
		{
			string _Methodname = "EvTransferOfAllFilesFinishedClient1Handler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			// Only logs; every progress bar keeps its last value.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
				try {
					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, _Methodname, "Client 1 : Finished downloading all files.\n");
				}
				catch (Exception) {
				}
			}));
		}

		/// <summary>
		/// EvFileTransferErrorClient1Handler
		/// </summary>
		/// <param name="sSourceFilename"></param>
		/// <param name="sErrorMessage"></param>
		private void EvFileTransferErrorClient1Handler(string sSourceFilename, string sErrorMessage)
		{
			string _Methodname = "EvFileTransferErrorClient1Handler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			// The error is only logged; nothing here stops the transfer or shows a dialog.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
				try {
					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, _Methodname, "Client 1 : Error transfering " + sSourceFilename + ". Message : " + sErrorMessage + "\n");
				}
				catch (Exception) {
				}
			}));
		}

		/// <summary>
		/// EvTransferProgressChangedClient2Handler, called repeatedly during transfer for updates to the progress bar
		/// </summary>
		/// <param name="sSourceFilename"></param>
		/// <param name="sPercentage"></param>
		/// <param name="sUserToken"></param>
		private void EvTransferProgressChangedClient2Handler(string sSourceFilename, int sPercentage, string sUserToken)
		{
			string _Methodname = "EvTransferProgressChangedClient2Handler";

			// Unlike client 1, this sets ProgressbarRight without checking that it is visible,
			// after the progress line is logged.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
				try {
					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, _Methodname, "Client 2 : " + sSourceFilename + " : " + _JSInstallationManager.PClient2SizeOfFilesAlreadyTransfered.ToString() + " / " + _JSInstallationManager.PClient2SizeOfFilesToBeTransfered + ", Percentage(Total) : " + sPercentage.ToString() + ", Token : " + sUserToken + "\n");
					ProgressbarRight.Value = sPercentage;
				}
				catch (Exception) {
				}
			}));
		}

		/// <summary>
		/// EvTransferOfOneFileFinishedClient2Handler
		/// </summary>
		/// <param name="sSourceFilename"></param>
		/// <param name="sPercentage"></param>
		/// <param name="sUserToken"></param>
		private void EvTransferOfOneFileFinishedClient2Handler(string sSourceFilename, int sPercentage, string sUserToken)
		{
			string _Methodname = "EvTransferOfOneFileFinishedClient2Handler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			// Also writes ProgressbarRight, so per-file completion and running progress of client
			// 2 share one bar.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
				try {
					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, _Methodname, "Client 2 : " + sSourceFilename + " downloaded. Total Percentage : " + sPercentage.ToString() + " Token : " + sUserToken + "\n");
					ProgressbarRight.Value = sPercentage;
				}
				catch (Exception) {
				}
			}));
		}

		/// <summary>
		/// EvTransferOfAllFilesFinishedClient2Handler
		/// </summary>
		private void EvTransferOfAllFilesFinishedClient2Handler()
		{
			string _Methodname = "EvTransferOfAllFilesFinishedClient2Handler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			// Only logs; ProgressbarRight keeps the last value client 2 gave it.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
				try {
					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, _Methodname, "Client 2 : Finished downloading all files.\n");
				}
				catch (Exception) {
				}
			}));
		}

		/// <summary>
		/// EvFileTransferErrorClient2Handler
		/// </summary>
		/// <param name="sSourceFilename"></param>
		/// <param name="sErrorMessage"></param>
		private void EvFileTransferErrorClient2Handler(string sSourceFilename, string sErrorMessage)
		{
			string _Methodname = "EvFileTransferErrorClient2Handler";

			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, _Methodname, "");
			// Only logged at Debug type, in the same way as client 1 errors.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
				try {
					_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, _Methodname, "Client 2 : Error transfering " + sSourceFilename + ". Message : " + sErrorMessage + "\n");
				}
				catch (Exception) {
				}
			}));
		}
		private void CBIUpdateManifestAndUpload(object sender, RoutedEventArgs e)
		{
		}

		private void CBIUploadUpdateConfigurationFile(object sender, RoutedEventArgs e)
		{
		}

		private void CBICheckCryptAndUploadInfoFile(object sender, RoutedEventArgs e)
		{
		}

		private void CBICheckInfoFile(object sender, RoutedEventArgs e)
		{
		}

		private void CBICryptInfoFile(object sender, RoutedEventArgs e)
		{
		}

		private void CBIUploadCryptedInfoFile(object sender, RoutedEventArgs e)
		{
		}

		private void CBIUncryptInfoFile(object sender, RoutedEventArgs e)
		{
		}

		private void CBICopyUpdateConfigurationFileToDVDStaging(object sender, RoutedEventArgs e)
		{
		}

		private void CBITransferFileClient1(object sender, RoutedEventArgs e)
		{
		}

		private void CBITransferFileClient2(object sender, RoutedEventArgs e)
		{
		}

		private void CBIUpdateAvailable(object sender, RoutedEventArgs e)
		{
		}

		private void CBIDownloadAndReadManifest(object sender, RoutedEventArgs e)
		{
		}

		private void CBIVerifyManifest(object sender, RoutedEventArgs e)
		{
		}

		private void CBIStartUpdate(object sender, RoutedEventArgs e)
		{
		}

		private void CBIInstallDownloadedUpdate(object sender, RoutedEventArgs e)
		{
		}

		private void CBIStartedStandalone(object sender, RoutedEventArgs e)
		{

		}

		private void Button_Click_9(System.Object sender, System.Windows.RoutedEventArgs e)
		{
		}

		private void CBIPleaseWait(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// _Log
		/// </summary>
		/// <param name="sLogMsgType"></param>
		/// <param name="sLogPriority"></param>
		/// <param name="sMethodname"></param>
		/// <param name="sMessage"></param>
		private void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
		{
			// Every entry is tagged "<MainWindow.method>" and sent through JSGItems.LogIPC. A
			// failure is shown as an error message and not passed on to the caller.
			try {
				JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
			}
			catch (Exception ex) {
				JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + "._Log>", ex.Message);
			}
		}

		/// <summary>
		/// RedirectedLog
		/// </summary>
		/// <param name="sLogMsgType"></param>
		/// <param name="sLogPriority"></param>
		/// <param name="sMethodname"></param>
		/// <param name="sMessage"></param>
		private void RedirectedLog(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
		{
			//Don't log here because of endless loop!
			try {
				// Removes a leading "<type>" tag for the main application type. For type "App" and
				// tag "<App><X>" (length 8), Substring(5, 3) gives "<X>", which is put before the
				// message.
				if (sMethodname.StartsWith("<" + JSGItems.PJSGItems.PJSNameOfMainApplicationType + ">")) {
					// New text goes in front of the old, so the pane shows the newest entry first.
					_DebugLog = sMethodname.Substring(JSGItems.PJSGItems.PJSNameOfMainApplicationType.Length + 2, sMethodname.Length - JSGItems.PJSGItems.PJSNameOfMainApplicationType.Length - 2) + sMessage + "\r\n" + _DebugLog;
				}
				else {
					_DebugLog = sMethodname + sMessage + "\r\n" + _DebugLog;
				}
				//If this is another thread than the main thread, the following block must be processed in the main thread.
				if (!(Dispatcher.Thread.Equals(Thread.CurrentThread))) {
					// The whole document is rebuilt from _DebugLog. A queued rebuild reads the
					// field when it runs, so several quick entries can appear in one rebuild.
					Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate {
						try {
							RTBLogMessages.Document = new FlowDocument(new Paragraph(new Run(this._DebugLog)));
						}
						catch {
						}
					}));
				}
				else {
					RTBLogMessages.Document = new FlowDocument(new Paragraph(new Run(this._DebugLog)));
				}
			}
			catch (Exception ex) {
				JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + "><RedirectedLog>", ex.Message);
			}

		}

		/// <summary>
		/// SetWindowStateExecute
		/// </summary>
		/// <param name="sEnableWaitStatus"></param>
		/// <param name="sDisableCloseMainWindow"></param>
		/// <param name="sWaitAdornerAffected"></param>
		/// <param name="sWaitTextOrResourceID"></param>
		private void SetWindowStateExecute(bool sEnableWaitStatus, bool sDisableCloseMainWindow, bool? sWaitAdornerAffected = true, string sWaitTextOrResourceID = "")
		{
			try {
				_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "SetWindowStateExecute", "");

				// The layer is looked up once and made hit-test invisible, so the overlay does not
				// catch clicks itself; input is blocked through PMainWindowIsHitTestVisible
				// instead.
				if (_WindowAdornerLayer == null) {
					_WindowAdornerLayer = AdornerLayer.GetAdornerLayer(MyWorkSpace);
					_WindowAdornerLayer.Name = MyWorkSpace.Name + "AdornerLayer";
					_WindowAdornerLayer.IsHitTestVisible = false;
				}

				// The close lock is set only when entering a wait with sDisableCloseMainWindow
				// true, and cleared by any call that leaves the wait state. A wait call with false
				// leaves an existing lock as it is.
				if (sEnableWaitStatus && !_DisableCloseMainWindow && sDisableCloseMainWindow != false) {
					_DisableCloseMainWindow = true;
				}
				else if (!sEnableWaitStatus) {
					_DisableCloseMainWindow = false;
				}

				// With sWaitAdornerAffected null or false, only input blocking changes: the
				// workspace stops taking hits while waiting and gets focus back afterwards, and
				// the overlay is not touched.
				if (!sWaitAdornerAffected.HasValue || !sWaitAdornerAffected.Value) {
					PMainWindowIsHitTestVisible = !sEnableWaitStatus;
					if (!sEnableWaitStatus) {
						JSWPFGItems.PMainWindow.Focus();
					}
					return;
				}

				string sWaitTextToShow = "";

				// An empty argument selects the default resource SM0004. If translation reports no
				// entry, the argument itself is shown, so callers may pass either a resource ID or
				// plain text; an empty argument then shows an empty text.
				if (!sWaitTextOrResourceID.Equals("")) {
					sWaitTextToShow = JSGItems.Translate(sWaitTextOrResourceID);
				}
				else {
					sWaitTextToShow = JSGItems.Translate("SM0004");
				}

				if (sWaitTextToShow.Equals(JSGItems.NoTranslationString())) {
					sWaitTextToShow = sWaitTextOrResourceID;
				}

				// An existing overlay fades out when the wait ends, or only its text fades when a
				// different text is to be shown. Text and, when ending, background go to opacity 0
				// over 500 ms.
				if (!(_WaitGridTextBlockAdorner == null)) {
					if (!sEnableWaitStatus || (PIsWaitAdornerShowing && !(_WaitGridTextBlockAdorner == null) && !(sWaitTextToShow).Equals(_WaitGridTextBlockAdorner.PTextBlock.Text))) {
						_WaitGridTextBlockAdorner.PTextBlock.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, new System.Windows.Duration(TimeSpan.FromMilliseconds(500))));
						if (!sEnableWaitStatus) {
							_WaitGridTextBlockAdorner.PBackgroundGrid.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, new System.Windows.Duration(TimeSpan.FromMilliseconds(500))));
						}
						// Polls with JSWPFGItems.Sleep(10, 10) until the animated opacities reach
						// 0, so the method returns only after the fade-out.
						while ((!(_WaitGridTextBlockAdorner.PTextBlock.Opacity == 0)) || (!sEnableWaitStatus && !(_WaitGridTextBlockAdorner.PBackgroundGrid.Opacity == 0))) {
							JSWPFGItems.Sleep(10, 10);
						}
						// Collapsed makes PIsWaitAdornerShowing false, which lets the block below
						// show the new text.
						_WaitGridTextBlockAdorner.Visibility = Visibility.Collapsed;
						if (!sEnableWaitStatus) {
							// When leaving the wait, input and focus come back only after the fade
							// has finished.
							PMainWindowIsHitTestVisible = true;
							JSWPFGItems.PMainWindow.Focus();
						}
					}
				}
				// Shows the overlay when entering a wait with none showing, or when one is showing
				// with different text. In practice the fade-out above has already collapsed it in
				// that second case.
				if ((!PIsWaitAdornerShowing && sEnableWaitStatus != false) || (PIsWaitAdornerShowing && !(_WaitGridTextBlockAdorner == null) && (!(_WaitGridTextBlockAdorner.PTextBlock.Text).Equals(sWaitTextToShow)))) {
					// Input to the workspace is blocked while the overlay is shown.
					PMainWindowIsHitTestVisible = !sEnableWaitStatus;

					// Built once, with a large, bold, black, centred wrapping text on a white grid
					// at the workspace's current size, and reused until something sets the field
					// to null.
					if (_WaitGridTextBlockAdorner == null) {
						TextBlock WaitTextBlock = new TextBlock();
						WaitTextBlock.TextWrapping = TextWrapping.Wrap;
						WaitTextBlock.FontSize = 50;
						WaitTextBlock.FontWeight = FontWeights.Bold;
						WaitTextBlock.Foreground = new SolidColorBrush(Colors.Black);
						WaitTextBlock.TextAlignment = TextAlignment.Center;

						Color BackgroundBrushColor = Colors.White;
						_WaitGridTextBlockAdorner = new GridTextBlockAdorner(MyWorkSpace, WaitTextBlock, MyWorkSpace.ActualWidth, MyWorkSpace.ActualHeight, BackgroundBrushColor);
						_WindowAdornerLayer.Add(_WaitGridTextBlockAdorner);
					}

					_WaitGridTextBlockAdorner.PTextBlock.Text = sWaitTextToShow;
					// Starting from full transparency makes both parts fade in: background to 0.6
					// and text to 1 over 400 ms.
					_WaitGridTextBlockAdorner.PTextBlock.Opacity = 0;
					_WaitGridTextBlockAdorner.PBackgroundGrid.Opacity = 0;
					_WaitGridTextBlockAdorner.Visibility = Visibility.Visible;

					_WaitGridTextBlockAdorner.PBackgroundGrid.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.6, new System.Windows.Duration(TimeSpan.FromMilliseconds(400))));
					_WaitGridTextBlockAdorner.PTextBlock.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, new System.Windows.Duration(TimeSpan.FromMilliseconds(400))));

					// Waits only for the text to reach 1. The adorner was just made Visible, so
					// PIsWaitAdornerShowing is true and the background opacity is not awaited.
					while ((!(_WaitGridTextBlockAdorner.PTextBlock.Opacity == 1)) || (!PIsWaitAdornerShowing && !(_WaitGridTextBlockAdorner.PBackgroundGrid.Opacity == 0.6))) {
						JSWPFGItems.Sleep(10, 10);
					}
				}
			}
			catch (Exception ex) {
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "SetWindowStateExecute", ex.Message);
			}
		}

		private void SetWindowState(bool sEnableWaitStatus, bool sDisableCloseMainWindow, bool? sWaitAdornerAffected = true, string sWaitTextOrResourceID = "")
		{
			// Entry point for wait-state changes from any thread. Off the UI thread the work is
			// queued at Normal priority and this method returns at once; on the UI thread it runs
			// synchronously, fade loops included.
			try {
				_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "SetWindowState", "");

				//If this is another thread than the main thread, the following block must be processed in the main thread.
				if (!(Dispatcher.Thread.Equals(Thread.CurrentThread))) {
					Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate {
						try {
							SetWindowStateExecute(sEnableWaitStatus, sDisableCloseMainWindow, sWaitAdornerAffected, sWaitTextOrResourceID);
						}
						catch (Exception ex) {
							// Errors in the queued call show a message box only in debug mode;
							// otherwise they are dropped.
							if (JSGItems.PDebugmode) {
								System.Windows.Forms.MessageBox.Show("Error in " + CClassname + ".SetWindowState, Error : " + ex.Message);
							}
						}
					}));
				}
				else {
					SetWindowStateExecute(sEnableWaitStatus, sDisableCloseMainWindow, sWaitAdornerAffected, sWaitTextOrResourceID);
				}
			}
			catch (Exception ex) {
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "SetWindowState", ex.Message);
			}
		}
	}
}
