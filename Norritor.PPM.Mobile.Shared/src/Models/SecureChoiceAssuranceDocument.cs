using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// A document of one assurance; SecureChoiceAssuranceId is the parent key. URL holds the local
    /// path and OnlineURL the download address.
    /// </summary>
    public class SecureChoiceAssuranceDocument
    {
        [PrimaryKey]
        public int SecureChoiceAssuranceDocumentId { get; set; }
        public int SecureChoiceAssuranceId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string URL { get; set; } = string.Empty;
        public string OnlineURL { get; set; } = string.Empty;
    }
}
