/*
 * Video record holding the remote URLs, the local file paths once downloaded, and sync and size
 * fields.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PPMVideo
    {
        public int Id { get; set; }
        public int AppUserId { get; set; }
        public int PPMVideoCategoryId { get; set; }
        /// <summary>
        /// The table key is the string UniqueVideoId, not Id, so two rows with the same Id but
        /// different UniqueVideoId stay separate.
        /// </summary>
        [SQLite.PrimaryKey]
        public string UniqueVideoId { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string VideoURL { get; set; } = string.Empty;
        public string ThumbnailURL { get; set; } = string.Empty;
        public string LocalVideoPath { get; set; } = string.Empty;
        public string LocalThumbnailPath { get; set; } = string.Empty;
        public int? SortOrder { get; set; } = 0;
        public int Status { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// IsSynced and IsThumbnailSynced are separate, so the video and its thumbnail are tracked
        /// apart.
        /// </summary>
        public bool IsSynced { get; set; }
        public bool IsThumbnailSynced { get; set; }
        public int TotalSize { get; set; }
        public int UploadedSize { get; set; }
    }
}
