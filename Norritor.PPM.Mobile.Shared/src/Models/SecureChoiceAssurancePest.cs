/*
 * Stores one pest covered by an assurance, linking the assurance and pest ids and keeping copies
 * of the pest's name and image.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class SecureChoiceAssurancePest
    {
        [PrimaryKey]
        public int SecureChoiceAssurancePestId { get; set; }
        public int SecureChoiceAssuranceId { get; set; }
        public int PestId { get; set; }
        public string PestName { get; set; } = string.Empty;
        public string PestImage { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
