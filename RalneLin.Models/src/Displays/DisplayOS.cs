/*
 * Int enum of three display platforms: Windows 0, Android 1, Web 2.
 */
namespace RalneLin.Models.Displays
{
    public enum DisplayOS : int
    {
        Windows = 0,

        Android = 1,

        Web = 2
    }
}
