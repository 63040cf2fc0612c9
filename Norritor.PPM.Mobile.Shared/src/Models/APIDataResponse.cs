namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Success reply of the API server for a call typed by its payload T; callers read only
    /// IsSuccess.
    /// </summary>
    public class APIDataResponse<T>
    {
        public bool IsSuccess { get; set; }
    }
}
