/*
 * Builds one configurable WPF dialog window whose grid rows are shown or collapsed for each call:
 * message, progress bar, image, log box, text box, two combo boxes, list box, file or folder
 * picker, checkbox, login, password and several button sets. Every public entry point, static or
 * instance, ends in the long ShowDialog overload. That overload configures the rows, loads an
 * image, optionally disables the owner window and then shows the window modally or non-modally.
 * Button handlers store the user's choice in PModalResult, which also forwards it to an owning
 * ThreadedGenericDialog; without such an owner they close the window. Static fields hold colors,
 * image locations and a container rectangle that all instances share for centering.
 */
using System;
using System.ComponentModel;
using System.Media;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Selneto.Framework.Common;
using System.IO;
using System.Windows.Threading;

using WinFormTextBox = System.Windows.Forms.TextBox;
using WpfHorizontalAlignment = System.Windows.HorizontalAlignment;
using WpfThickness = System.Windows.Thickness;
using WinFormDialogResult = System.Windows.Forms.DialogResult;
using WpfFolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using EMessageButton = Selneto.Framework.Common.JSGItems.EMessageButton;
using EDialogResult = Selneto.Framework.Common.JSGItems.EDialogResult;
using ELogMsgType = Selneto.Framework.Common.JSGItems.ELogMsgType;
using ELogPriority = Selneto.Framework.Common.JSGItems.ELogPriority;
using SIDStringArrayEntry = Selneto.Framework.Common.JSGItems.SIDStringArrayEntry;

namespace Selneto.Framework.WPF {
    public partial class GenericDialog : Window {
        /// <summary>
        /// Row indices into GridMain.RowDefinitions, assigned one after another by the static
        /// constructor. HideRow and ShowRow receive these values, so each one must match the
        /// position of its row in the layout.
        /// </summary>
        private static readonly int _CRowNumMsg;
        private static readonly int _CRowNumProgessbar;
        private static readonly int _CRowNumImage1;
        private static readonly int _CRowNumMessageBox;
        private static readonly int _CRowNumTextbox1;
        private static readonly int _CRowNumCombobox1;
        private static readonly int _CRowNumCombobox2;
        private static readonly int _CRowNumListbox1;
        private static readonly int _CRowNumFileDirDialog;
        private static readonly int _CRowNumCheckboxSingle;
        private static readonly int _CRowNumLogin;
        private static readonly int _CRowNumPassword;
        private static readonly int _CRowNumCancel;
        private static readonly int _CRowNumOK;
        private static readonly int _CRowNumCancelOK;
        private static readonly int _CRowNumYesNo;
        private static readonly int _CRowNumCancelYesNo;
        private static readonly int _CRowNumYesNoForAll;
        private static readonly int _CRowNumCancelYesNoForAll;
        private static readonly int _CRowNumCancelOwnOKLabel;
        /// <summary>
        /// Only written into the constructors' log messages.
        /// </summary>
        public static readonly string CVersionNoStr;
        public static string CClassname;
        /// <summary>
        /// Animation chosen by the current ShowDialog call; WindowContentRendered reads it to
        /// decide which image storyboards to stop.
        /// </summary>
        private EAnimationType _AnimationType = EAnimationType.None;
        private bool _AnimatedIcon;
        private bool _AnimateMiddleImage;
        /// <summary>
        /// Created by ShowDialog the first time a progress bar is requested, then kept and reused.
        /// HideDialog, OnClosing, the button handlers and a show without progress bar stop it.
        /// </summary>
        private DispatcherTimer _ProgressbarTimer;
        /// <summary>
        /// Step added on each tick. The tick handler resets it to 1 whenever the bar wraps, so the
        /// bar only moves upward.
        /// </summary>
        private int _ProgressBarOffset = 1;
        /// <summary>
        /// Filled by SetButtons through its out parameter. True when the visible button set
        /// contains a Cancel button, which makes Escape act as Cancel.
        /// </summary>
        private bool _CancelEnabled;
        /// <summary>
        /// 'O', 'S' or 'D' selects the open-file, save-file or folder picker in
        /// BtnFileDirDialogClick. Only set when ShowDialog actually shows the file row.
        /// </summary>
        private char _FileDialogType;
        /// <summary>
        /// The three pickers are created once per instance in the constructor and only reconfigured
        /// by later ShowDialog calls.
        /// </summary>
        private Microsoft.Win32.OpenFileDialog _OpenFileDialog;
        private Microsoft.Win32.SaveFileDialog _SaveFileDialog;
        private WpfFolderBrowserDialog _FolderDialog;
        /// <summary>
        /// Button set of the current showing; the Escape, Enter and checkbox handlers consult it.
        /// </summary>
        private EMessageButton _MessageButton;
        /// <summary>
        /// True from the moment ShowDialog displays the window until HideDialog runs. It decides
        /// whether a modal show must hide first, whether the log box is cleared, and whether
        /// OnLayoutUpdated repositions the window.
        /// </summary>
        private bool _Showing;
        /// <summary>
        /// None until a button handler records a choice. ShowDialog resets this field directly
        /// rather than through PModalResult, so the reset is never forwarded to a threaded owner.
        /// </summary>
        private EDialogResult _ModalResult = EDialogResult.None;
        /// <summary>
        /// Non-null only when the two-argument constructor was used. With it set, button handlers
        /// leave the window open and only report the result, and the non-modal path of ShowDialog
        /// does not wait for layout.
        /// </summary>
        private ThreadedGenericDialog _OwnerThreadedGenericDialog;
        /// <summary>
        /// Once true, through PSilentClose, _Log writes nothing and OnLayoutUpdated stops moving
        /// the window.
        /// </summary>
        private bool _SilentClose;
        /// <summary>
        /// Whether the current showing is modal; OnLayoutUpdated only skips the fade-in for
        /// non-modal windows without a threaded owner.
        /// </summary>
        private bool _ShowModal;
        /// <summary>
        /// These colors are static, so every dialog shares them. ShowDialog copies them into the
        /// window resources on each call, so a change takes effect at the next show and does not
        /// affect a window already open.
        /// </summary>
        private static System.Windows.Media.Color _PCustomForegroundBrushColor;
        private static System.Windows.Media.Color _PCustomBackgroundLinearGradientBrushColor1;
        private static System.Windows.Media.Color _PCustomBackgroundLinearGradientBrushColor2;
        private object _ThisLock = new object();
        /// <summary>
        /// Setting any result other than None also pushes it into the threaded owner's
        /// PDialogResult. Any exception from that push is swallowed, so a click handler never fails
        /// on it.
        /// </summary>
        public EDialogResult PModalResult
        {
            get
            {
                return _ModalResult;
            }
            set
            {
                _ModalResult = value;
                try
                {
                    if (!_ModalResult.Equals(EDialogResult.None)) { if (_OwnerThreadedGenericDialog != null) { _OwnerThreadedGenericDialog.PDialogResult = _ModalResult; } }
                }
                catch { }
            }
        }
        private int _IconSize = 48;
        /// <summary>
        /// Resizes both image controls at once. When no animation is requested, ShowDialog sets the
        /// image it uses back to 48 by 48, so a value set here only lasts for animated images.
        /// </summary>
        public int PictureDefaultSize
        {
            get
            {
                return _IconSize;
            }
            set
            {
                _IconSize = value;
                ImgLeft.Width = value; ImgLeft.Height = value;
                ImgMiddle.Width = value; ImgMiddle.Height = value;
            }
        }
        /// <summary>
        /// Static accessors for the shared colors; read by ShowDialog at every show.
        /// </summary>
        public static System.Windows.Media.Color PCustomForegroundBrushColor
        {
            get { return _PCustomForegroundBrushColor; }
            set { _PCustomForegroundBrushColor = value; }
        }
        public static System.Windows.Media.Color PCustomBackgroundLinearGradientBrushColor1
        {
            get { return _PCustomBackgroundLinearGradientBrushColor1; }
            set { _PCustomBackgroundLinearGradientBrushColor1 = value; }
        }
        public static System.Windows.Media.Color PCustomBackgroundLinearGradientBrushColor2
        {
            get { return _PCustomBackgroundLinearGradientBrushColor2; }
            set { _PCustomBackgroundLinearGradientBrushColor2 = value; }
        }
        /// <summary>
        /// Result whose button SetButtons should focus. If that button is not part of the chosen
        /// set, nothing is focused and _DefaultFocusedButton keeps whatever it held before.
        /// </summary>
        private EDialogResult _DefaultButton = EDialogResult.None;
        /// <summary>
        /// Null until SetButtons finds a matching default; SetButtonStateForAll and
        /// BtnFileDirDialogClick return focus to it.
        /// </summary>
        private Button _DefaultFocusedButton;
        /// <summary>
        /// 1 or 2: which combo box ShowDialog filled, so that the modal path reads the selection
        /// from the right control afterwards.
        /// </summary>
        private int _ComboboxActive = 1;
        /// <summary>
        /// Stays -1 until a modal ShowDialog returns and copies the active combo box's
        /// SelectedIndex, which itself is -1 when nothing is selected.
        /// </summary>
        private int _PComboboxSelectedIndex = -1;
        /// <summary>
        /// Text of the picker text box, which the user may have typed into unless it was made
        /// read-only.
        /// </summary>
        public string FileDialogPath
        {
            get { return TBFileDirDialog.Text; }
        }
        /// <summary>
        /// Write-only. Assigning any value, true or false, marks a silent close and closes the
        /// window at once.
        /// </summary>
        public bool PSilentClose
        {
            set { _SilentClose = true; Close(); }
        }
        public string PTextbox
        {
            get { return Textbox1.Text; }
        }
        public int PSelectedComboboxIndex
        {
            get { return _PComboboxSelectedIndex; }
        }
        /// <summary>
        /// When true, the OK buttons start disabled and CheckboxSingleClick enables them only while
        /// the checkbox is checked.
        /// </summary>
        private bool _CheckBoxStateDriveOKButton;
        public bool? PSingleCheckboxChecked
        {
            get { return CheckboxSingle.IsChecked; }
            set { CheckboxSingle.IsChecked = value; }
        }
        public string PLoginUsername
        {
            get { return TBLoginUsername.Text; }
        }
        /// <summary>
        /// Reads the Text of the login row's password control. PPassword below reads the Password
        /// property of the separate password-only row.
        /// </summary>
        public string PLoginPassword
        {
            get { return PWBLoginPassword.Text; }
        }
        public string PPassword
        {
            get { return PWBPassword.Password; }
        }

        /// <summary>
        /// Mirrors _Showing; ShowNoneModalDialog2 uses it to hide a window that is still up before
        /// showing it again.
        /// </summary>
        public bool IsShowing{get{return _Showing;}}

        /// <summary>
        /// Fallback image sources used by ShowDialog when the caller gives neither an embedded path
        /// nor a URI path. The first choice is the embedded resource in
        /// PDefaultAssemblyOfEmbeddedResources under PDefaultPathForEmbeddedImageResources; after
        /// that comes a pack URI built from PDefaultURIPathForImageResources.
        /// </summary>
        public static string PDefaultURIPathForImageResources;
        public static string PDefaultPathForEmbeddedImageResources;
        public static Assembly PDefaultAssemblyOfEmbeddedResources;
        /// <summary>
        /// When PLogoImagePath is not empty, it names the resource used for the window icon and for
        /// ESymbolImage.Logo. That resource is looked up in PAssemblyContainingLogo before the
        /// default assembly.
        /// </summary>
        public static Assembly PAssemblyContainingLogo;
        public static string PLogoImagePath;
        public GenericDialog MyDialog;

        /// <summary>
        /// Rectangle the dialog centers in when it ends up without an owner. It is static and
        /// overwritten by every constructor that receives an owner window, so the most recent
        /// owner's geometry applies to all dialogs. -3000 marks an unset Left or Top.
        /// </summary>
        public static double PContainerLeft;
        public static double PContainerTop;
        public static double PContainerWidth;
        public static double PContainerHeight;
        public static SIDStringArrayEntry[] PEmptySelectableItems;
        public bool PConstructorHasErrors;

        // static constructor
        static GenericDialog() {
            CVersionNoStr = "01.00.00.00";
            CClassname = "GenericDialog";
            // The row indices come out as consecutive numbers from 1 for the message row up to 20
            // for the own-OK-label button row. For example, _CRowNumCancel is 13, _CRowNumOK is 14
            // and _CRowNumCheckboxSingle is 10.
            _CRowNumMsg = 1;
            _CRowNumProgessbar = _CRowNumMsg + 1;
            _CRowNumImage1 = _CRowNumProgessbar + 1;
            _CRowNumMessageBox = _CRowNumImage1 + 1;
            _CRowNumTextbox1 = _CRowNumMessageBox + 1;
            _CRowNumCombobox1 = _CRowNumTextbox1 + 1;
            _CRowNumCombobox2 = _CRowNumCombobox1 + 1;
            _CRowNumListbox1 = _CRowNumCombobox2 + 1;
            _CRowNumFileDirDialog = _CRowNumListbox1 + 1;
            _CRowNumCheckboxSingle = _CRowNumFileDirDialog + 1;
            _CRowNumLogin = _CRowNumCheckboxSingle + 1;
            _CRowNumPassword = _CRowNumLogin + 1;
            _CRowNumCancel = _CRowNumPassword + 1;
            _CRowNumOK = _CRowNumCancel + 1;
            _CRowNumCancelOK = _CRowNumOK + 1;
            _CRowNumYesNo = _CRowNumCancelOK + 1;
            _CRowNumCancelYesNo = _CRowNumYesNo + 1;
            _CRowNumYesNoForAll = _CRowNumCancelYesNo + 1;
            _CRowNumCancelYesNoForAll = _CRowNumYesNoForAll + 1;
            _CRowNumCancelOwnOKLabel = _CRowNumCancelYesNoForAll + 1;
            // Defaults are black text on a blue two-color gradient; applications can replace them
            // through the static properties before showing a dialog.
            _PCustomForegroundBrushColor = System.Windows.Media.Color.FromRgb(0, 0, 0);
            _PCustomBackgroundLinearGradientBrushColor1 = System.Windows.Media.Color.FromRgb(159, 191, 231);
            _PCustomBackgroundLinearGradientBrushColor2 = System.Windows.Media.Color.FromRgb(101, 145, 205);
            PDefaultURIPathForImageResources = "";
            PDefaultPathForEmbeddedImageResources = "";
            // Both assemblies default to the one holding this class, so built-in symbol images and
            // the logo are looked up there unless a caller redirects them.
            PDefaultAssemblyOfEmbeddedResources = Assembly.GetExecutingAssembly();
            PAssemblyContainingLogo = Assembly.GetExecutingAssembly();
            PLogoImagePath = "";
            // -3000 is the not-set marker. Width and height are replaced by the primary screen
            // size right away, so only Left and Top keep the marker until a constructor with an
            // owner overwrites them.
            PContainerLeft = -3000; PContainerTop = -3000; PContainerWidth = -3000; PContainerHeight = -3000;
            PEmptySelectableItems = new SIDStringArrayEntry[1];

            if (PContainerWidth.Equals(-3000)) { PContainerWidth = SystemParameters.PrimaryScreenWidth; }
            if (PContainerHeight.Equals(-3000)) { PContainerHeight = SystemParameters.PrimaryScreenHeight; }
        }

        // construtor
        public GenericDialog(Window OwnerWindow) {
            // Any exception in this block, including one from InitializeComponent, is caught and
            // reported only through PConstructorHasErrors. Callers that care must check that flag.
            try {
                PConstructorHasErrors = false;
                _Log(ELogMsgType.Methodcall, ELogPriority.Low, CClassname, "(1)Version " + CVersionNoStr);
                _OwnerThreadedGenericDialog = null;
                _SilentClose = false;

                // Must run before any named control is touched; everything below reads or writes
                // controls defined in the layout.
                InitializeComponent();

                try {
                    // With an owner, the shared container rectangle is copied from the owner's
                    // current position and rendered size. OnLayoutUpdated centers within this
                    // rectangle if the window later has no Owner.
                    if (OwnerWindow != null) {
                        base.Owner = OwnerWindow;
                        PContainerLeft = (double) OwnerWindow.Left;
                        PContainerTop = (double) OwnerWindow.Top;
                        PContainerWidth = (double) OwnerWindow.ActualWidth;
                        PContainerHeight = (double) OwnerWindow.ActualHeight;
                    } else if (_OwnerThreadedGenericDialog != null) {
                        if (PContainerLeft.Equals(-3000)) { PContainerLeft = 0; }
                        if (PContainerTop.Equals(-3000)) { PContainerTop = 0; }
                        if (PContainerWidth <= 0) { PContainerWidth =  SystemParameters.PrimaryScreenWidth; }
                        if (PContainerHeight <= 0) { PContainerHeight = SystemParameters.PrimaryScreenHeight; }
                    }
                } catch {
                    if (_OwnerThreadedGenericDialog != null) {
                        if (PContainerLeft.Equals(-3000)) { PContainerLeft = 0; }
                        if (PContainerTop.Equals(-3000)) { PContainerTop = 0; }
                        if (PContainerWidth <= 0) { PContainerWidth = SystemParameters.PrimaryScreenWidth; }
                        if (PContainerHeight <= 0) { PContainerHeight = SystemParameters.PrimaryScreenHeight; }
                    }
                }
                // A left-button press anywhere on the window starts DragMove, so the window can be
                // dragged by its body.
                this.MouseLeftButtonDown += new MouseButtonEventHandler(Window_MouseLeftButtonDown);
                // The pickers are created once here and reconfigured by each ShowDialog call, so
                // their settings carry over between showings of the same instance.
                _OpenFileDialog = new Microsoft.Win32.OpenFileDialog();
                _SaveFileDialog = new Microsoft.Win32.SaveFileDialog();
                _FolderDialog = new System.Windows.Forms.FolderBrowserDialog();
                // The logo also becomes the window icon when a path is configured; a failed lookup
                // leaves the default icon.
                try { if (!PLogoImagePath.Equals("")) { base.Icon = JSWPFGItems.GetEmbeddedResourceImage(PAssemblyContainingLogo, PLogoImagePath); } }
                catch { }
                // Captions are translated only when JSGItems.PJSGItems exists; otherwise the
                // captions from the layout remain. Each family of duplicate buttons copies the
                // first one's text, so each caption needs only one lookup.
                if (JSGItems.PJSGItems != null) {
                    this.BtnCancel1.Content = JSGItems.Translate("SL0010");
                    this.BtnCancel2.Content = this.BtnCancel1.Content;
                    this.BtnCancel3.Content = this.BtnCancel1.Content;
                    this.BtnCancel4.Content = this.BtnCancel1.Content;
                    this.BtnNo1.Content = JSGItems.Translate("SL0007");
                    this.BtnNo2.Content = this.BtnNo1.Content;
                    this.BtnNo3.Content = this.BtnNo1.Content;
                    this.BtnNo4.Content = this.BtnNo1.Content;
                    this.BtnNoForAll1.Content = JSGItems.Translate("SL0009");
                    this.BtnNoForAll2.Content = this.BtnNoForAll1.Content;
                    this.BtnYes1.Content = JSGItems.Translate("SL0006");
                    this.BtnYes2.Content = this.BtnYes1.Content;
                    this.BtnYes3.Content = this.BtnYes1.Content;
                    this.BtnYes4.Content = this.BtnYes1.Content;
                    this.BtnYesForAll1.Content = JSGItems.Translate("SL0008");
                    this.BtnYesForAll2.Content = this.BtnYesForAll1.Content;
                    this.BtnFileDirDialog.Content = JSGItems.Translate("SL0011");
                }
            } catch (Exception) { PConstructorHasErrors = true; }
        }

        // constructor for threads
        public GenericDialog(Window OwnerWindow, ThreadedGenericDialog OwnerThreadedGenericDialog) : this(OwnerWindow){
            // Runs after the one-argument constructor has finished, so the owner and container
            // geometry are already in place when the threaded owner is recorded. From then on,
            // button clicks report through PModalResult instead of closing the window.
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Low, CClassname, "(2)Version " + CVersionNoStr);
                _OwnerThreadedGenericDialog = OwnerThreadedGenericDialog;
            } catch { }
        }

        #region form events
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "Window_MouseLeftButtonDown", "");
                // DragMove throws when the left button is no longer pressed; such an exception is
                // passed to _Log as an error, which shows it in a message box.
                this.DragMove();
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "Window_MouseLeftButtonDown", ex.ToString());
            }
        }

        private void WindowKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "WindowKeyDown", "");
                // Escape maps to Cancel whenever the button set has one. Otherwise it maps to OK
                // for an OK-only set, or to No for a plain Yes/No set. Any other set, such as
                // YesNoForAll, ignores Escape.
                if (e.Key == System.Windows.Input.Key.Escape) {
                    if (_CancelEnabled) { CancelClick(this.BtnCancel1, null); }
                    else if (_MessageButton == EMessageButton.OK) { OKClick(this.BtnOK1, null); }
                    else if (_MessageButton == EMessageButton.YesNo) { NoClick(this.BtnNo1, null); }
                }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "WindowKeyDown", ex.ToString());
            }
        }

        /// <summary>
        /// Hooked up by ShowDialog only when the window has no Owner. For a non-modal window
        /// without a threaded owner, it stops the fade-in storyboard and forces opacity to 1, so
        /// the window appears at once. The handler unhooks itself once the window has a measured
        /// width and height, so repositioning happens on every layout pass up to the first one with
        /// a real size.
        /// </summary>
        public void OnLayoutUpdated(object sender, EventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "OnLayoutUpdated", "");
                if (_OwnerThreadedGenericDialog == null && !_ShowModal) { WindowLoadedFadeIn.Storyboard.Stop(this); this.Opacity = 1; }
                if (this.ActualWidth > 0 && this.ActualHeight > 0) { this.LayoutUpdated -= OnLayoutUpdated; }

                if (_Showing && !_SilentClose) {
                    this.WindowStartupLocation = WindowStartupLocation.Manual;

                    // Centers horizontally in the container rectangle. For example, container left
                    // 100, width 1000 and dialog width 400 give Left = 100 + (1000 - 400) / 2 =
                    // 400. A Left of -100 or less, such as the -3000 marker, is treated as an
                    // origin of 0.
                    if (PContainerLeft > -100) { this.Left = PContainerLeft + (PContainerWidth - this.ActualWidth) / 2; } 
                    else { this.Left = (PContainerWidth - this.ActualWidth) / 2; }

                    // A negative Left means the dialog is wider than the container. In that case
                    // the container width becomes the screen width, and the position is computed
                    // again. For example, left 0, width 300 and dialog 500 give -100; with a
                    // 1920-wide screen the result is (1920 - 500) / 2 = 710.
                    if (this.Left < 0) {
                        PContainerWidth = SystemParameters.PrimaryScreenWidth;

                        if (PContainerLeft > -100) { this.Left = PContainerLeft + (PContainerWidth - this.ActualWidth) / 2; }
                        else { this.Left = (PContainerWidth - this.ActualWidth) / 2; }
                    }

                    // Same centering vertically, but a container Top above -30 counts as a real
                    // origin. Top values slightly below zero, between -30 and 0, therefore still
                    // offset the dialog.
                    if (PContainerTop > -30) { this.Top = PContainerTop + (PContainerHeight - this.ActualHeight) / 2; }
                    else { this.Top = (PContainerHeight - this.ActualHeight) / 2; }

                    // As with Left, a negative Top switches the container height to the primary
                    // screen height and recomputes the position; the new height stays in the
                    // shared static field.
                    if (this.Top < 0) {
                        PContainerHeight = SystemParameters.PrimaryScreenHeight;

                        if (PContainerTop > -30) { this.Top = PContainerTop + (PContainerHeight - this.ActualHeight) / 2; }
                        else { this.Top = (PContainerHeight - this.ActualHeight) / 2; }
                    }
                }
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Highest, "OnLayoutUpdated", ex.ToString()); }
        }

        public int Column1Width = 95;

        /// <summary>
        /// Stops the image storyboards that must not run for the current _AnimationType. For Size,
        /// both opacity storyboards stop and only the size storyboard of the image in use keeps
        /// running: the middle image when _AnimateMiddleImage is set, the left image otherwise.
        /// SizeAndOpacity matches the Size branch first and is handled the same way here.
        /// Exceptions are swallowed.
        /// </summary>
        private void WindowContentRendered(object sender, EventArgs e) {
            try {
                if (_AnimationType.Equals(EAnimationType.None)) {
                    WindowLoadedBeginStoryboardImgLeftSize.Storyboard.Stop(this);
                    WindowLoadedBeginStoryboardImgMiddleSize.Storyboard.Stop(this);
                    WindowLoadedBeginStoryboardImgLeftOpacity.Storyboard.Stop(this);
                    WindowLoadedBeginStoryboardImgMiddleOpacity.Storyboard.Stop(this);
                } else if (_AnimationType.Equals(EAnimationType.Size) || _AnimationType.Equals(EAnimationType.SizeAndOpacity)) {
                    WindowLoadedBeginStoryboardImgLeftOpacity.Storyboard.Stop(this);
                    WindowLoadedBeginStoryboardImgMiddleOpacity.Storyboard.Stop(this);
                    if (_AnimateMiddleImage) { WindowLoadedBeginStoryboardImgLeftSize.Storyboard.Stop(this); }
                    else { WindowLoadedBeginStoryboardImgMiddleSize.Storyboard.Stop(this); }
                } else if (_AnimationType.Equals(EAnimationType.Opacity) || _AnimationType.Equals(EAnimationType.SizeAndOpacity)) {
                    WindowLoadedBeginStoryboardImgLeftSize.Storyboard.Stop(this);
                    WindowLoadedBeginStoryboardImgMiddleSize.Storyboard.Stop(this);
                    if (_AnimateMiddleImage) { WindowLoadedBeginStoryboardImgLeftOpacity.Storyboard.Stop(this); }
                    else { WindowLoadedBeginStoryboardImgMiddleOpacity.Storyboard.Stop(this); }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Values are spaced by ten; Unkown is the default zero value and is treated like an
        /// animated type by ShowDialog because only None is tested for.
        /// </summary>
        public enum EAnimationType { Unkown = 0, None = 10, Size = 20, Opacity = 30, SizeAndOpacity = 40 };

        /// <summary>
        /// Stops the rolling progress timer so that it does not keep ticking for a window that is
        /// closing.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Low, "OnClosing", "");
                if (_ProgressbarTimer != null) { if (_ProgressbarTimer.IsEnabled) { _ProgressbarTimer.Stop(); } }
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "OnClosing", ex.ToString()); }
        }

        /// <summary>
        /// Places the text box caption depending on the width of the main grid's second column. If
        /// the caption plus its margins is narrower than half the column, the caption column
        /// stretches and the caption is right-aligned. Otherwise, if caption and text box together
        /// fit, the caption column gets exactly the caption's width and the caption is
        /// left-aligned. For example, in a 400-wide column a 150-wide caption (150 &lt; 200) is
        /// right-aligned. A 250-wide caption with a 120-wide box (370 &lt; 400) gets a 250-pixel
        /// column. If neither fits, the layout stays unchanged.
        /// </summary>
        private void TbTextBox1Loaded(object sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "TbTextBox1Loaded", "");
                if (TbTextbox1.ActualWidth + TbTextbox1.Margin.Left + TbTextbox1.Margin.Right < Convert.ToInt32(GridMain.ColumnDefinitions[1].ActualWidth / 2)) {
                    GridTextBox1.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    TbTextbox1.HorizontalAlignment = WpfHorizontalAlignment.Right;
                } else if (TbTextbox1.ActualWidth + TbTextbox1.Margin.Left + TbTextbox1.Margin.Right + Textbox1.ActualWidth + Textbox1.Margin.Left + Textbox1.Margin.Right < GridMain.ColumnDefinitions[1].ActualWidth) {
                    GridTextBox1.ColumnDefinitions[0].Width = new GridLength(TbTextbox1.ActualWidth + TbTextbox1.Margin.Left + TbTextbox1.Margin.Right, GridUnitType.Pixel);
                    TbTextbox1.HorizontalAlignment = WpfHorizontalAlignment.Left;
                }
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "TbTextBox1Loaded", ex.ToString()); }
        }

        /// <summary>
        /// Same placement rule as TbTextBox1Loaded, applied to the caption and box of the captioned
        /// combo box.
        /// </summary>
        private void TbCombobox2Loaded(object sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "TbCombobox2Loaded", "");
                if (TbCombobox2.ActualWidth + TbCombobox2.Margin.Left + TbCombobox2.Margin.Right < Convert.ToInt32(GridMain.ColumnDefinitions[1].ActualWidth / 2)) {
                    GridCombobox2.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    TbCombobox2.HorizontalAlignment = WpfHorizontalAlignment.Right;
                } else if (TbCombobox2.ActualWidth + TbCombobox2.Margin.Left + TbCombobox2.Margin.Right + Combobox2.ActualWidth + Combobox2.Margin.Left + Combobox2.Margin.Right < GridMain.ColumnDefinitions[1].ActualWidth) {
                    GridCombobox2.ColumnDefinitions[0].Width = new GridLength(TbCombobox2.ActualWidth + TbCombobox2.Margin.Left + TbCombobox2.Margin.Right, GridUnitType.Pixel);
                    TbCombobox2.HorizontalAlignment = WpfHorizontalAlignment.Left;
                }
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "TbCombobox2Loaded", ex.ToString()); }
        }

        /// <summary>
        /// Same placement rule as TbTextBox1Loaded, applied to the list box caption and list.
        /// </summary>
        private void TbListbox1Loaded(object sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "TbListbox1Loaded", "");
                if (TbListbox1.ActualWidth + TbListbox1.Margin.Left + TbListbox1.Margin.Right < Convert.ToInt32(GridMain.ColumnDefinitions[1].ActualWidth / 2)) {
                    GridListbox1.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    TbListbox1.HorizontalAlignment = WpfHorizontalAlignment.Right;
                } else if (TbListbox1.ActualWidth + TbListbox1.Margin.Left + TbListbox1.Margin.Right + Listbox1.ActualWidth + Listbox1.Margin.Left + Listbox1.Margin.Right < GridMain.ColumnDefinitions[1].ActualWidth) {
                    GridListbox1.ColumnDefinitions[0].Width = new GridLength(TbListbox1.ActualWidth + TbListbox1.Margin.Left + TbListbox1.Margin.Right, GridUnitType.Pixel);
                    TbListbox1.HorizontalAlignment = WpfHorizontalAlignment.Left;
                }
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "TbListbox1Loaded", ex.ToString()); }
        }

        /// <summary>
        /// Enter in the login fields confirms with OK, but only when the visible button set is OK
        /// or CancelOK. Other sets ignore the key here.
        /// </summary>
        private void Login_KeyDown(object sender, KeyEventArgs e) {
            try {
                if (e.Key == System.Windows.Input.Key.Return) {
                    if (_MessageButton == EMessageButton.OK || _MessageButton == EMessageButton.CancelOK) { OKClick(this.BtnOK1, null); }
                }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "Login_KeyDown", ex.ToString());
            }
        }

        /// <summary>
        /// Every result button follows the same sequence. It disables all buttons so that a second
        /// click cannot change the result, stops the rolling progress bar, and records the result
        /// through PModalResult. It then closes the window unless a threaded owner manages it. The
        /// Escape and Enter handlers call these methods with a null event argument, which is never
        /// read.
        /// </summary>
        private void CancelClick(object Sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "CancelClick", "");
                SetButtonStateForAll(false);
                if (_ProgressbarTimer != null) { if (_ProgressbarTimer.IsEnabled) { _ProgressbarTimer.IsEnabled = false; } }
                PModalResult = EDialogResult.Cancel; if (_OwnerThreadedGenericDialog == null) { Close(); }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "CancelClick", ex.ToString());
            }
        }

        /// <summary>
        /// Same sequence as CancelClick with OK as the result; also reached through Enter in the
        /// login fields and through Escape on an OK-only dialog.
        /// </summary>
        private void OKClick(object Sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "OKClick", "");
                SetButtonStateForAll(false);
                if (_ProgressbarTimer != null) { if (_ProgressbarTimer.IsEnabled) { _ProgressbarTimer.IsEnabled = false; } }
                PModalResult = EDialogResult.OK; if (_OwnerThreadedGenericDialog == null) { Close(); }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "OKClick", ex.ToString());
            }
        }

        /// <summary>
        /// Same sequence as CancelClick with Yes as the result.
        /// </summary>
        private void YesClick(object Sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "YesClick", "");
                SetButtonStateForAll(false);
                if (_ProgressbarTimer != null) { if (_ProgressbarTimer.IsEnabled) { _ProgressbarTimer.IsEnabled = false; } }
                PModalResult = EDialogResult.Yes; if (_OwnerThreadedGenericDialog == null) { Close(); }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "YesClick", ex.ToString());
            }
        }

        /// <summary>
        /// Same sequence as CancelClick with No as the result; Escape reaches it on a plain Yes/No
        /// dialog.
        /// </summary>
        private void NoClick(object Sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "NoClick", "");
                SetButtonStateForAll(false);
                if (_ProgressbarTimer != null) { if (_ProgressbarTimer.IsEnabled) { _ProgressbarTimer.IsEnabled = false; } }
                PModalResult = EDialogResult.No; if (_OwnerThreadedGenericDialog == null) { Close(); }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "NoClick", ex.ToString());
            }
        }

        /// <summary>
        /// Same sequence as CancelClick with YesForAll as the result.
        /// </summary>
        private void YesForAllClick(object Sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "YesForAllClick", "");
                SetButtonStateForAll(false);
                if (_ProgressbarTimer != null) { if (_ProgressbarTimer.IsEnabled) { _ProgressbarTimer.IsEnabled = false; } }
                PModalResult = EDialogResult.YesForAll; if (_OwnerThreadedGenericDialog == null) { Close(); }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "YesForAllClick", ex.ToString());
            }
        }

        /// <summary>
        /// Same sequence as CancelClick with NoForAll as the result.
        /// </summary>
        private void NoForAllClick(object Sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "NoForAllClick", "");
                SetButtonStateForAll(false);
                if (_ProgressbarTimer != null) { if (_ProgressbarTimer.IsEnabled) { _ProgressbarTimer.IsEnabled = false; } }
                PModalResult = EDialogResult.NoForAll; if (_OwnerThreadedGenericDialog == null) { Close(); }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "NoForAllClick", ex.ToString());
            }
        }

        /// <summary>
        /// Opens the picker chosen by _FileDialogType and writes the outcome into the path text
        /// box. A cancelled picker leaves the text box unchanged. Any other type character does
        /// nothing.
        /// </summary>
        private void BtnFileDirDialogClick(object Sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "BtnFileDirDialogClick", "");
                Nullable<bool> dialogResult = null;
                if (_FileDialogType.Equals('O')) {
                    dialogResult = _OpenFileDialog.ShowDialog(this);
                    if (dialogResult.Equals(true)) {
                        // With several files selected, the text box shows a translated placeholder
                        // instead of paths. ShowModalFileOpenDialog then returns the list from
                        // _OpenFileDialog.FileNames.
                        if (_OpenFileDialog.FileNames.Length > 1) { TBFileDirDialog.Text = JSGItems.Translate("SL0025"); }
                        else { TBFileDirDialog.Text = _OpenFileDialog.FileName; }
                    }
                } else if (_FileDialogType.Equals('S')) {
                    dialogResult = _SaveFileDialog.ShowDialog(this);
                    if (dialogResult.Equals(true)) {
                        if (_SaveFileDialog.FileNames.Length > 1) { TBFileDirDialog.Text = JSGItems.Translate("SL0025"); }
                        else { TBFileDirDialog.Text = _SaveFileDialog.FileName; }
                    }
                } else if (_FileDialogType.Equals('D')) {
                    // The Windows Forms folder picker is shown without an owner and reports
                    // success as DialogResult.OK rather than a nullable bool.
                    if (_FolderDialog.ShowDialog().Equals(WinFormDialogResult.OK)) { TBFileDirDialog.Text = _FolderDialog.SelectedPath; }
                }
                // Returns focus to the default button after the picker closes. When no default was
                // chosen, the null reference is caught and ignored.
                try { _DefaultFocusedButton.Focus(); } catch { }
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "BtnFileDirDialogClick", ex.ToString()); }
        }

        /// <summary>
        /// Advances the bar by one on each tick and wraps around. With a range of 0 to 100: at 0
        /// (the minimum) the value becomes 1. At 99 the next step reaches 100 and is clamped to
        /// 100. The tick after that sees the maximum and starts again at 1. So the bar cycles
        /// rather than stopping.
        /// </summary>
        private void dtProgressbarTick(object sender, EventArgs e) {
            try {
                if (Progressbar1.Value.Equals(Progressbar1.Maximum)) { _ProgressBarOffset = 1; Progressbar1.Value = 0; Progressbar1.Value += _ProgressBarOffset; }
                else if (Progressbar1.Value.Equals(Progressbar1.Minimum)) { _ProgressBarOffset = 1; Progressbar1.Value = 0; Progressbar1.Value += _ProgressBarOffset; }
                else if (Progressbar1.Value + _ProgressBarOffset >= Progressbar1.Maximum) { Progressbar1.Value = Progressbar1.Maximum; }
                else if (Progressbar1.Value + _ProgressBarOffset <= Progressbar1.Minimum) { Progressbar1.Value = Progressbar1.Minimum; }
                else { Progressbar1.Value += _ProgressBarOffset; }
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "dtProgressbarTick", ex.ToString()); }
        }

        /// <summary>
        /// Only acts when the checkbox was configured to drive OK. The OK buttons are first
        /// disabled, then re-enabled only if the box is checked and the button set includes an OK
        /// button.
        /// </summary>
        private void CheckboxSingleClick(object Sender, RoutedEventArgs e) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "CheckboxSingleClick", "");
                if (_CheckBoxStateDriveOKButton) {
                    // IsChecked.Value throws for an indeterminate (null) state; that case is
                    // caught and treated as unchecked.
                    bool isChecked = false; try { isChecked = CheckboxSingle.IsChecked.Value; } catch { }
                    BtnOK1.IsEnabled = false; BtnOK2.IsEnabled = false;
                    if (isChecked) { if (_MessageButton == EMessageButton.CancelOK || _MessageButton == EMessageButton.OK) { BtnOK1.IsEnabled = true; BtnOK2.IsEnabled = true; } }
                    else { if (_MessageButton == EMessageButton.CancelOK || _MessageButton == EMessageButton.OK) { BtnOK1.IsEnabled = false; BtnOK2.IsEnabled = false; } }
                }
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "CheckboxSingleClick", ex.ToString()); }
        }
        #endregion

        #region public functions
        /// <summary>
        /// Errors and user errors are shown in a message box. All other messages go to
        /// JSGItems.LogIPC, prefixed with the class and method name. Nothing is logged after a
        /// silent close or while the main window is closing. A failure inside logging is itself
        /// shown in a message box unless a silent close is in effect.
        /// </summary>
        public void _Log(ELogMsgType LogMsgType, ELogPriority LogPriority, string sMethodname, string Message) {
            try {
                if (_SilentClose || JSGItems.PIsMainWindowClosing) { return; }
                if (LogMsgType.Equals(ELogMsgType.Error) || LogMsgType.Equals(ELogMsgType.UserError)) { MessageBox.Show(Message); }
                else {
                    JSGItems.LogIPC(LogMsgType, LogPriority, "<" + CClassname + "." + sMethodname + ">", Message, false);
                }
            } catch (Exception ex) { if (_SilentClose) { return; } MessageBox.Show("Error in " + CClassname + "._Log>, Message : " + ex.Message); }
        }

        // this function hides a row in the inner container of gridMain
        private void HideRow(int RowNo) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "HideRow", "");
                // A zero height collapses the row. An out-of-range index raises an exception,
                // which is reported as an error and therefore shown in a message box.
                GridMain.RowDefinitions[RowNo].Height = new GridLength(0);
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "HideRow", ex.ToString()); }
        }

        // this function shows a row in the inner container of gridMain
        private void ShowRow(int RowNo) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "ShowRow", "");
                // Auto height lets the row take the size of its content again after an earlier
                // HideRow.
                GridMain.RowDefinitions[RowNo].Height = new GridLength(1, GridUnitType.Auto);
            } catch (Exception ex) { _Log(ELogMsgType.Error, ELogPriority.Low, "ShowRow", ex.ToString()); }
        }

        // this function hides the entire dialog
        public void HideDialog() {
            // Hides without closing, so the same instance can be shown again through ShowDialog.
            // Clearing _Showing makes the next show clear the log box and skip the
            // hide-before-show step.
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "HideDialog", "");
                _Showing = false;
                if (_ProgressbarTimer != null) { _ProgressbarTimer.Stop(); }
                this.Hide();
            } catch { }
        }

        /// <summary>
        /// Sets the bar directly; WPF range controls keep the value within Minimum and Maximum.
        /// Exceptions are swallowed.
        /// </summary>
        public void SetProgressbarValue(double NewValue) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "SetProgressbarValue", "");
                Progressbar1.Value = NewValue;
            } catch { }
        }

        /// <summary>
        /// Each message is ended with a carriage return, and the box scrolls to the newest text.
        /// Afterwards JSGItems.Sleep is called with the same arguments on every call.
        /// </summary>
        public void AppendLogMessage(string LogMessage) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "AppendLogMessage", "");
                RTBMessages.AppendText(LogMessage + "\r");
                RTBMessages.ScrollToEnd();
                JSGItems.Sleep(10, 10, true);
            } catch { }
        }

        // this function enables or disables all buttons
        public void SetButtonStateForAll(bool IsEnabled) {
            // ShowDialog calls this with true to undo the disabling done by a previous click;
            // click handlers call it with false. Afterwards focus returns to the default button
            // chosen by SetButtons, if there is one.
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Low, "SetButtonStateForAll", "");
                BtnCancel1.IsEnabled = IsEnabled;
                BtnCancel2.IsEnabled = IsEnabled;
                BtnCancel3.IsEnabled = IsEnabled;
                BtnCancel4.IsEnabled = IsEnabled;
                BtnFileDirDialog.IsEnabled = IsEnabled;
                BtnNo1.IsEnabled = IsEnabled;
                BtnNo2.IsEnabled = IsEnabled;
                BtnNo3.IsEnabled = IsEnabled;
                BtnNo4.IsEnabled = IsEnabled;
                BtnNoForAll1.IsEnabled = IsEnabled;
                BtnNoForAll2.IsEnabled = IsEnabled;
                BtnOK1.IsEnabled = IsEnabled;
                BtnOK2.IsEnabled = IsEnabled;
                BtnYes1.IsEnabled = IsEnabled;
                BtnYes2.IsEnabled = IsEnabled;
                BtnYes3.IsEnabled = IsEnabled;
                BtnYes4.IsEnabled = IsEnabled;
                BtnYesForAll1.IsEnabled = IsEnabled;
                BtnYesForAll2.IsEnabled = IsEnabled;
                try { if (_DefaultFocusedButton != null) { _DefaultFocusedButton.Focus(); } }
                catch { }
            } catch (Exception ex) {
                _Log(ELogMsgType.Error, ELogPriority.Low, "SetButtonStateForAll", ex.ToString());
            }
        }

        // this function makes a grid containing the buttons in the inner container of gridMain visible or hides the grid if no button is to be displayed
        public void SetButtons(EMessageButton sMessageButton, out bool sCancelEnabled) {
            // The button set is recorded before the try block so that the Escape and Enter
            // handlers see it even if configuring the rows fails. sCancelEnabled starts false and
            // is set to true only for sets with a Cancel button.
            _MessageButton = sMessageButton;
            sCancelEnabled = false;
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "SetButtons", "");
                // make all buttons invisible
                HideRow(_CRowNumCancel);
                HideRow(_CRowNumOK);
                HideRow(_CRowNumCancelOK);
                HideRow(_CRowNumYesNo);
                HideRow(_CRowNumCancelYesNo);
                HideRow(_CRowNumYesNoForAll);
                HideRow(_CRowNumCancelYesNoForAll);
                HideRow(_CRowNumCancelOwnOKLabel);

                // Each set has its own row with its own copies of the buttons, so the default
                // focus must pick the copy in the visible row. For example, Cancel in CancelOK
                // focuses BtnCancel2, while in CancelYesNoForAll it focuses BtnCancel4.
                if (sMessageButton.Equals(EMessageButton.Cancel)) {
                    sCancelEnabled = true;
                    ShowRow(_CRowNumCancel);
                    if (_DefaultButton.Equals(EDialogResult.Cancel)) { _DefaultFocusedButton = BtnCancel1; BtnCancel1.Focus(); }
                } else if (sMessageButton.Equals(EMessageButton.OK)) {
                    ShowRow(_CRowNumOK);
                    if (_DefaultButton.Equals(EDialogResult.OK)) { _DefaultFocusedButton = BtnOK1; BtnOK1.Focus(); }
                } else if (sMessageButton.Equals(EMessageButton.CancelOK)) {
                    sCancelEnabled = true;
                    ShowRow(_CRowNumCancelOK);
                    if (_DefaultButton.Equals(EDialogResult.Cancel)) { _DefaultFocusedButton = BtnCancel2; BtnCancel2.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.OK)) { _DefaultFocusedButton = BtnOK2; BtnOK2.Focus(); }
                } else if (sMessageButton.Equals(EMessageButton.YesNo)) {
                    ShowRow(_CRowNumYesNo);
                    if (_DefaultButton.Equals(EDialogResult.Yes)) { _DefaultFocusedButton = BtnYes1; BtnYes1.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.No)) { _DefaultFocusedButton = BtnNo1; BtnNo1.Focus(); }
                } else if (sMessageButton.Equals(EMessageButton.YesNoCancel)) {
                    sCancelEnabled = true;
                    ShowRow(_CRowNumCancelYesNo);
                    if (_DefaultButton.Equals(EDialogResult.Yes)) { _DefaultFocusedButton = BtnYes2; BtnYes2.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.No)) { _DefaultFocusedButton = BtnNo2; BtnNo2.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.Cancel)) { _DefaultFocusedButton = BtnCancel3; BtnCancel3.Focus(); }
                } else if (sMessageButton.Equals(EMessageButton.YesNoForAll)) {
                    ShowRow(_CRowNumYesNoForAll);
                    if (_DefaultButton.Equals(EDialogResult.Yes)) { _DefaultFocusedButton = BtnYes3; BtnYes3.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.No)) { _DefaultFocusedButton = BtnNo3; BtnNo3.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.YesForAll)) { _DefaultFocusedButton = BtnYesForAll1; BtnYesForAll1.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.NoForAll)) { _DefaultFocusedButton = BtnNoForAll1; BtnNoForAll1.Focus(); }
                } else if (sMessageButton.Equals(EMessageButton.CancelYesNoForAll)) {
                    sCancelEnabled = true;
                    ShowRow(_CRowNumCancelYesNoForAll);
                    if (_DefaultButton.Equals(EDialogResult.Yes)) { _DefaultFocusedButton = BtnYes4; BtnYes4.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.No)) { _DefaultFocusedButton = BtnNo4; BtnNo4.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.Cancel)) { _DefaultFocusedButton = BtnCancel4; BtnCancel4.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.YesForAll)) { _DefaultFocusedButton = BtnYesForAll2; BtnYesForAll2.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.NoForAll)) { _DefaultFocusedButton = BtnNoForAll2; BtnNoForAll2.Focus(); }
                } else if (sMessageButton.Equals(EMessageButton.CancelOwnOKLabel)) {
                    sCancelEnabled = true;
                    ShowRow(_CRowNumCancelOwnOKLabel);
                    if (_DefaultButton.Equals(EDialogResult.Cancel)) { _DefaultFocusedButton = BtnCancel5; BtnCancel5.Focus(); }
                    else if (_DefaultButton.Equals(EDialogResult.OK)) { _DefaultFocusedButton = BtnOK5; BtnOK5.Focus(); }
                }
            } catch { }
        }

        /// <summary>
        /// Returns null when the user does not confirm with OK, or when a single-select dialog ends
        /// with an empty path box. A single-select dialog returns a one-element array with the
        /// trimmed typed or picked path. A multi-select dialog returns the picker's FileNames,
        /// whatever the text box shows. Any exception also gives null.
        /// </summary>
        public static string[] ShowModalFileOpenDialog(string Message, ESymbolImage ImageType, Window OwnerWindow, WpfHorizontalAlignment HorizontalMessageAlignment, Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sImageName, string FileDialogTitle, string FileDialogInitialDirectory, string FileDialogFilename, string FileDialogFilter, string FileDialogDefaultExtension, bool FileDialogIsMultiSelect, bool FileDialogTextboxIsReadonly) {
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                // Every static helper creates a fresh dialog this way and retries with no owner if
                // construction with the given owner throws.
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(OwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                string sComboboxText = "";
                // 'O' selects the open-file row. The button set is fixed to CancelOK with OK as
                // default, and all other optional rows are switched off through empty captions and
                // zero widths.
                if (MyDialog.ShowDialog(true, Message, HorizontalMessageAlignment, false, false, ImageType, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sImageName, false, false, EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out sComboboxText, 0, "", false, 'O', FileDialogTitle, FileDialogInitialDirectory, FileDialogFilename, FileDialogFilter, FileDialogDefaultExtension, FileDialogIsMultiSelect, FileDialogTextboxIsReadonly, "", false, "", "", EMessageButton.CancelOK, OwnerWindow, "", EDialogResult.OK, false).Equals(EDialogResult.OK)) {
                    // Trimming means a box holding only spaces counts as empty and gives null.
                    if (!FileDialogIsMultiSelect && MyDialog.TBFileDirDialog.Text.Trim().Equals("")) { return null; }
                    else if (!FileDialogIsMultiSelect && !MyDialog.TBFileDirDialog.Text.Trim().Equals("")) { return new string[] { MyDialog.TBFileDirDialog.Text.Trim() }; }
                    else { return MyDialog._OpenFileDialog.FileNames; }
                } else { return null; }
            } catch (Exception) { return null; }
        }

        /// <summary>
        /// Returns the path box text exactly as it stands when confirmed with OK. This is the
        /// preselected path, the picked path or whatever the user typed; otherwise it returns the
        /// empty string.
        /// </summary>
        public static string ShowModalFileSaveDialog(string Message, ESymbolImage ImageType, Window OwnerWindow, WpfHorizontalAlignment HorizontalMessageAlignment, Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sImageName, string FileDialogTitle, string FileDialogInitialDirectory, string FileDialogFilename, string FileDialogFilter, string FileDialogDefaultExtension, bool FileDialogTextboxIsReadonly) {
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(OwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                string sComboboxText = "";
                if (MyDialog.ShowDialog(true, Message, HorizontalMessageAlignment, false, false, ImageType, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sImageName, false, false, EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out sComboboxText, 0, "", false, 'S', FileDialogTitle, FileDialogInitialDirectory, FileDialogFilename, FileDialogFilter, FileDialogDefaultExtension, false, FileDialogTextboxIsReadonly, "", false, "", "", EMessageButton.CancelOK, OwnerWindow, "", EDialogResult.OK, false).Equals(EDialogResult.OK)) { return MyDialog.TBFileDirDialog.Text; } else { return ""; }
            } catch (Exception) { return ""; }
        }

        /// <summary>
        /// Same as the save helper but with the folder picker ('D'); the description becomes the
        /// picker's description text, and the confirmed text box content is returned.
        /// </summary>
        public static string ShowModalFolderDialog(string Message, ESymbolImage ImageType, Window OwnerWindow, WpfHorizontalAlignment HorizontalMessageAlignment, Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sImageName, string FolderDialogDescription, string FolderDialogInitialDirectory, bool FolderDialogTextboxIsReadonly) {
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(OwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                string sComboboxText = "";
                if (MyDialog.ShowDialog(true, Message, HorizontalMessageAlignment, false, false, ImageType, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sImageName, false, false, EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out sComboboxText, 0, "", false, 'D', FolderDialogDescription, FolderDialogInitialDirectory, "", "", "", false, FolderDialogTextboxIsReadonly, "", false, "", "", EMessageButton.CancelOK, OwnerWindow, "", EDialogResult.OK, false).Equals(EDialogResult.OK)) { return MyDialog.TBFileDirDialog.Text; } else { return ""; }
            } catch (Exception) { return ""; }
        }

        /// <summary>
        /// Shows a selection list and returns the chosen index on OK, otherwise -1; ComboboxText
        /// receives the text of the active combo box. A non-empty caption puts the items into the
        /// captioned Combobox2; an empty caption uses Combobox1. The 'X' type is not O, S or D, so
        /// the file row stays hidden.
        /// </summary>
        public static int ShowDialogComboboxDialog(string sMessage, WpfHorizontalAlignment sHorizontalMessageAlignment, ESymbolImage sImageType, Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sImageName, bool sAnimatedIcon, EAnimationType sAnimationType, ref SIDStringArrayEntry[] sSelectableItems, string sCaptionCombobox, bool sComboboxIsEditable, out string ComboboxText, int sWidthCombobox, Window sOwnerWindow, EDialogResult sDefaultButton) {
            ComboboxText = "";
            try {
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(sOwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                if (MyDialog.ShowDialog(true, sMessage, sHorizontalMessageAlignment, false, false, sImageType, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sImageName, false, false, EAnimationType.None, "", "", 0, 0, ref sSelectableItems, sCaptionCombobox, sComboboxIsEditable, out ComboboxText, sWidthCombobox, "", false, 'X', "", "", "", "", "", false, false, "", false, "", "", EMessageButton.CancelOK, sOwnerWindow, "", sDefaultButton, true).Equals(EDialogResult.OK)) { return MyDialog.PSelectedComboboxIndex; } else { return -1; }
            } catch (Exception) { return -1; }
        }

        /// <summary>
        /// Returns the text box content when the result is OK and an empty string for every other
        /// result. Passing '.' as the picker type keeps the file row hidden, and the text box row
        /// appears when a caption or a positive width is given.
        /// </summary>
        public static string ShowModalTextInputDialog(string sMessage, WpfHorizontalAlignment sHorizontalMessageAlignment, ESymbolImage sImageType, Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sResourceImageName, bool sDisplayCenteredImage, bool sAnimatedIcon, EAnimationType sAnimationType, string sCaptionTextbox, string sTextboxDefaultValue, int sWidthTextbox, int sMaxLengthTextbox, EMessageButton sMessageButton, Window sOwnerWindow, EDialogResult sDefaultButton, bool sDisableOwnerWindow) {
            try {
                SIDStringArrayEntry[] SelectableItems = null; string ComboboxText = "";
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(sOwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                if (MyDialog.ShowDialog(true, sMessage, sHorizontalMessageAlignment, false, false, sImageType, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sResourceImageName, sDisplayCenteredImage, sAnimatedIcon, sAnimationType, sCaptionTextbox, sTextboxDefaultValue, sWidthTextbox, sMaxLengthTextbox, ref SelectableItems, "", false, out ComboboxText, 0, "", false, '.', "", "", "", "", "", false, false, "", false, "", "", sMessageButton, sOwnerWindow, "", sDefaultButton, sDisableOwnerWindow).Equals(EDialogResult.OK)) { return MyDialog.PTextbox; } else { return ""; }
            } catch (Exception) { return ""; }
        }

        /// <summary>
        /// Shows this instance non-modally and returns at once. The caller keeps the instance to
        /// update it later through SetProgressbarValue, AppendLogMessage, HideDialog or
        /// PSilentClose. A width of -1 with an empty caption keeps the text box row hidden.
        /// </summary>
        public void ShowNonModalDialog(string Message, ESymbolImage ImageType, EMessageButton MessageButton, Window OwnerWindow, WpfHorizontalAlignment HorizontalMessageAlignment, string LogMessage, bool ShowProgressBar, bool RollingProgressBar, Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sImageName, bool DisplayCenteredImage, bool AnimatedIcon, EAnimationType AnimationType, EDialogResult sDefaultButton, bool sDisableOwnerWindow, string sCheckboxSingleCaption) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "ShowNonModalDialog(1)" , "");
                SIDStringArrayEntry[] SelectableItems = null; string ComboboxText = "";
                this.ShowDialog(false, Message, HorizontalMessageAlignment, ShowProgressBar, RollingProgressBar, ImageType, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sImageName, DisplayCenteredImage, AnimatedIcon, AnimationType, "", "", -1, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, sCheckboxSingleCaption, false, "", "", MessageButton, OwnerWindow, LogMessage, sDefaultButton, sDisableOwnerWindow);
            } catch { }
        }

        /// <summary>
        /// The OK caption is set before showing, and the CancelOwnOKLabel set displays the row
        /// holding that relabelled button. Any exception gives Error.
        /// </summary>
        public static EDialogResult ShowModalDialogWithOwnOKLabel(string Message, ESymbolImage ImageType, Window OwnerWindow, EDialogResult sDefaultButton, string sOKLabelText) {
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(OwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                string ComboboxText = "";
                MyDialog.BtnOK5.Content = sOKLabelText;
                return MyDialog.ShowDialog(true, Message, WpfHorizontalAlignment.Left, false, false, ImageType, null, "", "", "", false, false, GenericDialog.EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, "", false, "", "", EMessageButton.CancelOwnOKLabel, OwnerWindow, "", sDefaultButton, false);
            } catch (Exception) { return EDialogResult.Error; }
        }

        /// <summary>
        /// A Column1MaxWidth above 410 replaces the column's maximum width for this dialog; 410 or
        /// less, including the default 0, keeps the value from the layout.
        /// </summary>
        public static EDialogResult ShowModalDialog(string Message, ESymbolImage ImageType, EMessageButton MessageButton, Window OwnerWindow = null, EDialogResult sDefaultButton = EDialogResult.OK, Double Column1MaxWidth=0) {
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(OwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                if (Column1MaxWidth > 410) {
                    MyDialog.Column1.MaxWidth = Column1MaxWidth;
                }
                string ComboboxText = "";
                return MyDialog.ShowDialog(true, Message, WpfHorizontalAlignment.Left, false, false, ImageType, null, "", "", "", false, false, GenericDialog.EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, "", false, "", "", MessageButton, OwnerWindow, "", sDefaultButton, false);
            } catch (Exception) { return EDialogResult.Error; }
        }

        /// <summary>
        /// Fire-and-forget message: the instance is not returned, so only its OK button or Escape
        /// closes it, since there is no threaded owner.
        /// </summary>
        public static void ShowNoneModalDialog(string Message, ESymbolImage ImageType, Window OwnerWindow) {
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(OwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                string ComboboxText = "";
                MyDialog.ShowDialog(false, Message, WpfHorizontalAlignment.Left, false, false, ImageType, null, "", "", "", false, false, GenericDialog.EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, "", false, "", "", EMessageButton.OK, OwnerWindow, "", EDialogResult.OK, false);
            } catch (Exception) { }
        }

        /// <summary>
        /// Reuses this instance. A window still up is hidden first, so the following show starts
        /// from a clean _Showing state.
        /// </summary>
        public void ShowNoneModalDialog2(string Message, ESymbolImage ImageType, Window OwnerWindow) {
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                string ComboboxText = "";
                if (this.IsShowing)
                {
                    HideDialog();
                }
                ShowDialog(false, Message, WpfHorizontalAlignment.Left, false, false, ImageType, null, "", "", "", false, false, GenericDialog.EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, "", false, "", "", EMessageButton.OK, OwnerWindow, "", EDialogResult.OK, false);
            } catch (Exception) { }
        }

        /// <summary>
        /// The OK button set is fixed to CancelOK with Cancel as default. When
        /// sCheckBoxDriveOKButton is true, OK stays disabled until the box is ticked.
        /// sCheckboxChecked reports the box state after the window closes, whatever the result.
        /// </summary>
        public static EDialogResult ShowModalTextAndCheckBoxDialog(string Message, string CheckboxLabel, ESymbolImage ImageType, EMessageButton MessageButton, Window OwnerWindow, bool sCheckBoxDriveOKButton, out bool sCheckboxChecked) {
            sCheckboxChecked = false;
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(OwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                string ComboboxText = "";
                EDialogResult Result = MyDialog.ShowDialog(true, Message, WpfHorizontalAlignment.Left, false, false, ImageType, null, "", "", "", false, false, GenericDialog.EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, CheckboxLabel, sCheckBoxDriveOKButton, "", "", EMessageButton.CancelOK, OwnerWindow, "", EDialogResult.Cancel, false);
                // An indeterminate checkbox makes Value throw; sCheckboxChecked then keeps false.
                try { sCheckboxChecked = MyDialog.CheckboxSingle.IsChecked.Value; } catch { }
                return Result;
            } catch (Exception) { return EDialogResult.Error; }
        }

        /// <summary>
        /// Full modal variant that exposes the image and animation options; the result is whatever
        /// button closed the dialog, or Error on an exception.
        /// </summary>
        public static EDialogResult ShowModalDialog(string Message, ESymbolImage ImageType, EMessageButton MessageButton, Window OwnerWindow, WpfHorizontalAlignment HorizontalMessageAlignment, Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string sImageName, bool DisplayCenteredImage, bool AnimatedIcon, EAnimationType AnimationType, EDialogResult sDefaultButton) {
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                GenericDialog MyDialog = null; try { MyDialog = new GenericDialog(OwnerWindow); } catch { MyDialog = new GenericDialog(null); }
                string ComboboxText = "";
                return MyDialog.ShowDialog(true, Message, HorizontalMessageAlignment, false, false, ImageType, sEmbeddedResourceAssembly, sEmbeddedResourceImagePath, sURIResourceImagePath, sImageName, DisplayCenteredImage, AnimatedIcon, AnimationType, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, "", false, "", "", MessageButton, OwnerWindow, "", sDefaultButton, false);
            } catch (Exception) { return EDialogResult.Error; }
        }

        /// <summary>
        /// Instance variant of the simple modal dialog, usable on an instance whose appearance was
        /// already customised.
        /// </summary>
        public EDialogResult ShowModalDialog2(string Message, ESymbolImage ImageType, EMessageButton MessageButton, Window OwnerWindow, EDialogResult sDefaultButton) {
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "ShowModalDialog2" , "");
                SIDStringArrayEntry[] SelectableItems = null;
                string ComboboxText = "";
                return ShowDialog(true, Message, WpfHorizontalAlignment.Left, false, false, ImageType, null, "", "", "", false, false, GenericDialog.EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, "", false, "", "", MessageButton, OwnerWindow, "", sDefaultButton, false);
            } catch (Exception) { return EDialogResult.Error; }
        }

        /// <summary>
        /// Shows the login row with both labels and the License symbol, prefilled with the default
        /// credentials. Unless the result is OK, both fields are cleared afterwards, so
        /// PLoginUsername and PLoginPassword only hold values after a confirmed login.
        /// </summary>
        public EDialogResult ShowModalLoginDialog(string LabelUsername, string LabelPassword, string DefaultUsername, string DefaultPassword, EMessageButton MessageButton, Window OwnerWindow, EDialogResult sDefaultButton) {
            EDialogResult sDialogResult = EDialogResult.Error;
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "ShowModalLoginDialog" , "");
                SIDStringArrayEntry[] SelectableItems = null;
                string ComboboxText = "";

                this.TBLoginUsername.Text = DefaultUsername;
                this.PWBLoginPassword.Text = DefaultPassword;
                sDialogResult = ShowDialog(true, "", WpfHorizontalAlignment.Left, false, false, ESymbolImage.License, null, "", "", "", false, false, GenericDialog.EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, "", false, LabelUsername, LabelPassword, MessageButton, OwnerWindow, "", sDefaultButton, false);
            } catch (Exception) { }
            // Runs even when ShowDialog threw, because sDialogResult then still holds Error.
            if (sDialogResult != EDialogResult.OK) {
                this.TBLoginUsername.Text = "";
                this.PWBLoginPassword.Text = "";
            }
            return sDialogResult;
        }

        /// <summary>
        /// An empty username label with a non-empty password label selects the password-only row.
        /// Returns the entered password on OK and the empty string otherwise.
        /// </summary>
        public static string ShowModalPasswordDialog(string TopMessage, string LabelPassword, string DefaultPassword, EMessageButton MessageButton, Window OwnerWindow, EDialogResult sDefaultButton) {
            GenericDialog MyDialog = null;
            try { MyDialog = new GenericDialog(OwnerWindow); }
            catch { MyDialog = new GenericDialog(null); }
            string ResultPassword = "";
            try {
                SIDStringArrayEntry[] SelectableItems = null;
                string ComboboxText = "";
                MyDialog.PWBPassword.Password = DefaultPassword;
                if (MyDialog.ShowDialog(true, TopMessage, WpfHorizontalAlignment.Left, false, false, ESymbolImage.Password, null, "", "", "", false, false, GenericDialog.EAnimationType.None, "", "", 0, 0, ref SelectableItems, "", false, out ComboboxText, 0, "", false, 'X', "", "", "", "", "", false, false, "", false, "", LabelPassword, MessageButton, OwnerWindow, "", sDefaultButton, false).Equals(EDialogResult.OK)) {
                    ResultPassword = MyDialog.PPassword;
                }
            } catch (Exception) {}
            return ResultPassword;
        }

        public enum EFileDirDialog { Unkown = 0, Directory = 10, FileOpen = 20, FileSave = 30 };
        /// <summary>
        /// None suppresses the symbol and is the only value that lets ShowDialog use a
        /// caller-supplied image name. Logo loads PLogoImagePath. Unkown and Custom have no file
        /// name and so show no image.
        /// </summary>
        public enum ESymbolImage { None = -1, Unkown = 0, Logo = 1, Custom = 10, Add = 20, Chat = 30, Check = 40, Configuration = 50,
            Connection = 60, ConnectionCheck = 70, ConnectionConfiguration = 80, ConnectionError = 90, ConnectionInformation = 100, ConnectionSearch = 110, ConnectionWarning = 120,
            DataBackup = 130, DataRestore = 140, DataMerge = 145, DataExport= 147, Database = 150, DatabaseCheck = 160, DatabaseError = 170, DatabaseInformation = 180,
            DatabaseConnection = 190, DatabaseConnectionCheck = 200, DatabaseConnectionDelete = 210, DatabaseConnectionError = 220, DatabaseConnectionInformation = 230,
            DatabaseDisk = 240, DatabaseDiskBackup = 250, DatabaseDiskCheck = 260, DatabaseDiskError = 270, DatabaseDiskInformation = 280, DatabaseDiskRestore = 290,
            Delete = 300,
            Download = 310, DownloadCD = 320, DownloadCheck = 330, DownloadError = 340, DownloadInformation = 350, DownloadProgress = 360, DownloadSearch = 370, DownloadWarning = 380,
            Edit = 390, EMail = 400, Error = 410, Exclamation = 420, Find = 430, Help = 440, Idea = 450, Information = 460,
            License = 470, LicenseCheck = 480, LicenseError = 490, LicenseeRegistrationInternet = 500, Progress = 510, Password = 515, Open = 520, Question = 530, Restricted = 540, Save = 550, Search = 560, Security = 570, Stop = 580, Warning = 590, WarningV2 = 592
        };

        /// <summary>
        /// Maps each symbol to a file name ending in -48.png, which ShowDialog appends to a
        /// resource path or URI path. None, Unkown, Logo and Custom are not listed and give an
        /// empty string.
        /// </summary>
        public static string DetermineImageName(ESymbolImage imageType) {
            string ImageName = "";
            if (imageType.Equals(ESymbolImage.Add)) { ImageName = "Symbol Add-48.png"; }
            else if (imageType.Equals(ESymbolImage.Chat)) { ImageName = "Symbol Chat-48.png"; }
            else if (imageType.Equals(ESymbolImage.Check)) { ImageName = "Symbol Check-48.png"; }
            else if (imageType.Equals(ESymbolImage.Configuration)) { ImageName = "Symbol Configuration1-48.png"; }
            else if (imageType.Equals(ESymbolImage.Connection)) { ImageName = "Symbol Connection-48.png"; }
            else if (imageType.Equals(ESymbolImage.ConnectionCheck)) { ImageName = "Symbol Connection Check-48.png"; }
            else if (imageType.Equals(ESymbolImage.ConnectionConfiguration)) { ImageName = "Symbol Connection Configuration-48.png"; }
            else if (imageType.Equals(ESymbolImage.ConnectionError)) { ImageName = "Symbol Connection Error-48.png"; }
            else if (imageType.Equals(ESymbolImage.ConnectionInformation)) { ImageName = "Symbol Connection Information-48.png"; }
            else if (imageType.Equals(ESymbolImage.ConnectionSearch)) { ImageName = "Symbol Connection Search-48.png"; }
            else if (imageType.Equals(ESymbolImage.ConnectionWarning)) { ImageName = "Symbol Connection Warning-48.png"; }
            else if (imageType.Equals(ESymbolImage.DataBackup)) { ImageName = "Symbol DataBackup-48.png"; }
            else if (imageType.Equals(ESymbolImage.DataRestore)) { ImageName = "Symbol DataRestore-48.png"; }
            else if (imageType.Equals(ESymbolImage.DataMerge)) { ImageName = "Symbol Database Merge-48.png"; }
            else if (imageType.Equals(ESymbolImage.DataExport)) { ImageName = "Symbol Database-Export-CSV-48.png"; }
            else if (imageType.Equals(ESymbolImage.Database)) { ImageName = "Symbol Database-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseCheck)) { ImageName = "Symbol DatabaseCheck-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseConnection)) { ImageName = "Symbol DatabaseConnection-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseConnectionCheck)) { ImageName = "Symbol DatabaseConnectionCheck-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseConnectionDelete)) { ImageName = "Symbol DatabaseConnectionDelete-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseConnectionError)) { ImageName = "Symbol DatabaseConnectionError-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseConnectionInformation)) { ImageName = "Symbol DatabaseConnectionInformation-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseDisk)) { ImageName = "Symbol DatabaseDisk-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseDiskBackup)) { ImageName = "Symbol DatabaseDiskBackup-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseDiskCheck)) { ImageName = "Symbol DatabaseDiskCheck-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseDiskError)) { ImageName = "Symbol DatabaseDiskError-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseDiskInformation)) { ImageName = "Symbol DatabaseDiskInformation-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseDiskRestore)) { ImageName = "Symbol DatabaseDiskRestore-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseError)) { ImageName = "Symbol DatabaseError-48.png"; }
            else if (imageType.Equals(ESymbolImage.DatabaseInformation)) { ImageName = "Symbol DatabaseInformation-48.png"; }
            else if (imageType.Equals(ESymbolImage.Delete)) { ImageName = "Symbol Delete-48.png"; }
            else if (imageType.Equals(ESymbolImage.Download)) { ImageName = "Symbol Download-48.png"; }
            else if (imageType.Equals(ESymbolImage.DownloadCD)) { ImageName = "Symbol Download CD-48.png"; }
            else if (imageType.Equals(ESymbolImage.DownloadCheck)) { ImageName = "Symbol Download Check-48.png"; }
            else if (imageType.Equals(ESymbolImage.DownloadError)) { ImageName = "Symbol Download Error-48.png"; }
            else if (imageType.Equals(ESymbolImage.DownloadInformation)) { ImageName = "Symbol Download Information-48.png"; }
            else if (imageType.Equals(ESymbolImage.DownloadProgress)) { ImageName = "Symbol Download Progress-48.png"; }
            else if (imageType.Equals(ESymbolImage.DownloadSearch)) { ImageName = "Symbol Download Search-48.png"; }
            else if (imageType.Equals(ESymbolImage.DownloadWarning)) { ImageName = "Symbol Download Warning-48.png"; }
            else if (imageType.Equals(ESymbolImage.Edit)) { ImageName = "Symbol Edit-48.png"; }
            else if (imageType.Equals(ESymbolImage.EMail)) { ImageName = "Symbol EMail-48.png"; }
            else if (imageType.Equals(ESymbolImage.Error)) { ImageName = "Symbol Error-48.png"; }
            else if (imageType.Equals(ESymbolImage.Exclamation)) { ImageName = "Symbol Exclamation-48.png"; }
            else if (imageType.Equals(ESymbolImage.Find)) { ImageName = "Symbol Find-48.png"; }
            else if (imageType.Equals(ESymbolImage.Help)) { ImageName = "Symbol Help-48.png"; }
            else if (imageType.Equals(ESymbolImage.Idea)) { ImageName = "Symbol Idea-48.png"; }
            else if (imageType.Equals(ESymbolImage.Information)) { ImageName = "Symbol Information-48.png"; }
            else if (imageType.Equals(ESymbolImage.License)) { ImageName = "Symbol License-48.png"; }
            else if (imageType.Equals(ESymbolImage.LicenseCheck)) { ImageName = "Symbol License Check-48.png"; }
            else if (imageType.Equals(ESymbolImage.LicenseeRegistrationInternet)) { ImageName = "Symbol License Registration-48.png"; }
            else if (imageType.Equals(ESymbolImage.LicenseError)) { ImageName = "Symbol License Registration Error-48.png"; }
            else if (imageType.Equals(ESymbolImage.Open)) { ImageName = "Symbol Open-48.png"; }
            else if (imageType.Equals(ESymbolImage.Password)) { ImageName = "Symbol Password-48.png"; }
            else if (imageType.Equals(ESymbolImage.Progress)) { ImageName = "Symbol Progress-48.png"; }
            else if (imageType.Equals(ESymbolImage.Question)) { ImageName = "Symbol Question-48.png"; }
            else if (imageType.Equals(ESymbolImage.Restricted)) { ImageName = "Symbol Resticted-48.png"; }
            else if (imageType.Equals(ESymbolImage.Save)) { ImageName = "Symbol Save-48.png"; }
            else if (imageType.Equals(ESymbolImage.Search)) { ImageName = "Symbol Search-48.png"; }
            else if (imageType.Equals(ESymbolImage.Security)) { ImageName = "Symbol Security-48.png"; }
            else if (imageType.Equals(ESymbolImage.Stop)) { ImageName = "Symbol Stop-48.png"; }
            else if (imageType.Equals(ESymbolImage.Warning)) { ImageName = "Symbol Warning-48.png"; }
            else if (imageType.Equals(ESymbolImage.WarningV2)) { ImageName = "Symbol Warning V2-48.png"; }
            return ImageName;
        }

        /// <summary>
        /// Configures every row for one showing and then displays the window. It applies colors,
        /// resets the result, sets up animations and images, and sets up the message, log,
        /// progress, text box, selection list, picker, checkbox, login and password rows. It then
        /// picks the buttons, records and optionally disables the owner, and shows the window.
        /// Modal calls return the clicked result; non-modal calls return immediately.
        /// </summary>
        public EDialogResult ShowDialog(
                                        bool ShowModal,
                                        string Message, WpfHorizontalAlignment HorizontalMessageAlignment, bool ShowProgressBar, bool RollingProgressBar, ESymbolImage ImageType, Assembly sEmbeddedResourceAssembly, string sEmbeddedResourceImagePath, string sURIResourceImagePath, string ResourceImageName, bool DisplayCenteredImage, bool AnimatedIcon, EAnimationType AnimationType, string CaptionTextbox, string TextboxDefaultValue, int WidthTextbox, int MaxLengthTextbox,
                                        ref SIDStringArrayEntry[] SelectableItems, string CaptionCombobox, bool ComboboxIsEditable, out string ComboboxText, int WidthSelectList, string CaptionListbox, bool ListBoxIsMultiselect,
                                        char FileDialogType, string FileDialogTitle, string FileDialogInitialDirectory, string FileDialogFilename, string FileDialogFilter, string FileDialogDefaultExtension, bool FileDialogIsMultiselect, bool FileDialogTextboxIsReadonly,
                                        string SingleCheckboxCaption, bool sCheckBoxStateDriveOKButton,
                                        string LabelLoginUsername, string LabelLoginPassword,
                                        EMessageButton MessageButton,
                                        Window OwnerWindow, string LogMessage,
                                        EDialogResult sDefaultButton,
                                        bool sDisableOwnerWindow) {
            // Assigned before the try block so that the out parameter has a value even when the
            // method fails early.
            ComboboxText = "";
            TBProgressbarSubText.Text = "";
            try {
                _Log(ELogMsgType.Methodcall, ELogPriority.Lowest, "ShowDialog", "");

                //set colors with default gradient
                this.Resources["BackgroundColor1"] = PCustomBackgroundLinearGradientBrushColor1;
                // The resource keys are presumably bound by the layout's brushes, so copying the
                // static colors here recolors this window.
                this.Resources["BackgroundColor2"] = PCustomBackgroundLinearGradientBrushColor2;
                this.Resources["ForegroundColor"] = PCustomForegroundBrushColor;

                // Re-enables buttons that a click disabled during a previous showing of the same
                // instance.
                SetButtonStateForAll(true);
                string ImageName = "";
                _ShowModal = ShowModal;
                _DefaultButton = sDefaultButton; _ModalResult = EDialogResult.None;
                _CheckBoxStateDriveOKButton = sCheckBoxStateDriveOKButton;
                // If the initial directory actually names an existing file, its folder is used
                // instead. For example, an existing C:\data\report.txt becomes C:\data. A non-file
                // value passes through unchanged.
                string s = FileDialogInitialDirectory; try { if (File.Exists(s)) { s = Path.GetDirectoryName(FileDialogInitialDirectory); } } catch { }

                // Default minimum heights; they are lowered later when an image is centered or
                // placed at the side.
                GridMain.RowDefinitions[_CRowNumMsg].MinHeight = 80;
                GridMain.RowDefinitions[_CRowNumImage1].MinHeight = 80;

                #region Book2
                // The control column of each captioned grid is reset to automatic width before the
                // Loaded handlers adjust the caption column.
                GridTextBox1.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                GridCombobox2.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                GridListbox1.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                #endregion

                _AnimationType = AnimationType;
                _AnimatedIcon = AnimatedIcon;
                // The middle image only animates when it is displayed and some animation is
                // requested.
                if (DisplayCenteredImage && !AnimationType.Equals(EAnimationType.None)) { _AnimateMiddleImage = DisplayCenteredImage; }
                else { _AnimateMiddleImage = false; }
                // Called directly so that the unwanted storyboards stop for this configuration as
                // well.
                WindowContentRendered(this, null);
                if (AnimationType.Equals(EAnimationType.None)) {
                    try {
                        // Restores full opacity and a 48-pixel target width, because an earlier
                        // animated showing of the same instance may have changed them.
                        WindowLoadedStoryboardImgLeftOpacityAnimation.From = 1;
                        WindowLoadedStoryboardImgMiddleOpacityAnimation.From = 1;
                        WindowLoadedBeginStoryboardImgLeftWidthAnimation.To = 48;
                        WindowLoadedBeginStoryboardImgMiddleWidthAnimation.To = 48;
                        WindowLoadedBeginStoryboardImgLeftSize.Storyboard.Stop(this);
                        WindowLoadedBeginStoryboardImgMiddleSize.Storyboard.Stop(this);
                        WindowLoadedBeginStoryboardImgLeftOpacity.Storyboard.Stop(this);
                        WindowLoadedBeginStoryboardImgMiddleOpacity.Storyboard.Stop(this);
                    } catch { }
                } else {
                    if (AnimationType.Equals(EAnimationType.Opacity) || AnimationType.Equals(EAnimationType.SizeAndOpacity)) {
                        // Opacity animations start from 0.2 instead of fully visible.
                        WindowLoadedStoryboardImgLeftOpacityAnimation.From = 0.2;
                        WindowLoadedStoryboardImgMiddleOpacityAnimation.From = 0.2;
                    }

                    if (AnimationType.Equals(EAnimationType.Size) || AnimationType.Equals(EAnimationType.SizeAndOpacity)) {
                        // Size animations grow the image to 70 pixels instead of 48.
                        WindowLoadedBeginStoryboardImgLeftWidthAnimation.To = 70;
                        WindowLoadedBeginStoryboardImgMiddleWidthAnimation.To = 70;
                    }
                    try {
                        // Resume restarts storyboards that a previous configuration had stopped;
                        // failures, such as a storyboard not yet begun, are ignored.
                        WindowLoadedBeginStoryboardImgLeftSize.Storyboard.Resume(this);
                        WindowLoadedBeginStoryboardImgMiddleSize.Storyboard.Resume(this);
                        WindowLoadedBeginStoryboardImgLeftOpacity.Storyboard.Resume(this);
                        WindowLoadedBeginStoryboardImgMiddleOpacity.Storyboard.Resume(this);
                    } catch { }
                }
                // A symbol takes precedence; the caller's image name is used only when ImageType
                // is None.
                if (!ImageType.Equals(ESymbolImage.None)) {
                    ImageName = DetermineImageName(ImageType);
                } else if (!ResourceImageName.Equals("")) { ImageName = ResourceImageName; }

                // reset images
                ImgMiddle.Source = null;
                ImgLeft.Source = null;
                // An image is loaded when a file name was found, or when Logo is requested and a
                // logo path is configured.
                if (!ImageName.Equals("") || (ImageType.Equals(ESymbolImage.Logo) && !PLogoImagePath.Equals(""))) {
                    // for loading embedded images
                    // look for embedded images provided by the caller first
                    if (!sEmbeddedResourceImagePath.Equals("")) {
                        try {
                            if (ImageType.Equals(ESymbolImage.Logo)) {
                                if (DisplayCenteredImage) { ImgMiddle.Source = JSWPFGItems.GetEmbeddedResourceImage(sEmbeddedResourceAssembly, PLogoImagePath); }
                                else { ImgLeft.Source = JSWPFGItems.GetEmbeddedResourceImage(sEmbeddedResourceAssembly, PLogoImagePath); }
                            } else {
                                if (DisplayCenteredImage) { ImgMiddle.Source = JSWPFGItems.GetEmbeddedResourceImage(sEmbeddedResourceAssembly, sEmbeddedResourceImagePath + ImageName); }
                                else { ImgLeft.Source = JSWPFGItems.GetEmbeddedResourceImage(sEmbeddedResourceAssembly, sEmbeddedResourceImagePath + ImageName); }
                            }
                        } catch { }
                    } else if (!sURIResourceImagePath.Equals("")) {
                        #region load image from disk
                        PngBitmapDecoder RetVal1 = null;
                        // Second choice: a pack URI relative to the application. No try block
                        // surrounds this decoding, so a missing image ends in the outer catch and
                        // the method returns Error.
                        if (ImageType.Equals(ESymbolImage.Logo)) { RetVal1 = new PngBitmapDecoder(new Uri("pack://application:,,," + PLogoImagePath), BitmapCreateOptions.None, BitmapCacheOption.Default); }
                        else { RetVal1 = new PngBitmapDecoder(new Uri("pack://application:,,," + sURIResourceImagePath + ImageName), BitmapCreateOptions.None, BitmapCacheOption.Default); }
                        if (RetVal1 != null) {
                            if (DisplayCenteredImage) { ImgMiddle.Source = RetVal1.Frames[0]; }
                            else { ImgLeft.Source = RetVal1.Frames[0]; }
                        }
                        #endregion
                    } else {
                        try {
                            // Third choice for the logo: PAssemblyContainingLogo, then the default
                            // resource assembly if that lookup throws.
                            if (ImageType.Equals(ESymbolImage.Logo)) {
                                #region try default embedded logo
                                try {
                                    if (DisplayCenteredImage) { ImgMiddle.Source = JSWPFGItems.GetEmbeddedResourceImage(PAssemblyContainingLogo, PLogoImagePath); }
                                    else { ImgLeft.Source = JSWPFGItems.GetEmbeddedResourceImage(PAssemblyContainingLogo, PLogoImagePath); }
                                } catch {
                                    try {
                                        if (DisplayCenteredImage) { ImgMiddle.Source = JSWPFGItems.GetEmbeddedResourceImage(PDefaultAssemblyOfEmbeddedResources, PLogoImagePath); }
                                        else { ImgLeft.Source = JSWPFGItems.GetEmbeddedResourceImage(PDefaultAssemblyOfEmbeddedResources, PLogoImagePath); }
                                    } catch { }
                                }
                                #endregion
                            } else {
                                // Third choice for other symbols: the default resource assembly
                                // and its resource path.
                                if (DisplayCenteredImage) { ImgMiddle.Source = JSWPFGItems.GetEmbeddedResourceImage(PDefaultAssemblyOfEmbeddedResources, PDefaultPathForEmbeddedImageResources + ImageName); }
                                else { ImgLeft.Source = JSWPFGItems.GetEmbeddedResourceImage(PDefaultAssemblyOfEmbeddedResources, PDefaultPathForEmbeddedImageResources + ImageName); }
                            }
                        } catch { }

                        // If no embedded image could be set, the file name is tried as a pack URI
                        // under the default URI path. A failure here also ends in the outer catch.
                        if (ImgLeft.Source == null && ImgMiddle.Source == null) {
                            #region image name supplied, but no embedded assembly provided, we look on disk
                            PngBitmapDecoder RetVal1 = null;
                            RetVal1 = new PngBitmapDecoder(new Uri("pack://application:,,," + PDefaultURIPathForImageResources + ImageName), BitmapCreateOptions.None, BitmapCacheOption.Default);
                            if (RetVal1 != null) {
                                if (DisplayCenteredImage) { ImgMiddle.Source = RetVal1.Frames[0]; }
                                else { ImgLeft.Source = RetVal1.Frames[0]; }
                            }
                            #endregion
                        }
                    }
                    // A centered image uses its own row under the message, which allows the
                    // message row's minimum height to drop to 0. Otherwise the image sits at the
                    // left and the image row is collapsed.
                    if (DisplayCenteredImage) {
                        if (AnimationType.Equals(EAnimationType.None)) { ImgMiddle.Width = 48; ImgMiddle.Height = 48; }
                        ImgLeft.Visibility = Visibility.Hidden;
                        GridMain.RowDefinitions[_CRowNumMsg].MinHeight = 0;
                        ShowRow(_CRowNumImage1);
                    } else {
                        if (AnimationType.Equals(EAnimationType.None)) { ImgLeft.Width = 48; ImgLeft.Height = 48; }
                        // The left image is made visible only for a symbol. A caller-supplied name
                        // with ImageType None keeps whatever visibility the left image already
                        // had.
                        if (!ImageType.Equals(ESymbolImage.None)) { ImgLeft.Visibility = Visibility.Visible; }
                        GridMain.RowDefinitions[_CRowNumImage1].MinHeight = 0;
                        HideRow(_CRowNumImage1);
                    }
                } else {
                    ImgLeft.Visibility = Visibility.Hidden;
                    HideRow(_CRowNumImage1);
                }

                this.Title = this.Title;
                TbMessage.Text = Message;
                // An empty message collapses the message row and removes its minimum height;
                // otherwise the row gets at least 80 pixels and the requested alignment.
                if (Message.Equals("")) {
                    HideRow(_CRowNumMsg);
                    MainGridRow1.MinHeight = 0;
                } else {
                    MainGridRow1.MinHeight = 80;
                    ShowRow(_CRowNumMsg);
                    TbMessage.HorizontalContentAlignment = HorizontalMessageAlignment;
                }
                if (LogMessage.Equals("")) {
                    HideRow(_CRowNumMessageBox);
                } else {
                    ShowRow(_CRowNumMessageBox);
                    // The log box is cleared only on a fresh show, so repeated calls on a window
                    // already showing append to the existing text.
                    if (!_Showing) { RTBMessages.Document.Blocks.Clear(); }
                    RTBMessages.AppendText(LogMessage + "\r");
                }
                if (ShowProgressBar) {
                    Progressbar1.Visibility = Visibility.Visible;
                    ShowRow(_CRowNumProgessbar);
                    // An existing bar is reset to zero only when its timer is idle, so a rolling
                    // bar keeps its position when the same window is updated.
                    if (_ProgressbarTimer != null) { if (!_ProgressbarTimer.IsEnabled) { Progressbar1.Value = 0; } }
                    if (_ProgressbarTimer == null) {
                        Progressbar1.Value = 0;
                        // The timer ticks every 50 milliseconds, about 20 steps per second, and is
                        // created once per instance.
                        _ProgressbarTimer = new DispatcherTimer(DispatcherPriority.Normal);
                        _ProgressbarTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                        _ProgressbarTimer.Tick += new EventHandler(dtProgressbarTick);
                    }
                    // start progressbar if rolling
                    if (RollingProgressBar) { Progressbar1.Tag = 1; } else { Progressbar1.Tag = null; }
                } else {
                    Progressbar1.Visibility = Visibility.Collapsed;
                    HideRow(_CRowNumProgessbar);
                    Progressbar1.Value = 0;
                    Progressbar1.Tag = null;
                    if (_ProgressbarTimer != null) { _ProgressbarTimer.Stop(); }
                }
                // The text box row appears for a non-empty caption or a positive width. A positive
                // width fixes the box's width; otherwise it sizes automatically with at least 80
                // pixels.
                if (!CaptionTextbox.Equals("") || WidthTextbox > 0) {
                    ShowRow(_CRowNumTextbox1);
                    Textbox1.Text = TextboxDefaultValue;
                    TbTextbox1.Text = CaptionTextbox;
                    if (WidthTextbox > 0) { Textbox1.MinWidth = 0; Textbox1.Width = WidthTextbox; }
                    else { Textbox1.MinWidth = 80; Textbox1.Width = double.NaN; }
                    // A negative maximum length becomes 0, which a WPF TextBox treats as no limit.
                    if (MaxLengthTextbox < 0) { Textbox1.MaxLength = 0; }
                    else { Textbox1.MaxLength = MaxLengthTextbox; }
                    Textbox1.Focus();
                } else {
                    HideRow(_CRowNumTextbox1);
                }

                // All list rows start hidden and the combo box widths return to automatic; the
                // checks below show at most one list row.
                HideRow(_CRowNumCombobox1);
                HideRow(_CRowNumCombobox2);
                HideRow(_CRowNumListbox1);
                HideRow(_CRowNumFileDirDialog);

                Combobox1.MinWidth = 0;
                Combobox1.Width = double.NaN;
                Combobox2.MinWidth = 0;
                Combobox2.Width = double.NaN;
                _ComboboxActive = 1; _PComboboxSelectedIndex = -1;
                // A list appears only when the array has entries and its first entry has a
                // non-empty DisplayText.
                if (SelectableItems != null && SelectableItems.Length > 0) {
                    if (SelectableItems[0].DisplayText != null) {
                        if (!SelectableItems[0].DisplayText.Equals("")) {
                            // A combo box caption wins over a list box caption. The captioned
                            // Combobox2 is then used and marked active for reading the result.
                            if (!CaptionCombobox.Equals("")) {
                                _ComboboxActive = 2;
                                ShowRow(_CRowNumCombobox2);
                                Combobox2.IsEditable = ComboboxIsEditable;
                                TbCombobox2.Text = CaptionCombobox;
                                if (WidthSelectList > 0) { Combobox2.MinWidth = WidthSelectList; }
                                if (ComboboxIsEditable && WidthSelectList > 0) { Combobox2.Width = WidthSelectList; }
                                for (int i = 0; i < SelectableItems.Length; i++) {
                                    if (SelectableItems[i].DisplayText != null) {
                                        Combobox2.Items.Add(SelectableItems[i].DisplayText);
                                        if (SelectableItems[i].IsSelected) {
                                            Combobox2.SelectedIndex = i;
                                        }
                                    }
                                }
                                // With nothing preselected and no fixed width, the combo box still
                                // gets 100 pixels: as its width when editable, or as its minimum
                                // width otherwise.
                                if (Combobox2.SelectedIndex < 0) {
                                    if (Combobox2.Width.Equals(double.NaN)) {
                                        if (ComboboxIsEditable) { Combobox2.Width = 100; }
                                        else { Combobox2.MinWidth = 100; }
                                    }
                                }
                                Combobox2.Focus();
                            } else if (!CaptionListbox.Equals("")) {
                                // The list box gets the given width as its minimum, or 100 pixels
                                // when none is given.
                                ShowRow(_CRowNumListbox1);
                                if (WidthSelectList > 0) { Listbox1.MinWidth = WidthSelectList; } else { Listbox1.MinWidth = 100; }
                                TbListbox1.Text = CaptionListbox;
                                if (ListBoxIsMultiselect) {
                                    Listbox1.SelectionMode = System.Windows.Controls.SelectionMode.Multiple;
                                    for (int i = 0; i < SelectableItems.Length; i++) {
                                        if (SelectableItems[i].DisplayText != null) {
                                            Listbox1.Items.Add(SelectableItems[i].DisplayText);
                                            if (SelectableItems[i].IsSelected) { Listbox1.SelectedItems.Add(Listbox1.Items[i]); }
                                        }
                                    }
                                } else {
                                    Listbox1.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                                    for (int i = 0; i < SelectableItems.Length; i++) {
                                        if (SelectableItems[i].DisplayText != null) {
                                            Listbox1.Items.Add(SelectableItems[i].DisplayText);
                                            if (SelectableItems[i].IsSelected) { Listbox1.SelectedItem = Listbox1.Items[i]; }
                                        }
                                    }
                                    // Only the single-selection list box takes focus.
                                    Listbox1.Focus();
                                }
                            } else {
                                // Without any caption, the uncaptioned Combobox1 is used. Unlike
                                // the other lists, it adds every entry, including those with a
                                // null DisplayText.
                                _ComboboxActive = 1;
                                ShowRow(_CRowNumCombobox1);
                                Combobox1.IsEditable = ComboboxIsEditable;
                                if (WidthSelectList > 0) { Combobox1.MinWidth = WidthSelectList; }
                                if (ComboboxIsEditable && WidthSelectList > 0) { Combobox1.Width = WidthSelectList; }
                                for (int i = 0; i < SelectableItems.Length; i++) {
                                    Combobox1.Items.Add(SelectableItems[i].DisplayText);
                                    if (SelectableItems[i].IsSelected) { Combobox1.SelectedIndex = i; }
                                }
                                if (Combobox1.SelectedIndex < 0) {
                                    if (Combobox1.Width.Equals(double.NaN)) {
                                        if (ComboboxIsEditable) { Combobox1.Width = 100; }
                                        else { Combobox1.MinWidth = 100; }
                                    }
                                }
                                Combobox1.Focus();
                            }
                        }
                    }
                }

                // The picker row is hidden when both the start folder and the title are empty, or
                // when the type is not O, S or D. The helpers use 'X' and '.' to hide it.
                if ((s.Equals("") && FileDialogTitle.Equals("")) || (!FileDialogType.Equals('O') && !FileDialogType.Equals('S') && !FileDialogType.Equals('D'))) { HideRow(_CRowNumFileDirDialog); }
                else {
                    ShowRow(_CRowNumFileDirDialog);
                    _FileDialogType = FileDialogType;
                    TBFileDirDialog.IsReadOnly = FileDialogTextboxIsReadonly;
                    if (FileDialogType.Equals('O')) {
                        _OpenFileDialog.Title = FileDialogTitle;
                        _OpenFileDialog.Filter = FileDialogFilter;
                        _OpenFileDialog.DefaultExt = FileDialogDefaultExtension;
                        // A start file that exists in the start folder is preselected in the open
                        // dialog; otherwise no file name is preset.
                        if (File.Exists(Path.Combine(s, FileDialogFilename))) { _OpenFileDialog.FileName = Path.Combine(s, FileDialogFilename); }
                        else { _OpenFileDialog.FileName = ""; }
                        _OpenFileDialog.InitialDirectory = s;
                        _OpenFileDialog.Multiselect = FileDialogIsMultiselect;
                        _OpenFileDialog.CheckPathExists = true;
                        _OpenFileDialog.AddExtension = true;
                        // The text box starts with the existing file's full path, else the
                        // existing start folder, else empty.
                        if (FileDialogFilename.Equals("")) { if (Directory.Exists(s)) { TBFileDirDialog.Text = s; } else { FileDialogInitialDirectory = @"C:\"; TBFileDirDialog.Text = ""; } }
                        else {
                            if (File.Exists(Path.Combine(s, FileDialogFilename))) { TBFileDirDialog.Text = Path.Combine(s, FileDialogFilename); }
                            else if (Directory.Exists(s)) { TBFileDirDialog.Text = s; }
                            else { FileDialogInitialDirectory = @"c:\"; TBFileDirDialog.Text = ""; }
                        }
                    } else if (FileDialogType.Equals('S')) {
                        // The save picker prompts before overwriting and appends the default
                        // extension when the user omits one.
                        _SaveFileDialog.Title = FileDialogTitle;
                        _SaveFileDialog.Filter = FileDialogFilter;
                        _SaveFileDialog.DefaultExt = FileDialogDefaultExtension;
                        _SaveFileDialog.FileName = FileDialogFilename;
                        _SaveFileDialog.InitialDirectory = s;
                        _SaveFileDialog.CheckPathExists = true;
                        _SaveFileDialog.AddExtension = true;
                        _SaveFileDialog.OverwritePrompt = true;
                        // If the start folder does not exist, the Desktop is used for the text
                        // box. For example, a missing folder with name out.csv shows the Desktop
                        // path joined with out.csv.
                        if (!Directory.Exists(s)) { s = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); }
                        TBFileDirDialog.Text = Path.Combine(s, FileDialogFilename);
                    } else if (FileDialogType.Equals('D')) {
                        // The folder picker starts at the start folder if it exists, otherwise
                        // with no selection, and the text box mirrors that selection.
                        _FolderDialog.Description = FileDialogTitle;
                        _FolderDialog.ShowNewFolderButton = true;
                        _FolderDialog.SelectedPath = s;
                        if (!Directory.Exists(s)) { _FolderDialog.SelectedPath = ""; }
                        TBFileDirDialog.Text = _FolderDialog.SelectedPath;
                    }
                }

                // A non-empty caption shows the single checkbox row with that caption.
                if (!SingleCheckboxCaption.Equals("")) { ShowRow(_CRowNumCheckboxSingle); CheckboxSingle.Content = SingleCheckboxCaption; } else { HideRow(_CRowNumCheckboxSingle); }

                // With both login labels set, the login row replaces the message row, and the left
                // image is moved into the login row so that it stays beside the fields.
                if (!LabelLoginUsername.Equals("") && !LabelLoginPassword.Equals("")) {
                    LblUsername.Content = LabelLoginUsername;
                    LblPassword1.Content = LabelLoginPassword;
                    Grid.SetRow(ImgLeft, _CRowNumLogin);
                    HideRow(_CRowNumMsg);
                    #region Book2
                    HideRow(_CRowNumPassword);
                    ShowRow(_CRowNumLogin);
                    #endregion
                    TBLoginUsername.Focus();
                } else {
                    #region Book2
                    HideRow(_CRowNumLogin);
                    #endregion
                    // With only a password label, the password row is shown. The image moves next
                    // to it only when there is no message; otherwise it stays with the message.
                    if (!LabelLoginPassword.Equals("")) {
                        LblPassword2.Content = LabelLoginPassword;
                        if (Message.Equals("")) {
                            Grid.SetRow(ImgLeft, _CRowNumPassword);
                            HideRow(_CRowNumMsg);
                        }
                        ShowRow(_CRowNumPassword);
                        PWBPassword.Focus();
                    } else {
                        // Without login or password rows, the image returns to the message row,
                        // undoing a move made during an earlier showing.
                        Grid.SetRow(ImgLeft, _CRowNumMsg);
                        HideRow(_CRowNumPassword);
                    }
                }

                // The button row and _CancelEnabled are set after every other row, so the focus
                // SetButtons gives to the default button comes last. That way the button wins over
                // the focus given to a text box or list.
                SetButtons(MessageButton, out _CancelEnabled);

                // OK starts disabled when the checkbox must be ticked first; CheckboxSingleClick
                // enables it later.
                if (sCheckBoxStateDriveOKButton) {
                    BtnOK1.IsEnabled = false;
                    BtnOK2.IsEnabled = false;
                }

                // The rolling marker in the bar's Tag is 1 only for rolling bars. The timer
                // therefore runs only for those and is switched off otherwise.
                if (Progressbar1.Tag != null && Progressbar1.Tag.Equals(1)) { if (_ProgressbarTimer != null) { if (!_ProgressbarTimer.IsEnabled) { _ProgressbarTimer.Start(); } } }
                else { if (_ProgressbarTimer != null) { _ProgressbarTimer.IsEnabled = false; } }

                #region check if owner window is disabled modal
                // The owner's Focusable and IsEnabled values are recorded only for modal or
                // owner-disabling calls, and only if that window is enabled right now. When
                // OwnerWindow is null or disabled, the application's main window is checked
                // instead. The recorded values are restored after the dialog ends.
                Nullable<bool> ownerWindowFocusableInitially = null, ownerWindowIsEnabledInitially = null;
                if (ShowModal || sDisableOwnerWindow) {
                    try {
                        if (OwnerWindow != null && OwnerWindow.IsEnabled) { ownerWindowFocusableInitially = OwnerWindow.Focusable; ownerWindowIsEnabledInitially = OwnerWindow.IsEnabled; }
                        else if (JSWPFGItems.PMainWindow != null && JSWPFGItems.PMainWindow.IsEnabled) { ownerWindowFocusableInitially = JSWPFGItems.PMainWindow.Focusable; ownerWindowIsEnabledInitially = JSWPFGItems.PMainWindow.IsEnabled; }
                    } catch { }
                }
                #endregion

                #region try to display form on top and center of owner window
                try { this.WindowStartupLocation = WindowStartupLocation.CenterOwner; } catch { }
                try { this.Owner = OwnerWindow; } catch { }

                try {
                    // A null OwnerWindow throws here. The catch then tries the main window as
                    // owner, reading its Left to confirm it is usable, and otherwise leaves the
                    // dialog without an owner.
                    if (OwnerWindow.IsEnabled) { if (sDisableOwnerWindow) { OwnerWindow.Focusable = false; OwnerWindow.IsEnabled = false; } }
                } catch {
                    try {
                        try { this.Owner = JSWPFGItems.PMainWindow; double TestLeft = JSWPFGItems.PMainWindow.Left; }
                        catch { try { this.Owner = null; } catch { } }
                        if (sDisableOwnerWindow) { JSWPFGItems.PMainWindow.Focusable = false; JSWPFGItems.PMainWindow.IsEnabled = false; }
                    } catch { try { this.Owner = null; } catch { } }
                }
                #endregion

                #region try to center on screen
                // Without an owner there is nothing to center on, so OnLayoutUpdated positions the
                // window within the shared container rectangle.
                if (this.Owner == null) {
                    try { this.WindowStartupLocation = WindowStartupLocation.Manual; } catch { }
                    this.LayoutUpdated += OnLayoutUpdated;
                }
                #endregion

                if (ShowModal) {
                    try {
                        // Showing a window modally while it is visible fails in WPF, so a visible
                        // window is hidden first.
                        if (_Showing || this.IsVisible) { this.Hide(); }
                        else { _Showing = true; }

                        // If showing with the current owner fails, the owner is dropped and the
                        // modal show is tried once more.
                        try { base.ShowDialog(); } catch { Owner = null; base.ShowDialog(); }

                        #region make the right combobox content return value
                        // After the window closes, the selection and text of the active combo box
                        // become the result values.
                        if (_ComboboxActive.Equals(1)) { _PComboboxSelectedIndex = Combobox1.SelectedIndex; ComboboxText = Combobox1.Text; }
                        else { _PComboboxSelectedIndex = Combobox2.SelectedIndex; ComboboxText = Combobox2.Text; }
                        #endregion
                    } catch { }
                    try {
                        // Restores the owner's recorded state. When OwnerWindow is null the access
                        // throws, and the catch applies the values to the main window, which is
                        // where they were recorded in that case.
                        if (ownerWindowFocusableInitially != null) { OwnerWindow.Focusable = (bool)ownerWindowFocusableInitially; }
                        if (ownerWindowIsEnabledInitially != null) { OwnerWindow.IsEnabled = (bool)ownerWindowIsEnabledInitially; }
                    } catch { try { if (ownerWindowFocusableInitially != null) { JSWPFGItems.PMainWindow.Focusable = (bool)ownerWindowFocusableInitially; } if (ownerWindowIsEnabledInitially != null) { JSWPFGItems.PMainWindow.IsEnabled = (bool)ownerWindowIsEnabledInitially; } } catch { } }
                } else {
                    // The non-modal path counts as showing before Show is called, so
                    // OnLayoutUpdated already positions the first layout pass.
                    _Showing = true;
                    if (ownerWindowFocusableInitially != null || ownerWindowIsEnabledInitially != null) {
                        // The owner's state can only be restored once this non-modal window
                        // closes, so the restore is attached to the Closed event.
                        this.Closed += (closedSender, closedArgs) => {
                            try {
                                if (ownerWindowFocusableInitially != null) { OwnerWindow.Focusable = (bool)ownerWindowFocusableInitially; }
                                if (ownerWindowIsEnabledInitially != null) { OwnerWindow.IsEnabled = (bool)ownerWindowIsEnabledInitially; }
                            } catch { try { if (ownerWindowFocusableInitially != null) { JSWPFGItems.PMainWindow.Focusable = (bool)ownerWindowFocusableInitially; } if (ownerWindowIsEnabledInitially != null) { JSWPFGItems.PMainWindow.IsEnabled = (bool)ownerWindowIsEnabledInitially; } } catch { } }
                        };
                    }
                    try { this.Show(); } catch { Owner = null; this.Show(); }
                    // Without a threaded owner, the method waits until the window has been
                    // measured by calling JSGItems.Sleep repeatedly, so callers get a laid-out
                    // window.
                    if (_OwnerThreadedGenericDialog == null) { while (this.ActualWidth <= 0) { JSGItems.Sleep(10, 10, false); } }
                }
                // For modal calls this is the button the user chose. For non-modal calls it is
                // usually None, because the result was reset above and no click has happened yet.
                return PModalResult;
            } catch (Exception ex) {
                // Only the exception message is logged, and as an error it is shown in a message
                // box; the caller receives Error.
                _Log(ELogMsgType.Error, ELogPriority.High, "ShowDialog", ex.Message);
                return EDialogResult.Error;
            }
        }
        #endregion
    }
}
