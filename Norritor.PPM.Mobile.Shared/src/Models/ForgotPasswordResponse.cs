/*
 * Carries the email, security question, answer and country exchanged during password recovery.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ForgotPasswordResponse
    {
        public string Answer { get; set; } = string.Empty;
        public string EmailAddress { get; set; }
        public string SecurityQuestion { get; set; }
        public int CountryId { get; set; }
    }
}
