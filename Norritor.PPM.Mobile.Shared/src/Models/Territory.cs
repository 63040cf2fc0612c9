/*
 * Territory text for a country, with an optional language.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Territory
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Introduction { get; set; } = string.Empty;
        public string AdditionalInformation { get; set; } = string.Empty;
        public int CountryId { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
