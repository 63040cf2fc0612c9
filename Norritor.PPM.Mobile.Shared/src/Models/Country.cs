/*
 * Defines two data shapes for countries. Country is stored as a SQLite table keyed by Id.
 * UserPreference is a plain record of a chosen country and language that carries no SQLite
 * attributes.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Country
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int ZipCodeMinLength { get; set; }
        public int ZipCodeMaxLength { get; set; }
        public int ZipCodeType { get; set; }
        public string FlagImage { get; set; }
        public bool IsSelected { get; set; }
        public bool IsLanguageShow { get; set; }
        public int LanguageId { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string Currancy { get; set; } = string.Empty;
        /// <summary>
        /// Ignore excludes this list from the SQLite table, so it is not saved or loaded with the
        /// row; it starts empty rather than null.
        /// </summary>
        [Ignore]
        public virtual List<CountryLanguage> CountryLanguages { get; set; } = new List<CountryLanguage>();
    }

    public class UserPreference
    {
        public int CountryId { get; set; }
        public string Name { get; set; }
        public int LanguageId { get; set; }
        public string Language1 { get; set; }
        public string FlagImage { get; set; }
        public string Abbrivation { get; set; }
        public string CountryCode { get; set; }
    }
}
