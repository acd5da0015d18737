/*
 * Int enum with two complaint states: Open as 0 and Closed as 1.
 */
namespace RalneLin.Models.Common
{
    public enum ComplaintStatus : int
    {
        Open = 0,
        Closed = 1
    }
}
