/*
 * Returns the area to treat divided by the application rate, plus 1, rounded to a whole number.
 * Unlike its siblings it ignores the result multiplier and reports missing input as "NoResult",
 * while a zero or unparsable rate yields "0". The single instance is registered with
 * FormulaFactory under its formula key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
    class FormulaCalculator04 : IFormulaCalculator
    {
        private static FormulaCalculator04 instance = new FormulaCalculator04();
        private FormulaCalculator04() 
        { }

        public static FormulaCalculator04 Instance
        {
            get { return FormulaCalculator04.instance; }
        }

        public void Register()
        {
           FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.AreatoTreatDivideByApplicationRatePlusOne, this);
        }

       
        public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates, ApplicationCalculationRate selectedApplicationCalculationRate)
        {
            try
            {
                var areaToTreatField = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.AreaToTreat);
                var applicationRate = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
                if (areaToTreatField != null && areaToTreatField.CurrentValue != null && applicationRate != null && applicationRate.CurrentValue != null)
                {
                    decimal areaToTreatValue= 0;
                    decimal.TryParse(areaToTreatField.CurrentValue.Value, out areaToTreatValue);

                    decimal applicationRateValue = 1;
                    // If parsing fails, TryParse sets the value to 0 despite the initial 1, which
                    // sends the division to the catch below.
                    decimal.TryParse(applicationRate.CurrentValue.Value, out applicationRateValue);
                   

                    // Halves round to even. Area 30 and rate 20 give 1.5 + 1 = 2.5 and return "2";
                    // area 100 and rate 8 give 13.5 and return "14".
                    return string.Format("{0}", Math.Round((areaToTreatValue / applicationRateValue)+1));
                }
            }
            catch (DivideByZeroException)
            {
                return "0";
            }

            // Reached only when a field or its value is missing.
            return "NoResult";
        }
    }
}
