/*
 * Byte enum; Horizontal is 0 by order and so is the default.
 */
namespace RalneLin.Models.Displays
{
    public enum Orientation : byte
    {
        Horizontal,

        Vertical
    }
}
