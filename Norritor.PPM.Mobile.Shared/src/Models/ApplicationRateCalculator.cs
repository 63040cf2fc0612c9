using Norritor.PPM.Mobile.Shared.CalculationFields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Application Rate Calculator model
    /// </summary>
    public class ApplicationRateCalculator
    {
        /// <summary>
        /// The tostring methodinfo
        /// </summary>
        private MethodInfo toStringMethodInfo;

        /// <summary>
        /// The calculationfielditem constructor information
        /// </summary>
        private ConstructorInfo calculationFieldItemConstructorInfo;

        /// <summary>
        /// Gets or sets the calculation fields.
        /// </summary>
        /// <value>
        /// The calculation fields.
        /// </value>
        public List<CalculationField> CalculationFields { get; set; } = new List<CalculationField>();

        /// <summary>
        /// Gets or sets the application calculation rates.
        /// </summary>
        /// <value>
        /// The application calculation rates.
        /// </value>
        public List<ApplicationCalculationRate> ApplicationCalculationRates { get; set; } = new List<ApplicationCalculationRate>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationRateCalculator"/> class.
        /// </summary>
        public ApplicationRateCalculator()
        {
            // Resolved once through the platform layer because Profile111 reflection lacks the
            // full desktop lookup API.
            this.toStringMethodInfo = AppSession.Instance.Platform.GetMethodInfo(typeof(object), "ToString");
            // The lookup must match a CalculationFieldItem constructor taking an int and three
            // strings, or the platform call may fail or return nothing.
            this.calculationFieldItemConstructorInfo = AppSession.Instance.Platform.GetConstructorInfo(typeof(CalculationFieldItem), new Type[] { typeof(int), typeof(string), typeof(string), typeof(string) });
        }

        /// <summary>
        /// Sets the product field value.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        public void SetProductFieldValue(int productId)
        {
            // Finds the first field of the Products kind; when none exists nothing is selected.
            var idx = (from x in this.CalculationFields where x.CalculationFieldId == (int)Models.CalculationFieldId.Products select x).FirstOrDefault();
            if (idx != null)
            {
                int productFieldIndex = this.CalculationFields.IndexOf(idx);
                // Candidate values are matched by their Key, which holds the product id as a
                // decimal string.
                var fieldItem = (from x in GetFieldValues(productFieldIndex) where x.Key == productId.ToString() select x).FirstOrDefault();
                if (fieldItem != null)
                {
                    SetFieldValue(productFieldIndex, fieldItem);
                }
            };
        }

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="fieldIndex">Index of the field.</param>
        /// <param name="fieldValue">The field value.</param>
        public void SetFieldValue(int fieldIndex, CalculationFieldItem fieldValue)
        {
            var field = GetField(fieldIndex);
            field.CurrentValue = fieldValue;
        }

        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <param name="fieldIndex">Index of the field.</param>
        /// <returns></returns>
        public List<CalculationFieldItem> GetFieldValues(int fieldIndex)
        {
            var result = new List<CalculationFieldItem>();

            var applicableCalculationRates = this.ApplicationCalculationRates;
            // Each earlier field narrows the rate rows in order, so a field's choices depend on
            // the fields before it; reordering CalculationFields changes the results.
            for (int i = 0; i < fieldIndex; i++)
            {
                // Field types with no handler in the factory are skipped and do not filter.
                var field = CalculationFieldFactory.Instance.GetCalculationField(this.CalculationFields[i].CalculationFieldTypeId);
                if (field != null)
                {
                    applicableCalculationRates = field.Filter(this.CalculationFields, this.CalculationFields[i], applicableCalculationRates);
                }
            }

            // Indexes the list directly, so fieldIndex must be within the list's range or this
            // throws.
            var fieldType = CalculationFieldFactory.Instance.GetCalculationField(this.CalculationFields[fieldIndex].CalculationFieldTypeId);
            if (fieldType != null)
            {
                // Receives both the full rate list and the narrowed one, so the field type can
                // choose which to build its values from.
                return fieldType.GetFields(this.CalculationFields, this.CalculationFields[fieldIndex], this.ApplicationCalculationRates, applicableCalculationRates);
            }

            return result;
        }

        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <param name="fieldIndex">Index of the field.</param>
        /// <returns></returns>
        private CalculationField GetField(int fieldIndex)
        {
            // An index outside the list gives null instead of throwing, so SetFieldValue then
            // fails when it assigns CurrentValue.
            if (fieldIndex >= 0 && fieldIndex < this.CalculationFields.Count)
            {
                return this.CalculationFields[fieldIndex];
            }

            return null;
        }
    }
}
