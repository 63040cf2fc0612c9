using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// App User Markets
    /// </summary>
    public class AppUserMarkets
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
        /// Gets or sets the application user identifier.
        /// </summary>
        /// <value>
        /// The application user identifier.
        /// </value>
        public int AppUserId { get; set; }

        /// <summary>
        /// Gets or sets the market identifier.
        /// </summary>
        /// <value>
        /// The market identifier.
        /// </value>
        public int MarketId { get; set; }
    }
}
