namespace RalneLin.Models
{
    /// <summary>
    /// Paging of a display search (<see cref="Displays.DisplaySearchFilter.PageOptions"/>).
    /// </summary>
    public class PageOptions
    {
    }
}
