/*
 * Support contact details stored locally under Id, with an optional language.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class SupportContact
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Introduction, Email and MailAddress default to "-", while Contact and EmergencyContact
        /// default to empty.
        /// </summary>
        public string Introduction { get; set; } = "-";

        public string Contact { get; set; } = string.Empty;

        public string Email { get; set; } = "-";

        public string MailAddress { get; set; } = "-";

        public string EmergencyContact { get; set; } = string.Empty;

        public DateTime ModifiedOn { get; set; }

        public int? LanguageId { get; set; }
    }
}
