/*
 * Stores one assurance of a secure choice program, linked by SecureChoiceId and keyed by its own
 * SecureChoiceAssuranceId rather than Id. Introduction is a stored column. IntroductionItems,
 * documents, products, protocols, videos and pests are [Ignore] lists that must be loaded from
 * their own tables.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class SecureChoiceAssurance
    {
        [PrimaryKey]
        public int SecureChoiceAssuranceId { get; set; }
        public int SecureChoiceId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Introduction { get; set; } = string.Empty;
        [Ignore]
        public List<StringArrayItem> IntroductionItems { get; set; } = new List<StringArrayItem>();
        /// <summary>
        /// Image has no initializer, so it is null when absent, unlike Name and Introduction.
        /// </summary>
        public string Image { get; set; }
        public DateTime ModifiedOn { get; set; }
        [Ignore]
        public List<SecureChoiceAssuranceDocument> Documents { get; set; } = new List<SecureChoiceAssuranceDocument>();
        [Ignore]
        public List<SecureChoiceAssuranceProduct> Products { get; set; } = new List<SecureChoiceAssuranceProduct>();
        [Ignore]
        public List<SecureChoiceAssuranceProtocol> Protocols { get; set; } = new List<SecureChoiceAssuranceProtocol>();
        [Ignore]
        public List<SecureChoiceAssuranceVideo> Videos { get; set; } = new List<SecureChoiceAssuranceVideo>();
        [Ignore]
        public List<SecureChoiceAssurancePest> Pests { get; set; } = new List<SecureChoiceAssurancePest>();
    }
}
