/*
 * Plain record for an application method tied to a country and an optional language.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ApplicationMetdhod
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int CountryId { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
