/*
 * Byte enum of six age bands, 0 to 5; the last, From66ToPlus, is open ended.
 */
namespace RalneLin.Models.Displays
{
    public enum PublicAge : byte
    {
        From15To20 = 0,

        From21To35 = 1,

        From36To45 = 2,

        From46To55 = 3,

        From56To65 = 4,

        From66ToPlus = 5
    }
}
