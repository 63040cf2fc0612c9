/*
 * Stores one tank size option for a country, with a decimal Key, a text Value, a SortOrder for
 * ordering and an optional language.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class TankSize
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int CountryId { get; set; }
        public decimal Key { get; set; }
        public string Value { get; set; }
        public int SortOrder { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
