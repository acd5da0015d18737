/*
 * Filter for category searches: free text, arrays of category and subcategory ids, and an
 * IgnoreIds flag.
 */
namespace RalneLin.Models.Category
{
    public class CategoryAndSubcategoryFilter
    {
        public string Text { get; set; }
        public int[] Categories { get; set; }
        public int[] Subcategories { get; set; }
        public bool IgnoreIds { get; set; }
    }
}
