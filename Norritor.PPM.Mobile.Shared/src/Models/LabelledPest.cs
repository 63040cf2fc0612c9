/*
 * Labelled pest name stored locally under Id, with an optional language.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class LabelledPest
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Pest { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
