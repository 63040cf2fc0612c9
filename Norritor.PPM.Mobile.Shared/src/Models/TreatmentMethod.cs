using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Links a treatment to an application method. It has no PrimaryKey attribute, and its name and
    /// selection flag are not stored.
    /// </summary>
    public class TreatmentMethod
    {
        public int Id { get; set; }
        public string TreatmentUniqueId { get; set; } = string.Empty;
        public int TreatmentReportId { get; set; }
        public int ApplicationMethodId { get; set; }

        [SQLite.Ignore]
        public string Name { get; set; } = string.Empty;

        public DateTime ModifiedOn { get; set; }

        [SQLite.Ignore]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Marks the link as deleted instead of removing the row.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
