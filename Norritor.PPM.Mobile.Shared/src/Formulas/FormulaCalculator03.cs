/*
 * Works out a rounded count from the area to treat and the application rate, then scales it by the
 * selected rate's result multiplier. The area is divided by the rate, 1 is added, and the sum is
 * rounded; it is then multiplied by the multiplier and rounded again. As with the other
 * calculators, the one instance registers itself with FormulaFactory, which later calls GetResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
    class FormulaCalculator03 : IFormulaCalculator
    {
        private static FormulaCalculator03 instance = new FormulaCalculator03();
        private FormulaCalculator03() 
        {
        }

        public static FormulaCalculator03 Instance
        {
            get { return FormulaCalculator03.instance; }
        }

        public void Register()
        {
            FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.AreatoTreatDivideByApplicationRatePlusOneMultiplyResultMultiplier, this);
        }
     
        public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates, ApplicationCalculationRate selectedApplicationCalculationRate)
        {
            string result = "Unable to Calculate";

            try
            {
                var applicationRateField = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
                var areaToTreatField = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.AreaToTreat);
                // Both fields and their values must exist, and a rate must be selected, before
                // anything is parsed.
                if (applicationRateField == null || applicationRateField.CurrentValue == null || areaToTreatField == null || areaToTreatField.CurrentValue == null)
                {
                    return result;
                }
                if (selectedApplicationCalculationRate == null)
                {
                    return result;
                }

                decimal areatoTreat = 0;
                decimal.TryParse(areaToTreatField.CurrentValue.Value, out areatoTreat);

                decimal applicationRate = 1;
                // On a parse failure TryParse writes 0, so a missing or zero rate throws
                // DivideByZeroException and yields "0".
                decimal.TryParse(applicationRateField.CurrentValue.Value, out applicationRate);

                decimal multipiler = selectedApplicationCalculationRate.ResultMultiplier.HasValue ? selectedApplicationCalculationRate.ResultMultiplier.Value : 1;

                // Division binds before the addition, so only the quotient plus 1 is rounded: area
                // 100 and rate 30 give 3.33 + 1 = 4.33, rounded to 4.
                decimal temp = Math.Round(areatoTreat / applicationRate + 1);

                // The second rounding keeps whole numbers, with halves going to even. A count of 4
                // with multiplier 1.5 gives "6"; a count of 3 with 1.5 gives 4.5, which returns
                // "4".
                return string.Format("{0}", Math.Round(temp * multipiler));
            }
            catch (DivideByZeroException)
            {
                result = "0";
            }
            return result;
        }
    }
}
