using System.Windows;
using System.Windows.Markup;

namespace Selneto.Framework.WPF
{
    /// <summary>
    /// Handler shapes for passing one or a batch of messages between threads.
    /// </summary>
    public delegate void MessageEvent(object sender, ThreadMessage message);
    public delegate void MessagesEvent(object sender, ThreadMessages messages);
}
