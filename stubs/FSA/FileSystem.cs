// Stands in for the FSA file-system abstraction (IFileSystem, IDirectory, IFile), over System.IO.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FSA
{
    /// <summary>
    /// The root of a file system: the place HttpServer is given to reach folders from.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// The folder at the given path, whether or not it exists yet.
        /// </summary>
        IDirectory GetDirectory(string path);
    }

    /// <summary>
    /// A folder; names given to it are relative to it.
    /// </summary>
    public interface IDirectory
    {
        string Name { get; }

        bool Exists { get; }

        IDirectory GetDirectory(string name);

        IFile GetFile(string name);

        IEnumerable<IDirectory> GetDirectories();

        IEnumerable<IFile> GetFiles();
    }

    /// <summary>
    /// A file.
    /// </summary>
    public interface IFile
    {
        string Name { get; }

        bool Exists { get; }

        Stream OpenRead();

        /// <summary>
        /// Opens the file for writing: appends when <paramref name="append"/> is true, else
        /// replaces its content. The file is created when missing.
        /// </summary>
        Stream OpenWrite(bool append);
    }

    /// <summary>
    /// The machine's own file system; a relative path is taken from the current directory.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        public IDirectory GetDirectory(string path)
        {
            return new Directory(new DirectoryInfo(path));
        }
    }

    class Directory : IDirectory
    {
        private readonly DirectoryInfo _info;

        public Directory(DirectoryInfo info)
        {
            _info = info;
        }

        public string Name => _info.Name;

        public bool Exists => System.IO.Directory.Exists(_info.FullName);

        public IDirectory GetDirectory(string name)
        {
            return new Directory(new DirectoryInfo(Path.Combine(_info.FullName, name)));
        }

        public IFile GetFile(string name)
        {
            return new File(new FileInfo(Path.Combine(_info.FullName, name)));
        }

        public IEnumerable<IDirectory> GetDirectories()
        {
            return _info.EnumerateDirectories().Select(d => (IDirectory)new Directory(d));
        }

        public IEnumerable<IFile> GetFiles()
        {
            return _info.EnumerateFiles().Select(f => (IFile)new File(f));
        }
    }

    class File : IFile
    {
        private readonly FileInfo _info;

        public File(FileInfo info)
        {
            _info = info;
        }

        public string Name => _info.Name;

        public bool Exists => System.IO.File.Exists(_info.FullName);

        public Stream OpenRead()
        {
            return _info.OpenRead();
        }

        public Stream OpenWrite(bool append)
        {
            return new FileStream(_info.FullName, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }
    }
}
