/*
 * Describes a category or subcategory item; with DefaultValueHandling.Ignore, Json.NET leaves out
 * SubcategoriesId when it is null and CategoryId when it is zero.
 */
using Newtonsoft.Json;

namespace RalneLin.Models.Category
{
    public class CategoryAndSubcategoryViewModel
    {
        public int Id { get; set; }
        [JsonProperty(DefaultValueHandling =DefaultValueHandling.Ignore)]
        public int[] SubcategoriesId { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int CategoryId { get; set; }
        public bool IsSubcategory { get; set; }
        public string Name { get; set; }
    }
}
