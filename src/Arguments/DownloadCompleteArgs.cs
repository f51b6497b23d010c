using System.Windows.Controls;
using FileBrowser.Controls;

namespace FileBrowser.Arguments
{
    /// <summary>
    /// State for a download request: where to save the file and which wait dialog to close.
    /// </summary>
    public class DownloadCompleteArgs
    {
        public SaveFileDialog SaveFileDlg { get; set; }

        public WaitDialog WaitDlg { get; set; }
    }
}
