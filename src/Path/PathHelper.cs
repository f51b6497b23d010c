using System;

namespace Path
{
    /// <summary>
    /// Joins and splits device paths with the separator the device uses, "/" or "\".
    /// </summary>
    public class PathHelper
    {
        private string _separator;

        public PathHelper(string separator)
        {
            _separator = separator;
        }

        /// <summary>
        /// Puts exactly one separator between folder and name, so "/c/" and "a" give "/c/a", and
        /// "/c/a" and "b" give "/c/a/b".
        /// </summary>
        public string Join(string folder, string name)
        {
            if (folder.EndsWith(_separator, StringComparison.Ordinal))
            {
                return folder + name;
            }
            return folder + _separator + name;
        }

        /// <summary>
        /// Splits at the last separator into { folder, name }. The folder keeps its trailing
        /// separator only when it is the drive's root: "/c/a.txt" gives { "/c/", "a.txt" }, and
        /// "/c/data/a.txt" gives { "/c/data", "a.txt" }.
        /// </summary>
        public string[] Split(string path)
        {
            int index = path.LastIndexOf(_separator, StringComparison.Ordinal);
            if (index < 0)
            {
                return new string[] { string.Empty, path };
            }
            string folder = path.Substring(0, index);
            string name = path.Substring(index + _separator.Length);
            if (folder.LastIndexOf(_separator, StringComparison.Ordinal) <= 0)
            {
                folder += _separator;
            }
            return new string[] { folder, name };
        }

        /// <summary>
        /// Gives the text after the last '.', without the dot, or "" when there is none.
        /// </summary>
        public string GetFileExtension(string name)
        {
            int index = name.LastIndexOf('.');
            if (index < 0)
            {
                return string.Empty;
            }
            return name.Substring(index + 1);
        }
    }
}
