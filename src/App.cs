using System.Windows;
using Path;

namespace FileBrowser
{
    /// <summary>
    /// The application the plug-in creates. Its Startup shows the file browser page.
    /// </summary>
    public class App : Application
    {
        // Set by the page from the address the application was loaded from, and read by every
        // FilesystemClient request.
        public static string ServerIP;
        public static string HttpScheme;
        // Set once the first listing shows whether the device uses "/" or "\" paths.
        public static PathHelper PathHelper;

        public App()
        {
            this.Startup += new StartupEventHandler(ApplicationStartup);
        }

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new FileBrowserPage();
        }
    }
}
