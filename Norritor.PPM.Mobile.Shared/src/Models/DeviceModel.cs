/*
 * Device registration details, extending BaseModel, with fields for the push registration, the
 * operating system and hardware identifiers, and the chosen language.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class DeviceModel : BaseModel
    {
        public string RegistrationId { get; set; }
        public string RegistrationType { get; set; }
        public string OS { get; set; }
        public string Version { get; set; }
        public string UUID { get; set; }
        public string Model { get; set; }
        public string Serial { get; set; }
        public string Token { get; set; }
        public int LanguageId { get; set; }
    }
}
