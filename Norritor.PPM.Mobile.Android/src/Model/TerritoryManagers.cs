/*
 * Data holder for a territory manager's name, website and phone number, with country code, country
 * name and zip code fields and an active flag.
 */
using System;
namespace Norritor.PPM.Mobile.Android.Model
{
    public class TerritoryManagers
    {

        public int TerritoryManagerId { get; set; }
        public String TerritoryManagerName { get; set; }
        public String WebsiteUrl { get; set; }
        public String ContactNumber { get; set; }
        public String CountryCode { get; set; }
        public String CountryName { get; set; }
        public String ZipCode { get; set; }
        public Boolean IsActive { get; set; }
    }
}
