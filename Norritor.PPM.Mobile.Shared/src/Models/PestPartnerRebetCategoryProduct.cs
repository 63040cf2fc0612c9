/*
 * Stores one product entry inside a rebate category, keyed by the rebate and category-product ids,
 * with its name, package size and prices kept as text.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartnerRebetCategoryProduct
    {
        private string primaryKey = string.Empty;

        [PrimaryKey]
        public string PrimaryKey
        {
            // The composite key is read from two ids, so rebate 7 and category product 12 give
            // "7-12". CategoryId and ProductId are not part of it, so entries are distinct only by
            // these two ids.
            get { return PestPartnerRebateId + "-" + PestPartnerCategoryProductId; }
            set { primaryKey = value; }
        }

        public int PestPartnerId { get; set; }
        public int PestPartnerRebateId { get; set; }
        public int PestPartnerCategoryProductId { get; set; }
        public int PestPartnerCategoryId { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; } = string.Empty;
        public string PackageSize { get; set; } = string.Empty;
        /// <summary>
        /// The prices are strings, so any arithmetic on them needs parsing first.
        /// </summary>
        public string AgencyPrice { get; set; } = string.Empty;
        public string NetPriceAfterRebate { get; set; } = string.Empty;
        public string PremiumLevelRebate { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
