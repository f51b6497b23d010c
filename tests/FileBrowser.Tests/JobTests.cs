/*
 * Drives the page through each of its jobs as a user would, with one Screen per test as the
 * device's drive and, where a file crosses to or from the computer, a second Screen as the local
 * folder. Each test starts the page, opens a folder in the tree, acts through User or the Screen
 * helpers, and then checks the files on disk, the grid rows, the tree, the toolbar and the
 * messages shown. Files made by Screen hold their own relative path, and most content checks
 * compare against that path.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FileBrowser.Controls;
using FileBrowser.Dialogs;
using ni.auth.client;
using Xunit;

namespace FileBrowser.Tests
{
    /// <summary>
    /// One test for each job of the page, as a user runs it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Job01_OpenThePage()
        {
            using (Screen s = new Screen("data/", "logs/", "readme.txt"))
            {
                s.Start();
                // The open folder starts at the device root, whose tree node is labelled "/" while
                // the crumb shows "/c/".
                Assert.Equal("/c/", s.Crumb);
                Assert.Equal("/", User.TextOf(s.Node("/c/").Header));
                Assert.Equal(new[] { "data", "logs" }, s.Subfolders("/c/"));
                // With nothing selected, only the acts that need no selection are enabled.
                Assert.Equal(new[] { "UploadFile", "CreateDir", "CreateFile" }, s.Enabled);
            }
        }

        [Fact]
        public void Job02_Browse()
        {
            using (Screen s = new Screen("data/inner/deep/", "data/a.txt"))
            {
                s.Start();
                s.Open("/c/data");
                Assert.Equal("/c/data", s.Crumb);
                // Folders are listed before files.
                Assert.Equal(new[] { "inner", "a.txt" }, s.Rows);
                // The file holds its own path, so its size is the 10 bytes of "data/a.txt".
                Assert.Equal((ulong)"data/a.txt".Length, s.Row("a.txt").Size);
                Assert.NotEmpty(s.Row("a.txt").ModTime);
                Assert.Equal(new[] { "inner" }, s.Subfolders("/c/data"));

                // Expanding a child node fills in its own subfolders.
                User.Expand(s.Node("/c/data/inner"));
                s.Idle();
                Assert.Equal(new[] { "deep" }, s.Subfolders("/c/data/inner"));
                // Expanding a folder the grid does not show leaves the open folder where it is.
                Assert.Equal("/c/data", s.Crumb);

                // A double click on the grid's empty area with no row selected does nothing.
                User.ClickRow(s.Grid, null);
                // ClickRow with null selects nothing, so both clicks land on the empty area.
                User.ClickRow(s.Grid, null);
                s.Idle();
                Assert.Equal("/c/data", s.Crumb);

                // A double click on a folder row opens it and moves the tree selection to that
                // folder's node.
                s.DoubleClick("inner");
                Assert.Equal("/c/data/inner", s.Crumb);
                Assert.Equal(new[] { "deep" }, s.Rows);
                Assert.Same(s.Node("/c/data/inner"), s.Tree.SelectedItem);
            }
        }

        [Fact]
        public void Job03_Upload()
        {
            using (Screen s = new Screen("data/"))
            using (Screen local = new Screen("x.txt", "y.log"))
            {
                s.Start();
                s.Open("/c/data");
                User.GiveFilesToOpen(local.Local("x.txt"), local.Local("y.log"));
                // User.Click is called directly, with no Idle, so the wait dialog can be seen
                // while the upload is still queued.
                User.Click(s.Find<Button>("UploadFileButton"));
                Assert.Single(User.OpenWindows.OfType<WaitDialog>());
                // Running the queue finishes the upload and closes the wait dialog.
                s.Idle();
                Assert.Empty(User.OpenWindows);
                // Each uploaded file holds its local name, as Screen wrote it.
                Assert.Equal("x.txt", s.Read("data/x.txt"));
                Assert.Equal("y.log", s.Read("data/y.log"));
                Assert.Equal(new[] { "x.txt", "y.log" }, s.Rows);
            }
        }

        [Fact]
        public void Job04_Download()
        {
            using (Screen s = new Screen("pic.bin"))
            using (Screen local = new Screen())
            {
                s.Start();
                s.Open("/c/");
                s.Select("pic.bin");
                // The path is handed to the next save dialog before the button opens that dialog.
                User.GiveFileToSave(local.Local("saved.bin"));
                s.Click("DownloadFileButton");
                Assert.Equal("pic.bin", local.Read("saved.bin"));

                User.GiveFileToSave(local.Local("again.bin"));
                // A double click on this .bin file downloads it through the same save dialog and
                // leaves no window open.
                s.DoubleClick("pic.bin");
                Assert.Equal("pic.bin", local.Read("again.bin"));
                Assert.Empty(User.OpenWindows);
            }
        }

        [Fact]
        public void Job05_EditTextFile()
        {
            using (Screen s = new Screen())
            {
                // Written as UTF-16 little-endian with a byte order mark, so the editor must read
                // that encoding to show "héllo".
                File.WriteAllText(s.Local("notes.txt"), "héllo", new UnicodeEncoding(false, true));
                s.Put("a.ini", "x=1");
                s.Start();
                s.Open("/c/");
                s.Select("notes.txt");
                s.Click("EditFileButton");
                EditFloatingDialog editor = s.Window<EditFloatingDialog>();
                TextBox text = (TextBox)editor.FindName("MainTextBox");
                Assert.Equal("héllo", text.Text);
                User.Type(text, "bonjour é");
                s.Click(editor, "OKButton");
                // Encoding.Unicode.GetString keeps a byte order mark as a character, so this
                // passes only if the saved bytes are UTF-16 little-endian with no mark.
                Assert.Equal("bonjour é", Encoding.Unicode.GetString(File.ReadAllBytes(s.Local("notes.txt"))));

                // A double click on an .ini file opens the editor instead of downloading the file.
                s.DoubleClick("a.ini");
                editor = s.Window<EditFloatingDialog>();
                Assert.Equal("x=1", User.TextOf(editor.FindName("MainTextBox")));
                // Cancel leaves the file as it was.
                s.Click(editor, "CancelButton");
                Assert.Equal("x=1", s.Read("a.ini"));
            }
            using (Screen s = new Screen("a.txt"))
            {
                // The text staying "a.txt" after typing shows that, with read permission only, the
                // editor box refuses changes.
                s.Start("FSRead");
                s.Open("/c/");
                s.Select("a.txt");
                s.Click("EditFileButton");
                TextBox text = (TextBox)s.Window<EditFloatingDialog>().FindName("MainTextBox");
                User.Type(text, "changed");
                Assert.Equal("a.txt", text.Text);
            }
        }

        [Fact]
        public void Job06_NewFolder()
        {
            using (Screen s = new Screen("data/"))
            {
                s.Start();
                s.Open("/c/");
                s.Click("CreateDirButton");
                CreateDirDialog dialog = s.Window<CreateDirDialog>();
                TextBox name = (TextBox)dialog.FindName("NewDirectoryNameTextBox");
                // A name with a slash is refused: Enter leaves OK disabled and the same dialog
                // open.
                User.Type(name, "a/b");
                User.Press(name, Key.Enter);
                s.Idle();
                Assert.False(((Button)dialog.FindName("OKButton")).IsEnabled);
                Assert.Same(dialog, s.Window<CreateDirDialog>());
                // A valid name followed by Enter creates the folder and closes the dialog.
                User.Type(name, "ab");
                User.Press(name, Key.Enter);
                s.Idle();
                Assert.Empty(User.OpenWindows);
                Assert.True(Directory.Exists(s.Local("ab")));
                // The new node is added after the existing one rather than sorted in.
                Assert.Equal(new[] { "data", "ab" }, s.Subfolders("/c/"));

                // Escape, Cancel and an existing name each close the dialog without creating a
                // folder, showing a message or adding a node.
                s.Click("CreateDirButton");
                name = (TextBox)s.Window<CreateDirDialog>().FindName("NewDirectoryNameTextBox");
                User.Type(name, "gone");
                User.Press(name, Key.Escape);
                s.Click("CreateDirButton");
                User.Type((TextBox)s.Window<CreateDirDialog>().FindName("NewDirectoryNameTextBox"), "gone");
                s.Click(s.Window<CreateDirDialog>(), "CancelButton");
                s.Click("CreateDirButton");
                User.Type((TextBox)s.Window<CreateDirDialog>().FindName("NewDirectoryNameTextBox"), "data");
                s.Click(s.Window<CreateDirDialog>(), "OKButton");
                Assert.Empty(User.OpenWindows);
                Assert.False(s.Has("gone"));
                Assert.Empty(s.Messages);
                Assert.Equal(new[] { "data", "ab" }, s.Subfolders("/c/"));
            }
        }

        [Fact]
        public void Job07_NewFile()
        {
            using (Screen s = new Screen("NewFile_1"))
            {
                s.Start();
                s.Open("/c/");
                s.Click("CreateFileButton");
                s.Click("CreateFileButton");
                // NewFile is free, and NewFile_1 is already taken, so the second new file skips to
                // NewFile_2.
                Assert.Equal(new[] { "NewFile", "NewFile_1", "NewFile_2" }, s.Rows);
                // New files are empty.
                Assert.Equal("", s.Read("NewFile"));
            }
        }

        [Fact]
        public void Job08_Rename()
        {
            using (Screen s = new Screen("a.txt"))
            {
                s.Start();
                s.Open("/c/");
                // The rename goes through the grid's edit cell; see Screen.Rename.
                s.Rename("a.txt", "b.zip");
                Assert.False(s.Has("a.txt"));
                Assert.Equal("a.txt", s.Read("b.zip"));
                Assert.Equal(new[] { "b.zip" }, s.Rows);
                // The icon and the display name follow the new extension.
                Assert.Equal("Images/zipfile.png", s.Row("b.zip").NodeIcon.UriSource.OriginalString);
                Assert.Equal("b.zip", s.Row("b.zip").NodeDisplayName);
            }
        }

        [Fact]
        public void Job09_CopyAndPaste()
        {
            using (Screen s = new Screen("a.txt", "b.txt", "Copy-a.txt", "data/"))
            {
                s.Start();
                s.Open("/c/");
                s.Select("a.txt", "b.txt", "Copy-a.txt");
                // Copy keeps the clipboard, so the same three files are pasted again below.
                s.Click("CopyFileButton");
                s.Click("PasteFileButton");
                // A paste into the same folder prefixes "Copy-" until the name is free. For
                // example, a.txt meets the existing Copy-a.txt and becomes Copy-Copy-a.txt;
                // Copy-a.txt, pasted after it, then meets that name too and becomes
                // Copy-Copy-Copy-a.txt.
                Assert.Equal("a.txt", s.Read("Copy-Copy-a.txt"));
                Assert.Equal("b.txt", s.Read("Copy-b.txt"));
                Assert.Equal("Copy-a.txt", s.Read("Copy-Copy-Copy-a.txt"));
                Assert.Equal("Copy-a.txt", s.Read("Copy-a.txt"));

                s.Open("/c/data");
                s.Click("PasteFileButton");
                // In a folder without clashes, the names are kept.
                Assert.Equal(new[] { "Copy-a.txt", "a.txt", "b.txt" }, s.Rows);
                Assert.Equal("a.txt", s.Read("data/a.txt"));
                Assert.True(s.Has("a.txt"));
            }
        }

        [Fact]
        public void Job10_CutAndPaste()
        {
            using (Screen s = new Screen("a.txt", "data/"))
            {
                s.Start();
                s.Open("/c/");
                s.Select("a.txt");
                s.Click("CutFileButton");
                // Pasting a cut file into its own folder leaves that folder as it was.
                s.Click("PasteFileButton");
                Assert.Equal(new[] { "data", "a.txt" }, s.Rows);

                s.Open("/c/data");
                s.Click("PasteFileButton");
                Assert.False(s.Has("a.txt"));
                Assert.Equal("a.txt", s.Read("data/a.txt"));
                // A cut is pasted only once: after the move, Paste is disabled.
                Assert.False(s.Find<Button>("PasteFileButton").IsEnabled);
            }
        }

        [Fact]
        public void Job11_PasteConflicts()
        {
            using (Screen s = new Screen("src/a.txt", "src/b.txt", "src/c.txt", "src/d.txt", "dst/a.txt", "dst/b.txt", "dst/c.txt"))
            {
                s.Start();
                s.Open("/c/src");
                s.Select("a.txt", "b.txt", "c.txt", "d.txt");
                s.Click("CopyFileButton");
                s.Open("/c/dst");
                s.Click("PasteFileButton");
                // d.txt has no clash, so it is already copied while the dialog waits.
                Assert.Equal("src/d.txt", s.Read("dst/d.txt"));

                // The clashes come one at a time, starting with a.txt, and the dialog's wording
                // names the act as a copy.
                ConflictResoutionDialog dialog = s.Window<ConflictResoutionDialog>();
                Assert.Equal("a.txt", ((Models.FileNodeInfo)((Button)dialog.FindName("OverwriteButton")).DataContext).NodeName);
                Assert.Equal(string.Format(StringLibrary.ReplaceButtonFormatText, StringLibrary.CopyText), User.TextOf(dialog.FindName("ReplaceButtonText")));
                // Overwrite replaces a.txt, while DontOverwrite and Skip each keep the existing
                // b.txt and c.txt.
                s.Click(dialog, "OverwriteButton");
                s.Click(s.Window<ConflictResoutionDialog>(), "DontOverwriteButton");
                s.Click(s.Window<ConflictResoutionDialog>(), "SkipButton");
                Assert.Empty(User.OpenWindows);
                Assert.Equal("src/a.txt", s.Read("dst/a.txt"));
                Assert.Equal("dst/b.txt", s.Read("dst/b.txt"));
                Assert.Equal("dst/c.txt", s.Read("dst/c.txt"));
            }
        }

        [Fact]
        public void Job12_Delete()
        {
            using (Screen s = new Screen("a.txt", "b.txt", "c.txt", "more/x.txt", "data/"))
            {
                s.Start();
                s.Open("/c/");
                s.Select("a.txt");
                // The first message box gets Cancel; later boxes, with no answer queued, get OK.
                User.Answer(MessageBoxResult.Cancel);
                s.Click("DeleteFileButton");
                Assert.True(s.Has("a.txt"));
                s.Click("DeleteFileButton");
                Assert.False(s.Has("a.txt"));
                Assert.Equal(string.Format(StringLibrary.ConfirmDeleteDialogText, StringLibrary.FileText, "/c/a.txt"), s.Messages.Last());

                s.Select("b.txt");
                s.Click("CutFileButton");
                // Deleting the cut file also disables Paste, and one message covers both items.
                s.Select("b.txt", "more");
                s.Click("DeleteFileButton");
                Assert.Equal(string.Format(StringLibrary.DeleteMulitpleObjectsFormatText, 2), s.Messages.Last());
                Assert.False(s.Has("b.txt") || s.Has("more"));
                // The deleted folder's tree node is gone.
                Assert.Null(s.Node("/c/more"));
                Assert.False(s.Find<Button>("PasteFileButton").IsEnabled);

                s.Open("/c/data");
                // With the tree node selected and focused, Delete acts on the open folder,
                // /c/data, rather than on a grid row.
                User.Select(s.Node("/c/data"));
                s.Click("DeleteFileButton");
                Assert.Equal(string.Format(StringLibrary.ConfirmDeleteDialogText, StringLibrary.FolderText, "/c/data"), s.Messages.Last());
                Assert.False(s.Has("data"));
                Assert.Null(s.Node("/c/data"));
                // After the folder is gone, the grid shows the root's remaining file.
                Assert.Equal(new[] { "c.txt" }, s.Rows);

                User.Select(s.Node("/c/"));
                // The root cannot be deleted.
                Assert.DoesNotContain("DeleteFile", s.Enabled);
                // Four boxes in all: the cancelled one, a.txt, the two items, and the folder.
                Assert.Equal(4, s.Messages.Count);
            }
        }

        [Fact]
        public void Job13_Keys()
        {
            using (Screen s = new Screen("a.txt", "b.txt", "c.txt", "data/"))
            {
                s.Start();
                s.Open("/c/");
                s.Select("a.txt");
                // Ctrl+C on the grid copies; the modifier is held only for this press.
                User.Press(s.Grid, Key.C, ModifierKeys.Control);
                s.Open("/c/data");
                User.Press(s.Grid, Key.V, ModifierKeys.Control);
                s.Idle();
                Assert.True(s.Has("data/a.txt") && s.Has("a.txt"));

                s.Open("/c/");
                s.Select("b.txt");
                // Ctrl+X cuts, so the paste moves b.txt.
                User.Press(s.Grid, Key.X, ModifierKeys.Control);
                s.Open("/c/data");
                User.Press(s.Grid, Key.V, ModifierKeys.Control);
                s.Idle();
                Assert.True(s.Has("data/b.txt") && !s.Has("b.txt"));

                s.Select("a.txt");
                // Delete on the grid deletes the selection; with no answer queued, the
                // confirmation gets OK.
                User.Press(s.Grid, Key.Delete);
                s.Idle();
                Assert.False(s.Has("data/a.txt"));

                s.Select("b.txt");
                s.Click("RenameFileButton");
                // Delete while the rename cell has focus edits the text and leaves the file alone.
                User.Press((Control)FocusManager.GetFocusedElement(), Key.Delete);
                s.Idle();
                Assert.True(s.Has("data/b.txt"));

                // Delete on the tree removes the open folder, /c/data, with its files, and leaves
                // the root's files.
                User.Press(s.Tree, Key.Delete);
                s.Idle();
                Assert.False(s.Has("data"));
                Assert.True(s.Has("c.txt"));
            }
        }

        [Fact]
        public void Job14_Permissions()
        {
            using (Screen s = new Screen("a.txt"))
            {
                // Permission names match regardless of case: "fsread" grants read.
                s.Start("fsread");
                s.Open("/c/");
                s.Select("a.txt");
                // Read alone allows downloading and editing the selected file, and the name column
                // stays read-only.
                Assert.Equal(new[] { "DownloadFile", "EditFile" }, s.Enabled);
                Assert.True(s.Grid.Columns[0].IsReadOnly);

                // A backend that is not secure enables every act and the name column, whatever the
                // permissions.
                NIAuthenticator.Instance.SecurityStatus = NIAuthenticator.BackendSecurityStatus.NotSecure;
                s.Idle();
                Assert.Equal(new[] { "UploadFile", "DownloadFile", "CutFile", "CopyFile", "CreateDir", "CreateFile", "RenameFile", "EditFile", "DeleteFile" }, s.Enabled);
                Assert.False(s.Grid.Columns[0].IsReadOnly);

                NIAuthenticator.Instance.SecurityStatus = NIAuthenticator.BackendSecurityStatus.Secure;
                // Each SignIn replaces the previous permissions: write alone drops download and
                // edit.
                NIAuthenticator.Instance.SignIn("FSWrite");
                s.Idle();
                Assert.Equal(new[] { "UploadFile", "CopyFile", "CreateDir", "CreateFile" }, s.Enabled);
                // Delete permission alone gives cut, rename and delete.
                NIAuthenticator.Instance.SignIn("FSDelete");
                s.Idle();
                Assert.Equal(new[] { "CutFile", "RenameFile", "DeleteFile" }, s.Enabled);
                // When signed out, nothing is enabled, not even the acts that need no selection.
                NIAuthenticator.Instance.SignOut();
                s.Idle();
                Assert.Empty(s.Enabled);
            }
        }

        [Fact]
        public void Job15_ToolbarFollowsTheSelection()
        {
            using (Screen s = new Screen("a.txt", "b.txt", "data/"))
            {
                s.Start();
                s.Open("/c/");
                string[] always = { "UploadFile", "CreateDir", "CreateFile" };
                s.Select("a.txt");
                // One selected file enables everything.
                Assert.Equal(new[] { "UploadFile", "DownloadFile", "CutFile", "CopyFile", "CreateDir", "CreateFile", "RenameFile", "EditFile", "DeleteFile" }, s.Enabled);
                s.Select("data");
                // A folder row adds only Delete to the acts that need no selection.
                Assert.Equal(always.Append("DeleteFile"), s.Enabled);
                s.Select("a.txt", "b.txt");
                // Two files lose the single-file acts: download, rename and edit.
                Assert.Equal(new[] { "UploadFile", "CutFile", "CopyFile", "CreateDir", "CreateFile", "DeleteFile" }, s.Enabled);
                s.Select("a.txt", "data");
                // A selection that mixes a file and a folder falls back to Delete only.
                Assert.Equal(always.Append("DeleteFile"), s.Enabled);
                User.Select(s.Node("/c/"));
                // With a tree node selected, the root adds no act, and another folder adds Delete.
                Assert.Equal(always, s.Enabled);
                User.Select(s.Node("/c/data"));
                Assert.Equal(always.Append("DeleteFile"), s.Enabled);
            }
        }

        [Fact]
        public void Job16_ErrorsAreShown()
        {
            using (Screen s = new Screen("a.bin", "data/"))
            using (Screen local = new Screen())
            {
                s.Start();
                s.Open("/c/");
                s.Select("a.bin");
                // Removing the file behind the selected row makes the download fail.
                File.Delete(s.Local("a.bin"));
                User.GiveFileToSave(local.Local("a.bin"));
                s.Click("DownloadFileButton");
                // The message is the error prefix followed by the device's reason and the path.
                Assert.Equal(StringLibrary.ErrorDialogMessageText + "Not found: /c/a.bin", s.Messages.Single());

                // A folder removed from disk fails to list when it is opened, and the message
                // names its path.
                Directory.Delete(s.Local("data"));
                s.Open("/c/data");
                Assert.StartsWith("An error occurred during directory list", s.Messages.Last());
                Assert.Contains("/c/data", s.Messages.Last());
            }
        }

        [Fact]
        public void Job17_ResizingSharesTheSpareWidth()
        {
            using (Screen s = new Screen())
            {
                s.Start();
                double[] before = s.Grid.Columns.Select(c => c.ActualWidth).ToArray();
                // Apart from the 18, the 90 added over the columns' sum is expected to reach the
                // columns as 30 more for each.
                User.Resize(s.Grid, before.Sum() + 18 + 90, 300);
                Assert.Equal(before.Select(w => w + 30), s.Grid.Columns.Select(c => c.ActualWidth));
            }
        }
    }
}
