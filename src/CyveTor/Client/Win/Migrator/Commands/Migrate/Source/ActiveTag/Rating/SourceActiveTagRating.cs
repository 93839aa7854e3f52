/*
 * Holds one tag's rating as read from the source; Type and Score are nullable ints, so a rating
 * can lack either one.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag.Rating
{
    public class SourceActiveTagRating
    {
        public string TagName { get; set; }

        public string Emoji { get; set; }

        public int? Type { get; set; }

        public int? Score { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Icon { get; set; }
    }
}
