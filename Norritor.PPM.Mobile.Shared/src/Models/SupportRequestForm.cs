using System;
using System.Collections.Generic;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// A support request keyed by the string UniqueId; Id is the server's id. Its markets are
    /// stored as SupportRequestMarket rows, not in this table.
    /// </summary>
    public class SupportRequestForm
    {
        [PrimaryKey]
        public string UniqueId { get; set; } = string.Empty;
        public int Id { get; set; }
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public int BusinessId { get; set; }
        public int ProductId { get; set; }
        public int PestId { get; set; }
        public string Request { get; set; } = string.Empty;
        public string Response { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public bool IsSaved { get; set; }
        public bool IsSynced { get; set; }
        public bool IsDeleted { get; set; }
        [Ignore]
        public List<SupportRequestMarket> Markets { get; set; } = new List<SupportRequestMarket>();
    }
}
