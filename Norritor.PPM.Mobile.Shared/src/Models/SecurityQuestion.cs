/*
 * Maps a security question from JSON, where SecurityQuestionId and Question map to Id and
 * QuestionDescription. It also carries country, language and display order.
 */
using Newtonsoft.Json;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class SecurityQuestion
    {
        [JsonProperty("SecurityQuestionId")]
        public int Id { get; set; }
        public int CountryId { get; set; }
        [JsonProperty("Question")]
        public string QuestionDescription { get; set; }
        public int SortOrder { get; set; }
        public int? LanguageId { get; set; }
    }
}
