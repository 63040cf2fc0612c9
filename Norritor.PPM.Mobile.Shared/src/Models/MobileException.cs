using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// A locally logged exception waiting for upload. Each new row gets its own Id, so writing
    /// the sync status back replaces that row only.
    /// </summary>
    public class MobileException
    {
        [PrimaryKey]
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Message { get; set; } = string.Empty;
        public string Exception { get; set; } = string.Empty;
        public string StackTrace { get; set; } = string.Empty;
        public DateTime CreatedOn { get; set; }
        public SyncStatus SyncStatus { get; set; }
    }
}
