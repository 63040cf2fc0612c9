/*
 * Pairs a user id with a notification-allowed flag that defaults to true.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class NotificationAllow
    {
        public int AppUserId { get; set; }
        public bool IsAllow { get; set; } = true;
    }
}
