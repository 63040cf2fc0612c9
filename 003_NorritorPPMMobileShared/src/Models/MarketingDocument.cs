using SQLite;
using System;
using System.Collections.Generic;
namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// The privacy text for one country and an optional language, with a publish status and a
    /// modified time.
    /// </summary>
    public class PrivacyPolicy
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int CountryId { get; set; }
        public string Description { get; set; }
        public int PublishStatus { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
    /// <summary>
    /// This has the same shape as PrivacyPolicy, but for terms and conditions.
    /// </summary>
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

    /// <summary>
    /// This is the body the server sends back after treatments are posted. It lists the treatment
    /// ids it handled, a status, a success flag and a message.
    /// </summary>
    internal class TreatmentResponseModel
    {
        public List<int> TreatmentIds { get; set; }
        public string Status { get; set; }
        public bool IsSuccess { get; set; }
        public string Messsage { get; set; }
    }
}
