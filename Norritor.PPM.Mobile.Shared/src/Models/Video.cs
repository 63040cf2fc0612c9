/*
 * Stores a video with its title, URL, category and sort order. The products it relates to are an
 * in-memory VideoProduct list, not part of the row.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Video
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        [Ignore]
        public List<VideoProduct> VideoProducts { get; set; } = new List<VideoProduct>();
        public string URL { get; set; } = string.Empty;
        public int SortOrder { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; } = string.Empty;
        /// <summary>
        /// This is nullable, so a video can be stored with no language.
        /// </summary>
        public int? LanguageId { get; set; }
    }
}
