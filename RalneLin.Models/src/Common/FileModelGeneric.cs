/*
 * Adds an optional thumbnail to a generic file; assigning a thumbnail that is null or has a null
 * Id stores null.
 */
namespace RalneLin.Models.Common
{
    public class FileModelGeneric : FileBaseGeneric
    {
        private FileBaseGeneric _thumbnail;

        public FileBaseGeneric Thumbnail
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
