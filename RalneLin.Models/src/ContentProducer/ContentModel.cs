/*
 * Carries a content item with its files, owner and category ids, description, promotional video
 * and RSS links, HTML body and publish flag. Alongside the owner id it also includes the owner's
 * user name, display name and picture.
 */
using RalneLin.Models.Common;
using System.Collections.Generic;

namespace RalneLin.Models.ContentProducer
{
    public class ContentModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public IEnumerable<FileModel> File { get; set; }

        public int UserId { get; set; }

        public int CategoryId { get; set; }

        public string Description { get; set; }

        public string LinkPromotionalVideo { get; set; }

        public string LinkForRSS { get; set; }

        public string ContentHtml { get; set; }

        public bool IsPublished { get; set; }

        public string UserName { get; set; }

        public string UserDisplayName { get; set; }

        public FileModel OwnerPicture { get; set; }
    }
}
