// Stand-in for the device's file service client and its web server: works on a local folder that stands for the device's drive.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace NationalInstruments.Web
{
    public delegate void ResponseCallback(int errorCode, string errorString, Stream response, object state);

    public class FilesystemClient
    {
        public enum ListFormat
        {
            xml
        }

        private readonly Func<Uri, HttpRequestMessage> _createRequest;

        public FilesystemClient(Func<Uri, HttpRequestMessage> createRequest)
        {
            _createRequest = createRequest;
        }

        public void DirectoryListAsync(string scheme, string server, string path, ListFormat format, bool b1, bool b2, bool b3, bool b4, bool b5, int depth, ResponseCallback callback, object state)
        {
            Run(() => List(path), callback, state);
        }

        public void DirectoryListAsync(string scheme, string server, string path, ListFormat format, string options, ResponseCallback callback)
        {
            Run(() => List(path), callback, null);
        }

        public void DownloadFileAsync(string scheme, string server, string path, ResponseCallback callback, object state)
        {
            Run(() => new MemoryStream(File.ReadAllBytes(Existing(path, false))), callback, state);
        }

        public void UploadFileAsync(FileInfo file, string scheme, string server, string folder, bool overwrite, ResponseCallback callback, object state)
        {
            Run(() =>
            {
                Existing(folder, true);
                File.Copy(file.FullName, Target(folder.TrimEnd('/') + "/" + file.Name, overwrite), true);
                return new MemoryStream();
            }, callback, state);
        }

        public void UploadFileAsync(Stream data, string scheme, string server, string filePath, bool overwrite, ResponseCallback callback)
        {
            Run(() =>
            {
                using (FileStream output = File.Create(Target(filePath, overwrite)))
                {
                    data.CopyTo(output);
                }
                return new MemoryStream();
            }, callback, null);
        }

        public void CreateDirAsync(string scheme, string server, string path, ResponseCallback callback, object state)
        {
            Run(() =>
            {
                Directory.CreateDirectory(Target(path, false));
                return new MemoryStream();
            }, callback, state);
        }

        public void TouchFileAsync(string scheme, string server, string path, string unused, ResponseCallback callback)
        {
            Run(() =>
            {
                string local = Local(path);
                if (File.Exists(local))
                {
                    File.SetLastWriteTime(local, DateTime.Now);
                }
                else
                {
                    File.Create(local).Dispose();
                }
                return new MemoryStream();
            }, callback, null);
        }

        public void DeleteFileAsync(string scheme, string server, string path, bool b, ResponseCallback callback, object state)
        {
            Delete(new string[] { path }, false, callback, state);
        }

        public void DeleteFilesAsync(string scheme, string server, string[] paths, bool b, ResponseCallback callback, object state)
        {
            Delete(paths, false, callback, state);
        }

        public void DeleteDirAsync(string scheme, string server, string path, bool b1, bool b2, ResponseCallback callback, object state)
        {
            Delete(new string[] { path }, true, callback, state);
        }

        public void DeleteDirsAsync(string scheme, string server, string[] paths, bool b1, bool b2, ResponseCallback callback, object state)
        {
            Delete(paths, true, callback, state);
        }

        public void MoveFileAsync(string scheme, string server, string from, string to, bool overwrite, ResponseCallback callback, object state = null)
        {
            Transfer(new string[] { from }, new string[] { to }, overwrite, true, callback, state);
        }

        public void MoveFilesAsync(string scheme, string server, string[] from, string[] to, bool overwrite, ResponseCallback callback)
        {
            Transfer(from, to, overwrite, true, callback, null);
        }

        public void CopyFileAsync(string scheme, string server, string from, string to, bool overwrite, ResponseCallback callback, object state = null)
        {
            Transfer(new string[] { from }, new string[] { to }, overwrite, false, callback, state);
        }

        public void CopyFilesAsync(string scheme, string server, string[] from, string[] to, bool overwrite, ResponseCallback callback)
        {
            Transfer(from, to, overwrite, false, callback, null);
        }

        private static void Delete(string[] paths, bool directories, ResponseCallback callback, object state)
        {
            Run(() =>
            {
                foreach (string path in paths)
                {
                    if (directories)
                    {
                        Directory.Delete(Existing(path, true), true);
                    }
                    else
                    {
                        File.Delete(Existing(path, false));
                    }
                }
                return new MemoryStream();
            }, callback, state);
        }

        private static void Transfer(string[] from, string[] to, bool overwrite, bool move, ResponseCallback callback, object state)
        {
            Run(() =>
            {
                for (int i = 0; i < from.Length; i++)
                {
                    string source = Existing(from[i], false);
                    string target = Target(to[i], overwrite);
                    if (move)
                    {
                        File.Move(source, target, true);
                    }
                    else
                    {
                        File.Copy(source, target, true);
                    }
                }
                return new MemoryStream();
            }, callback, state);
        }

        private static Stream List(string path)
        {
            string local = Existing(path, true);
            string root = Local("/c/");
            string name = local == root ? "/c/" : "/c/" + Path.GetRelativePath(root, local).Replace('\\', '/');
            DirectoryInfo folder = new DirectoryInfo(local);
            XElement list = new XElement("list", new XElement("directory", new XAttribute("name", name)));
            foreach (DirectoryInfo sub in folder.GetDirectories().OrderBy(d => d.Name, StringComparer.Ordinal))
            {
                list.Add(new XElement("directory", new XAttribute("name", sub.Name), new XAttribute("modtime", ModTime(sub))));
            }
            foreach (FileInfo file in folder.GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal))
            {
                list.Add(new XElement("file", new XAttribute("name", file.Name), new XAttribute("size", file.Length), new XAttribute("modtime", ModTime(file))));
            }
            return new MemoryStream(Encoding.UTF8.GetBytes(list.ToString(SaveOptions.DisableFormatting)));
        }

        private static string ModTime(FileSystemInfo info)
        {
            return info.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        // Maps a device path ("/c/..." ) to a path in the local folder, or throws.
        private static string Local(string path)
        {
            string folder = Environment.GetEnvironmentVariable("FILEBROWSER_DEVICE_FOLDER");
            if (string.IsNullOrEmpty(folder))
            {
                throw new DeviceException(500, "FILEBROWSER_DEVICE_FOLDER is not set");
            }
            string root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folder));
            if (path == null || (path != "/c" && !path.StartsWith("/c/", StringComparison.Ordinal)))
            {
                throw new DeviceException(400, "Bad path: " + path);
            }
            string local = Path.TrimEndingDirectorySeparator(Path.GetFullPath(Path.Combine(root, path.Substring(2).TrimStart('/'))));
            if (local != root && !local.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new DeviceException(400, "Bad path: " + path);
            }
            return local;
        }

        private static string Existing(string path, bool directory)
        {
            string local = Local(path);
            if (directory ? !Directory.Exists(local) : !File.Exists(local))
            {
                throw new DeviceException(404, "Not found: " + path);
            }
            return local;
        }

        private static string Target(string path, bool overwrite)
        {
            string local = Local(path);
            if (!overwrite && (File.Exists(local) || Directory.Exists(local)))
            {
                throw new DeviceException(409, "Already exists: " + path);
            }
            return local;
        }

        // Runs the operation now and queues the callback with its result on the UI dispatcher.
        private static void Run(Func<Stream> operation, ResponseCallback callback, object state)
        {
            int code = 0;
            string message = string.Empty;
            Stream response = null;
            try
            {
                response = operation();
            }
            catch (DeviceException e)
            {
                code = e.Code;
                message = e.Message;
            }
            catch (Exception e)
            {
                code = 500;
                message = "Failed: " + e.Message;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() => callback(code, message, response, state));
        }

        private class DeviceException : Exception
        {
            public readonly int Code;

            public DeviceException(int code, string message) : base(message)
            {
                Code = code;
            }
        }
    }
}
