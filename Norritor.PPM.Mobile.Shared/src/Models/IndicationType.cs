/*
 * Indication type record, optionally tied to a language and country.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class IndicationType
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
        public int? CountryId { get; set; }
    }
}
