using System.IO;
using System.Linq;

namespace RalneLin.Common
{
    /// <summary>
    /// Directory helpers
    /// </summary>
    public static class DirectoryInfoHelpers
    {
        /// <summary>
        /// Creates the dir if necessary.
        /// </summary>
        /// <param name="dir">The dir.</param>
        public static DirectoryInfo CreateIfNecessary(this DirectoryInfo dir)
        {
            if (!dir.Exists) {
                dir.Create();
            }

            return dir;
        }

        /// <summary>
        /// Gets the size of the total folder.
        /// </summary>
        /// <param name="dir">The dir.</param>
        public static long GetTotalFolderSize(this DirectoryInfo dir)
        {
            // Recurses into subfolders through GetFileSystemInfoSize; an unreadable entry throws
            // and aborts the whole total.
            return dir.EnumerateFileSystemInfos().Aggregate(0L, (acc, fsInfo) => acc + GetFileSystemInfoSize(fsInfo));
        }

        /// <summary>
        /// Gets the size of the file system info.
        /// </summary>
        /// <param name="fsInfo">The fs info.</param>
        internal static long GetFileSystemInfoSize(FileSystemInfo fsInfo)
        {
            // Only files add bytes; directories recurse and any other kind counts as zero.
            if (fsInfo is FileInfo fi) {
                return fi.Length;
            } else if (fsInfo is DirectoryInfo di) {
                return di.GetTotalFolderSize();
            } else {
                return 0L;
            }
        }

        /// <summary>
        /// Get file
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static FileInfo GetFile(this DirectoryInfo dir, string name)
        {
            // An absolute name makes Path.Combine ignore the directory and return that path.
            return new FileInfo(Path.Combine(dir.FullName, name));
        }
    }
}
