using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// One translated text looked up by Key; ModifiedOn is the cursor for update downloads.
    /// </summary>
    public class Translation
    {
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
