/*
 * Pairs a security question id with the user's answer text for registration.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class SecurityAnswer
    {
        public int SecurityQuestionId { get; set; }
        public string Answer { get; set; } = string.Empty;
    }
}
