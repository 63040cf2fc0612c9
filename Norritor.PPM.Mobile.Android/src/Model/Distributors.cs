/*
 * Plain data holder for a distributor record: an id, a name, a phone number, two web addresses and
 * an active flag.
 */
using System;
namespace Norritor.PPM.Mobile.Android.Model
{
    public class Distributors
    {
        public int DistributorId { get; set; }
        public String DistributorName { get; set; }
        public String ContactNumber { get; set; }
        public String WebSiteUrl { get; set; }
        public String WebSiteUrl1 { get; set; }
        public Boolean IsActive { get; set; }
    }
}
