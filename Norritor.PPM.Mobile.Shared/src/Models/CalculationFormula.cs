/*
 * Stores one formula string for a country, keyed locally by Id and separate from
 * CalculationFormulaId.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class CalculationFormula
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int CountryId { get; set; }
        public int CalculationFormulaId { get; set; }
        public string Formula { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
