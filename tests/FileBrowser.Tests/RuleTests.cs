/*
 * Checks the rules the page's jobs rest on: which rename and new-folder names are refused, how a
 * refused rename is undone, the icon picked for each extension, how PathHelper joins and splits
 * device paths, how the editor ends lines, and how the conflict dialog repeats, skips and cancels.
 * Most tests start a Screen on a fresh drive; the path test needs no page.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FileBrowser.Dialogs;
using Path;
using Xunit;

namespace FileBrowser.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void RenameRefusesBadNamesAndFoldersAndRestoresWhatTheDeviceRefuses()
        {
            using (Screen s = new Screen("a.txt", "b.txt", "dir/"))
            {
                s.Start();
                s.Open("/c/");
                List<object> errors = new List<object>();
                // Validation errors raised by the grid are collected in order, so each refused
                // name can be matched to its message.
                s.Grid.BindingValidationError += (sender, e) => errors.Add(e.Error.ErrorContent);
                // b.txt clashes with an existing file, é is not ASCII, and each of the other eight
                // holds a forbidden character.
                string[] bad = { "b.txt", "é.txt", @"a\b", "a/b", "a:b", "a*b", "a?b", "a<b", "a>b", "a|b" };
                foreach (string name in bad)
                {
                    s.Rename("a.txt", name);
                }
                Assert.Equal(new[] { StringLibrary.ErrorDuplicateFileNameText, StringLibrary.FileNameContainsNonAsciiCharactersErrorMessageText }
                    .Concat(Enumerable.Repeat(StringLibrary.FileNameContainsBadCharsErrorMessageText, 8)), errors);
                // No refused rename changes the rows or the files on disk.
                Assert.Equal(new[] { "dir", "a.txt", "b.txt" }, s.Rows);
                Assert.Equal(new[] { "a.txt", "b.txt" }, Directory.GetFiles(s.Drive).Select(System.IO.Path.GetFileName).OrderBy(n => n));

                s.Select("dir");
                // F2 starts the edit on a folder row; the refusal comes when Enter commits the
                // edit.
                User.Press(s.Grid, Key.F2);
                User.Type((TextBox)FocusManager.GetFocusedElement(), "dir2");
                User.Press((Control)FocusManager.GetFocusedElement(), Key.Enter);
                Assert.Equal(StringLibrary.CannotRenameFolderErrorMessage, errors.Last());
                Assert.True(s.Has("dir"));

                // The file is removed from disk under the page, so the device refuses the rename,
                // and the row goes back to its old name and path.
                File.Delete(s.Local("a.txt"));
                s.Rename("a.txt", "c.txt");
                Assert.Equal(StringLibrary.ErrorDialogMessageText + "Not found: /c/a.txt", s.Messages.Single());
                Assert.Equal("a.txt", s.Row("a.txt").NodeName);
                Assert.Equal("/c/a.txt", s.Row("a.txt").FullPath);

                // Typing the same name back is no rename: no error, and nothing sent for the missing file.
                int refused = errors.Count;
                s.Click("RenameFileButton");
                TextBox cell = (TextBox)FocusManager.GetFocusedElement();
                User.Type(cell, "x");
                // The name is changed and then changed back before Enter, so the committed value
                // equals the old one.
                User.Type(cell, "a.txt");
                User.Press(cell, Key.Enter);
                s.Idle();
                Assert.Single(s.Messages);
                Assert.Equal(refused, errors.Count);
            }
        }

        [Fact]
        public void IconFollowsTheExtension()
        {
            // Extensions match regardless of case, and both a name without a dot and an unknown
            // extension get the document icon.
            string[] names = { "a.TXT", "b.log", "c.conf", "d.ini", "e.html", "f.png", "g.exe", "h.dll", "i.zip", "j.xap", "k.vi", "l.llb", "m.lvlib", "n.lvproj", "o.ctl", "README", "p.bin" };
            using (Screen s = new Screen(names.Append("dir/").ToArray()))
            {
                s.Start();
                s.Open("/c/");
                string[] icons = { "file2", "file2", "file2", "ini", "document", "image", "EXE", "DLL", "zipfile", "zipfile", "VI", "llb", "lvlibrary", "lvproject", "xctl", "document", "document" };
                Assert.Equal(icons.Select(i => "Images/" + i + ".png"), names.Select(n => s.Row(n).NodeIcon.UriSource.OriginalString));
                Assert.Equal("Images/Folder_closed.png", s.Row("dir").NodeIcon.UriSource.OriginalString);
            }
        }

        [Fact]
        public void PathHelperJoinsAndSplitsAtTheRootAndBelow()
        {
            PathHelper unix = new PathHelper("/");
            // Join adds the separator only when the base does not already end with it.
            Assert.Equal("/c/a", unix.Join("/c/", "a"));
            Assert.Equal("/c/a/b", unix.Join("/c/a", "b"));
            // Split keeps the separator on a root parent, such as "/c/", and drops it below the
            // root.
            Assert.Equal(new[] { "/c/", "a.txt" }, unix.Split("/c/a.txt"));
            Assert.Equal(new[] { "/c/data", "a.txt" }, unix.Split("/c/data/a.txt"));
            Assert.Equal(new[] { @"c:\", "a.txt" }, new PathHelper(@"\").Split(@"c:\a.txt"));
            // The extension is whatever follows the last dot, and it is empty when there is no
            // dot.
            Assert.Equal(new[] { "gz", "" }, new[] { unix.GetFileExtension("a.tar.gz"), unix.GetFileExtension("README") });
        }

        [Fact]
        public void NewFolderNameIsValidatedWhenItLeavesTheBox()
        {
            using (Screen s = new Screen())
            {
                s.Start();
                // The dialog is shown directly and starts with the name "NewDir".
                CreateDirDialog dialog = new CreateDirDialog();
                dialog.Show();
                TextBox name = (TextBox)dialog.FindName("NewDirectoryNameTextBox");
                Button ok = (Button)dialog.FindName("OKButton");
                Assert.Equal("NewDir", name.Text);
                // Each name is an x plus one refused character; that character is passed to
                // Assert.False so a failure names it.
                foreach (string bad in new[] { "ü", @"\", "/", ":", "*", "?", "<", ">", "|" })
                {
                    User.Type(name, "x" + bad);
                    User.Press(name, Key.Enter);
                    s.Idle();
                    Assert.False(ok.IsEnabled, bad);
                    // A refused name is never taken over, so the dialog keeps the default.
                    Assert.Equal("NewDir", dialog.NewDirectoryName);
                }
                // A valid name followed by Enter closes the dialog as accepted.
                User.Type(name, "fine");
                User.Press(name, Key.Enter);
                s.Idle();
                Assert.Equal(true, dialog.DialogResult);
                Assert.Equal("fine", dialog.NewDirectoryName);
            }
        }

        [Fact]
        public void EditorTextEndsEveryLoneCarriageReturnWithALineFeed()
        {
            using (Screen s = new Screen())
            {
                s.Start();
                EditFloatingDialog editor = new EditFloatingDialog(false);
                // Each kind of line end appears once: a lone CR, CR LF, a lone LF, and a CR at the
                // very end; only the two lone CRs gain an LF.
                User.Type((TextBox)editor.FindName("MainTextBox"), "a\rb\r\nc\nd\r");
                Assert.Equal("a\r\nb\r\nc\nd\r\n", editor.Text);
            }
        }

        [Fact]
        public void ConflictWalkRepeatsAndCancels()
        {
            string[] files = { "src/a.txt", "src/b.txt", "src/c.txt", "dst/a.txt", "dst/b.txt", "dst/c.txt" };
            using (Screen s = new Screen(files))
            {
                s.Start();
                Paste(s, false, "a.txt", "b.txt", "c.txt");
                ConflictResoutionDialog dialog = s.Window<ConflictResoutionDialog>();
                // With Repeat checked, the first answer applies to all three clashes, so no
                // further dialog opens.
                s.Click(dialog, "RepeatActionCheckbox");
                s.Click(dialog, "OverwriteButton");
                Assert.Empty(User.OpenWindows);
                Assert.Equal(new[] { "src/a.txt", "src/b.txt", "src/c.txt" }, new[] { "a", "b", "c" }.Select(n => s.Read("dst/" + n + ".txt")));

                s.Put("src/b.txt", "new b");
                s.Put("src/c.txt", "new c");
                Paste(s, false, "b.txt", "c.txt");
                dialog = s.Window<ConflictResoutionDialog>();
                s.Click(dialog, "RepeatActionCheckbox");
                // Skip with Repeat keeps both existing files, and the next paste is cancelled at
                // its first clash; neither paste changes dst.
                s.Click(dialog, "SkipButton");
                Paste(s, false, "b.txt", "c.txt");
                s.Click(s.Window<ConflictResoutionDialog>(), "CancelButton");
                Assert.Empty(User.OpenWindows);
                Assert.Equal("src/b.txt", s.Read("dst/b.txt"));
                Assert.Equal("src/c.txt", s.Read("dst/c.txt"));

                Paste(s, true, "b.txt");
                dialog = s.Window<ConflictResoutionDialog>();
                // For a single cut file, the Repeat box is hidden and the button's wording names a
                // move.
                Assert.Equal(Visibility.Collapsed, ((CheckBox)dialog.FindName("RepeatActionCheckbox")).Visibility);
                Assert.Equal(string.Format(StringLibrary.ReplaceButtonFormatText, StringLibrary.MoveText), User.TextOf(dialog.FindName("ReplaceButtonText")));
                s.Click(dialog, "OverwriteButton");
                Assert.Equal("new b", s.Read("dst/b.txt"));
                // Overwriting on a cut moves the file: the new content arrives and the source is
                // gone.
                Assert.False(s.Has("src/b.txt"));
            }
        }

        // Copies (or cuts) the files from /c/src and pastes them into /c/dst.
        private static void Paste(Screen s, bool cut, params string[] files)
        {
            s.Open("/c/src");
            s.Select(files);
            s.Click(cut ? "CutFileButton" : "CopyFileButton");
            s.Open("/c/dst");
            // Each call leaves the page in /c/dst, with any conflict dialog open.
            s.Click("PasteFileButton");
        }
    }
}
