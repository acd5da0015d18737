/*
 * Int enum of four location types numbered 0 to 3, named in upper case.
 */
namespace RalneLin.Models.Displays
{
    public enum LocationType : int
    {
        APPROXIMATE = 0,
        GEOMETRIC_CENTER = 1,
        RANGE_INTERPOLATED = 2,
        ROOFTOP = 3
    }
}
