/*
 * Keeps one static, app-wide observable list of file and folder entries, so anything bound to it
 * sees each Clear and Add; Contains answers by name.
 */
using System.Collections.ObjectModel;

namespace FileBrowser.Models
{
    public class DirectoryList
    {
        public static ObservableCollection<FileNodeInfo> AllFilesAndFolders = new ObservableCollection<FileNodeInfo>();

        public static void Clear()
        {
            AllFilesAndFolders.Clear();
        }

        public static void Add(FileNodeInfo fi)
        {
            AllFilesAndFolders.Add(fi);
        }

        /// <summary>
        /// Scans the whole list and compares with ==, which is exact and case-sensitive, so "A.txt"
        /// does not match "a.txt"; an empty list gives false.
        /// </summary>
        public static bool Contains(string NodeName)
        {
            foreach (FileNodeInfo nodeinfo in AllFilesAndFolders)
            {
                if (nodeinfo.NodeName == NodeName)
                    return true;
            }
            return false;
        }
    }
}
