/*
 * Infestation level name for a country, with optional language.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class InfestationLevel
    {
        public int Id { get; set; }
        public int CountryId { get; set; }
        public string Name { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
