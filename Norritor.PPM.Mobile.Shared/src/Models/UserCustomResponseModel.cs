/*
 * Carries the result of an account check: two existence flags and a message.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class UserCustomResponseModel
    {
        public bool IsUserAlreayExist { get; set; }
        public bool IsUserExistInOktaNetwork { get; set; }
        public string Message { get; set; }
    }
}
