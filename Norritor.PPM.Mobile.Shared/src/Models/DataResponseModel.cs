/*
 * Response wrapper pairing a nullable Result with a list of active entities, which starts empty.
 */
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class DataResponseModel<T1, T2> where T2 : class
    {
        public T2 Result { get; set; }

        public List<T1> ActiveEntities { get; set; } = new List<T1>();
    }
}
