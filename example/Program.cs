// The host's part: what the Silverlight plug-in does to start the page, on a local folder standing for the
// device's drive, then prints what the page shows.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ni.auth.client;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1 || !Directory.Exists(args[0]))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- <folder standing for the device's drive>");
            return 2;
        }
        Environment.SetEnvironmentVariable("FILEBROWSER_DEVICE_FOLDER", System.IO.Path.GetFullPath(args[0]));
        NIAuthenticator.Instance.SignIn("FSRead", "FSWrite", "FSDelete");
        User.Start(new FileBrowser.App(), new Uri("http://localhost/FileBrowser.xap"));
        User.RunUntilIdle();

        FrameworkElement page = (FrameworkElement)Application.Current.RootVisual;
        Console.WriteLine("Breadcrumb: " + User.TextOf(page.FindName("CurrentPathBreadCrumbs")));
        Console.WriteLine("Tree:");
        PrintTree(((TreeView)page.FindName("_folderTree")).Items, "  ");
        Console.WriteLine("Grid:");
        foreach (FileBrowser.Models.FileNodeInfo row in ((DataGrid)page.FindName("_fileDetailsGrid")).ItemsSource)
        {
            Console.WriteLine("  " + row.NodeName + "\t" + row.Size + "\t" + row.ModTime);
        }
        Panel toolbar = (Panel)((Panel)page.FindName("_layoutRoot")).Children[0];
        Console.WriteLine("Enabled: " + string.Join(", ", toolbar.Children.OfType<Button>().Where(b => b.IsEnabled).Select(User.TextOf)));
        foreach (string message in User.MessagesShown)
        {
            Console.WriteLine("Message: " + message);
        }
        return 0;
    }

    static void PrintTree(System.Collections.Generic.IEnumerable<object> nodes, string indent)
    {
        foreach (TreeViewItem node in nodes.Where(n => ((TreeViewItem)n).Header != null))
        {
            Console.WriteLine(indent + User.TextOf(node.Header));
            PrintTree(node.Items, indent + "  ");
        }
    }
}
