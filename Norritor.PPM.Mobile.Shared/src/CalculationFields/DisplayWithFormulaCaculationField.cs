/*
 * Handles display fields whose shown value is computed by a formula. It takes the first base item
 * and treats its Key as a formula id. It finds the formula calculator in FormulaFactory and the
 * rate by the item's ApplicationRateId. The result is formatted with the rate's unit. Every
 * failure ends up as text in DisplayText instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Formulas;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Shared.CalculationFields
{
    class DisplayWithFormulaCaculationField : BaseCaculationField
    {
        private DisplayWithFormulaCaculationField()
        {
        }

        private static DisplayWithFormulaCaculationField instance = new DisplayWithFormulaCaculationField();
        public static DisplayWithFormulaCaculationField Instance
        {
            get
            {
                return instance;
            }
        }

        public override void Register()
        {
            CalculationFieldFactory.Instance.RegisterCalculationField(Constants.CalculationFieldType.DisplayWithFormula, this);
        }

        public override List<CalculationFieldItem> GetFields(List<CalculationField> allCalculationFields, CalculationField calculationField, List<ApplicationCalculationRate> allApplicationCalculationRates, List<ApplicationCalculationRate> filteredApplicationCalculationRates)
        {
            List<CalculationFieldItem> calculationFieldItems = base.GetFields(allCalculationFields, calculationField, allApplicationCalculationRates, filteredApplicationCalculationRates);
            calculationFieldItems = calculationFieldItems.Take(1).ToList();
            if (calculationFieldItems.Count > 0)
            {
                // With no formula id, the CalculatedRates field shows "RTU" and every other field
                // shows "N/A".
                if (string.IsNullOrWhiteSpace(calculationFieldItems[0].Key))
                {
                    if(calculationField.CalculationFieldId == (int)Constants.CalculationField.CalculatedRates)
                        calculationFieldItems[0].DisplayText = "RTU";
                    else
                        calculationFieldItems[0].DisplayText = "N/A";
                }
                else
                {
                    calculationFieldItems[0].DisplayText = GetFormulaResult(allCalculationFields, calculationFieldItems[0], allApplicationCalculationRates);
                }
            }
            return calculationFieldItems;
        }

        /// <summary>
        /// Never throws. The result is a formula value, a marker string, or the message of a caught
        /// exception.
        /// </summary>
        private string GetFormulaResult(List<CalculationField> allCalculationFields, CalculationFieldItem calculationFieldItem, List<ApplicationCalculationRate> allApplicationCalculationRates)
        {
            string result = "Unable To Calculate";
            try
            {
                // A non-numeric Key throws FormatException here, and the exception message becomes
                // the displayed text.
                var formulaId = Convert.ToInt32(calculationFieldItem.Key);
                var selectedApplicationCalculationRate = allApplicationCalculationRates.FirstOrDefault(x => x.Id == calculationFieldItem.ApplicationRateId);
                var formulaCalculator = FormulaFactory.Instance.GetFormulaCalculator(formulaId);
                // The calculator still runs when no rate matched, so it receives a null selected
                // rate.
                if (formulaCalculator != null)
                    result = formulaCalculator.GetResult(allCalculationFields, allApplicationCalculationRates, selectedApplicationCalculationRate);
                else
                    result = "NoFormulaFound";
                
                // Without a matching rate there is no unit to append, so the raw result is
                // returned as it is.
                if (selectedApplicationCalculationRate == null)
                {
                    return result;
                }

                if (formulaId == 4)
                {
                    // For formula 4 the result is rounded to a whole number with no unit added.
                    // decimal.Parse uses the current culture, and Math.Round rounds halves to
                    // even, so "2.5" gives "2" and "3.5" gives "4". A non-numeric result, such as
                    // "NoFormulaFound", fails to parse, and its exception message is returned
                    // instead.
                    return Math.Round(decimal.Parse(result)).ToString();
                }

                // For example, a result of "12.5" with unit "L" gives "12.5 L".
                return string.Format("{0} {1}", result, selectedApplicationCalculationRate.ResultUnit);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            return result;
        }
    }
}
