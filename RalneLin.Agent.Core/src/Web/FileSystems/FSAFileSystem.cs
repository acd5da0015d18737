/*
 * Exposes a directory tree from the FSA library to OWIN's file components through IFileSystem.
 * Lookups trim leading slashes and resolve against the root IDirectory, and each hit is wrapped as
 * FSAFile or FSADirecory. Neither wrapper reports a physical path, so content is served only
 * through the streams FSAFile opens.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FSA;    
using Microsoft.Owin.FileSystems;

namespace RalneLin.Agent.Core.Web.FileSystems
{
    class FSADirecory : IFileInfo
    {
        private readonly IDirectory dir;

        public FSADirecory(IDirectory dir)
        {
            this.dir = dir;
        }

        public bool IsDirectory => true;

        /// <summary>
        /// Both wrappers report the current time on each read, so no real modification time reaches
        /// the caller.
        /// </summary>
        public System.DateTime LastModified => System.DateTime.Now;

        public long Length => 0;

        public string Name => Path.GetFileName(dir.Name);

        public string PhysicalPath => null;

        public Stream CreateReadStream()
        {
            return null;
        }
    }

    public class FSAFile : IFileInfo
    {
        private readonly IFile file;

        public FSAFile(IFile file)
        {
            this.file = file;
        }

        public bool IsDirectory => false;

        public System.DateTime LastModified => System.DateTime.Now;

        public long Length
        {
            // Opens the file just to read its stream length, so each read of Length costs an open;
            // any failure reports -1.
            get
            {
                try
                {
                    using (var stream = file.OpenRead())
                    {
                        return stream.Length;
                    }
                }
                catch
                {
                    return -1;
                }
            }
        }

        public string Name => Path.GetFileName(file.Name);

        public string PhysicalPath => null;

        public Stream CreateReadStream()
        {
            return file.OpenRead();
        }
    }


    public class FSAFileSystem : Microsoft.Owin.FileSystems.IFileSystem
    {
        private readonly IDirectory root;

        public FSAFileSystem(IDirectory root)
        {
            this.root = root;
        }

        public bool TryGetDirectoryContents(string subpath, out IEnumerable<IFileInfo> contents)
        {
            // A request path such as "/img" is looked up as "img" under the root.
            var d = root.GetDirectory(subpath.TrimStart('/'));
            if (d.Exists)
            {
                contents = GetDirectoryContents(d);
                return true;
            }

            contents = Enumerable.Empty<IFileInfo>();
            return false;
        }

        /// <summary>
        /// Yields lazily, all subdirectories before files, wrapping each entry as it is reached.
        /// </summary>
        private static IEnumerable<IFileInfo> GetDirectoryContents(IDirectory dir)
        {
            foreach (var subDir in dir.GetDirectories())
            {
                yield return new FSADirecory(subDir);
            }

            foreach (var file in dir.GetFiles())
            {
                yield return new FSAFile(file);
            }
        }

        public bool TryGetFileInfo(string subpath, out IFileInfo fileInfo)
        {
            subpath = subpath.TrimStart('/');
            // A file match wins over a directory with the same path. If neither exists, fileInfo
            // is null and false is returned.
            var file = root.GetFile(subpath);
            if (file.Exists)
            {
                fileInfo = new FSAFile(file);
                return true;
            }

            var dir = root.GetDirectory(subpath);
            if (dir.Exists)
            {
                fileInfo = new FSADirecory(dir);
                return true;
            }

            fileInfo = null;
            return false;
        }
    }
}
