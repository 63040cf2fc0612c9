/*
 * Notification stored locally under Id, with per-notification sync flags, and a group type that
 * splits notifications into today's and earlier ones.
 */
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Notification : BaseModel
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public int NotificationTypeId { get; set; }

        public int CountryId { get; set; }
        public int ObjectId { get; set; }
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// Both nullable ids start at 0, not null.
        /// </summary>
        public int? ProductId { get; set; } = 0;
        public int? SupportResponseId { get; set; } = 0;
        /// <summary>
        /// Held as text, not as a DateTime.
        /// </summary>
        public string Date { get; set; } = string.Empty;
        public bool IsProductSynced { get; set; }
        public bool IsVideoSynced { get; set; }
        public bool IsResponseSynced { get; set; }

    }
    /// <summary>
    /// Neither list has an initializer, so both are null until assigned.
    /// </summary>
    public class NotificationGroup
    {
        public List<Notification> TodayNotifications { get; set; }
        public List<Notification> PreviousNotifications { get; set; }
    }
}
