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
            if (object.ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return string.Equals(x.NodeName, y.NodeName);
        }

        public int GetHashCode(FileNodeInfo obj)
        {
            if (obj == null || obj.NodeName == null)
            {
                return 0;
            }
            return obj.NodeName.GetHashCode();
        }
    }
}
