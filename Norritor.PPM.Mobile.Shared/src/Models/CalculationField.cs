/*
 * Calculation input field stored locally under Id. It keeps a separate CalculationFieldId, so the
 * row key and the field identifier can differ. IdField, TextField and ValueFiled are kept as names
 * as they stand.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class CalculationField
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int CalculationFieldId { get; set; }
        public int CalculationFieldTypeId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public bool ApplyFilter { get; set; } = true;
        public int DisplayOrder { get; set; }
        public string IdField { get; set; } = string.Empty;
        public string TextField { get; set; } = string.Empty;
        public string ValueFiled { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// Current selection kept only in memory, null until assigned.
        /// </summary>
        [SQLite.Ignore]
        public CalculationFieldItem CurrentValue { get; set; }
    }
}
