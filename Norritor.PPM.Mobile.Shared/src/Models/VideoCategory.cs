/*
 * Defines two SQLite tables keyed by Id. One holds video categories per country with an optional
 * language, and the other holds links pairing a product with a video.
 */
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class VideoCategory
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int CountryId { get; set; }

        public int? LanguageId { get; set; }
    }

    public class VideoProduct
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int VideoId { get; set; }
    }
}
