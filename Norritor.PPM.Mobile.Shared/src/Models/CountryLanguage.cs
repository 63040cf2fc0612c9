/*
 * Local link row between a country and a language, with a flag for the selected one.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class CountryLanguage
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int CountryId { get; set; }
        public int LanguageId { get; set; }
        public bool IsSelectedLanguage { get; set; }
    }
}
