/*
 * Models one bindable entry of a directory listing: kind, name, path, size, modification time and
 * an icon picked from the name's extension. Renaming goes through the NodeName setter. It
 * validates the name against the shared DirectoryList and character rules. It then starts an
 * asynchronous server move and updates name and path at once. RenameOperationComplete later
 * restores the old values and shows an error if the move failed, or refreshes the icon if it
 * succeeded.
 */
using System;
using ni.auth.client;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Text.RegularExpressions;
using NationalInstruments.Web;
using System.IO;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Media;
using FileBrowser.Arguments;
using FileBrowser.Exceptions;


namespace FileBrowser.Models
{
    public class FileNodeInfo: INotifyPropertyChanged
    {
        public enum Nodetype { Folder, File };
        /// <summary>
        /// GetFileType maps extensions onto these values and yields unknown for any name it cannot
        /// match.
        /// </summary>
        public enum Filetype{ text, log, html, css, image, xml, exe, dll, config, ini, zip, binary, vi, llb, lvproj, lvlib, lvctl, unknown};

        private BitmapImage _nodeIcon;
        /// <summary>
        /// Set once in the constructor; the NodeName setter refuses any rename while this is
        /// Folder.
        /// </summary>
        public Nodetype NodeType;
        /// <summary>
        /// Raw name as stored; the constructor, InternalSetNodeName and the rename rollback write
        /// it directly, so none of them validate or raise PropertyChanged.
        /// </summary>
        private string _NodeName;
        public event PropertyChangedEventHandler PropertyChanged;

        public FileNodeInfo(Nodetype type, string nodename, string fullpath, string size, string modtime)
        {
            // Folders get one fixed closed-folder icon; files get an icon chosen from the
            // extension of nodename.
            if (type == Nodetype.Folder)
            {
                NodeIcon = new BitmapImage(new Uri("Images/Folder_closed.png", UriKind.Relative));
                NodeType = Nodetype.Folder;
            }
            else
            {
                // SetFileIcon reads only the name passed in, so it can run before NodeType is
                // assigned.
                SetFileIcon(nodename);
                NodeType = Nodetype.File;
            }

            FullPath = fullpath;
            // Writing the field rather than NodeName keeps construction from running the rename
            // checks or calling the server.
            _NodeName = nodename;
            try
            {
                // Size arrives as text; any parse failure sets it to 0, e.g. "1024" gives 1024
                // while null, "", "abc", "-1" or a value above ulong.MaxValue all give 0.
                Size = ulong.Parse(size);
            }
            catch (Exception)
            {
                Size = 0;
            }

            // Kept exactly as supplied; it is never parsed.
            ModTime = modtime;
        }

        public BitmapImage NodeIcon {
            get { return _nodeIcon; }

            set
            {
                _nodeIcon = value;
                // Raising the change lets a bound image refresh when the icon is replaced after a
                // successful rename.
                OnPropertyChanged("NodeIcon");
            }
        }

        /// <summary>
        /// The node's own name, followed through renames: every "%5C" becomes a backslash, so
        /// "logs%5Ca.txt" displays as "logs\a.txt".
        /// </summary>
        public string NodeDisplayName 
        { 
         get { return _NodeName.Replace("%5C", "\\"); }
        }

        public string FullPath 
        { 
         get; 
         set; 
        }

        public ulong Size
        {
         get; 
         set;
        }

        public string ModTime { get; set; }

      // do not use this except to set the name of this file
      // to a value that is already known to be valid without
      // having to perform the rigorous checks this class
      // does internally. Also note that the FileNode.NodeName
      // property will return this same value until it is 
      // changed, so most of the usages in this class are
      // going to return the same string as this function

      public void InternalSetNodeName(string nodeName)
      {
          _NodeName = nodeName;
      }
      
      /// <summary>
      /// Only a value different from the current name does anything; checks run in order and the
      /// first failure throws, e.g. "ü.txt" fails the ASCII check before any other.
      /// </summary>
      public string NodeName
        {
            get { return _NodeName; }
            
            set 
            {
                if (value != _NodeName)
                {
                    // Split before anything changes, so element 0 is the parent directory of the
                    // old path; it builds both the move target and the rollback path.
                    string[] dirfile = App.PathHelper.Split(FullPath);

                    // Looks only at names now in DirectoryList.AllFilesAndFolders, with exact,
                    // case-sensitive comparison.
                    if (DirectoryList.Contains(value))
                    {
                        throw new FileAlreadyExistsException(StringLibrary.ErrorDuplicateFileNameText);
                    }

                    // Matches any character above U+007F.
                    if (Regex.Match(value, @"[^\u0000-\u007F]").Success)
                    {
                         throw new FileNameNotPermittedException(StringLibrary.FileNameContainsNonAsciiCharactersErrorMessageText);
                    }

                    // Escaping puts \ / : * ? < > | into the character class as literals; a single
                    // match such as "a?b.txt" is enough to reject.
                    if (Regex.Match(value, "[" + Regex.Escape(@"\/:*?<>|") + "]+").Success)
                    {
                        throw new FileNameNotPermittedException(StringLibrary.FileNameContainsBadCharsErrorMessageText);
                    }    

                    // This comes after the name checks, so a folder given a bad name reports the
                    // name error first.
                    if (NodeType == Nodetype.Folder)
                    {
                        throw new InvalidOperationException(StringLibrary.CannotRenameFolderErrorMessage);
                    }

                    // now that all checks are done, do the rename

                    NIAuthenticator auth = NIAuthenticator.Instance;
                    
                    // The client builds its requests through the authenticator's CreateWebRequest.
                    FilesystemClient fsc =  new FilesystemClient(auth.CreateWebRequest);
                    // The context keeps the old name, new name and parent directory for the
                    // callback, because the fields below are overwritten before the server
                    // answers.
                    RenameCompletedArgs context = new RenameCompletedArgs();
                    
                    context.NewName = value;
                    context.Path = dirfile[0];
                    context.OldName = _NodeName;
                    
                    // Moves from the current FullPath to the parent joined with the new name; the
                    // result comes back to RenameOperationComplete with the context as state.
                    fsc.MoveFileAsync(App.HttpScheme, App.ServerIP , FullPath, App.PathHelper.Join(dirfile[0],value), true, RenameOperationComplete, context);
                    
                    // Name and path change as soon as the move is started, without waiting for the
                    // result; only the callback can undo them.
                    _NodeName = value;
                    FullPath = App.PathHelper.Join( dirfile[0], _NodeName);
                }
            }
        }

        /// <summary>
        /// Called when the move finishes; it closes any response stream, then either rolls back or
        /// refreshes the icon.
        /// </summary>
        private void RenameOperationComplete(int errorCode, string errorString, Stream response, object state)
        {
            RenameCompletedArgs args = state as RenameCompletedArgs;
            if (response != null)
            {
                response.Close();
            }

            // Zero means success; any other code rolls back and appends errorString to the dialog
            // text.
            if (errorCode != 0)
            {
                // reset name to old, it was not successfully changed
                _NodeName = args.OldName;
                // The old path is rebuilt from the saved parent and old name, because FullPath
                // already holds the new path.
                FullPath = App.PathHelper.Join(args.Path, args.OldName);
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + errorString, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
            else
            {
                // Set the new icon
                SetFileIcon(args.NewName);
            }
        }

        /// <summary>
        /// Starts from document.png, so unknown and any type without a case keep that icon; e.g.
        /// renaming "a.txt" to "a.zip" swaps file2.png for zipfile.png.
        /// </summary>
        private void SetFileIcon(string filename)
        {
            Filetype type = GetFileType(filename);
            string filepath = "Images/document.png";

            switch (type)
            {
                // Plain text, logs and .conf files share one icon.
                case Filetype.text:
                case Filetype.log:
                case Filetype.config:
                    filepath = "Images/file2.png";
                    break;
                
                case Filetype.ini:
                    filepath = "Images/ini.png";
                    break;

                // html, css, xml and binary name document.png again, the same as the default.
                case Filetype.html:
                case Filetype.css:
                case Filetype.xml:
                    filepath = "Images/document.png";
                    break;

                case Filetype.image:
                    filepath = "Images/image.png";
                    break;

                case Filetype.exe:
                    filepath = "Images/EXE.png";
                    break;

                case Filetype.dll:
                    filepath = "Images/DLL.png";
                    break;

                case Filetype.zip:
                    filepath = "Images/zipfile.png";
                    break;

                case Filetype.binary:
                    filepath = "Images/document.png";
                    break;

                case Filetype.vi:
                    filepath = "Images/VI.png";
                    break;

                case Filetype.llb:
                    filepath = "Images/llb.png";
                    break;

                case Filetype.lvlib:
                    filepath = "Images/lvlibrary.png";
                    break;

                case Filetype.lvproj:
                    filepath = "Images/lvproject.png";
                    break;
                case Filetype.lvctl:
                    filepath = "Images/xctl.png";
                    break;
            }

            // Assigning through NodeIcon raises its change notification.
            NodeIcon = new BitmapImage(new Uri(filepath, UriKind.Relative));
        }

        /// <summary>
        /// Uses only the text after the last dot: "a.b.vi" gives vi, "README" and "a." give
        /// unknown, ".ini" gives ini, "x.tar.gz" gives unknown.
        /// </summary>
        private Filetype GetFileType(string filename)
        {
            Filetype type = Filetype.unknown;

            int n = filename.LastIndexOf('.');
            if (n >= 0)
            {
                string filext = filename.Substring(n+1);

                // Each comparison ignores case under the current culture, so "LOG" counts as log;
                // zip also covers xap and lvws, image covers jpg, png, gif and ico, and ctl maps
                // to lvctl.
                if (filext.Equals("exe", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.exe;
                
                else if (filext.Equals("txt", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.text;

                else if (filext.Equals("log", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.log;

                else if (filext.Equals("htm", StringComparison.CurrentCultureIgnoreCase) ||
                    filext.Equals("html", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.html;

                else if (filext.Equals("css", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.css;

                else if (filext.Equals("jpg", StringComparison.CurrentCultureIgnoreCase) ||
                    filext.Equals("png", StringComparison.CurrentCultureIgnoreCase) ||
                    filext.Equals("gif", StringComparison.CurrentCultureIgnoreCase) ||
                    filext.Equals("ico", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.image;

                else if (filext.Equals("xml", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.xml;

                else if (filext.Equals("dll", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.dll;

                else if (filext.Equals("conf", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.config;

                else if (filext.Equals("ini", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.ini;

                else if (filext.Equals("zip", StringComparison.CurrentCultureIgnoreCase) ||
                    filext.Equals("xap", StringComparison.CurrentCultureIgnoreCase) ||
                    filext.Equals("lvws", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.zip;

                else if (filext.Equals("sys", StringComparison.CurrentCultureIgnoreCase) ||
                    filext.Equals("bin", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.binary;

                else if (filext.Equals("vi", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.vi;

                else if (filext.Equals("llb", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.llb;

                else if (filext.Equals("lvproj", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.lvproj;

                else if (filext.Equals("lvlib", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.lvlib;

                else if(filext.Equals("ctl", StringComparison.CurrentCultureIgnoreCase))
                    type = Filetype.lvctl;
            }

            // Still unknown when there is no dot or no extension matched.
            return type;
        }

        public void OnPropertyChanged(string prop)
      {
         // The null check covers the case where nothing has subscribed.
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(prop));
      }
    }
}
