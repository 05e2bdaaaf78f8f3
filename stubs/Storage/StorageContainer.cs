// Stand-in for XNA's StorageContainer (Microsoft.Xna.Framework.Storage), which MonoGame does not
// have. A container is a real folder; paths given to it are relative to that folder.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        readonly string _folder;

        internal StorageContainer(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        string fullPath(string path)
        {
            return Path.Combine(_folder, path.Replace('\\', '/'));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(fullPath(file), mode);
        }

        public bool DirectoryExists(string directory)
        {
            return Directory.Exists(fullPath(directory));
        }

        public void CreateDirectory(string directory)
        {
            Directory.CreateDirectory(fullPath(directory));
        }

        /// <summary>The files a pattern such as "SavedLeagues/" or "SavedLeagues/*.qbl" names, relative to the container.</summary>
        public string[] GetFileNames(string searchPattern)
        {
            string pattern = searchPattern.Replace('\\', '/');
            string directory = Path.GetDirectoryName(pattern) ?? string.Empty;
            string files = Path.GetFileName(pattern);
            return Directory.GetFiles(fullPath(directory), string.IsNullOrEmpty(files) ? "*" : files)
                .Select(f => Path.GetRelativePath(_folder, f)).ToArray();
        }

        public void DeleteFile(string file)
        {
            File.Delete(fullPath(file));
        }

        public void Dispose()
        {
        }
    }
}
