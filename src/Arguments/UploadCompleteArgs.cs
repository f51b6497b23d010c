using FileBrowser.Controls;

namespace FileBrowser.Arguments
{
    /// <summary>
    /// State for one upload request. Count is the number of files still to be uploaded after
    /// this one, so the callback that sees 0 closes the wait dialog.
    /// </summary>
    public class UploadCompleteArgs
    {
        public UploadCompleteArgs(uint count, WaitDialog waitDlg)
        {
            Count = count;
            WaitDlg = waitDlg;
        }

        public uint Count { get; set; }

        public WaitDialog WaitDlg { get; set; }
    }
}
