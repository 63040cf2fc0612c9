using SQLite;
using System;
using Newtonsoft.Json;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Application Calculation Rate model
    /// </summary>
    public class ApplicationCalculationRate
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
        /// Gets or sets the product identifier.
        /// </summary>
        /// <value>
        /// The product identifier.
        /// </value>
        public int ProductId { get; set; }

        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        /// <value>
        /// The name of the product.
        /// </value>
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the pest identifier.
        /// </summary>
        /// <value>
        /// The pest identifier.
        /// </value>
        public int PestId { get; set; }

        /// <summary>
        /// Gets or sets the name of the pest.
        /// </summary>
        /// <value>
        /// The name of the pest.
        /// </value>
        public string PestName { get; set; }

        /// <summary>
        /// Gets or sets the dilution rate.
        /// </summary>
        /// <value>
        /// The dilution rate.
        /// </value>
        public string DilutionRate { get; set; }

        /// <summary>
        /// Gets or sets the venue.
        /// </summary>
        /// <value>
        /// The venue.
        /// </value>
        public string Venue { get; set; }

        /// <summary>
        /// Gets or sets the infestation level.
        /// </summary>
        /// <value>
        /// The infestation level.
        /// </value>
        public string InfestationLevel { get; set; }

        /// <summary>
        /// Gets or sets the application method.
        /// </summary>
        /// <value>
        /// The application method.
        /// </value>
        public string ApplicationMethod { get; set; }

        /// <summary>
        /// Gets or sets the tank size identifier.
        /// </summary>
        /// <value>
        /// The tank size identifier.
        /// </value>
        public int? TankSizeId { get; set; }

        /// <summary>
        /// Gets or sets the tank size key.
        /// </summary>
        /// <value>
        /// The tank size key.
        /// </value>
        public decimal? TankSizeKey { get; set; }

        /// <summary>
        /// Gets or sets the tank size value.
        /// </summary>
        /// <value>
        /// The tank size value.
        /// </value>
        public string TankSizeValue { get; set; }

        /// <summary>
        /// Gets or sets the application rate.
        /// </summary>
        /// <value>
        /// The application rate.
        /// </value>
        public string ApplicationRate { get; set; }

        /// <summary>
        /// Gets or sets the application rate value.
        /// </summary>
        /// <value>
        /// The application rate value.
        /// </value>
        public decimal? ApplicationRateValue { get; set; }

        /// <summary>
        /// Gets or sets the permiter application volume.
        /// </summary>
        /// <value>
        /// The permiter application volume.
        /// </value>
        public string PermiterApplicationVolume { get; set; }

        /// <summary>
        /// Gets or sets the permiter application volume value.
        /// </summary>
        /// <value>
        /// The permiter application volume value.
        /// </value>
        public decimal? PermiterApplicationVolumeValue { get; set; }

        /// <summary>
        /// Gets or sets the size of the application.
        /// </summary>
        /// <value>
        /// The size of the application.
        /// </value>
        public string ApplicationSize { get; set; }

        /// <summary>
        /// Gets or sets the application tool.
        /// </summary>
        /// <value>
        /// The application tool.
        /// </value>
        public string ApplicationTool { get; set; }

        /// <summary>
        /// Gets or sets the area to treat.
        /// </summary>
        /// <value>
        /// The area to treat.
        /// </value>
        public string AreaToTreat { get; set; }

        /// <summary>
        /// Gets or sets the area to treat unit.
        /// </summary>
        /// <value>
        /// The area to treat unit.
        /// </value>
        public string AreaToTreatUnit { get; set; }

        /// <summary>
        /// Gets or sets the result unit.
        /// </summary>
        /// <value>
        /// The result unit.
        /// </value>
        public string ResultUnit { get; set; }

        /// <summary>
        /// Gets or sets the result formula identifier.
        /// </summary>
        /// <value>
        /// The result formula identifier.
        /// </value>
        public int? ResultFormulaId { get; set; }

        /// <summary>
        /// Gets or sets the result formula.
        /// </summary>
        /// <value>
        /// The result formula.
        /// </value>
        public string ResultFormula { get; set; }
        /// <summary>
        /// Gets or sets the number of bait stations formula identifier.
        /// </summary>
        /// <value>
        /// The number of bait stations formula identifier.
        /// </value>
        public int? NoOfBaitStationsFormulaId { get; set; }

        /// <summary>
        /// Gets or sets the number of bait stations formula.
        /// </summary>
        /// <value>
        /// The number of bait stations formula.
        /// </value>
        public string NoOfBaitStationsFormula { get; set; }

        /// <summary>
        /// Gets or sets the result multiplier.
        /// </summary>
        /// <value>
        /// The result multiplier.
        /// </value>
        public decimal? ResultMultiplier { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>
        /// The sort order.
        /// </value>
        public int SortOrder { get; set; }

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

        /// <summary>
        /// Resets the empty fields.
        /// </summary>
        public void ResetEmptyFields()
        {
            // Trims every text column and turns null into an empty string, so equality and
            // Distinct comparisons on these strings are not affected by padding or missing values.
            // Nullable numeric columns and the ids are left untouched.
            this.ProductName = this.ProductName?.Trim() ?? string.Empty;
            this.PestName = this.PestName?.Trim() ?? string.Empty;
            this.DilutionRate = this.DilutionRate?.Trim() ?? string.Empty;
            this.Venue = this.Venue?.Trim() ?? string.Empty;
            this.InfestationLevel = this.InfestationLevel?.Trim() ?? string.Empty;
            this.ApplicationMethod = this.ApplicationMethod?.Trim() ?? string.Empty;
            // TankSizeValue is the display text; TankSizeKey, the numeric value, is not changed
            // here.
            this.TankSizeValue = this.TankSizeValue?.Trim() ?? string.Empty;
            // ApplicationRate text is normalised apart from ApplicationRateValue, which stays null
            // when the row has no number.
            this.ApplicationRate = this.ApplicationRate?.Trim() ?? string.Empty;
            this.PermiterApplicationVolume = this.PermiterApplicationVolume?.Trim() ?? string.Empty;
            this.ApplicationSize = this.ApplicationSize?.Trim() ?? string.Empty;
            this.ApplicationTool = this.ApplicationTool?.Trim() ?? string.Empty;
            this.AreaToTreat = this.AreaToTreat?.Trim() ?? string.Empty;
            this.AreaToTreatUnit = this.AreaToTreatUnit?.Trim() ?? string.Empty;
            this.ResultUnit = this.ResultUnit?.Trim() ?? string.Empty;
            // Formula strings are trimmed as well, so stray whitespace is removed before they are
            // used.
            this.ResultFormula = this.ResultFormula?.Trim() ?? string.Empty;
            this.NoOfBaitStationsFormula = this.NoOfBaitStationsFormula?.Trim() ?? string.Empty;
        }
    }
}
