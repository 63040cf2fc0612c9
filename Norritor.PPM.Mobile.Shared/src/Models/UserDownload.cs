/*
 * Records a downloaded file for storage in SQLite, with its local and online paths.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class UserDownload
    {
        private string primaryKey = string.Empty;
        [SQLite.PrimaryKey]
        public string PrimaryKey { get { return this.Id + "-" + this.Type + "_" + this.FileName; } set { this.primaryKey = value; } }
        public int Id { get; set; }
        public string Type { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string FilePath { get; set; } = string.Empty;
        public string FileOnlinePath { get; set; } = string.Empty;
    }
}
