/*
 * Byte enum of file kinds: Image 0, Video 1, Other 2.
 */
namespace RalneLin.Models.Common
{
    public enum FileType : byte
    {
        Image = 0,

        Video = 1,

        Other = 2
    }
}
