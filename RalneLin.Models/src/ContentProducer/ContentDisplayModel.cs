/*
 * A display entry shown for content, with its owner's id, user name and display name plus a
 * checked flag.
 */
namespace RalneLin.Models.ContentProducer
{
    public class ContentDisplayModel
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string UserDisplayName { get; set; }

        public string Name { get; set; }

        public bool Checked { get; set; }
    }
}
