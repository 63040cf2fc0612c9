/*
 * A reply body holding a success flag, a status text, a message and a list of treatment ids.
 */
using System.Collections.Generic;
namespace Norritor.PPM.Mobile.Shared.Models
{
    internal class TreatmentResponseModel
    {
        public List<int> TreatmentIds { get; set; }
        public string Status { get; set; }
        public bool IsSuccess { get; set; }
        public string Messsage { get; set; }
    }
}
