/*
 * Adds an optional thumbnail to a file; a thumbnail that is null or has no Id is stored as null.
 */
namespace RalneLin.Models.Common
{
    public class FileModel : FileBase
    {
        private FileBase _thumbnail;

        public FileBase Thumbnail
        {
            get
            {
                return _thumbnail;
            }

            set
            {
                _thumbnail = value?.Id != null ? value : null;
            }
        }
    }
}
