/*
 * A user profile stored through SQLite with an auto-assigned id: contact and company details,
 * password, role, zip code, employee id, equipment name and size, a notification preference, and
 * active and deleted flags.
 */
using Java.Lang;
using SQLite;

namespace Norritor.PPM.Mobile.Android.Model
{
    public class Users : Object
    {

        [PrimaryKey, AutoIncrement]
        public int UserId { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Company { get; set; }

        public string Password { get; set; }

        public bool IsNotificationEnabled { get; set; }

        public string Role { get; set; }

        public string ZipCode { get; set; }

        public string EmployeeId { get; set; }

        public string EquipmentName { get; set; }

        public string EquipmentSize { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }
    }
}
