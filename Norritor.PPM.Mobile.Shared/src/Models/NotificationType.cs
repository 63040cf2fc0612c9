/*
 * Notification type name, stored locally under Id and extending BaseModel.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class NotificationType : BaseModel
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
