/*
 * Makes a fresh temporary folder as the device drive, fills it from the given entries, sets
 * FILEBROWSER_DEVICE_FOLDER to it, signs in and starts the page, then finds the page's named
 * parts. Each act helper calls the matching User member and then runs the dispatcher until idle,
 * so queued work has finished before a test asserts. The page and the user side keep static state,
 * so tests run one at a time, and Dispose deletes the folder, so each Screen sits in a using
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FileBrowser;
using FileBrowser.Models;
using ni.auth.client;
using Xunit;

// The page and the stand-ins keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileBrowser.Tests
{
    /// <summary>
    /// The page started as the example starts it, on a fresh folder standing for the device's drive,
    /// and the user's acts on it.
    /// </summary>
    sealed class Screen : IDisposable
    {
        /// <summary>
        /// Start grants these when it is called with no permissions.
        /// </summary>
        public static readonly string[] AllPermissions = { "FSRead", "FSWrite", "FSDelete" };
        public readonly string Drive = Directory.CreateTempSubdirectory("drive-").FullName;
        public FrameworkElement Page;

        /// <summary>
        /// An entry ending in "/" becomes a folder; any other becomes a file holding its own
        /// relative path, so "data/a.txt" holds the 10 characters "data/a.txt" and tests can check
        /// contents and sizes against names.
        /// </summary>
        public Screen(params string[] entries)
        {
            foreach (string entry in entries)
            {
                if (entry.EndsWith("/"))
                    Directory.CreateDirectory(Local(entry));
                else
                    Put(entry, entry);
            }
        }

        public void Start(params string[] permissions)
        {
            // The variable and the sign-in are set before User.Start so they are in place when the
            // application starts.
            Environment.SetEnvironmentVariable("FILEBROWSER_DEVICE_FOLDER", Drive);
            NIAuthenticator.Instance.SecurityStatus = NIAuthenticator.BackendSecurityStatus.Secure;
            // With no permissions given, all three are granted.
            NIAuthenticator.Instance.SignIn(permissions.Length > 0 ? permissions : AllPermissions);
            User.Start(new App(), new Uri("http://localhost/FileBrowser.xap"));
            // Startup work is queued on the dispatcher, so the root visual is read only after that
            // work has run.
            User.RunUntilIdle();
            Page = (FrameworkElement)Application.Current.RootVisual;
        }

        public string Local(string path) => System.IO.Path.Combine(Drive, path);
        /// <summary>
        /// Parent folders are made first, since File.WriteAllText fails when the folder is missing.
        /// </summary>
        public void Put(string path, string content) { Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Local(path))); File.WriteAllText(Local(path), content); }
        public string Read(string path) => File.ReadAllText(Local(path));
        public bool Has(string path) => File.Exists(Local(path)) || Directory.Exists(Local(path));

        public T Find<T>(string name) => (T)Page.FindName(name);
        public TreeView Tree => Find<TreeView>("_folderTree");
        public DataGrid Grid => Find<DataGrid>("_fileDetailsGrid");
        public string Crumb => User.TextOf(Page.FindName("CurrentPathBreadCrumbs"));
        /// <summary>
        /// Tree nodes are named by their full path, such as "/c/data"; a missing node gives null,
        /// which the cast lets through.
        /// </summary>
        public TreeViewItem Node(string path) => (TreeViewItem)Tree.FindName(path);
        /// <summary>
        /// Items without a header are skipped; each of the others gives its header text.
        /// </summary>
        public List<string> Subfolders(string path) => Node(path).Items.Cast<TreeViewItem>().Where(n => n.Header != null).Select(n => User.TextOf(n.Header)).ToList();
        /// <summary>
        /// Throws unless exactly one row has the name.
        /// </summary>
        public FileNodeInfo Row(string name) => Grid.ItemsSource.Cast<FileNodeInfo>().Single(row => row.NodeName == name);
        public List<string> Rows => Grid.ItemsSource.Cast<FileNodeInfo>().Select(row => row.NodeName).ToList();
        public List<string> Messages => User.MessagesShown.ToList();
        public T Window<T>() => User.OpenWindows.OfType<T>().Single();

        // The toolbar buttons enabled, by name; Paste follows the clipboard, not the selection, and is left out.
        public List<string> Enabled => ((Panel)Find<Panel>("_layoutRoot").Children[0]).Children.OfType<Button>()
            .Where(b => b.IsEnabled && b.Name != "PasteFileButton").Select(b => b.Name.Replace("Button", "")).ToList();

        public void Idle() => User.RunUntilIdle();
        public void Open(string path) { User.Select(Node(path)); Idle(); }
        public void Click(string button) { User.Click(Find<ButtonBase>(button)); Idle(); }
        public void Click(ChildWindow window, string button) { User.Click((ButtonBase)window.FindName(button)); Idle(); }
        public void Select(params string[] rows) { User.SelectRows(Grid, rows.Select(Row).ToArray()); Idle(); }
        /// <summary>
        /// The first ClickRow selects the row; the second finds it already the single selection and
        /// only raises the click again.
        /// </summary>
        public void DoubleClick(string row) { User.ClickRow(Grid, Row(row)); User.ClickRow(Grid, Row(row)); Idle(); }

        /// <summary>
        /// Rename in the grid: the Rename button, type into the cell, Enter.
        /// </summary>
        public void Rename(string row, string name)
        {
            Select(row);
            Click("RenameFileButton");
            // The Rename button must leave focus in the cell's text box; otherwise the cast
            // throws.
            TextBox cell = (TextBox)System.Windows.Input.FocusManager.GetFocusedElement();
            User.Type(cell, name);
            User.Press(cell, System.Windows.Input.Key.Enter);
            Idle();
        }

        public void Dispose()
        {
            // Removes the folder and everything in it.
            Directory.Delete(Drive, true);
        }
    }
}
