namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// The operator block of a treatment report, keyed by the string UniqueId; reports link to it
    /// through TreatmentAboutUniqueId.
    /// </summary>
    public class TreatmentAbout
    {
        [SQLite.PrimaryKey]
        public string UniqueId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Logo { get; set; } = string.Empty;
        public bool IsSynced { get; set; }
        /// <summary>
        /// Deletion is recorded as a flag rather than by removing the row.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
