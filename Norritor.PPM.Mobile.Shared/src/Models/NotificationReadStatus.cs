/*
 * Records whether a user has read a notification, with a language id.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class NotificationReadStatus
    {
        public int AppUserId { get; set; }
        public int NotificationId { get; set; }
        public bool IsRead { get; set; }
        public int LanguageId { get; set; }
    }
}
