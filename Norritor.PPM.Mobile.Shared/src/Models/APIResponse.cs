namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Plain success reply of the API server. This is not the REST client's transport wrapper
    /// ApiResponse.
    /// </summary>
    public class APIResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
    }
}
