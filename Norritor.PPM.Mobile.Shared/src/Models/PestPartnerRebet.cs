/*
 * Stores one rebate of a pest partner, linked back by PestPartnerId, with an amount range. Its
 * categories are held only in memory.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartnerRebet
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int PestPartnerId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// Both bounds are int, so fractional amounts cannot be stored here.
        /// </summary>
        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }
        public DateTime ModifiedOn { get; set; }
        [Ignore]
        public List<PestPartnerRebetCategory> PestPartnerRebateCategories { get; set; } = new List<PestPartnerRebetCategory>();
    }
}
