using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// A video of one assurance; SecureChoiceAssuranceId is the parent key. Shown highest
    /// SortOrder first.
    /// </summary>
    public class SecureChoiceAssuranceVideo
    {
        [PrimaryKey]
        public int SecureChoiceAssuranceVideoId { get; set; }
        public int SecureChoiceAssuranceId { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string URL { get; set; } = string.Empty;
        public int SortOrder { get; set; }
    }
}
