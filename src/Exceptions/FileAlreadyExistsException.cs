using System;

namespace FileBrowser.Exceptions
{
    public class FileAlreadyExistsException : Exception
    {
        public FileAlreadyExistsException(string message)
            : base(message)
        {
        }
    }
}
