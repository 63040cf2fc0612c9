/*
 * Stores one protocol of an assurance, linked by SecureChoiceAssuranceId. Description is a stored
 * column, while DescriptionItems is an in-memory list of StringArrayItem entries filled
 * separately.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class SecureChoiceAssuranceProtocol
    {
        [PrimaryKey]
        public int SecureChoiceAssuranceProtocolId { get; set; }
        public int SecureChoiceAssuranceId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        [Ignore]
        public List<StringArrayItem> DescriptionItems { get; set; } = new List<StringArrayItem>();
        public DateTime ModifiedOn { get; set; }
    }
}
