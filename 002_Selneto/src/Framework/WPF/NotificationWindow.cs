/*
 * Holds process-wide defaults for the notification window's colours and image locations. They are
 * public static fields, so an assignment affects every reader from then on, and the initial values
 * below apply until something changes them.
 */
using System.Reflection;

namespace Selneto.Framework.WPF
{
    /// <summary>
    /// Colours and image resource locations of the notification window, set alongside those of
    /// GenericDialog (JSWPFGItems colour setters, PrivPItems.ProjectInitialization).
    /// </summary>
    public class NotificationWindow
    {
        #region Statics

        public static System.Windows.Media.Color PCustomForegroundBrushColor = System.Windows.Media.Color.FromRgb(0, 0, 0);
        /// <summary>
        /// The two gradient stops run from a lighter blue (159, 191, 231) to a darker one (101,
        /// 145, 205); FromRgb sets alpha to 255, so both stops are opaque.
        /// </summary>
        public static System.Windows.Media.Color PCustomBackgroundLinearGradientBrushColor1 = System.Windows.Media.Color.FromRgb(159, 191, 231);
        public static System.Windows.Media.Color PCustomBackgroundLinearGradientBrushColor2 = System.Windows.Media.Color.FromRgb(101, 145, 205);
        public static string PDefaultURIPathForImageResources = "";
        public static string PDefaultPathForEmbeddedImageResources = "";
        /// <summary>
        /// GetExecutingAssembly runs once, when the class is initialised, and yields the assembly
        /// that contains NotificationWindow, not the application's, until a caller assigns another.
        /// </summary>
        public static Assembly PDefaultAssemblyOfEmbeddedResources = Assembly.GetExecutingAssembly();
        public static Assembly PAssemblyContainingLogo = Assembly.GetExecutingAssembly();
        public static string PLogoImagePath = "";

        #endregion
    }
}
