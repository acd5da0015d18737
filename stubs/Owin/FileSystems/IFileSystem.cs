// Stands in for Microsoft.Owin.FileSystems' IFileSystem and IFileInfo, which the static-file
// middleware reads files through.
using System.IO;

namespace Microsoft.Owin.FileSystems
{
    public interface IFileSystem
    {
        bool TryGetFileInfo(string subpath, out IFileInfo fileInfo);
    }

    public interface IFileInfo
    {
        bool IsDirectory { get; }

        Stream CreateReadStream();
    }
}
