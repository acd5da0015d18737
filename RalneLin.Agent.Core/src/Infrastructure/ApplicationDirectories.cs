/*
 * Derives the application's folder layout from three root paths: the public, placeholder, image
 * and video folders all nest under the data folder, and the Get methods hand back DirectoryInfo
 * objects passed through CreateIfNecessary.
 */
using System.IO;
using RalneLin.Common;

namespace RalneLin.Agent.Core.Infrastructure
{
    public class ApplicationDirectories
    {
        public ApplicationDirectories(string dataDir, string logsDir, string tempDir)
        {
            Data = dataDir;
            Temp = tempDir;
            Logs = logsDir;
            // Subfolder paths are computed once here; for example dataDir "/srv/app" gives
            // PublicFiles "/srv/app/public" and Images "/srv/app/public/image".
            PublicFiles = Path.Combine(dataDir, "public");
            PlaceholderFiles = Path.Combine(PublicFiles, "placeholders");
            Images = Path.Combine(PublicFiles, "image");
            Videos = Path.Combine(PublicFiles, "video");
        }

        public string Data { get; }
        public string Temp { get; }
        public string Logs { get; }
        public string PublicFiles { get; }
        public string PlaceholderFiles { get; }
        public string Images { get; }
        public string Videos { get; }

        /// <summary>
        /// Each call builds a new DirectoryInfo from the stored path.
        /// </summary>
        public DirectoryInfo GetTempDir() => GetAndCreate(Temp);
        public DirectoryInfo GetPublicFilesDir() => GetAndCreate(PublicFiles);
        public DirectoryInfo GetImagesDir() => GetAndCreate(Images);
        public DirectoryInfo GetVideosDir() => GetAndCreate(Videos);

        private static DirectoryInfo GetAndCreate(string path)
            => new DirectoryInfo(path).CreateIfNecessary();
    }
}
