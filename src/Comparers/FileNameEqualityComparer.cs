using System.Collections.Generic;
using FileBrowser.Models;

namespace FileBrowser.Comparers
{
    /// <summary>
    /// Two nodes are equal when their NodeName matches exactly, with case, as in
    /// DirectoryList.Contains.
    /// </summary>
    public class FileNameEqualityComparer : IEqualityComparer<FileNodeInfo>
    {
        public bool Equals(FileNodeInfo x, FileNodeInfo y)
        {
            return x.NodeName == y.NodeName;
        }

        public int GetHashCode(FileNodeInfo obj)
        {
            return obj.NodeName.GetHashCode();
        }
    }
}
