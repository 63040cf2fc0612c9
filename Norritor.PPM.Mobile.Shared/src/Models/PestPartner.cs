/*
 * Stores a pest partner program row for a country. It groups six child lists (rebates, videos, key
 * dates, overviews, pay items and banner images). All six are marked [Ignore], so only the scalar
 * fields reach the table and the lists have to be filled separately.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartner
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int CountryId { get; set; }
        public string Description { get; set; } = string.Empty;
        public bool IsActive { get; set; }
        public int CreatedBy { get; set; }
        public int ModifiedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// LanguageId is nullable, so a row can be stored with no language at all.
        /// </summary>
        public int? LanguageId { get; set; }

        /// <summary>
        /// Each list starts empty rather than null, so callers can iterate or Add without a null
        /// check.
        /// </summary>
        [Ignore]
        public List<PestPartnerRebet> Rebates { get; set; } = new List<PestPartnerRebet>();
        [Ignore]
        public List<PestPartnerVideo> PestPartnerVideos { get; set; } = new List<PestPartnerVideo>();
        [Ignore]
        public List<PestPartnerKeyProgramDate> KeyProgramDates { get; set; } = new List<PestPartnerKeyProgramDate>();
        [Ignore]
        public List<PestPartnerProgramOverview> ProgramOverviews { get; set; } = new List<PestPartnerProgramOverview>();
        [Ignore]
        public List<PestPartnerSummerPay> SummerPays { get; set; } = new List<PestPartnerSummerPay>();
        [Ignore]
        public List<PestPartnerBannerImage> BannerImages { get; set; } = new List<PestPartnerBannerImage>();
    }
}
