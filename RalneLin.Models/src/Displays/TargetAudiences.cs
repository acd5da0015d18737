/*
 * Byte enum of three audience levels, from High as 0 down to Low as 2.
 */
using System.ComponentModel.DataAnnotations;

namespace RalneLin.Models.Displays
{
    public enum TargetAudiences: byte
    {
        High = 0,

        Medium = 1,

        Low = 2
    }
}
