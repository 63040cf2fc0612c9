/*
 * Multiplies the application rate by the tank size and returns the product as text, without
 * rounding. The one instance registers itself with FormulaFactory. The rate list and selected rate
 * passed to GetResult are not used.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
    class FormulaCalculator05 : IFormulaCalculator
    {
        private static FormulaCalculator05 instance = new FormulaCalculator05();
        private FormulaCalculator05() 
        {
        }

        public static FormulaCalculator05 Instance
        {
            get { return FormulaCalculator05.instance; }
        }

        public void Register()
        {
            FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.ApplicationRateMultipliyWithTankSize, this);
        }

        public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates, ApplicationCalculationRate selectedApplicationCalculationRate)
        {
            // Returned when either field or its value is missing.
            string result = "Unable to Calculate";

            var applicationRate = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
            var tankSize = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.TankSize);

            if (applicationRate != null && applicationRate.CurrentValue != null && tankSize != null && tankSize.CurrentValue != null)
            {
                decimal applicationRateValue = 0;
                // Unparsable text becomes 0, which makes the product "0". There is no division, so
                // no exception handling is needed.
                decimal.TryParse(applicationRate.CurrentValue.Value, out applicationRateValue);

                decimal tankSizeValue = 1;
                decimal.TryParse(tankSize.CurrentValue.Value, out tankSizeValue);

                // Decimal keeps the scale of its factors: rate "0.5" and tank "20" return "10.0".
                return string.Format("{0}", applicationRateValue * tankSizeValue);
            }

            return result;
        }
    }
}
