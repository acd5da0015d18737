/*
 * Represents a corrupted download, recording the file's full path through the base indexer and
 * exposing a Path getter that reads the Data entry keyed by this type's name plus "_Path".
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace RalneLin.Agent.Core.Exceptions
{
    [Serializable]
    public class DownloadCorrupedException : RalneLinException
    {
        private const string DataPath = nameof(DownloadCorrupedException) + "_Path";

        protected DownloadCorrupedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public DownloadCorrupedException(FileInfo file) : base("Download corrupted", null)
        {
            // FullName gives the absolute path, and a null file throws here before anything is
            // stored.
            this["Path"] = file.FullName;
        }

        public string Path => Data[DataPath] as string;
    }
}
