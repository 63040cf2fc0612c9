/*
 * Language record stored locally under Id. The JSON properties Name and Code fill Language1 and
 * Abbrivation. The selection flag and the Xamarin.Forms background colour used for display are not
 * stored.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Language
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        [JsonProperty("Name")]
        public string Language1 { get; set; } = string.Empty;

        [JsonProperty("Code")]
        public string Abbrivation { get; set; } = string.Empty;

        [SQLite.Ignore]
        public bool IsSelected { get; set; }

        [SQLite.Ignore]
        public Color BackgroundColor { get; set; } = Color.Transparent;

        public DateTime ModifiedOn { get; set; }
    }
}
