/*
 * Single local row of flags recording which data sets have finished downloading.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class DownloadStatus
    {
        [SQLite.PrimaryKey]
        public int ID { get; set; }
        public bool IsMasterDataDownloaded { get; set; }
        public bool IsProductsDownloaded { get; set; }
        public bool IsPestPartnersDownloaded { get; set; }
        public bool IsSecureChoicesDownloaded { get; set; }
        public bool IsVideosDownloaded { get; set; }
        public bool IsZipDownloaded { get; set; }
        public bool IsCalculationsDataDownloaded { get; set; }
        /// <summary>
        /// Stored on its own; nothing here computes it from the other flags.
        /// </summary>
        public bool IsAllDataDownloaded { get; set; }
        /// <summary>
        /// DateTime.MinValue is earlier than any real check time, so it marks that no check has
        /// been recorded yet.
        /// </summary>
        public DateTime LastUpdateCheckTime { get; set; } = DateTime.MinValue;
    }
}
