using System.Windows.Controls;

namespace FileBrowser.Controls
{
    /// <summary>
    /// Shown while a transfer runs; the page sets its Title and closes it when the transfer ends.
    /// </summary>
    public class WaitDialog : ChildWindow
    {
    }
}
