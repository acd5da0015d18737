/*
 * Plain data holders for admin category data: a category with an optional subcategory and an
 * English name, and two shapes of a name tied to a language.
 */
namespace RalneLin.Models.Admin.Categories
{
    public class CategoryModel
    {
        public int CategoryId { get; set; }
        public int? SubCategoryId { get; set; }

        public string EnglishName { get; set; }
    }

    public class CategoryNameModel
    {
        public string Name { get; set; }

        /// <summary>
        /// Typed short here but int in LocalizedNameModel.
        /// </summary>
        public short LanguageId { get; set; }
        public string LanguageShortName { get; set; }
    }

    public class LocalizedNameModel
    {
        public string Name { get; set; }

        public int LanguageId { get; set; }

        public string LanguageName { get; set; }

        public string LanguageShortName { get; set; }
    }
}
