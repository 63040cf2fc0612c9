/*
 * Stores a rebate category row whose key is built from the rebate and category ids, and holds that
 * category's products in memory.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartnerRebetCategory
    {
        private string primaryKey = string.Empty;

        [PrimaryKey]
        public string PrimaryKey
        {
            // The key is recomputed on every read. For example, rebate 7 and category 3 give
            // "7-3", so the same category under another rebate gets its own row.
            get { return PestPartnerRebateId + "-" + PestPartnerCategoryId; }
            set { primaryKey = value; }
        }

        public int PestPartnerCategoryId { get; set; }
        public int PestPartnerRebateId { get; set; }
        public int PestPartnerId { get; set; }
        public string CategoryName { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        [Ignore]
        public List<PestPartnerRebetCategoryProduct> PestPartnerRebateProducts { get; set; } = new List<PestPartnerRebetCategoryProduct>();
    }
}
