/*
 * Byte enum of three actions, numbered 0 to 2 by declaration order.
 */
namespace RalneLin.Models.Ads
{
    public enum ActionType : byte
    {
        InvalidAccusation,
        NotifyOwner,
        BlockOwner,
    }
}
