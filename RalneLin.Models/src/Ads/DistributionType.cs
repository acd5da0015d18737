/*
 * Int enum with two modes, Acelerated as 0 and Distribuited as 1.
 */
namespace RalneLin.Models.Ads
{
    public enum DistributionType : int
    {
        Acelerated = 0,

        Distribuited = 1
    }
}
