/*
 * Image attached to a treatment, linked by TreatmentUniqueId and marked deleted instead of
 * removed.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    using System;

    public class TreatmentImage
    {
        /// <summary>
        /// The table key is this string, not the numeric Id.
        /// </summary>
        [SQLite.PrimaryKey]
        public string TreatmentImageUniqueId { get; set; } = string.Empty;
        public int Id { get; set; }
        public string TreatmentUniqueId { get; set; } = string.Empty;
        public string Image { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public bool IsDeleted { get; set; }
    }
}
