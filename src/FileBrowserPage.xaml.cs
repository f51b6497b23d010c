using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Web;
using FileBrowser.Dialogs;
using System.IO;
using System.Xml.Linq;
using FileBrowser.Models;
using System.Windows.Threading;
using System.Linq;
using Path;
using System.Windows.Input;
using System.Windows.Navigation;
using FileBrowser.Controls;
using FileBrowser.Comparers;
using ni.auth.client;
using DynamicNavigation;
using FileBrowser.ViewModels;
using FileBrowser.Arguments;

namespace FileBrowser
{
    public partial class FileBrowserPage : DynamicPage
    {
        /// <summary>
        /// The object carries the paths of one delete request into its callback, which uses them to
        /// remove the folders afterwards.
        /// </summary>
        private class DeletedFilesAndFolders
        {
            public IEnumerable<String> Files;
            public IEnumerable<String> Folders;
        }

        #region Private Constants
        // A dummy tag used to indicate when we might want to do lazy loading.
        private const string DummyNodeTag = "dummyNode_314159";
        // Double click threshold in milliseconds.
        private const int DoubleClickThreshold = 1000;
        /// <summary>
        /// The permission names are matched against the authenticator's list without regard to
        /// case.
        /// </summary>
        private const string ReadPermission = "FSRead";
        private const string WritePermission = "FSWrite";
        private const string DeletePermission = "FSDelete";
        /// <summary>
        /// The prefix is added again for each clash when pasting into the source folder. For
        /// example, "a" becomes "Copy-a", and then "Copy-Copy-a" if that exists too.
        /// </summary>
        private const string CopyConflictPrefix = "Copy-";
        #endregion


        #region Private Member Variables
        // A few private variables that aren't parameterized by editParams.
        private string _currentFileBrowserPath = "";
        private string _fileSeparator = "";
        // Create an rootFolderData object to give it some information
        // for the file details grid.  These aren't used anywhere else.
        private FileNodeInfo _rootFolderData = new FileNodeInfo(FileNodeInfo.Nodetype.Folder, "/", "/c/", "0", "0");
        // Create the root folder and assign it some properties.
        // These members need to be class members so they can be
        // updated from multiple spots.
        private TreeViewItem _rootFolder = new TreeViewItem();
        // DispatcherTimers to turn single left clicks into double left clicks.
        // I would use a single MouseLeftButtonClicked event, but the WP7 app bar
        // generates one also when a button is pressed.
        private DispatcherTimer _doubleClickTimer;
        // Prevents the OnSelectionChanged functions from being called reduntantly.
        private bool _repopulatingFileBrowser;

        //Match focus states with the current state of the page
        private bool _treeHasFocus;
        private bool _gridHasFocus;

        // Store the state of which item is currently selected.
        private string _selectedItem = "";

        private FileBrowser.Models.EditOperation _editOperation = new EditOperation();

        // Conflict Resoultion cheat.  Used to repeat last action on multiple conflicts.
        private bool _repeatConflictResolution;
        private ConflictResoutionDialog.ConflictResolutionType _conflictResolutionType = ConflictResoutionDialog.ConflictResolutionType.Skip;

        // Used to view the file while it is being edited in the RichTextBox.
        private string _editingFile = "";

        // NI Authenticator client instance
        NIAuthenticator _authClient = NIAuthenticator.Instance;

        private bool _canWrite, _canRead, _canDelete;

        // Local flag for editing in progress
        private bool _isGridEditing;

        // Main ViewModel
        private FileBrowser.ViewModels.RootViewModel _mainViewModel = new RootViewModel();
        #endregion
        #region Page Navigation and Setup

        public FileBrowserPage()
        {
            InitializeComponent();

            // The device address and scheme come from the URI the application was loaded from.
            // Every FilesystemClient request reuses them, so they must be set before the first
            // listing starts below.
            App.ServerIP = (new Uri(Application.Current.Host.Source.AbsoluteUri)).GetComponents(UriComponents.StrongAuthority,
                                                                                                UriFormat.UriEscaped);
            App.HttpScheme = (new Uri(Application.Current.Host.Source.AbsoluteUri)).GetComponents(UriComponents.Scheme,
                                                                                                   UriFormat.UriEscaped) + "://";



            // "/c/" is the provisional root. SetCurrentDirectory replaces it once the server's
            // first listing shows the path style.
            this._rootFolder.Tag = "/c/";
            _rootFolder.DataContext = _rootFolderData;
            _rootFolder.Header = new FolderNode();
            _rootFolder.Expanded += new RoutedEventHandler(FolderExpanded);
            _folderTree.Items.Add(_rootFolder);
            // The first request lists the root folder so the tree has content before any user
            // action.
            StartTreeNavigation(_rootFolder);

            // Initialize the file details grid.
            _fileDetailsGrid.ItemsSource = DirectoryList.AllFilesAndFolders;

            // Start up the double click timer.
            _doubleClickTimer = new DispatcherTimer();
            _doubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, DoubleClickThreshold);
            _doubleClickTimer.Tick += new EventHandler(DoubleClickTimerTick);

            // Hook up the ViewModel for the ApplicationBar buttons
            _layoutRoot.DataContext = _mainViewModel;

            // Hook up localizable labels in code
            _fileDetailsGrid.Columns[0].Header = StringLibrary.FileNameColumnTitle;
            _fileDetailsGrid.Columns[1].Header = StringLibrary.FileSizeColumnTitle;
            _fileDetailsGrid.Columns[2].Header = StringLibrary.ModDateColumnTitle;

            // Permissions are read once now and again whenever the authenticator reports a change.
            // Until then all three flags stay false.
            if (_authClient != null)
            {
                _authClient.PermissionsChanged += new NIAuthenticator.PermissionsChangedEventHandler(FBPermissionsChanged);
                SetPermissionsState(_authClient.Permissions);
            }
        }

        #endregion

        #region GUI Element Event Handlers

        private void FileDetailsGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            _isGridEditing = true;
        }

        private void FileDetailsGridCellEditEnded(object sender, DataGridCellEditEndedEventArgs e)
        {
            _isGridEditing = false;
        }

        private void FileDetailsGridBindingValidationError(object sender, ValidationErrorEventArgs e)
        {
        }

        private void FileDetailsGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Gives the details grid focus when it gets clicked.  This allows following delete operations
            // to act on the detials grid and not the folder tree unexpectedly.
            DataGrid detailsGrid = sender as DataGrid;
            detailsGrid.Focus();
        }

        private void FileDetailsGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                DataGrid dataGrid = sender as DataGrid;

                // A zero width means the grid has not been laid out yet, so there is nothing to
                // distribute.
                if (dataGrid.RenderSize.Width != 0)
                {
                    // Figure out how much space has to be redistributed.
                    double totalSizeNow = 0;
                    foreach (DataGridColumn column in dataGrid.Columns)
                    {
                        totalSizeNow += column.ActualWidth;
                    }
                    // Any width left over after the columns is split evenly among them. The 18 px
                    // allowance is kept out of the share. For example, a 618 px grid with columns
                    // totalling 450 gives (618-18-450)/3 = 50 px extra to each column.
                    double sizeChange = dataGrid.RenderSize.Width - 18 - totalSizeNow;
                    // Distribute the px equally across the columns.
                    foreach (DataGridColumn column in dataGrid.Columns)
                    {
                        column.Width = new DataGridLength(column.ActualWidth + (sizeChange / dataGrid.Columns.Count));
                    }
                }
            }
            catch (Exception)
            {
                // EAT IT!
            }
        }

        private void FolderTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView thisTV = sender as TreeView;
            StartFileDetailsNavigation(((TreeViewItem)thisTV.SelectedItem).Tag.ToString());
        }

        private void FileDetailsGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid thisDG = sender as DataGrid;
            SetToolbarButtonState(thisDG.SelectedItems);
        }

        private void FileDetailsGridMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Don't compare with e.ClickCount because of silly WP7 functionality
            // that fires a MouseLeftButtonDown event from other stuff on the page.
            DataGrid thisDG = sender as DataGrid;
            // A double click is two mouse-ups within DoubleClickThreshold ms with no mouse
            // movement between them. The first mouse-up starts the timer, and the tick or a mouse
            // move stops it. ClickCount is not used.
            if (_doubleClickTimer.IsEnabled)
            {
                _doubleClickTimer.Stop();
                // A double click on the grid's empty area with no row selected does nothing.
                FileNodeInfo data = (FileNodeInfo)thisDG.SelectedItem;
                if (data == null)
                {
                    return;
                }

                // If it is a folder we are done...
                if (data.NodeType == FileNodeInfo.Nodetype.Folder)
                {
                    StartFileDetailsNavigation(data.FullPath);
                }

                // ... if it is a file either edit it or download it ...
                else
                {
                    // An editable text file opens in the editor. Any other file is downloaded.
                    // Either action happens only with read permission.
                    if (FileIsEditable(data.NodeName) && _canRead)
                    {
                        EditSelectedFile();
                    }
                    else if (_canRead)
                    {
                        DownloadSelectedFile();
                    }
                }
            }
            else
            {
                _doubleClickTimer.Start();
            }
        }

        private void FileDetailsGridMouseMove(object sender, MouseEventArgs e)
        {
            //If the mouse moves, we no longer can have a double-click
            if (_doubleClickTimer.IsEnabled)
            {
                _doubleClickTimer.Stop();
            }
        }

        private void EditButtonClick(object sender, RoutedEventArgs e)
        {
            EditSelectedFile();
        }

        private void UploadFileButtonClick(object sender, RoutedEventArgs e)
        {
            UploadFile();
        }

        private void DownloadFileButtonClick(object sender, RoutedEventArgs e)
        {
            DownloadSelectedFile();
        }

        private void DeleteFileButtonClick(object sender, RoutedEventArgs e)
        {
            StartDelete();
        }

        private void CopyFileButtonClick(object sender, RoutedEventArgs e)
        {
            SetupCopyFiles();
        }

        private void PasteFileButtonClick(object sender, RoutedEventArgs e)
        {
            SetupPasteFile();
        }

        private void CutFileButtonClick(object sender, RoutedEventArgs e)
        {
            SetupCutFiles();
        }

        private void FileDetailsGridKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts act only with Control alone held. Each one checks the matching button, so
            // the same permission rules apply to keys and buttons.
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.C && CopyFileButton.IsEnabled)
                {
                    SetupCopyFiles();
                    return;
                }
                if (e.Key == Key.X && CutFileButton.IsEnabled)
                {
                    SetupCutFiles();
                    return;
                }
                if (e.Key == Key.V && PasteFileButton.IsEnabled)
                {
                    SetupPasteFile();
                    return;
                }
            }
            else
            {
                // Help accessibility by permitting deleting with delete key
                switch (e.Key)
                {
                    case Key.Delete:
                        // Delete is ignored while a cell is being edited. Otherwise the key
                        // pressed inside the rename text box would delete the selected item.
                        if (DeleteFileButton.IsEnabled && !_isGridEditing)
                        {
                            StartDelete();
                            // Marking the key handled stops the grid from processing Delete as
                            // well. In the tree, the key is left unhandled on purpose.
                            e.Handled = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void FolderTreeKeyDown(object sender, KeyEventArgs e)
        {
            TreeView tree = sender as TreeView;
            TreeViewItem tvi = tree.SelectedItem as TreeViewItem;

            switch (e.Key)
            {
                case Key.Delete:
                    // The tree's own key handling still runs afterwards because e.Handled is never
                    // set here.
                    if (DeleteFileButton.IsEnabled)
                    {
                        DeleteFolder(tvi.Tag.ToString(), true);
                    }
                    break;
                default:
                    break;
            }
            // Intentionally fall out to allow tree.OnKeyDown
        }

        private void RenameFileButtonClick(object sender, RoutedEventArgs e)
        {
            // See FileDetailsGridCellEditEnded for operation completion
            _fileDetailsGrid.BeginEdit(); 
        }

        private void CreateDirButtonClick(object sender, RoutedEventArgs e)
        {
            StartCreateDir(_currentFileBrowserPath);
        }

        private void CreateFileButtonClick(object sender, RoutedEventArgs e)
        {
            StartCreateFile();
        }

        private void FileDetailsGridGotFocus(object sender, RoutedEventArgs e)
        {
            // File details pane got focus, set the internal state to
            // match the other GUI element's state.
            _gridHasFocus = true;
            _treeHasFocus = false;

            DataGrid thisDG = sender as DataGrid;
            SetToolbarButtonState(thisDG.SelectedItems);
        }

        private void FolderTreeGotFocus(object sender, RoutedEventArgs e)
        {
            // Folter tree list got focus, set the internal state to
            // match the other GUI element's state.
            _treeHasFocus = true;
            _gridHasFocus = false;

            TreeView tv = sender as TreeView;
            SetToolbarButtonState(tv.SelectedItem);
        }

        #endregion

        #region Navigation Helper Functions

        /// <summary>
        /// If the operation hasn't been done yet, retrieve a directory list for a new child folder...
        /// </summary>
        private void FolderExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            if (!TreeItemHasBeenExpanded(tvi))
            {
                // The placeholder is removed before the listing request, so the real subfolders
                // added by PopulateFolderTree are the only children.
                tvi.Items.Clear();
                StartTreeNavigation(tvi);
            }
        }

        /// <summary>
        /// Syncs the treeview selected item with the file details grid.
        /// Works by searching for the file path in the XAML elements' name
        /// field against the current file path.  The name field is used
        /// to store the file's full path.  If a match is found the match is
        /// moved into view and selected.
        /// </summary>
        /// <param name="fullPath">The absolute path for which to sync the GUI.</param>
        private void SyncTreeView(string fullPath)
        {
            TreeViewItem node = (TreeViewItem)_folderTree.FindName(fullPath);
            if (node != null)
            {
                List<Object> parentPath = new List<Object>();
                parentPath.Insert(0, node);
                if (node.Parent is TreeViewItem)
                {
                    // The ancestors are collected from the node upward and each one is inserted at
                    // the front. The array handed to ExpandPath therefore runs root-first, ending
                    // with the node itself.
                    for (object parent = node.Parent; parent != null && parent is TreeViewItem; parent = ((TreeViewItem)parent).Parent)
                    {
                        parentPath.Insert(0, parent);
                    }
                }
                _folderTree.ExpandPath(parentPath.ToArray());
                _folderTree.SelectItem(node);
            }
        }

        /// <summary>
        /// Set the button state in given the current folder selection.
        /// </summary>
        /// <param name="selectedObject">The currently selected object.</param>
        private void SetToolbarButtonState(object selectedObject)
        {
            // Every call starts from the no-selection state. Buttons are then enabled only as the
            // selection and the _canRead, _canWrite and _canDelete flags allow. _selectedItem ends
            // up empty whenever no single path applies.
            _selectedItem = string.Empty;
            // Always allow uploading, creating a new directory, and creating a file, except if read-only
            UploadFileButton.IsEnabled = _canWrite;
            CreateDirButton.IsEnabled = _canWrite;
            CreateFileButton.IsEnabled = _canWrite;

            // In the common case where selectedObject == null, disable these functions
            DownloadFileButton.IsEnabled = false;
            DeleteFileButton.IsEnabled = false;
            EditFileButton.IsEnabled = false;
            RenameFileButton.IsEnabled = false;
            CopyFileButton.IsEnabled = false;
            CutFileButton.IsEnabled = false;

            // If a folder is selected you can't download, edit nor rename the files, but you can do the others
            if (selectedObject != null)
            {
                if (selectedObject is TreeViewItem)
                {
                    TreeViewItem tvi = selectedObject as TreeViewItem;
                    _selectedItem = tvi.Tag.ToString();
                    // The root folder node can never be offered for deletion from the tree.
                    if (tvi != _rootFolder)
                    {
                        DeleteFileButton.IsEnabled = _canDelete;
                    }
                    CreateDirButton.IsEnabled = _canWrite;
                    CreateFileButton.IsEnabled = _canWrite;
                }
                else if (selectedObject is FileNodeInfo)
                {
                    // A single item selected - could be a file or a folder
                    FileNodeInfo fni = selectedObject as FileNodeInfo;
                    _selectedItem = fni.FullPath;

                    if (fni.NodeType == FileNodeInfo.Nodetype.File)
                    {
                        // If a file is selected we can do all operations...
                        DownloadFileButton.IsEnabled = _canRead;
                        DeleteFileButton.IsEnabled = _canDelete;
                        EditFileButton.IsEnabled = _canRead;
                        // Renaming and cutting require delete permission because both remove the
                        // old name. Copying requires only write permission.
                        RenameFileButton.IsEnabled = _canDelete;
                        CopyFileButton.IsEnabled = _canWrite;
                        CutFileButton.IsEnabled = _canDelete;
                    }
                    else if (fni.NodeType == FileNodeInfo.Nodetype.Folder)
                    {
                        // ... some things you can't do with a folder selected...
                        if (_selectedItem != _rootFolder.Name)
                        {
                            DeleteFileButton.IsEnabled = _canDelete;
                        }
                    }
                }
                else if (selectedObject is System.Collections.IList)
                {
                    var itemList = selectedObject as System.Collections.IList;
                    if (itemList != null)
                    {

                        // Be very conservative with editing operations when multiple items are selected.
                        // This code adds everything but Download as an option if one and only one FILE is selected.
                        // Downloading multiple files is supported.

                        List<FileNodeInfo> filesSelected = new List<FileNodeInfo>();

                        List<FileNodeInfo> foldersSelected = new List<FileNodeInfo>();

                        // Each item is cast to FileNodeInfo, so the list must hold only grid rows.
                        foreach (FileNodeInfo fni in itemList)
                        {
                            if (fni.NodeType == FileNodeInfo.Nodetype.File)
                            {
                                filesSelected.Add(fni);
                            }
                            else if (fni.NodeType == FileNodeInfo.Nodetype.Folder)
                            {
                                foldersSelected.Add(fni);
                            }
                        }

                        int fileCount = filesSelected.Count;
                        int folderCount = foldersSelected.Count;

                        // Files only: copy, cut and delete apply to any number of them. Edit,
                        // rename and download need exactly one file. Any folder in the selection
                        // leaves only delete, and only when the root is not part of it.
                        if (fileCount > 0 && folderCount <= 0)
                        {
                            if (fileCount == 1)
                            {
                                _selectedItem = filesSelected.First().FullPath;
                                EditFileButton.IsEnabled = _canRead;
                                RenameFileButton.IsEnabled = _canDelete;
                                DownloadFileButton.IsEnabled = _canRead;
                            }
                            DeleteFileButton.IsEnabled = _canDelete;
                            CopyFileButton.IsEnabled = _canWrite;
                            CutFileButton.IsEnabled = _canDelete;

                        }
                        else if (folderCount > 0)
                        {
                            var specialFolders = foldersSelected.Where(folder => folder.FullPath == _rootFolder.Name);
                            if (specialFolders.Count() == 0)
                            {
                                DeleteFileButton.IsEnabled = _canDelete;
                            }
                        }
                    }
                }
            }
        }

        #endregion



        #region Populate GUI Functions

        /// <summary>
        /// Requests a directory listing in XML to populate the file browser.
        /// </summary>
        private void StartTreeNavigation(TreeViewItem tvi)
        {

            FilesystemClient client = new FilesystemClient(this._authClient.CreateWebRequest);
            _mainViewModel.Updating = true;
            client.DirectoryListAsync(App.HttpScheme, App.ServerIP, tvi.Tag.ToString(), FilesystemClient.ListFormat.xml, true, false, true, false, false, 0, PopulateFolderTree, tvi);
        }

        /// <summary>
        /// The callback for the async web request.  Populates the TreeView with directory information.
        /// </summary>
        /// <param name="errorCode">The result code from the directory list operation.</param>
        /// <param name="errorString">String containing the like the errorsCode key string value.</param>
        /// <param name="response">The stream returned form the request.</param>
        /// <param name="state">The state object...  In this case the calling tree item.</param>
        private void PopulateFolderTree(int errorCode, string errorString, Stream response, Object state)
        {
            TreeViewItem parentItem = state as TreeViewItem;

            // Make sure HTTP Request returned a valid response
            if (errorCode != 0)
            {
                MessageBox.Show("An error occurred during directory list: \n" + errorString, "Error", MessageBoxButton.OK);
                if (response != null)
                {
                    response.Close();
                }
                return;
            }

            string xmlResults;

            // Read the web response into a string.
            try
            {
                using (TextReader tr = new StreamReader(response))
                {
                    xmlResults = tr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("An exception occurred during directory list: \n" + e, "Error", MessageBoxButton.OK);
                return;
            }
            finally
            {
                // This runs even when reading failed, so the stream is closed and the busy
                // indicator is cleared on every path after a successful request.
                response.Close();
                _mainViewModel.Updating = false;
            }
            XDocument doc = XDocument.Parse(xmlResults);
            IEnumerable<XElement> listElements = doc.Descendants("directory");

            // Set the current directory to whatever the NI Web Server returns as th current directory.
            // That way slashes always line up where they are supposed to. Only the first listing does
            // this: expanding a tree folder later leaves the folder the grid shows as the current one.
            if (String.IsNullOrEmpty(_fileSeparator))
            {
                SetCurrentDirectory(listElements.First().Attribute("name").Value.Trim());
            }

            foreach (XElement xe in listElements)
            {
                string folderName = xe.Attribute("name").Value.Trim();

                // The first element is actually the current directory, not a child directory.
                if (xe != listElements.First())
                {
                    string fullPath = App.PathHelper.Join(parentItem.Tag.ToString(), folderName);
                    FileNodeInfo folderInfo = new FileNodeInfo(FileNodeInfo.Nodetype.Folder, folderName, fullPath, "0", "0");
                    AddFolderToTree(parentItem, folderInfo);
                }
            }



        }

        /// <summary>
        /// Retrieve a directory list for a new child folder...
        /// The XML file/folder listing is what populates the
        /// file details grid.
        /// </summary>
        private void StartFileDetailsNavigation(string folderName)
        {
            // While the grid is being repopulated, requests for another listing are ignored,
            // including the ones raised by its own selection changes.
            if (_repopulatingFileBrowser == false)
            {
                // Set the current directory...
                _currentFileBrowserPath = folderName;

                // The "..." suffix marks the path as loading until the server's reply replaces it.
                _mainViewModel.CurrentPath += "...";

                FilesystemClient client = new FilesystemClient(this._authClient.CreateWebRequest);
                _mainViewModel.Updating = true;
                client.DirectoryListAsync(App.HttpScheme, App.ServerIP, folderName, FilesystemClient.ListFormat.xml, "-a", PopulateFileBrowser);
            }
        }


        /// <summary>
        /// Check if a tree item has been populated yet.
        /// </summary>
        /// <param name="tvi">The tree item to check.</param>
        /// <returns>True if the ItemsSource for that tree item has been populated.  False if not.</returns>
        private bool TreeItemHasBeenExpanded(TreeViewItem tvi)
        {
            // folderTreeItem has only one child (using this item for lazy loading purposes),
            // and that child has the DummyNodeTag with no children of it's own.
            return !(tvi.Items.Count == 1 && (((TreeViewItem)(tvi.Items[0])).Tag.ToString()
                                             == DummyNodeTag));
        }


        /// <summary>
        /// Adds a folder to the tree.
        /// </summary>
        /// <param name="parentItem">The parent node in the tree.</param>
        /// <param name="folderName">The display name of hte folder to add.</param>
        private void AddFolderToTree(TreeViewItem parentItem, string folderName, string fullPath)
        {
            // Add the new folder with proper tag info.  Also add a dummy child node for
            // the populate list click check to lazy load if needed.
            TreeViewItem newFolderItem = new TreeViewItem();
            newFolderItem.Tag = fullPath;
            // Name holds the full path so FindName can look the node up by path. The same path
            // therefore must not be added to the tree twice.
            newFolderItem.Name = fullPath;
            newFolderItem.Header = folderName;
            TreeViewItem childNode = new TreeViewItem();
            childNode.Tag = DummyNodeTag;
            newFolderItem.Items.Add(childNode);
            newFolderItem.Expanded += new RoutedEventHandler(FolderExpanded);
            parentItem.Items.Add(newFolderItem);
        }

        private void AddFolderToTree(TreeViewItem parent, FileNodeInfo folder)
        {
            // Add the new folder with proper tag and datacontext info.
            // Also add a dummy child node for the populate list click check to lazy load if needed.
            TreeViewItem newFolderItem = new TreeViewItem();
            newFolderItem.Tag = folder.FullPath;
            // Name holds the full path so FindName can look the node up by path. The same path
            // therefore must not be added to the tree twice.
            newFolderItem.Name = folder.FullPath;
            newFolderItem.DataContext = folder;
            newFolderItem.Header = new FolderNode();
            TreeViewItem childNode = new TreeViewItem();
            childNode.Tag = DummyNodeTag;
            newFolderItem.Items.Add(childNode);
            newFolderItem.Expanded += new RoutedEventHandler(FolderExpanded);
            parent.Items.Add(newFolderItem);
        }

        /// <summary>
        /// The callback for the async web request.
        /// Populates the file browser with files and folders, even if empty.
        /// </summary>
        /// <param name="errorCode">The result code from the directory list operation.</param>
        /// <param name="errorString">String containing the like the errorsCode key string value.</param>
        /// <param name="response">The stream returned form the request.</param>
        /// <param name="state">The state object...  Hardly used.</param>
        private void PopulateFileBrowser(int errorCode, string errorString, Stream response, Object state)
        {
            // Make sure the HTTP Request returned a valid respose
            if (errorCode != 0)
            {
                MessageBox.Show("An error occurred during directory list: \n" + errorString, "Error", MessageBoxButton.OK);
                if (response != null)
                {
                    response.Close();
                }
                return;
            }
            string xmlResults;

            // Read the web response into a string
            try
            {
                using (TextReader tr = new StreamReader(response))
                {
                    xmlResults = tr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("An exception occurred during directory list: \n" + e, "Error", MessageBoxButton.OK);
                return;
            }
            finally
            {
                // This runs even when reading failed, so the stream is closed and the busy
                // indicator is cleared on every path after a successful request.
                response.Close();
                _mainViewModel.Updating = false;
            }

            // Set the flag to true so the OnSelectionChanges don't recursively kick off another refresh.
            _repopulatingFileBrowser = true;
            try
            {
                // Empty out the file details DataGrid
                DirectoryList.Clear();

                // Parse the string into an XDocument to extract the XML from
                XDocument doc = XDocument.Parse(xmlResults);

                // Pull nodes from the XML document and iterate through them
                // NOTE: The call relies the on the output from the NI Web Server.
                //       It could break if that output format changes.
                IEnumerable<XElement> itemElements = doc.Descendants("directory");

                // Set the current directory to whatever the NI Web Server returns as the current directory.
                // That way slashes always line up where they are supposed to.
                SetCurrentDirectory(itemElements.First().Attribute("name").Value.Trim());

                // Ensure that folders have been populated in the tree before trying to sync anything.
                TreeViewItem parentTreeItem = _folderTree.SelectedItem as TreeViewItem;
                // The tree branch for the selected folder may still hold only its lazy-load
                // placeholder. In that case the folders from this listing fill the branch, so the
                // tree and grid agree without a second request.
                bool parentPopulated = TreeItemHasBeenExpanded(parentTreeItem);
                if (!parentPopulated)
                {
                    parentTreeItem.Items.Clear();
                }

                foreach (XElement directory in itemElements)
                {
                    // The first element is actually the current directory, not a child directory.
                    // Don't bother processing it.
                    if (directory != itemElements.First())
                    {
                        string dirName = directory.Attribute("name").Value.Trim();
                        string modTime = directory.Attribute("modtime").Value.Trim();
                        string dirFullPath = App.PathHelper.Join(_currentFileBrowserPath, dirName);
                        FileNodeInfo folder = new FileNodeInfo(FileNodeInfo.Nodetype.Folder, dirName, dirFullPath, string.Empty, modTime);
                        DirectoryList.Add(folder);
                        if (!parentPopulated)
                        {
                            AddFolderToTree(parentTreeItem, folder);
                        }
                    }
                }

                // This path may have been navigated to by typing in the address bar.
                // In that case the folder tree needs to be updated.

                SyncTreeView(_currentFileBrowserPath);

                IEnumerable<XElement> files = doc.Descendants("file");
                foreach (XElement file in files)
                {
                    string fileName = file.Attribute("name").Value.Trim();
                    string size = file.Attribute("size").Value.Trim();
                    string modTime = file.Attribute("modtime").Value.Trim();
                    string fileFullPath = App.PathHelper.Join(_currentFileBrowserPath, fileName);
                    DirectoryList.Add(new FileNodeInfo(FileNodeInfo.Nodetype.File, fileName, fileFullPath, size, modTime));
                }

                // Reset the focus to the details grid when you are done populating it to allow
                // delete operations to work as extected.
                _fileDetailsGrid.Focus();


            }
            catch (System.Xml.XmlException e)
            {
                MessageBox.Show(string.Format(StringLibrary.FatalErrorParsingTargetResponseError,
                                              e.Message), StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
            catch (System.Exception)
            {
                // Errors other than XML errors are rethrown unchanged. The finally block still
                // clears the repopulating flag.
                throw;
            }
            finally
            {
                // You have to be really carefull where you exit out of this function.
                _repopulatingFileBrowser = false;
            }

        }

        #endregion

        private void SetCurrentDirectory(string curDir)
        {
            _currentFileBrowserPath = curDir;
            _mainViewModel.CurrentPath = _currentFileBrowserPath;


            // Split the file separator out of the root directory.  Set up the 
            // proper icons for all platforms.  Add an appropriate status bar tag.
            // note the check for unix type paths only works if the first character
            // in the path string is a forward slash.
            if (String.IsNullOrEmpty(_fileSeparator) || App.PathHelper == null)
            {
                // Apparently you cannot store the file seperator in the file information grid columns.
                if (_currentFileBrowserPath[0] == '/')
                {
                    _fileSeparator = "/";
                    // Update the binding for the grid first column, which uses this value.
                    _rootFolderData.InternalSetNodeName(_fileSeparator);
                    // Update the folder tree root folder
                    _rootFolder.Tag = _rootFolder.Name = "/c/";

                }
                // Windows type paths...
                else
                {
                    _fileSeparator = "\\";
                    // Update the folder tree root folder
                    _rootFolder.Tag = _rootFolder.Name = "c:\\";
                    // Update the binding for the grid first column, which uses this value.
                    _rootFolderData.InternalSetNodeName(_rootFolder.Name);
                }
                App.PathHelper = new PathHelper(_fileSeparator);
            }
        }


        /// <summary>
        /// Transforms a path into something that is presentable to the end user.
        /// </summary>
        /// <param name="path">The path to transform.</param>
        /// <returns>The path as shown to the user.</returns>
        private string PrettyPrintPath(string path)
        {
            if (_fileSeparator == "/")
            {
                // A Unix path is shown without its first two characters, which drops the leading
                // drive-style segment. For example, "/c/data" shows as "/data". This assumes the
                // path is at least two characters long.
                return path.Substring(2);
            }
            else
            {
                return path;
            }
        }

        /// <summary>
        /// Consolidates all file and directory upload functions.
        /// </summary>
        private void UploadFile()
        {
            FilesystemClient webClient = new FilesystemClient(this._authClient.CreateWebRequest);
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = true; //Attempt to get multiple selection working

            WaitDialog waitDlg = new WaitDialog();
            waitDlg.Title = string.Format(StringLibrary.UploadWaitDialogTitle, this._selectedItem);

            // For some weird reason you have to surround the show in an if otherwise
            // the thread of execution can get weird!  Look at where the waitDlg appears
            // without the if for the most bizarre behavior I have ever seen.
            try
            {
                // The dialog result is nullable, so it is compared with true rather than tested
                // directly.
                if (fileDialog.ShowDialog() == true)
                {
                    // Show the operation status dialog
                    waitDlg.Show();

                    // Get the count of files immediately so that we can store it in UploadCompleteArgs
                    uint fileCount = (uint)fileDialog.Files.Count();

                    // Begin with uploading a file at index 1
                    uint count = 1;

                    foreach (FileInfo file in fileDialog.Files)
                    {
                        // Send a count of files yet to be uploaded to the callback
                        UploadCompleteArgs arg = new UploadCompleteArgs(fileCount - count, waitDlg);

                        // Upload each file async
                        webClient.UploadFileAsync(file, App.HttpScheme, App.ServerIP, _currentFileBrowserPath, true, UploadComplete, arg);

                        // Keep track of the current file upload count
                        count++;
                    }
                }
            }
            catch (Exception e)
            {
                waitDlg.Close();
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + e, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
        }

        private void UploadComplete(int errorCode, string errorString, Stream response, Object state)
        {
            UploadCompleteArgs arg = state as UploadCompleteArgs;

            // Close the dialog after all files have uploaded
            if (arg.Count == 0)
            {
                // Close the upload waiting dialog
                arg.WaitDlg.Close();
            }
            GenericOperationComplete(errorCode, errorString, response, null);
        }


        /// <summary>
        /// Downloads the selected file from the target.
        /// </summary>
        private void DownloadSelectedFile()
        {
            FilesystemClient webClient = new FilesystemClient(_authClient.CreateWebRequest);

            // Pop up the wait dialog.
            WaitDialog waitDlg = new WaitDialog();
            waitDlg.Title = string.Format(StringLibrary.DownloadWaitDialogTitle, this._selectedItem);
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                // The suggested extension comes from the selected path. _selectedItem must hold
                // one file's path, which the button rules ensure.
                sfd.DefaultExt = App.PathHelper.GetFileExtension(_selectedItem);

                // Prompt the user for a save location.
                if (sfd.ShowDialog() == true)
                {
                    // Launch the wait dialog now since things appear to work out fine.
                    waitDlg.Show();

                    // Set up a object to contain the dialog stream.
                    DownloadCompleteArgs args = new DownloadCompleteArgs();
                    args.SaveFileDlg = sfd;
                    args.WaitDlg = waitDlg;

                    // Call the download file function with settable Accept header.
                    webClient.DownloadFileAsync(App.HttpScheme, App.ServerIP, this._selectedItem, DownloadComplete, args);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + e, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// The callback for the async web request file write output.
        /// </summary>
        /// <param name="errorCode">The result code from the directory list operation.</param>
        /// <param name="errorString">String containing the like the errorsCode key string value.</param>
        /// <param name="response">The stream returned form the request needing to be copied to the dialog.</param>
        /// <param name="state">Object containing the Dialog manager and the SaveFileDialog.</param>
        private void DownloadComplete(int errorCode, string errorString, Stream response, Object state)
        {
            // Necessary state objects packaged into one object
            DownloadCompleteArgs arg = state as DownloadCompleteArgs;
            SaveFileDialog sfd = arg.SaveFileDlg;
            WaitDialog waitDlg = arg.WaitDlg;

            // Close the dialog.
            waitDlg.Close();

            // The wait dialog is closed before the error check, so it closes on failure as well.
            if (errorCode != 0)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + errorString, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
                return;
            }

            // Save the output to a file.
            try
            {
                Stream sfdOutput = sfd.OpenFile();
                // The whole response is read into one buffer of its reported length. This needs a
                // seekable stream no larger than int.MaxValue bytes, and relies on a single Read
                // returning all of it.
                int responseLength = (int)response.Length;
                byte[] tempBuffer = new byte[responseLength];
                response.Read(tempBuffer, 0, responseLength);
                sfdOutput.Write(tempBuffer, 0, responseLength);
                sfdOutput.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + e, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// Converts an IList to a strongly typed list.
        /// </summary>
        /// <typeparam name="T">The element type of the resulting list.</typeparam>
        /// <param name="iList">The list to convert.</param>
        /// <returns>A generic list containing the items of an IList.</returns>
        public static List<T> ConvertToListOf<T>(IList iList)
        {
            List<T> retList = new List<T>();
            // Each element is cast to T, so a non-T item throws InvalidCastException.
            foreach (T element in iList)
            {
                retList.Add(element);
            }
            return retList;
        }

        /// <summary>
        /// Handles all the stuff that allows the copy operation to work.
        /// </summary>
        private void SetupCopyFiles()
        {
            // Starting a copy discards any earlier clipboard state and any "repeat for all" choice
            // from a previous paste.
            _editOperation.Reset();
            _repeatConflictResolution = false;
            if (_fileDetailsGrid.SelectedItems != null)
            {
                List<FileNodeInfo> prepedSelection = ConvertToListOf<FileNodeInfo>(_fileDetailsGrid.SelectedItems);
                _editOperation.Files = prepedSelection;
                _editOperation.Type = EditOperation.EditType.Copy;
                // Pasting a copy needs write permission. Pasting a cut needs delete permission,
                // because it removes the source.
                PasteFileButton.IsEnabled = _canWrite;
            }
        }

        /// <summary>
        /// Handles all the stuff that allows the cut operation to work.
        /// </summary>
        private void SetupCutFiles()
        {
            // Starting a cut discards any earlier clipboard state and any "repeat for all" choice
            // from a previous paste.
            _editOperation.Reset();
            _repeatConflictResolution = false;
            if (_fileDetailsGrid.SelectedItems != null)
            {
                List<FileNodeInfo> prepedSelection = ConvertToListOf<FileNodeInfo>(_fileDetailsGrid.SelectedItems);
                _editOperation.Files = prepedSelection;
                _editOperation.Type = EditOperation.EditType.Cut;
                PasteFileButton.IsEnabled = _canDelete;
            }
        }

        /// <summary>
        /// Handles all the stuff that allows the paste operation to work.
        /// This function notices the copy operation has been selected and
        /// initiates the operation based on the current state of the edit
        /// operations object.
        /// </summary>
        private void SetupPasteFile()
        {
            if (_editOperation.IsActive())
            {
                if (_editOperation.Type == EditOperation.EditType.Copy)
                {
                    // A false return means the request could not even be started. The clipboard is
                    // then cleared so Paste cannot retry with the same state.
                    if (!CopyFiles())
                    {
                        _editOperation.Reset();
                        PasteFileButton.IsEnabled = false;
                        return;
                    }
                }
                else if (_editOperation.Type == EditOperation.EditType.Cut)
                {
                    if (!MoveFiles())
                    {
                        _editOperation.Reset();
                        PasteFileButton.IsEnabled = false;
                        return;
                    }
                }
                else
                {
                    PasteFileButton.IsEnabled = false;
                    return;
                }
            }
            else
            {
                PasteFileButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Factory object to make a conflict dialog.  Attaches the appropriate
        /// handler to the dialog to handle both copy and move operations.
        /// </summary>
        /// <param name="sourceFile">The file being copied or moved.</param>
        /// <param name="targetFile">The existing file it conflicts with.</param>
        /// <param name="editType">Copy or cut.</param>
        /// <param name="numConflicts">The number of conflicts still to resolve.</param>
        /// <returns>The configured conflict dialog.</returns>
        private ConflictResoutionDialog CreateConflictDialog(FileNodeInfo sourceFile, FileNodeInfo targetFile,
                                                             EditOperation.EditType editType, int numConflicts)
        {
            // The count given to the dialog is the number of conflicts still to resolve, including
            // this one.
            ConflictResoutionDialog conflictDlg = new ConflictResoutionDialog(editType, numConflicts);
            conflictDlg.SourceFile = sourceFile;
            conflictDlg.TargetFile = targetFile;
            // Attach the appropriate call back.
            if (editType == EditOperation.EditType.Copy)
            {
                conflictDlg.Title = StringLibrary.CopyFileDialogTitle;
                // The Closed handler drives the next step, so each dialog must be created through
                // this method for the conflict sequence to continue.
                conflictDlg.Closed += new EventHandler(HandleNextCopyFile);
            }
            else
            {
                conflictDlg.Title = StringLibrary.MoveFileDialogTitle;
                conflictDlg.Closed += new EventHandler(HandleNextMoveFile);
            }
            return conflictDlg;
        }

        private bool MoveFiles()
        {
            bool retVal = true;
            try
            {
                // First check to see if we need to do a move at all...
                if (App.PathHelper.Split(_editOperation.Files.First().FullPath)[0] != _currentFileBrowserPath)
                {
                    // Find the name collisions in the target list first...
                    _editOperation.ConflictingSourceFiles =
                            _editOperation.Files.Intersect(
                                DirectoryList.AllFilesAndFolders, new FileNameEqualityComparer()).ToArray();
                    var noConflictFilesToMove = _editOperation.Files.Except(
                        DirectoryList.AllFilesAndFolders, new FileNameEqualityComparer());


                    if (_editOperation.ConflictingSourceFiles.Length > 0)
                    {
                        // Prepare the conflict resolution dialog...
                        // Sort everything in alphabetical order
                        Array.Sort(_editOperation.ConflictingSourceFiles, new FileNameComparer());
                        // The source and target conflict arrays are built by intersecting in
                        // opposite directions, then sorted with the same name comparer. This lets
                        // index i in both arrays refer to the same name. The handlers rely on that
                        // pairing when they build each dialog.
                        _editOperation.ConflictingTargetFiles =
                            DirectoryList.AllFilesAndFolders.Intersect(
                                _editOperation.Files, new FileNameEqualityComparer()).ToArray();
                        // Sort and match up the target conflict array - two similar arrays now match indexes for conflicts.
                        Array.Sort(_editOperation.ConflictingTargetFiles, new FileNameComparer());

                        // Pop up the dialog to begin handling conflicts...
                        _editOperation.ConflictingFileIndex = 0;
                        FileNodeInfo sourceFile = _editOperation.ConflictingSourceFiles[_editOperation.ConflictingFileIndex];
                        FileNodeInfo targetFile = _editOperation.ConflictingTargetFiles[_editOperation.ConflictingFileIndex];
                        ConflictResoutionDialog conflictDlg =
                            CreateConflictDialog(sourceFile, targetFile, EditOperation.EditType.Cut, _editOperation.ConflictingSourceFiles.Length);
                        conflictDlg.Show();
                    }

                    // Process the rest of hte files here
                    MoveFiles(noConflictFilesToMove.ToList(), _currentFileBrowserPath);
                }
                // Else do nothing - moving the file to the directory it is in is a no-op.
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Handles each sucessive file in a move conflict list pseudo-iteratively.
        /// </summary>
        /// <param name="sender">The conflict dialog sending the event message.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleNextMoveFile(object sender, EventArgs e)
        {
            ConflictResoutionDialog conflictDlg = sender as ConflictResoutionDialog;

            // Cheat.  Implement the repeated action behavior here.
            if (_repeatConflictResolution = conflictDlg.RepeatAction)
            {
                _conflictResolutionType = conflictDlg.ConflictResolution;
            }
            // Cancel-all is handled as "repeat Skip". The remaining conflicts are then passed over
            // without further dialogs, because the repeat branch below acts only for Overwrite.
            if (conflictDlg.CancelAll)
            {
                _repeatConflictResolution = true;
                _conflictResolutionType = ConflictResoutionDialog.ConflictResolutionType.Skip;
            }
            // NOTE: We don't need to check if the target directory is the same
            // as the current path.  This has been checked in MoveFiles.

            // Perform the move operation if the dialog was accepted and Replace was selected
            if (conflictDlg.DialogResult == true && conflictDlg.ConflictResolution == ConflictResoutionDialog.ConflictResolutionType.Overwrite)
            {
                MoveFile(conflictDlg.SourceFile, _currentFileBrowserPath);
            }

            // Increment the index and check for the end of the list
            _editOperation.ConflictingFileIndex++;
            // Conflicts are walked one dialog at a time. Each dialog's Closed event advances
            // ConflictingFileIndex and opens the next. For example, with 3 conflicts the first
            // dialog shows a count of 3, then 3-1=2, then 3-2=1.
            if (_editOperation.ConflictingFileIndex < _editOperation.ConflictingSourceFiles.Length)
            {
                FileNodeInfo sourceFile = _editOperation.ConflictingSourceFiles[_editOperation.ConflictingFileIndex];
                // For this event we still need to do things individually because we cannot be sure of the user selection.
                if (_repeatConflictResolution == false)
                {
                    FileNodeInfo targetFile = _editOperation.ConflictingTargetFiles[_editOperation.ConflictingFileIndex];
                    ConflictResoutionDialog nextConflictDlg =
                        CreateConflictDialog(sourceFile, targetFile, EditOperation.EditType.Cut,
                                             _editOperation.ConflictingSourceFiles.Length - _editOperation.ConflictingFileIndex);
                    nextConflictDlg.Show();
                }
                else
                {
                    // With a repeated Overwrite, every remaining conflict from the current index to
                    // the end is moved in one batch request. No more dialogs are shown. A repeated
                    // Skip simply stops here.
                    if (_conflictResolutionType == ConflictResoutionDialog.ConflictResolutionType.Overwrite)
                    {
                        // The array size is the number of remaining conflicts. For example, with 5
                        // conflicts and the index at 2, it holds 5-2=3 entries, copied from
                        // indexes 2, 3 and 4.
                        FileNodeInfo[] allConflictSources = new FileNodeInfo[_editOperation.ConflictingSourceFiles.Length - _editOperation.ConflictingFileIndex];
                        int count = 0;
                        for (int index = _editOperation.ConflictingFileIndex; index < _editOperation.ConflictingSourceFiles.Length; index++)
                        {
                            allConflictSources[count++] = _editOperation.ConflictingSourceFiles[index];
                        }
                        MoveFiles(allConflictSources.ToList(), _currentFileBrowserPath);
                    }
                }
            }

        }


        /// <summary>
        /// Move a single file to a GIVEN directory.
        /// </summary>
        /// <param name="sourceFile">The file to be moved.</param>
        /// <param name="targetDirectory">The new parent directory of the file.</param>
        public bool MoveFile(FileNodeInfo sourceFile, string targetDirectory)
        {
            bool retVal = true;
            try
            {
                string filename = sourceFile.NodeName;
                FilesystemClient moveClient = new FilesystemClient(this._authClient.CreateWebRequest);
                moveClient.MoveFileAsync(App.HttpScheme, App.ServerIP, sourceFile.FullPath,
                                         App.PathHelper.Join(targetDirectory, filename), true, ClipboardOperationComplete);
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;

        }

        /// <summary>
        /// Move multiple files to a new GIVEN directory.
        /// </summary>
        /// <param name="sourceFiles">The files to be moved.</param>
        /// <param name="targetDirectory">The new parent directory of the files.</param>
        public bool MoveFiles(IList<FileNodeInfo> sourceFiles, string targetDirectory)
        {
            bool retVal = true;
            try
            {
                // Ensure the source directories is a part of the file's full path.
                var sourcePaths = sourceFiles.Select(file => file.FullPath);
                var newTargetFilePaths = sourceFiles.Select(file2 => App.PathHelper.Join(targetDirectory, file2.NodeName));

                FilesystemClient moveClient = new FilesystemClient(this._authClient.CreateWebRequest);
                moveClient.MoveFilesAsync(App.HttpScheme, App.ServerIP, sourcePaths.ToArray(),
                                          newTargetFilePaths.ToArray(), true, ClipboardOperationComplete);
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;

        }

        /// <summary>
        /// Copies a list of files to a new location.  A conflict resolution
        /// dialog box is populated and used if the user chooses the Replace
        /// option.
        /// </summary>
        private bool CopyFiles()
        {
            bool retVal = true;
            try
            {

                // In this case we just have to append a known prefix to all files...
                // First check to see if we need to do a copy at all...
                if (App.PathHelper.Split(_editOperation.Files.First().FullPath)[0] == _currentFileBrowserPath)
                {
                    var newNames = _editOperation.Files.Select(file => CopyConflictPrefix + file.NodeName);
                    var currentNames = DirectoryList.AllFilesAndFolders.Select(file => file.NodeName);
                    // Each file in turn adds the prefix again while its name is listed or already
                    // given to an earlier file. For example, with "a", "b" and "Copy-a" selected,
                    // where all three exist, newNames becomes "Copy-Copy-a", "Copy-b" and
                    // "Copy-Copy-Copy-a", so CopyFiles gets a name of its own for every file.
                    var takenNames = currentNames.ToList();
                    newNames = newNames.Select(name =>
                    {
                        while (takenNames.Contains(name))
                        {
                            name = CopyConflictPrefix + name;
                        }
                        takenNames.Add(name);
                        return name;
                    }).ToArray();
                    CopyFiles(_editOperation.Files, _currentFileBrowserPath, newNames.ToArray());
                    return retVal;
                }

                // Find the name conflicts in the target directory first...
                _editOperation.ConflictingSourceFiles =
                        _editOperation.Files.Intersect(
                            DirectoryList.AllFilesAndFolders, new FileNameEqualityComparer()).ToArray();

                var noConflictFilesToCopy = _editOperation.Files.Except(
                    DirectoryList.AllFilesAndFolders, new FileNameEqualityComparer());


                if (_editOperation.ConflictingSourceFiles.Length > 0)
                {
                    // Prepare the conflict resolution dialog...
                    // Sort everything in alphabetical order
                    Array.Sort(_editOperation.ConflictingSourceFiles, new FileNameComparer());
                    // The source and target conflict arrays are built by intersecting in opposite
                    // directions, then sorted with the same name comparer. This keeps index i
                    // paired by name between the two arrays.
                    _editOperation.ConflictingTargetFiles = DirectoryList.AllFilesAndFolders.Intersect(
                        _editOperation.Files, new FileNameEqualityComparer()).ToArray();

                    // Sort and match up the target conflict array - two similar arrays now match indexes for conflicts.
                    Array.Sort(_editOperation.ConflictingTargetFiles, new FileNameComparer());

                    // Pop up the dialog to begin handling conflicts...
                    _editOperation.ConflictingFileIndex = 0;
                    var sourceFile = _editOperation.ConflictingSourceFiles[_editOperation.ConflictingFileIndex];
                    var targetFile = _editOperation.ConflictingTargetFiles[_editOperation.ConflictingFileIndex];
                    ConflictResoutionDialog conflictDlg = CreateConflictDialog(sourceFile,
                                                                               targetFile, EditOperation.EditType.Copy,
                                                                               _editOperation.ConflictingSourceFiles.Length);
                    conflictDlg.Show();
                }

                // The conflict dialog is not modal for this code path. Non-conflicting files are
                // copied right away under their own names, while the user is still answering
                // conflicts.
                var targetFileNames = noConflictFilesToCopy.Select(file => file.NodeName);
                CopyFiles(noConflictFilesToCopy.ToList(), _currentFileBrowserPath, targetFileNames.ToArray());
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Handles each sucessive file in a copy conflict list pseudo-iteratively next files.
        /// </summary>
        /// <param name="sender">The conflict dialog sending the event message.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleNextCopyFile(object sender, System.EventArgs e)
        {
            ConflictResoutionDialog conflictDlg = sender as ConflictResoutionDialog;

            // Cheat.  Implement the repeated action behavior here.
            if (_repeatConflictResolution = conflictDlg.RepeatAction)
            {
                _conflictResolutionType = conflictDlg.ConflictResolution;
            }
            // Cancel-all is handled as "repeat Skip". The remaining conflicts are then passed over
            // without further dialogs, because the repeat branch below acts only for Overwrite.
            if (conflictDlg.CancelAll)
            {
                _repeatConflictResolution = true;
                _conflictResolutionType = ConflictResoutionDialog.ConflictResolutionType.Skip;
            }

            // Perform the copy operation if the dialog was accepted and Replace was selected
            if (conflictDlg.DialogResult == true &&
                conflictDlg.ConflictResolution == ConflictResoutionDialog.ConflictResolutionType.Overwrite)
            {
                CopyFile(conflictDlg.SourceFile, _currentFileBrowserPath, conflictDlg.SourceFile.NodeName);
            }

            // Increment the index and check for the end of the list
            _editOperation.ConflictingFileIndex++;
            // Conflicts are walked one dialog at a time. Each dialog's Closed event advances
            // ConflictingFileIndex and opens the next dialog, which shows the count still
            // remaining.
            if (_editOperation.ConflictingFileIndex < _editOperation.ConflictingSourceFiles.Length)
            {
                FileNodeInfo sourceFile = _editOperation.ConflictingSourceFiles[_editOperation.ConflictingFileIndex];
                if (_repeatConflictResolution == false)
                {
                    FileNodeInfo targetFile = _editOperation.ConflictingTargetFiles[_editOperation.ConflictingFileIndex];
                    ConflictResoutionDialog nextConflictDlg =
                        CreateConflictDialog(sourceFile, targetFile, EditOperation.EditType.Copy,
                                             _editOperation.ConflictingSourceFiles.Length - _editOperation.ConflictingFileIndex);
                    nextConflictDlg.Show();
                }
                else
                {
                    // With a repeated Overwrite, every remaining conflict from the current index to
                    // the end is copied in one batch under its own name. No more dialogs are
                    // shown.
                    if (_conflictResolutionType == ConflictResoutionDialog.ConflictResolutionType.Overwrite)
                    {
                        // The array size is the number of remaining conflicts. For example, with 5
                        // conflicts and the index at 2, it holds 5-2=3 entries.
                        FileNodeInfo[] allConflictSources = new FileNodeInfo[_editOperation.ConflictingSourceFiles.Length - _editOperation.ConflictingFileIndex];
                        int count = 0;
                        for (int index = _editOperation.ConflictingFileIndex;
                             index < _editOperation.ConflictingSourceFiles.Length;
                             index++)
                        {
                            allConflictSources[count++] = _editOperation.ConflictingSourceFiles[index];
                        }
                        var targetFileNames = allConflictSources.Select(file => file.NodeName);
                        CopyFiles(allConflictSources.ToList(), _currentFileBrowserPath, targetFileNames.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Makes a call to the filystem client to copy a file to a single location.
        /// </summary>
        /// <param name="sourceFile">The file to copy.</param>
        /// <param name="targetDirectory">The directory to copy the file to.</param>
        /// <param name="targetFileName">The name to give the copied file.</param>
        private bool CopyFile(FileNodeInfo sourceFile, string targetDirectory, string targetFileName)
        {
            bool retVal = true;
            try
            {
                FilesystemClient copyClient = new FilesystemClient(this._authClient.CreateWebRequest);
                copyClient.CopyFileAsync(App.HttpScheme, App.ServerIP, sourceFile.FullPath,
                                         App.PathHelper.Join(targetDirectory, targetFileName), true, ClipboardOperationComplete);
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }


        /// <summary>
        /// Makes a call to the filystem client to copy files to a single location.
        /// </summary>
        /// <param name="files">The files to copy.</param>
        /// <param name="targetDirectory">The directory to copy the files to.</param>
        /// <param name="targetFileNames">The corresponding names to give the copied files.</param>
        private bool CopyFiles(IList<FileNodeInfo> files, string targetDirectory, string[] targetFileNames)
        {
            bool retVal = true;
            try
            {
                // Source and target names are matched by position, so both lists must be the same
                // length. A mismatch throws here and ends up as a false return.
                if (targetFileNames.Length != files.Count)
                {
                    throw new ArgumentOutOfRangeException();
                }
                var sourceFiles = files.Select(file => file.FullPath);

                for (int index = 0; index < targetFileNames.Length; index++)
                {
                    // The caller's array is rewritten in place, turning each bare name into a full
                    // path in the target folder.
                    targetFileNames[index] = App.PathHelper.Join(targetDirectory, targetFileNames[index]);
                }

                FilesystemClient copyClient = new FilesystemClient(this._authClient.CreateWebRequest);
                copyClient.CopyFilesAsync(App.HttpScheme, App.ServerIP, sourceFiles.ToArray(),
                                          targetFileNames, true, ClipboardOperationComplete);

            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }


        /// <summary>
        /// Simply notifies the user if an error occurs and
        /// refreshes the file browser.
        /// </summary>
        /// <param name="errorCode">The filesystem client status code.</param>
        /// <param name="errorString">String description of the error code.</param>
        /// <param name="response">The stream containing the response data.</param>
        /// <param name="state">State may be set to an object in certain operations.</param>
        private void ClipboardOperationComplete(int errorCode, string errorString, Stream response, Object state)
        {
            // In case the stream isn't null...
            if (response != null)
            {
                response.Close();
            }

            // Display an error message on error...
            if (errorCode != 0)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + errorString, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
                return;
            }
            // Refresh the grid with the new information.
            StartFileDetailsNavigation(_currentFileBrowserPath);

            // After a successful move, the source paths no longer exist, so Paste is disabled. A
            // copy stays pasteable.
            if (_editOperation.Type == EditOperation.EditType.Cut)
            {
                PasteFileButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Checks whether a file of the given name exists in the current directory,
        /// optionally asking the user whether to overwrite it.
        /// </summary>
        /// <param name="fileName">The name to look for.</param>
        /// <param name="prompt">True to ask the user about overwriting.</param>
        /// <returns>True if the file in the current directoy has been overwritten,
        ///          False if the file will no longer be created or the file does
        ///          not exist.
        /// </returns>
        private bool SearchAndPromptForOverwrite(string fileName, bool prompt)
        {
            bool retVal = true;
            // The search is an exact, case-sensitive match on names in the current listing. It
            // returns true when no match exists, or when the user lets the prompt go ahead. It
            // returns false on a match without a prompt, or when the user cancels.
            foreach (FileNodeInfo file in DirectoryList.AllFilesAndFolders)
            {
                if (file.NodeName == fileName)
                {
                    if (prompt)
                    {
                        if (MessageBoxResult.Cancel != MessageBox.Show(StringLibrary.ConfirmOverwriteText,
                                                             StringLibrary.ConfirmOverwriteDialogTitle, MessageBoxButton.OKCancel))
                        {
                            break;
                        }
                        else
                        {
                            retVal = false;
                            break;
                        }
                    }
                    else
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Determines which object is selected, then sends it to the
        /// correct delete function.  Notice this logic is not encapsulated
        /// in the delete delete functions.  They are called from many other
        /// places too, and don't make this extra check.  This keeps the delete
        /// operation from being performed improperly, and saves the user from
        /// having to view the dialogs for both locations.
        /// </summary>
        private void StartDelete()
        {
            // Only the pane that last had focus decides what gets deleted. This avoids deleting
            // the tree's folder when the user meant a grid selection. With neither focus flag set,
            // nothing happens.
            if (_gridHasFocus)
            {
                var selectedItems = _fileDetailsGrid.SelectedItems;
                // A single row is deleted with a per-item prompt. Two or more rows share one count
                // prompt and one batch request. An empty selection also takes the batch path, with
                // a count of 0.
                if (selectedItems.Count == 1)
                {
                    FileNodeInfo selectedItem = selectedItems[0] as FileNodeInfo;
                    if (selectedItem.NodeType == FileNodeInfo.Nodetype.File)
                    {
                        DeleteFile(selectedItem.FullPath, true);
                    }
                    else if (selectedItem.NodeType == FileNodeInfo.Nodetype.Folder)
                    {
                        DeleteFolder(selectedItem.FullPath, true);
                    }
                }
                else
                {
                    // Generate an all files and folders list to be deleted.
                    List<FileNodeInfo> fileList = new List<FileNodeInfo>();
                    foreach (FileNodeInfo element in selectedItems)
                    {
                        fileList.Add(element);
                    }
                    DeleteFilesAndFolders(fileList);
                }
            }
            else if (_treeHasFocus)
            {
                TreeViewItem selectedItem = _folderTree.SelectedItem as TreeViewItem;
                DeleteFolder(selectedItem.Tag.ToString(), true);
            }
        }

        /// <summary>
        /// Deletes a folder and all of its contents.
        /// </summary>
        /// <param name="folderPath">The folder's absolute path to be deleted.</param>
        /// <param name="prompt">True to ask the user for confirmation first.</param>
        private void DeleteFolder(string folderPath, bool prompt)
        {
            FilesystemClient webClient = new FilesystemClient(this._authClient.CreateWebRequest);
            try
            {
                // With prompt false, the folder is deleted without asking. Otherwise only an OK
                // answer deletes it.
                bool deleteTheFolder = prompt ?
                    MessageBox.Show(string.Format(StringLibrary.ConfirmDeleteDialogText,
                                                    StringLibrary.FolderText, folderPath),
                                                    StringLibrary.ConfirmDeleteDialogTitle,
                                                    MessageBoxButton.OKCancel) == MessageBoxResult.OK : true;

                if (deleteTheFolder)
                {
                    webClient.DeleteDirAsync(App.HttpScheme, App.ServerIP, folderPath, true, true
                        , DeleteFolderComplete, folderPath);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + e, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
        }

        private void DeleteFolderComplete(int errorCode, string errorString, Stream response, Object state)
        {
            if (errorCode == 0)
            {
                // The folder path is passed as the request state so this callback can find the
                // tree node by its Name.
                string folderPath = state as string;
                TreeViewItem deletedTreeItem = (TreeViewItem)_folderTree.FindName(folderPath);
                if (deletedTreeItem != null)
                {
                    // The parent is selected before the node is removed, so the tree never keeps a
                    // selection on a removed item. Changing the selection also lists the parent in
                    // the grid.
                    if (deletedTreeItem.Parent is TreeViewItem)
                    {
                        TreeViewItem parent = (TreeViewItem)deletedTreeItem.Parent;
                        _folderTree.SelectItem(parent);
                        parent.Items.Remove(deletedTreeItem);
                    }
                    else
                    {
                        _folderTree.SelectItem(_rootFolder);
                        _folderTree.Items.Remove(deletedTreeItem);
                    }
                }
            }
            GenericOperationComplete(errorCode, errorString, response, state);
        }

        /// <summary>
        /// The folders deleted from the grid leave the tree as well, then the current folder is listed again.
        /// </summary>
        private void DeleteFoldersComplete(int errorCode, string errorString, Stream response, Object state)
        {
            if (errorCode == 0)
            {
                foreach (string folderPath in (IEnumerable<string>)state)
                {
                    TreeViewItem deletedTreeItem = (TreeViewItem)_folderTree.FindName(folderPath);
                    if (deletedTreeItem != null)
                    {
                        ((ItemsControl)deletedTreeItem.Parent).Items.Remove(deletedTreeItem);
                    }
                }
            }
            GenericOperationComplete(errorCode, errorString, response, state);
        }

        /// <summary>
        /// Deletes a single file.
        /// </summary>
        /// <param name="filePath">The file's absolute path to be deleted.</param>
        /// <param name="prompt">True to ask the user for confirmation first.</param>
        private void DeleteFile(string filePath, bool prompt)
        {
            FilesystemClient webClient = new FilesystemClient(this._authClient.CreateWebRequest);
            try
            {
                bool deleteTheFile = prompt ?
                    MessageBox.Show(string.Format(StringLibrary.ConfirmDeleteDialogText,
                                                    StringLibrary.FileText, filePath),
                                                    StringLibrary.ConfirmDeleteDialogTitle,
                                                    MessageBoxButton.OKCancel) == MessageBoxResult.OK : true;
                if (deleteTheFile)
                {
                    // The single-file delete is shaped like a batch with no folders, so
                    // DeleteFilesComplete handles both paths the same way.
                    List<string> files = new List<string>(1);
                    files.Add(filePath);
                    List<string> folders = new List<string>(0);
                    webClient.DeleteFileAsync(App.HttpScheme, App.ServerIP, filePath, true
                                              , DeleteFilesComplete, new DeletedFilesAndFolders() { Files = files, Folders = folders });
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + e, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Moved most of the logic to DeleteFilesComplete.
        /// </summary>
        /// <param name="nodeList">The files and folders to delete.</param>
        private void DeleteFilesAndFolders(List<FileNodeInfo> nodeList)
        {
            if (MessageBox.Show(string.Format(StringLibrary.DeleteMulitpleObjectsFormatText,
                                              nodeList.Count), StringLibrary.DeleteMultipleObjectsTitleText,
                                              MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // These queries are deferred. DeleteFilesComplete evaluates them again later
                // against the same nodeList.
                var files = nodeList.Where(file => file.NodeType == FileNodeInfo.Nodetype.File).Select(file => file.FullPath);
                var folders = nodeList.Where(folder => folder.NodeType == FileNodeInfo.Nodetype.Folder).Select(folder => folder.FullPath);

                FilesystemClient webClient = new FilesystemClient(_authClient.CreateWebRequest);
                webClient.DeleteFilesAsync(App.HttpScheme, App.ServerIP, files.ToArray()
                                               , true, DeleteFilesComplete, new DeletedFilesAndFolders(){ Files = files, Folders = folders } );
            }

        }

        /// <summary>
        /// This function will make a second call if state.Folders has more than 0 elements.
        /// The separation of delete is needed because when you delete a directory that directory's files
        /// no longer exist.  The order of delete matters.
        /// </summary>
        /// <param name="errorCode">The error code return by the filesystem client.</param>
        /// <param name="errorString">The error string return by the filesystem client.</param>
        /// <param name="response">A stream containing values from any error codes that might be returned.</param>
        /// <param name="state">The files and folders being deleted.</param>
        private void DeleteFilesComplete(int errorCode, string errorString, Stream response, Object state)
        {
            DeletedFilesAndFolders filesAndFolders = state as DeletedFilesAndFolders;
            // Paths are compared exactly as strings. A cut or copied entry held for pasting is
            // dropped only when its full path matches a deleted path character for character.
            if (filesAndFolders.Files.Count() > 0 && errorCode == 0)
            {
                // Any items that have been cut (ready for paste) are no longer valid and must be
                // cleared if deleted.
                var fileList = this._editOperation.Files.Select(file => file.FullPath);
                // Intersect yields each matching path once. Any match at all invalidates the whole
                // pending clipboard operation, not just the matching entries.
                var intersectedList = fileList.Intersect<string>(filesAndFolders.Files);
                if (intersectedList.Count() > 0)
                {
                    _editOperation.Reset();
                    PasteFileButton.IsEnabled = false;
                }
            }



            // Folders are deleted only after the file delete has succeeded, as a second request.
            // If a folder went first, any selected file inside it would already be gone and the
            // file delete would report an error. A failed file delete skips the folder step
            // entirely.
            if (filesAndFolders.Folders.Count() > 0 && errorCode == 0)
            {
                FilesystemClient webClient = new FilesystemClient(_authClient.CreateWebRequest);
                webClient.DeleteDirsAsync(App.HttpScheme, App.ServerIP, filesAndFolders.Folders.ToArray(),
                                                    true, true, DeleteFoldersComplete, filesAndFolders.Folders);
                // The folder delete reports through DeleteFoldersComplete, so this first
                // response is closed here. Otherwise nothing else would close it.
                response.Close();
            }
            else
            {
                GenericOperationComplete(errorCode, errorString, response, state);
            }
        }

        /// <summary>
        /// Allow the user to edit text files or files with a .txt extension.
        /// </summary>
        /// <param name="filename">The name of the file we wish to edit.</param>
        /// <returns>True if editable, false if not.</returns>
        private bool FileIsEditable(string filename)
        {
            switch (App.PathHelper.GetFileExtension(filename))
            {
                case "txt":
                case "log":
                case "conf":
                case "cfg":
                case "ini":
                case "xml":
                case "html":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Downloads the selected file as a string to allow for editing.
        /// The file must be converted back to a stream before being 
        /// uploaded.
        /// </summary>
        private void EditSelectedFile()
        {

            FilesystemClient webClient = new FilesystemClient(this._authClient.CreateWebRequest);
            // The path is captured now because the later upload must target this file, even if the
            // selection changes while the editor is open.
            _editingFile = _selectedItem;

            // Pop up the wait dialog.
            WaitDialog waitDlg = new WaitDialog();
            waitDlg.Title = string.Format(StringLibrary.DownloadWaitDialogTitle, this._editingFile);
            try
            {
                // Launch the wait dialog.
                waitDlg.Show();

                // Download the file as a MemoryStream...
                webClient.DownloadFileAsync(App.HttpScheme, App.ServerIP, _editingFile, DownloadFileCompletedForRichTextEdit, waitDlg);
            }
            catch (Exception e)
            {
                waitDlg.Close();
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + e, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// DownloadFileAsync callback function.  Preps the file for editing.
        /// </summary>
        /// <param name="errorCode"> The error code return by the filesystem client.</param>
        /// <param name="errorString">The error string return by the filesystem client.</param>
        /// <param name="file">The file blob to be converted to a string if it exists.</param>
        /// <param name="state">Pertinent application state information.</param>
        private void DownloadFileCompletedForRichTextEdit(int errorCode, string errorString, Stream file, Object state)
        {
            WaitDialog waitdlg = state as WaitDialog;
            // Close the progress dialog
            waitdlg.Close();

            // Pass information, and open the editor...
            if (errorCode != 0)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + errorString, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
                if (file != null)
                {
                    file.Close();
                }
                return;
            }
            try
            {
                // Pop up the modal window and pass data to it.
                EditFloatingDialog editDlg = new EditFloatingDialog(!this._canWrite);
                editDlg.Closed += new EventHandler(EditDialogClosed);

                StreamReader fileReader = new StreamReader(file);
                editDlg.Text = fileReader.ReadToEnd();
                // The encoding detected while reading is kept so the edited text is written back
                // in the same encoding.
                editDlg.TextEncoding = fileReader.CurrentEncoding;
                editDlg.Title = StringLibrary.EditFileDialogTitle + " " + this._editingFile;
                // IF you don't use ShowDialog you have to manage the window closing manually.
                editDlg.ShowDialog();
                fileReader.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + e, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }
        }

        /// <summary>
        /// Called when the RichTextEdit dialog is closed.  This function
        /// uploads the new file to the target.
        /// </summary>
        /// <param name="sender">The sender of the DialogClosed event.</param>
        /// <param name="e">Event arguements if the are needed.</param>
        private void EditDialogClosed(object sender, EventArgs e)
        {
            // I need the control here to access to data inside the dialog
            EditFloatingDialog editDlg = sender as EditFloatingDialog;

            if (editDlg.DialogResult == true)
            {
                FilesystemClient webClient = new FilesystemClient(this._authClient.CreateWebRequest);

                // If an attempt is made to cast a string as a Stream a compile time error will occur.
                // Since the function waits for a Stream we have to convert the string to a stream object.
                try
                {
                    // We want to make sure we use the same encoding as the file originally had.
                    MemoryStream st = new MemoryStream(editDlg.TextEncoding.GetBytes(editDlg.Text));
                    webClient.UploadFileAsync(st, App.HttpScheme, App.ServerIP, this._editingFile, true, UploadFileFromDialogComplete);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(StringLibrary.ErrorDialogMessageText + ex, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Callback method for the asyncronous edit upload function.
        /// </summary>
        /// <param name="errorCode">A major error code.</param>
        /// <param name="errorString">A text error code.</param>
        /// <param name="response">The file stream that the filesystemcliet returs if needed.</param>
        /// <param name="state">Unused.</param>
        public void UploadFileFromDialogComplete(int errorCode, string errorString, Stream response, Object state)
        {
            if (response != null)
            {
                response.Close();
            }
            if (errorCode == 0)
            {
                StartFileDetailsNavigation(_currentFileBrowserPath);
            }
            else
            {
                MessageBox.Show(StringLibrary.UploadErrorMessageText + errorString, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
            }
            // The edit target is cleared on success and on failure alike, so a later upload cannot
            // reuse it.
            _editingFile = string.Empty;

            EditFileButton.IsEnabled = _canRead;
        }

        /// <summary>
        /// Start the create directory operation.  Show the createDir dialog.
        /// </summary>
        /// <param name="path">The parent directory of the new folder.</param>
        private void StartCreateDir(string path)
        {
            // Create the cretae folder dialog.
            CreateDirDialog createDirDlg = new CreateDirDialog();
            createDirDlg.Closed += new EventHandler(CreateDirDialogClosed);
            createDirDlg.Path = path;
            // Only needs to be displayed once, will default to this folder when done...
            createDirDlg.Show();
        }

        /// <summary>
        /// Go ahead and create the directory if we have a name and it is not a repeat.
        /// </summary>
        /// <param name="sender">The create directory dialog.</param>
        /// <param name="e">Event arguments.</param>
        private void CreateDirDialogClosed(object sender, System.EventArgs e)
        {
            CreateDirDialog createDirDlg = sender as CreateDirDialog;
            // A new folder is created only if no entry of that name exists in the current listing.
            // No overwrite prompt is offered.
            if (createDirDlg.DialogResult == true &&
                SearchAndPromptForOverwrite(createDirDlg.NewDirectoryName, false))
            {
                FilesystemClient webClient = new FilesystemClient(this._authClient.CreateWebRequest);
                string fullpath = App.PathHelper.Join(createDirDlg.Path, createDirDlg.NewDirectoryName);
                webClient.CreateDirAsync(App.HttpScheme, App.ServerIP, fullpath, CreateDirComplete, fullpath);
            }
        }

        /// <summary>
        /// Callback method for the asyncronous create directory function.
        /// </summary>
        /// <param name="errorCode">A major error code.</param>
        /// <param name="errorString">A text error code.</param>
        /// <param name="response">The file stream that the filesystemcliet returs if needed.</param>
        /// <param name="state">Callback may be given a string containing a directory in state to create a node in the tree view.</param>
        private void CreateDirComplete(int errorCode, string errorString, Stream response, Object state)
        {
            // The refresh request starts before the tree node is added, but its listing is handled
            // later, in its own callback.
            GenericOperationComplete(errorCode, errorString, response, state);
            if (errorCode == 0)
            {
                // Create a new node in the tree view.
                string fullnewdir = state as string;
                string[] pathParts = App.PathHelper.Split(fullnewdir);
                // Split()[0] is the parent path, which is also the parent node's Name. If that
                // parent is not in the tree, the new folder appears only in the grid.
                TreeViewItem parentItem = (TreeViewItem)(_folderTree.FindName(pathParts[0]));
                FileNodeInfo newItemInfo = new FileNodeInfo(FileNodeInfo.Nodetype.Folder, pathParts[1], fullnewdir, "0", "0");
                if (parentItem != null)
                {
                    this.AddFolderToTree(parentItem, newItemInfo); // Overload is called
                }
            }
        }

        /// <summary>
        /// Ensure the file doesn't already exist, and deals with overwrites.
        /// </summary>
        private void StartCreateFile()
        {
            string newFile = "NewFile";
            string newFileName = newFile;
            ushort index = 1;
            // The name is tried as "NewFile", then "NewFile_1", "NewFile_2" and so on, until no
            // entry in the current listing matches. The ushort counter wraps after 65535.
            while (!SearchAndPromptForOverwrite(newFileName, false))
            {
                newFileName = newFile + "_" + index.ToString();
                index++;
            }

            // SearchAndPromptForOverwrite revealed that the file does not exist.
            // TouchFileAsyn now creates the file of 0 length.
            FilesystemClient webClient = new FilesystemClient(this._authClient.CreateWebRequest);
            webClient.TouchFileAsync(App.HttpScheme, App.ServerIP, App.PathHelper.Join(_currentFileBrowserPath,
                                                                                       newFileName), string.Empty, GenericOperationComplete);
        }

        private void GenericOperationComplete(int errorCode, string errorString, Stream response, Object state)
        {
            if (response != null)
            {
                response.Close();
            }
            if (errorCode != 0)
            {
                MessageBox.Show(StringLibrary.ErrorDialogMessageText + errorString, StringLibrary.ErrorDialogTitleText, MessageBoxButton.OK);
                return;
            }

            // Every successful operation is followed by re-listing the current folder, so the grid
            // reflects the server's state.
            StartFileDetailsNavigation(_currentFileBrowserPath);
        }

        #region WP 7 Functinos

        /// <summary>
        /// Called when this page is navigated to.
        /// </summary>
        /// <param name="e">Navigation event arguments.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        private void DoubleClickTimerTick(object sender, EventArgs e)
        {
            // As far as the timer is concerned a double click has failed.
            _doubleClickTimer.Stop();
        }
        #endregion

        #region ni.auth.client
        /// <summary>
        /// Search permissions for permission passed
        /// </summary>
        /// <param name="permission">Permission to look for</param>
        /// <param name="permissions">Set of permissions</param>
        /// <returns>True if specified permission is part of passed permissions</returns>
        private bool HasPermission(string permission, Permission[] permissions)
        {
            var permNames = permissions.Select(p => p.Name);
            // Permission names match regardless of case, so "fsread" counts as FSRead.
            return permNames.Contains(permission, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Handler for user logouts or authenication state changes
        /// </summary>
        /// <param name="sender">Authenticator object that's source of event</param>
        /// <param name="args">Event's arguments</param>
        private void FBPermissionsChanged(object sender, PermissionsChangedEventArgs args)
        {
            // The event may arrive off the UI thread, so the update is marshalled through the
            // Dispatcher before controls are touched.
            this.Dispatcher.BeginInvoke(() =>
            {
                SetPermissionsState(args.Permissions);
            });
        }

        /// <summary>
        /// Set up client page state based on permissions
        /// </summary>
        /// <param name="permissions">Permission set</param>
        private void SetPermissionsState(Permission[] permissions)
        {
            // A backend reporting NotSecure grants read, write and delete without checking the
            // permission list.
            if (_authClient.SecurityStatus == NIAuthenticator.BackendSecurityStatus.NotSecure)
            {
                _canRead = _canWrite = _canDelete = true;
            }
            else
            {
                _canRead = HasPermission(ReadPermission, permissions);
                _canWrite = HasPermission(WritePermission, permissions);
                _canDelete = HasPermission(DeletePermission, permissions);
            }
            // Renaming in place edits the name column, so it is writable only with delete
            // permission, matching the Rename button.
            if (!this._canDelete)
            {
                _fileDetailsGrid.Columns[0].IsReadOnly = true;
            }
            else
            {
                _fileDetailsGrid.Columns[0].IsReadOnly = false;
            }

            // The buttons are refreshed from whichever pane had focus last, so they follow the new
            // permissions at once.
            SetToolbarButtonState(_treeHasFocus ? _folderTree.SelectedItem : _fileDetailsGrid.SelectedItems);
        }
        #endregion
    }
}
