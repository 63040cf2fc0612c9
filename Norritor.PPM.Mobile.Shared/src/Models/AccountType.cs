using SQLite;
using System;
using Newtonsoft.Json;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Account Type model
    /// </summary>
    public class AccountType
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the account type.
        /// </summary>
        /// <value>
        /// The account type.
        /// </value>
        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// Gets the modified on.
        /// </summary>
        /// <value>
        /// The modified on.
        /// </value>
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// Gets the language identifier.
        /// </summary>
        /// <value>
        /// The language identifier.
        /// </value>
        public int? LanguageId { get; set; }
    }
}
