namespace FileBrowser.Arguments
{
    /// <summary>
    /// State for a rename request, carrying what the callback needs to restore the old name.
    /// </summary>
    public class RenameCompletedArgs
    {
        public string NewName { get; set; }

        public string Path { get; set; }

        public string OldName { get; set; }
    }
}
