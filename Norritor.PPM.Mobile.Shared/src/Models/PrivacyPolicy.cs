/*
 * SQLite row with a country's policy Description, publish status and modified time, keyed by Id.
 * LanguageId may be null.
 */
using SQLite;
using System;
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PrivacyPolicy
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int CountryId { get; set; }
        public string Description { get; set; }
        public int PublishStatus { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
