using System.Windows.Controls;

namespace FileBrowser.Controls
{
    /// <summary>
    /// A folder tree node's header: the icon and name of the FileNodeInfo it inherits as its DataContext.
    /// </summary>
    public partial class FolderNode : UserControl
    {
        public FolderNode()
        {
            InitializeComponent();
        }
    }
}
