/*
 * Int enum of four sort orders for display listings, numbered 0 to 3.
 */
namespace RalneLin.Models.Displays
{
    public enum DisplayOrderBy : int
    {
        Rating = 0,
        PriceAsc = 1,
        PriceDesc = 2,
        Loop = 3
    }
}
