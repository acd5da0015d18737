/*
 * Byte enum of five user page themes, with ThemeRalneLin as 0.
 */
namespace RalneLin.Models.User
{
    public enum UserPageThemes : byte
    {
        ThemeRalneLin = 0,

        ThemeRainyDay = 1,

        ThemeTwilight = 2,

        ThemeViolet = 3,

        ThemeStrawberry = 4
    }
}
