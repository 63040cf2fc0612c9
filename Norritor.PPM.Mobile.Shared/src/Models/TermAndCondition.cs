/*
 * An SQLite row holding terms-and-conditions text for one country, keyed by Id, with an optional
 * language id.
 */
using SQLite;
using System;
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class TermAndCondition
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
