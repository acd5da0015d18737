/*
 * Byte enum of three placeholder themes, with Default as 0.
 */
namespace RalneLin.Models.Displays
{
    public enum PlaceholderThemes : byte
    {
        Default = 0,

        Light = 1,

        Dark = 2
    }
}
