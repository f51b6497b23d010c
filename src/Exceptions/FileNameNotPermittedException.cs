using System;

namespace FileBrowser.Exceptions
{
    public class FileNameNotPermittedException : Exception
    {
        public FileNameNotPermittedException(string message)
            : base(message)
        {
        }
    }
}
