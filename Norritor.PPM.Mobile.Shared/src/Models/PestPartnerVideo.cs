using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Video of a partner programme, linked to it by PestPartnerId and shown highest SortOrder
    /// first.
    /// </summary>
    public class PestPartnerVideo
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int PestPartnerId { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string URL { get; set; } = string.Empty;
        public int SortOrder { get; set; }
    }
}
