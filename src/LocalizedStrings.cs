namespace FileBrowser
{
    /// <summary>
    /// Created as a resource by the dialogs' XAML, so their bindings can reach the localized
    /// strings through the StringLibrary property.
    /// </summary>
    public class LocalizedStrings
    {
        private static StringLibrary _stringLibrary = new StringLibrary();

        public StringLibrary StringLibrary
        {
            get { return _stringLibrary; }
        }
    }
}
