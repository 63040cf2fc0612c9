/*
 * A price and rebate row for one product and package size, mapped to a SQLite table whose integer
 * key is assigned on insert. Every price and rebate value, ProductId included, is stored as a
 * string.
 */
using Java.Lang;
using SQLite;

namespace Norritor.PPM.Mobile.Android.Model
{
    public class PestPartner365 : Object
    {
        [PrimaryKey, AutoIncrement]
        public int PestPartner365Id { get; set; }

        public string ProductId { get; set; }

        public string ProductName { get; set; }

        public string RebateLevel { get; set; }

        public string PackageSize { get; set; }

        public string AgencyPrice { get; set; }

        public string PartnerLevelRebet { get; set; }

        public string NetPriceAfterRebate { get; set; }

        public string RebateLevelType { get; set; }
    }
}
