using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Key date of a partner programme, linked to it by PestPartnerId.
    /// </summary>
    public class PestPartnerKeyProgramDate
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int PestPartnerId { get; set; }
        public string EventName { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
