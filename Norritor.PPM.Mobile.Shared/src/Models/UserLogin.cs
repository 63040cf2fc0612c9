/*
 * Carries login credentials together with the chosen country and language ids.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class UserLogin
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int CountryId { get; set; }
        public int LanguageId { get; set; }
    }
}
