using System.Collections.Generic;
using FileBrowser.Models;

namespace FileBrowser.Comparers
{
    /// <summary>
    /// Orders nodes by NodeName with an ordinal comparison, so sorting the source and target
    /// conflict arrays with it pairs them up by index.
    /// </summary>
    public class FileNameComparer : IComparer<FileNodeInfo>
    {
        public int Compare(FileNodeInfo x, FileNodeInfo y)
        {
            return string.CompareOrdinal(x.NodeName, y.NodeName);
        }
    }
}
