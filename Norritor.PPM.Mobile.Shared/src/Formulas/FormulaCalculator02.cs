/*
 * Multiplies the area to treat by the result multiplier of the selected application calculation
 * rate and returns the product as text. A single instance registers itself with FormulaFactory
 * under its formula key. The list of rates is not read, only the selected one.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
    class FormulaCalculator02 : IFormulaCalculator
    {
        private static FormulaCalculator02 instance = new FormulaCalculator02();
        private FormulaCalculator02()  
        {
        }

        public static FormulaCalculator02 Instance
        {
            get { return FormulaCalculator02.instance; }
        }

        public void Register()
        {
            FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.AreatoTreatMultipyResultMultiplier, this);
        }
        public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates, ApplicationCalculationRate selectedApplicationCalculationRate)
        {
            // Returned when the area field, its value or the selected rate is missing.
            string result = "Unable to Calculate";


            // Field 11 is the area to treat, as in the other calculators.
            var areaToTreat = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.AreaToTreat);

            if (areaToTreat == null || areaToTreat.CurrentValue == null)
            {
                return result;
            }
            if (selectedApplicationCalculationRate == null)
            {
                return result;
            }

            decimal areaToTreatValue = 0;
            // Unparsable text leaves 0, so the result is "0" rather than an error.
            decimal.TryParse(areaToTreat.CurrentValue.Value, out areaToTreatValue);

            // A multiplier with no value counts as 1, so the area is returned as entered.
            decimal multipiler = selectedApplicationCalculationRate.ResultMultiplier.HasValue ? selectedApplicationCalculationRate.ResultMultiplier.Value : 1;

            // There is no rounding, and decimal keeps the scale of its factors: area "12.5" with
            // no multiplier returns "12.5".
            return string.Format("{0}", areaToTreatValue*multipiler);
        }
    }
}
