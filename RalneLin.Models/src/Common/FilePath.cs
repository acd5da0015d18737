/*
 * Byte enum of file storage areas numbered 0 to 8 explicitly; DisplayRemoteLogs has no explicit
 * value and so takes 9.
 */
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Common
{
    public enum FilePath : byte
    {
        Advertisements = 0,

        Displays = 1,

        Complaints = 2,

        Accounts = 3,

        Advertisementsextra = 4,

        Contents = 5,

        Displaysextra = 6,

        Placeholders = 7,

        PlaylistItems = 8,

        DisplayRemoteLogs
    }
}
