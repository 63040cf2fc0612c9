namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Request body of the password change calls. Token carries the temporary code of the
    /// forgot-password flow.
    /// </summary>
    public class UpdatePassword
    {
        public string Username { get; set; } = string.Empty;
        public string CurrentPassword { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
        public string Token { get; set; } = string.Empty;
        public int LanguageId { get; set; }
    }
}
