/*
 * Holds process-wide WPF state and helpers, reached through one registered instance and many
 * static members. The main window, resource path roots and theme colors live in static fields.
 * Setting the foreground or either background color stores it, persists a changed value when
 * file-based configuration is active, broadcasts a refresh command, and pushes the color into
 * GenericDialog, NotificationWindow and the application resources. ProjectInitialization needs
 * JSGItems.PJSGItems to exist; it assigns ShowErrorMessage as the JSGItems error-box delegate and
 * loads translations into the shared JSGItems.PTranslations table, which
 * UpdateResourceDictionaryTranslations can then copy into application resources. Other helpers
 * decode PNG and icon images, convert colors, sleep while pumping messages and report thread
 * details, and two binding converters map null to a number and back.
 */
#region Using directives

using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Threading;
using System.Resources;

using System.Windows.Media;
using System.Windows.Controls;
using System.Resources;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.IO;
using System.Reflection;

using Selneto.Framework.Common;

#endregion

namespace Selneto.Framework.WPF
{
    /// <summary>
    /// Summary description for JSWPFGItems.
    /// </summary>
    public class JSWPFGItems
    {
        #region Variables and definitions

        // common attributes
        public static readonly string CVersionStr = "01.00.00.00";
        /// <summary>
        /// Prefix for log entries written through _Log and for the error captions of the
        /// constructor and ProjectInitialization, so log text keeps this value even if the class is
        /// renamed.
        /// </summary>
        public static readonly string CClassname = "JSWPFGItems";
        /// <summary>
        /// Resolved once during type initialization; it is the assembly containing this class and
        /// the one ProjectInitialization reads the embedded general translation file from.
        /// </summary>
        public static readonly System.Reflection.Assembly CExecutingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        /// <summary>
        /// The simple assembly name without version or culture, which becomes the assembly segment
        /// of the remote pack URI root below.
        /// </summary>
        public static readonly string CAssemblyName = CExecutingAssembly.GetName().Name;

        // Instance
        private static JSWPFGItems _PJSWPFGItems = null;
        /// <summary>
        /// Single-instance slot filled by the constructor on first construction; ShowErrorMessage
        /// checks it to choose between the themed dialog and a plain MessageBox. The setter is
        /// public, so it can also be replaced or cleared from outside.
        /// </summary>
        public static JSWPFGItems PJSWPFGItems
        {
            set
            {
                _PJSWPFGItems = value;
            }
            get
            {
                return _PJSWPFGItems;
            }
        }

        /// <summary>
        /// Backing field for PMainWindow; ShowErrorMessage passes it as dialog owner and
        /// DebugThreadInfos uses its dispatcher for the UI-thread check.
        /// </summary>
        private static Window _PMainWindow = null;

        /// <summary>
        /// Pack URI root for resources compiled into this assembly, in the form slash, assembly
        /// name, ";Component/", root directory name, slash. It is built during type initialization,
        /// so it stays fixed for the process.
        /// </summary>
        public static readonly string PRemoteURIResourcesRootPath = "/" + CAssemblyName + ";Component/" + JSGItems.CResourcesRootDirName + "/";
 
        /// <summary>
        /// Remote URI's should be: "/(Assembly Name);Component/to-resource-relative-to-Package-Directory"
        /// </summary>
        public static string PDefaultNamespace = "";
        /// <summary>
        /// Manifest resource names use dots where folders would use slashes, so this joins
        /// PDefaultNamespace and the root directory name with dots. TrimEnd('.') makes a trailing
        /// dot harmless: "A.B" and "A.B." both give "A.B." followed by the root name and a final
        /// dot. With the empty default namespace the result begins with a bare dot.
        /// </summary>
        public static string PRootPathForEmbeddedResources
        {
            get
            {
                return PDefaultNamespace.TrimEnd('.') + "." + JSGItems.CResourcesRootDirName + ".";
            }
        }

        // folder for all embedded image resources
        public static string PImagesPathForEmbeddedResources
        {
            get
            {
                // Dot-terminated like its root, so callers append only the image file name to get
                // a full manifest resource name.
                return PRootPathForEmbeddedResources + JSGItems.CResourcesSubDirNameImages + ".";
            }
        }

        public static string PLocalURIResourcesRootPath = "/" + JSGItems.CResourcesRootDirName + "/";

        // folder for all remote image resources
        public static string PImagesPathForRemoteURIResources
        {
            get
            {
                // Slash-separated counterpart of the embedded images path; it begins with '/' as
                // GetResourceImage expects after its prefix and ends with '/' so a file name can
                // be appended directly.
                return PRemoteURIResourcesRootPath + JSGItems.CResourcesSubDirNameImages + "/";
            }
        }

        // folder for all local image resources
        public static string PImagesPathForLocalURIResources
        {
            get
            {
                // Same layout as the remote images path, but without the assembly segment.
                return PLocalURIResourcesRootPath + JSGItems.CResourcesSubDirNameImages + "/";
            }
        }


        /// <summary>
        /// Theme base color: a plain field behind a plain getter and setter, with none of the
        /// persistence or refresh steps the three colors below perform.
        /// </summary>
        private static System.Windows.Media.Color _PCustomThemeBaseColor = System.Windows.Media.Color.FromRgb(159, 191, 231);
        public static System.Windows.Media.Color PCustomThemeBaseColor
        {
            set
            {
                _PCustomThemeBaseColor = value;
            }
            get
            {
                return _PCustomThemeBaseColor;
            }
        }

        private static System.Windows.Media.Color _PCustomForegroundColor = System.Windows.Media.Color.FromRgb(0, 0, 0);
        public static System.Windows.Media.Color PCustomForegroundColor
        {
            set
            {
                // only for change detection
                bool wChanged = _PCustomForegroundColor != value;

                // The field is written before the side effects below, so anything they trigger
                // that reads the getter already sees the new color.
                _PCustomForegroundColor = value;

                // persist color
                if (wChanged && JSConfigManager.PJSConfigManager != null
                    && JSConfigManager.PJSConfigManager.PTypeOfConfigArchive == JSConfigManager.ETypeOfConfigArchive.ConfigFileBased)
                {
                    // Only a real change is written to the preference store, and only when a
                    // config manager exists and archives to a config file; otherwise this setter
                    // persists nothing. ColorToString produces the stored text.
                    JSConfigManager.PJSConfigManager.SetStringPreference(
                        true, JSGItems.CKeyCustomForegroundColor, JSGItems.ColorToString(_PCustomForegroundColor));
                }

                // Tell managed IntenalProcesses (aggregated processes) to refresh Colors
                JSGItems.A0100SendCommand(JSGItems.CIPCMessageCommandRefreshColor);

                // Update dynamic resource and all bound elements which are using this Color !
                GenericDialog.PCustomForegroundBrushColor = _PCustomForegroundColor;
                NotificationWindow.PCustomForegroundBrushColor = _PCustomForegroundColor;
                // Replacing the application resource under this key is what reaches elements that
                // look the color up dynamically. This call, the two window updates and the refresh
                // command run on every assignment, even when the value is unchanged; only
                // persistence is gated on a change.
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary("CustomForegroundColor", _PCustomForegroundColor);
            }
            get
            {
                return _PCustomForegroundColor;
            }
        }

        private static System.Windows.Media.Color _PCustomBackgroundColor1 = System.Windows.Media.Color.FromRgb(159, 191, 231);
        public static System.Windows.Media.Color PCustomBackgroundColor1
        {
            set
            {
                // only for change detection
                bool wChanged = _PCustomBackgroundColor1 != value;

                // Same sequence as the foreground setter: store first, persist a change for
                // file-based config, broadcast the refresh, then push to both window types and the
                // "CustomBackgroundColor1" resource.
                _PCustomBackgroundColor1 = value;

                // persist color
                if (wChanged && JSConfigManager.PJSConfigManager != null
                    && JSConfigManager.PJSConfigManager.PTypeOfConfigArchive == JSConfigManager.ETypeOfConfigArchive.ConfigFileBased)
                {
                    JSConfigManager.PJSConfigManager.SetStringPreference(
                        true, JSGItems.CKeyCustomBackgroundColor1, JSGItems.ColorToString(_PCustomBackgroundColor1));
                }

                // Tell managed IntenalProcesses (aggregated processes) to refresh Colors
                JSGItems.A0100SendCommand(JSGItems.CIPCMessageCommandRefreshColor);

                // Update dynamic resource and all bound elements which are using this Color !
                GenericDialog.PCustomBackgroundLinearGradientBrushColor1 = _PCustomBackgroundColor1;
                NotificationWindow.PCustomBackgroundLinearGradientBrushColor1 = _PCustomBackgroundColor1;
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary("CustomBackgroundColor1", _PCustomBackgroundColor1);
            }
            get
            {
                return _PCustomBackgroundColor1;
            }
        }

        private static System.Windows.Media.Color _PCustomBackgroundColor2 = System.Windows.Media.Color.FromRgb(101,145,205);
        public static System.Windows.Media.Color PCustomBackgroundColor2
        {
            set
            {
                // only for change detection
                bool wChanged = _PCustomBackgroundColor2 != value;

                // Same store, persist, broadcast and push sequence as the two setters above, keyed
                // to "CustomBackgroundColor2".
                _PCustomBackgroundColor2 = value;

                // persist color
                if (wChanged && JSConfigManager.PJSConfigManager != null
                    && JSConfigManager.PJSConfigManager.PTypeOfConfigArchive == JSConfigManager.ETypeOfConfigArchive.ConfigFileBased)
                {
                    JSConfigManager.PJSConfigManager.SetStringPreference(
                        true, JSGItems.CKeyCustomBackgroundColor2, JSGItems.ColorToString(_PCustomBackgroundColor2));
                }

                // Tell managed IntenalProcesses (aggregated processes) to refresh Colors
                JSGItems.A0100SendCommand(JSGItems.CIPCMessageCommandRefreshColor);

                // Update dynamic resource and all bound elements which are using this Color !
                GenericDialog.PCustomBackgroundLinearGradientBrushColor2 = _PCustomBackgroundColor2;
                NotificationWindow.PCustomBackgroundLinearGradientBrushColor2 = _PCustomBackgroundColor2;
                JSWPFGItems.UpdateOrAddApplicationResourceDictionary("CustomBackgroundColor2", _PCustomBackgroundColor2);
            }
            get
            {
                return _PCustomBackgroundColor2;
            }
        }

        public static Window PMainWindow 
        {
            set
            {
                try
                {
                    // Stored before anything else, so the field changes even if the size copy
                    // below throws. Assigning null stores null, then reading ActualHeight throws
                    // and the exception is only logged.
                    _PMainWindow = value;

                    // ActualHeight stays 0 until the window has been laid out, so a window
                    // assigned before it is shown is stored without touching the shared size and
                    // position. Once laid out, height, left and top are copied to JSGItems and
                    // GenericDialog together; this setter copies them only at the moment of
                    // assignment.
                    if (_PMainWindow.ActualHeight > 0)
                    {
                        // set main window height - BE VERY CAREFUL WITH DIALOG HEIGHT AND MINHEIGHT LIMITS!
                        JSGItems.PMainWindowHeight = _PMainWindow.ActualHeight; // e.g. 768
                        GenericDialog.PContainerHeight = _PMainWindow.ActualHeight; // e.g. 768
                        JSGItems.PMainWindowLeft = _PMainWindow.Left;
                        GenericDialog.PContainerLeft = _PMainWindow.Left;
                        JSGItems.PMainWindowTop = _PMainWindow.Top;
                        GenericDialog.PContainerTop = _PMainWindow.Top;
                        // Width is copied only when it is positive too; a window with ActualHeight
                        // 768 and ActualWidth 0 updates height and position but keeps whatever
                        // width was stored before.
                        if (_PMainWindow.ActualWidth > 0)
                        {
                            JSGItems.PMainWindowWidth = _PMainWindow.ActualWidth;
                            GenericDialog.PContainerWidth = _PMainWindow.ActualWidth;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a null window, is logged under the name PMainWindow
                    // and not rethrown to the caller.
                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "PMainWindow", ex.Message);
                }
            }
            get
            {
                try
                {
                    return _PMainWindow;
                }
                catch
                {
                    return null;
                }
            }
        }

        static Nullable<bool> _PingIPStatus = null;

        JSInstallationManager _PJSInstallationManager = null;

        #endregion

        #region Properties

        public JSInstallationManager PJSInstallationManager
        {
            set
            {
                _PJSInstallationManager = value;
            }
            get
            {
                return _PJSInstallationManager;
            }
        }

        #endregion

        #region Constuctors and Destructors

        /// <summary>
        /// Constructor
        /// </summary>
        public JSWPFGItems()
        {
            try
            {
                // Only the first instance is registered. A later one shows an error but is still
                // constructed, and the static slot keeps pointing at the first instance.
                if (PJSWPFGItems != null)
                {
                    // Show critical error message
                    JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.UserError, JSGItems.ELogPriority.Highest, CClassname, "Try to create JSWPFGItems a second time !");
                }
                else
                {
                    // Define Instance
                    PJSWPFGItems = this;
                }

                // Use CurrentCulture at least to show date and time correctly !
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
            }
            catch (System.Exception ex)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CClassname, ex.Message);
            }
        }

        #endregion

        #region Logging

        /// <summary>
        /// To log for class JSWPFGItems
        /// </summary>
        /// <param name="sLogMsgType"></param>
        /// <param name="sLogPriority"></param>
        /// <param name="sMethodname"></param>
        /// <param name="sMessage"></param>
        public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, string sMethodname, string sMessage)
        {
            try
            {
                // Wraps the class and method names in angle brackets and hands them to
                // JSGItems.LogIPC; if logging itself throws, the error is shown in a dialog so it
                // is not dropped.
                JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
            }
            catch (System.Exception ex)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.High, "<" + CClassname + "._Log>", ex.Message);
            }
        }

        #endregion

        #region General methodmanagement

        /// <summary>
        /// Requires JSGItems.PJSGItems to have been created beforehand; without it the method shows
        /// an error and returns false.
        /// </summary>
        public bool ProjectInitialization()
        {
            try
            {
                // Without the JSGItems instance neither the delegate hook nor PCurrentLanguage is
                // available, so initialization stops before either is used.
                if (JSGItems.PJSGItems == null)
                {
                    JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CClassname + ".ProjectInitialization", "JSGItems.PJSGItems is null !");
                    return false;
                }

                // Set delegates so that JSIPC will work from here !
                JSGItems.PShowErrorMessageBoxDelegate = new JSGItems.DShowErrorMessageBox(ShowErrorMessage);

                // Texts of the language JSGItems.ProjectInitialization has just set, from the
                // embedded general translation file (English is the fallback)
                ReadTranslations("", CExecutingAssembly, PRootPathForEmbeddedResources + JSGItems.PNameOfGeneralTranslationFile, JSGItems.PJSGItems.PCurrentLanguage);
                // Reached even when no translation file was found, because ReadTranslations
                // catches its own failures; true means only that setup ran. The empty URI argument
                // above sends ReadTranslations down its manifest-resource branch.
                return true;
            }
            catch (System.Exception ex)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, CClassname + ".ProjectInitialization", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// To show critical messages (with ErrorDialog)
        /// </summary>
        /// <param name="sMessage"></param>
        public static void ShowErrorMessage(string sMessage)
        {
            try
            {
                // The themed dialog is used only once an instance is registered; before the
                // constructor has run, a plain MessageBox with the Hand icon is shown instead.
                if (PJSWPFGItems != null)
                {
                    // Created with the error symbol, OK as the only button and PMainWindow as
                    // owner.
                    ThreadedGenericDialog wTGW = new ThreadedGenericDialog(sMessage, GenericDialog.ESymbolImage.Error, JSGItems.EMessageButton.OK, PMainWindow, System.Windows.HorizontalAlignment.Left, "", false, false, null, "", "", "", false, false, GenericDialog.EAnimationType.None, JSGItems.EDialogResult.OK, true);
                    // There is no timeout: the caller stays in this loop until PDialogResult
                    // equals OK, calling JSGItems.Sleep(100, 50, true) between checks.
                    while (!wTGW.PDialogResult.Equals(JSGItems.EDialogResult.OK))
                    {
                        JSGItems.Sleep(100, 50, true);
                    }
                    wTGW.HideDialog(PMainWindow, true);
                }
                else
                {
                    System.Windows.MessageBox.Show(sMessage, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch
            {
                // Any failure in the dialog path falls back to the same plain MessageBox, so the
                // text is still shown.
                System.Windows.MessageBox.Show(sMessage, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Pumps the Windows Forms message queue once through Application.DoEvents; failures are
        /// logged at low priority instead of thrown, so Sleep can call it after every slice without
        /// guarding.
        /// </summary>
        public static void DoEvents(bool sAsynchron)
        {
            try
            {
                // whatever this is doing for WPF (in the API code it only calls StartCycle() for WinForms Messags)
                System.Windows.Forms.Application.DoEvents();
            }
            catch (System.Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "DoEvents", ex.Message);
            }
        }

        /// <summary>
        /// This sleeps in slices of SubInterval, capped at MilliSeconds, and can pump messages
        /// after each slice. Because the loop test is &lt;=, it runs one extra slice. For example,
        /// 100 and 50 gives slices at 0, 50 and 100, for 150 ms in total. If MilliSeconds is 0,
        /// a single Thread.Sleep(0) runs. A SubInterval of 0 uses MilliSeconds as the slice. A
        /// negative SubInterval makes Thread.Sleep throw, and the catch then pumps once.
        /// </summary>
        public static void Sleep(int MilliSeconds, int SubInterval, bool WithDoEvents = true, bool AsynchronEvents = false)
        {
            try
            {
                int dynSubInterval = SubInterval;
                // A slice longer than the total is cut down to the total. For example, Sleep(30,
                // 100) uses 30 ms slices, and with the <= test it runs two of them for about 60
                // ms.
                if (dynSubInterval > MilliSeconds || dynSubInterval == 0)
                {
                    dynSubInterval = MilliSeconds;
                }

                int CumSubInterval = 0;
                // A negative MilliSeconds fails this test at once, so the call returns without
                // sleeping or pumping.
                while (CumSubInterval <= MilliSeconds)
                {
                    System.Threading.Thread.Sleep(dynSubInterval);

                    // Do WithDoEvents
                    if (WithDoEvents)
                    {
                        JSWPFGItems.DoEvents(AsynchronEvents);
                    }

                    // Advancing by at least 1 keeps the loop finite when the slice is 0, which
                    // happens only when MilliSeconds is 0.
                    CumSubInterval += Math.Max(dynSubInterval, 1);
                }
            }
            catch (System.Exception)
            {
                // Do WithDoEvents
                if (WithDoEvents)
                {
                    JSWPFGItems.DoEvents(AsynchronEvents);
                }
            }
        }

        /// <summary>
        /// convert WinForms RGB Color to WPF RGB Color
        /// </summary>
        /// <param name="sColor"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color ConvertIntoWPFColor(System.Drawing.Color sColor)
        {
            try
            {
                // All four channels are copied one to one, alpha included, so a half-transparent
                // WinForms color stays half-transparent; the Black fallback below is reached only
                // if this copy throws.
                System.Windows.Media.Color wColor = new System.Windows.Media.Color();
                wColor.A = sColor.A;
                wColor.R = sColor.R;
                wColor.G = sColor.G;
                wColor.B = sColor.B;

                return wColor;

            }
            catch
            {
            }
            return System.Windows.Media.Colors.Black;
        }

        /// <summary>
        /// convert WPF RGB Color to WinForms RGB Color
        /// </summary>
        /// <param name="sColor"></param>
        /// <returns></returns>
        public static System.Drawing.Color ConvertIntoWPFColor(System.Windows.Media.Color sColor)
        {
            try
            {
                // FromArgb takes alpha first, and every byte channel passes through unchanged;
                // (128, 255, 0, 0) stays a half-transparent red.
                System.Drawing.Color wColor = System.Drawing.Color.FromArgb(sColor.A, sColor.R, sColor.G, sColor.B);

                return wColor;

            }
            catch
            {
            }
            return System.Drawing.Color.Black;
        }

        /// <summary>
        /// Reads the translations for the given language
        /// </summary>
        public void ReadTranslations(
            string sTranslationResourceURI, Assembly sResourceAssembly, 
            string sPathToEmbeddedTranslationResource, JSGItems.ELanguage sLanguageToBeRead)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "ReadTranslations", "");

                // A null assembly falls back to the one containing this class.
                Assembly wResourceAssembly = sResourceAssembly; // default
                if (wResourceAssembly == null)
                {
                    wResourceAssembly = Assembly.GetExecutingAssembly(); // if not passed with parameter
                }

                // a local resourcedictionary where translation items are read into first
                ResourceDictionary wResourceDictionary = new ResourceDictionary();

                // Suffix for the base file: "en" for every language except EnglishUS, EnglishCA
                // and EnglishZA, so other languages first load the English base and are overlaid
                // in the second pass. With EnglishCA, a path ending in General.xaml becomes
                // General_en-ca.xaml; Replace changes every ".xaml" in the string, not only the
                // one at the end.
                string wLanguageTag = "en";
                if (sLanguageToBeRead == JSGItems.ELanguage.EnglishUS)
                {
                    wLanguageTag = "en-us";
                }
                else if (sLanguageToBeRead == JSGItems.ELanguage.EnglishCA)
                {
                    wLanguageTag = "en-ca";
                }
                if (sLanguageToBeRead == JSGItems.ELanguage.EnglishZA)
                {
                    wLanguageTag = "en-za";
                }
                
                // chained catch
                try
                {
                    // A non-empty URI wins and is loaded through ResourceDictionary.Source; only
                    // an empty URI reads the manifest resource. A missing resource yields a null
                    // stream, which XamlReader.Load rejects, so that case also lands in the catch
                    // below.
                    if (sTranslationResourceURI != "")
                    {
                        wResourceDictionary.Source = new Uri(sTranslationResourceURI.Replace(".xaml", "_" + wLanguageTag + ".xaml"));
                    }
                    else
                    {
                        using (Stream wStream = wResourceAssembly.GetManifestResourceStream(sPathToEmbeddedTranslationResource.Replace(".xaml", "_" + wLanguageTag + ".xaml")))
                        {
                            wResourceDictionary = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(wStream);
                        }
                    }
                }
                catch
                {
                    // chained catch
                    try
                    {
                        // Retries with the plain "en" file, so a missing General_en-ca.xaml falls
                        // back to General_en.xaml. If this also fails, the error is swallowed and
                        // the merge below works with whatever the dictionary holds, which in the
                        // embedded branch is the empty one created above.
                        wLanguageTag = "en";
                        if (sTranslationResourceURI != "")
                        {
                            wResourceDictionary.Source = new Uri(sTranslationResourceURI.Replace(".xaml", "_" + wLanguageTag + ".xaml"));
                        }
                        else
                        {
                            using (Stream wStream = wResourceAssembly.GetManifestResourceStream(sPathToEmbeddedTranslationResource.Replace(".xaml", "_" + wLanguageTag + ".xaml")))
                            {
                                wResourceDictionary = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(wStream);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // fill translations table
                TranslationItem wTranslationItem = null;
                // Base entries always replace existing PTranslations entries, so when two reads
                // share a key, the later file wins.
                if (wResourceDictionary.Keys != null)
                {
                    foreach (object wKey in wResourceDictionary.Keys)
                    {
                        try
                        {
                            // A value that is not a TranslationItem throws here; it is logged with
                            // its key and the loop moves on to the next key.
                            wTranslationItem = (TranslationItem)wResourceDictionary[wKey];
                            if (wTranslationItem != null)
                            {
                                if (JSGItems.PTranslations.ContainsKey(wKey))
                                {
                                    JSGItems.PTranslations[wKey] = wTranslationItem;
                                }
                                else
                                {
                                    JSGItems.PTranslations.Add(wKey, wTranslationItem);
                                }
                            }
                        }
                        catch (System.Exception ex3)
                        {
                            _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "ReadJSTranslationItems", " key = " + wKey + ", Message=" + ex3.Message);
                        }
                    }
                }

                // Now check for language resource
                string wLastKey = "";
                try
                {
                    // The second pass runs only for languages other than the four English
                    // variants, which the base file alone serves.
                    switch (sLanguageToBeRead)
                    {
                        case JSGItems.ELanguage.EnglishUK:
                            {
                               break;
                            }
                        case JSGItems.ELanguage.EnglishCA:
                            {
                               break;
                            }
                        case JSGItems.ELanguage.EnglishZA:
                            {
                                break;
                            }
                        default:
                            {
                                // EnglishUS is excluded inside default rather than in its own
                                // case, with the same effect as the three cases above.
                                if (sLanguageToBeRead == JSGItems.ELanguage.EnglishUS)
                                {
                                    break;
                                }

                                // chained catch
                                try
                                {
                                    // The language suffix comes from LanguageToStrAbbreviation,
                                    // first with its last argument false and, if that load fails,
                                    // with true, so two naming forms are tried before giving up.
                                    if (sTranslationResourceURI != "")
                                    {
                                        wResourceDictionary.Source = new Uri(sTranslationResourceURI.Replace(".xaml", "_" + JSGItems.LanguageToStrAbbreviation(sLanguageToBeRead, "", false) + ".xaml"));
                                    }
                                    else
                                    {
                                        using (Stream wStream = wResourceAssembly.GetManifestResourceStream(sPathToEmbeddedTranslationResource.Replace(".xaml", "_" + JSGItems.LanguageToStrAbbreviation(sLanguageToBeRead, "", false) + ".xaml")))
                                        {
                                            wResourceDictionary = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(wStream);
                                        }
                                    }
                                }
                                catch
                                {
                                    // chained catch
                                    try
                                    {
                                        if (sTranslationResourceURI != "")
                                        {
                                            wResourceDictionary.Source = new Uri(sTranslationResourceURI.Replace(".xaml", "_" + JSGItems.LanguageToStrAbbreviation(sLanguageToBeRead, "", true) + ".xaml"));
                                        }
                                        else
                                        {
                                            using (Stream wStream = wResourceAssembly.GetManifestResourceStream(sPathToEmbeddedTranslationResource.Replace(".xaml", "_" + JSGItems.LanguageToStrAbbreviation(sLanguageToBeRead, "", true) + ".xaml")))
                                            {
                                                wResourceDictionary = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(wStream);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // In the manifest-resource branch, if both loads fail the
                                // dictionary still holds the base entries from the first pass;
                                // they are merged again under the rule below and every key ends up
                                // mapped to the same item as before.
                                if (wResourceDictionary.Keys != null)
                                {
                                    foreach (object wKey in wResourceDictionary.Keys)
                                    {
                                        try
                                        {
                                            wTranslationItem = (TranslationItem)wResourceDictionary[wKey];
                                            if (wTranslationItem != null)
                                            {
                                                if (JSGItems.PTranslations.ContainsKey(wKey))
                                                {
                                                    if (((TranslationItem)JSGItems.PTranslations[wKey]).T != "") // overwrite only existing and non-empty resources
                                                    {
                                                        JSGItems.PTranslations[wKey] = wTranslationItem;
                                                    }
                                                }
                                                else
                                                {
                                                    JSGItems.PTranslations.Add(wKey, wTranslationItem);
                                                }
                                            }

                                            // store for exception handling
                                            if (!wKey.ToString().Equals(""))
                                            {
                                                // wLastKey is updated only after an entry is
                                                // handled, so when an entry throws, the logged Last
                                                // Key names the entry before the failing one.
                                                wLastKey = wKey.ToString();
                                            }
                                        }
                                        catch (System.Exception ex2)
                                        {
                                            _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "ReadJSTranslationItems", " Last Key = " + wLastKey + "\nMessage=" + ex2.Message);
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
                catch (System.Exception ex1)
                {
                    // An error outside the per-entry handling ends the language pass; entries
                    // already merged stay, and the delegate step below still runs.
                    _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "ReadTranslations", " Last Key = " + wLastKey + "\nMessage=" + ex1.Message);
                }

                // Update the translation with the update translation callback
                if (JSGItems.PJSGItems != null && JSGItems.PJSGItems.PUpdateTranslationDelegate != null)
                {
                    // The delegate runs over every entry in the shared table, not just the ones
                    // read by this call, so an item that this call did not replace passes through
                    // it again. A delegate that throws for one text leaves that text unchanged and
                    // the loop continues.
                    foreach (TranslationItem wTI in JSGItems.PTranslations.Values)
                    {
                        try
                        {
                            wTI.T = JSGItems.PJSGItems.PUpdateTranslationDelegate(wTI.T);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            catch (System.Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "ReadTranslations", ex.Message);
            }
        }

        /// <summary>
        /// ResourceDictionary items are updated according the updated PTranslations table (Key/Value hash)
        /// </summary>
        /// <returns></returns>
        public bool UpdateResourceDictionaryTranslations()
        {
            string wResourceKey = "";

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "UpdateResourceDictionaryTranslations", "");

                // BeginInit and EndInit bracket the batch of writes; EndInit sits in finally so
                // the dictionary is closed even when the loop throws.
                System.Windows.Application.Current.Resources.BeginInit();

                // Keys are read as strings, so a non-string key in PTranslations throws, the
                // method returns false, and resources written before it stay. Each stored value is
                // the result of JSGItems.Translate for the key, not the TranslationItem itself.
                foreach (string wKey in JSGItems.PTranslations.Keys)
                {
                    wResourceKey = wKey;

                    // normal way to raise PropertyChanged
                    if (System.Windows.Application.Current.Resources.Contains(wKey))
                    {
                        System.Windows.Application.Current.Resources[wKey] = JSGItems.Translate(wKey);
                    }
                    else
                    {
                        System.Windows.Application.Current.Resources.Add(wKey, JSGItems.Translate(wKey));
                    }
                }

                return true;

            }
            catch (System.Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "UpdateResourceDictionaryTranslations", ex.Message);
                return false;
            }
            finally
            {
                System.Windows.Application.Current.Resources.EndInit();
            }
        }

        /// <summary>
        /// Merges two sources into sExistingResourceDictionary: every entry of
        /// sNewResourceDictionary first, then every TranslationItem of sTranslations, so a
        /// translation wins when both carry the same key. A null source is skipped; returns false
        /// on any error, keeping the entries already written.
        /// </summary>
        public bool UpdateResourceDictionaryItems(ResourceDictionary sExistingResourceDictionary, ResourceDictionary sNewResourceDictionary, Hashtable sTranslations)
        {
            string wResourceKey = "";

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "UpdateResourceDictionaryItems", "");

                sExistingResourceDictionary.BeginInit();

                // ResourceItems
                wResourceKey = "";
                if (sNewResourceDictionary != null)
                {
                    foreach (object wKeyObj in sNewResourceDictionary.Keys)
                    {
                        // normal way to raise PropertyChanged
                        if (sExistingResourceDictionary.Contains(wKeyObj))
                        {
                            sExistingResourceDictionary[wKeyObj] = sNewResourceDictionary[wKeyObj];
                        }
                        else
                        {
                            sExistingResourceDictionary.Add(wKeyObj, sNewResourceDictionary[wKeyObj]);
                        }
                    }
                }

                // TranslationItems
                if (sTranslations != null)
                {
                    foreach (DictionaryEntry wDicEntry in sTranslations)
                    {
                        TranslationItem wTI = wDicEntry.Value as TranslationItem;
                        // The resource key is the item's own Key, not the hashtable key. A value
                        // that is not a TranslationItem gives null here, the Key access throws,
                        // and the method returns false.
                        wResourceKey = wTI.Key;

                        // Overwrite
                        if (sExistingResourceDictionary.Contains(wResourceKey))
                        {
                            sExistingResourceDictionary[wResourceKey] = wTI;
                        }
                        else
                        {
                            sExistingResourceDictionary.Add(wResourceKey, wTI);
                        }
                    }
                }

                return true;

            }
            catch (System.Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Normal, "UpdateResourceDictionaryItems", ex.Message);
                return false;
            }
            finally
            {
                sExistingResourceDictionary.EndInit();
            }
        }

        /// <summary>
        /// Replaces the value under an existing key or adds a new one; replacing keeps the key
        /// present throughout, and DynamicResource references pick up the new value. The color
        /// setters above use it with keys such as "CustomForegroundColor".
        /// </summary>
        public static void UpdateOrAddApplicationResourceDictionary(string sResourceKey, object sResource)
        {
            try
            {
                if (System.Windows.Application.Current.Resources.Contains(sResourceKey))
                {
                    System.Windows.Application.Current.Resources[sResourceKey] = sResource;
                }
                else
                {
                    System.Windows.Application.Current.Resources.Add(sResourceKey, sResource);
                }
            }
            catch
            {
                System.Windows.Application.Current.Resources.Add(sResourceKey, sResource);
            }
        }

        /// <summary>
        /// GetEmbeddedResourceImage
        /// </summary>
        /// <param name="sPathToEmbeddedImagesResource"></param>
        /// <returns></returns>
        public static ImageSource GetEmbeddedResourceImage(Assembly sResourceAssembly, string sPathToEmbeddedImagesResource)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetEmbeddedResourceImage", "");

                Assembly wResourceAssembly = sResourceAssembly; // default
                if (wResourceAssembly == null)
                {
                    wResourceAssembly = Assembly.GetExecutingAssembly(); // if not passed with parameter
                }

                Stream wStream = JSGItems.GetStreamOfEmbeddedResource(sResourceAssembly, sPathToEmbeddedImagesResource);
                // A missing resource returns null before any decoding is attempted.
                if (wStream == null)
                {
                    return null;
                }

                // The data is decoded as PNG only; any other format throws in the decoder and the
                // method returns null, as it does on every failure. Frames[0] is the image a PNG
                // stream decodes to.
                PngBitmapDecoder wPngBitmapDecoder = new PngBitmapDecoder(wStream, BitmapCreateOptions.None, BitmapCacheOption.Default);

                return wPngBitmapDecoder.Frames[0];

            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// GetResourceImage
        /// </summary>
        /// <param name="sPathToImageResource"></param>
        /// <returns></returns>
        public static ImageSource GetResourceImage(string sPathToImageResource)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetResourceImage", "");

                PngBitmapDecoder wPngBitmapDecoder = new PngBitmapDecoder(new Uri("pack://application:,,," + sPathToImageResource), BitmapCreateOptions.None, BitmapCacheOption.Default);

                return wPngBitmapDecoder.Frames[0];

            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// GetApplicationIconResource
        /// </summary>
        /// <param name="sIconResourceStream"></param>
        /// <returns></returns>
        public static BitmapFrame GetApplicationIconResource (Stream sIconResourceStream)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "GetApplicationIconResource", "");

                // The icon makes a round trip through System.Drawing: it is loaded from the
                // caller's stream, saved into memory, then decoded by WPF.
                Icon wIcon = new Icon(sIconResourceStream);

                MemoryStream iconStream = new MemoryStream();
                wIcon.Save(iconStream);
                // Save leaves the position at the end of the data, so without rewinding
                // BitmapFrame.Create would start reading at the end.
                iconStream.Seek(0, SeekOrigin.Begin);

                return BitmapFrame.Create(iconStream);

            }
            catch (System.Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "GetApplicationIconResource, Error :", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// IsGUI-Thread
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsGUIThread (Window sWindow)
        {
            try
            {
                // Compares the window's dispatcher thread with the calling thread. A null window
                // throws and yields false, so false does not distinguish another thread from a
                // missing window.
                return sWindow.Dispatcher.Thread.Equals(System.Threading.Thread.CurrentThread);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// DebugThreadInfos
        /// </summary>
        /// <param name="threadName"></param>
        public static void DebugThreadInfos(string threadName)
        {
            Thread thread = System.Threading.Thread.CurrentThread;
            string str = string.Format("Thread information (" + threadName + ") : ", new object[0]) +
                string.Format(" is background: {0}", thread.IsBackground) +
                string.Format(", is Thread Pool: {0}", thread.IsThreadPoolThread) +
                string.Format(", Thread ID: {0}", thread.ManagedThreadId);
            // The UI-thread flag is added only when a main window is set; CheckAccess is true when
            // the caller runs on that window's dispatcher thread.
            if (PMainWindow != null)
            {
                str += string.Format(", is UI-Thread : {0}", PMainWindow.Dispatcher.CheckAccess().ToString());
            }

            Console.WriteLine(str);
        }

        #endregion
    }

    /// <summary>
    /// Converts a null value into -1 and back
    /// </summary>
    public class NullIntToNegOneConverter : IValueConverter
    {
        /// <summary>
        /// Null becomes the boxed int -1; any other value passes through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return -1;
                }
                return value;
            }
            catch
            {
                return -1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                int wValue;
                // The value is parsed from its text, so both the int -1 and the string "-1" map
                // back to null; for other numbers the original object is returned, not the parsed
                // int. A null value makes ToString throw, and the catch returns that null.
                if (int.TryParse(value.ToString(), out wValue))
                {
                    if (wValue == -1)
                    {
                        return null;
                    }
                    return value;
                }
                return value;
            }
            catch
            {
                return value;
            }
        }
    }

    /// <summary>
    /// Converts a null value into 0 and back
    /// </summary>
    public class NullDoubleToNegOneConverter : IValueConverter
    {
        /// <summary>
        /// Null becomes the int literal 0, boxed as an Int32 and not a double; any other value
        /// passes through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return 0;
                }
                return value;
            }
            catch
            {
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                double wValue;
                // Any text that parses to zero, such as "0" or "-0", is returned as null, so a
                // zero entered in the target reaches the source as null; other values come back as
                // the original object.
                if (double.TryParse(value.ToString(), out wValue))
                {
                    if (wValue == 0d)
                    {
                        return null;
                    }
                    return value;
                }
                return value;
            }
            catch
            {
                return value;
            }
        }
    }
}
