/*
 * Int enum numbered 1 to 5, so its default value 0 names no member.
 */
namespace RalneLin.Models.Displays
{
    public enum AdvertisementDraftStatus : int
    {
        Create = 1,

        AwaitingPayment,

        AwaitingApproval,

        Complete,

        AwaitingMidia
    }
}
