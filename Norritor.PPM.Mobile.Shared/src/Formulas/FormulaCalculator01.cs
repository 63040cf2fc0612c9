/*
 * Computes a dose from the application rate, the perimeter application volume and the tank size.
 * The rate is divided by the perimeter volume, multiplied by the tank size, rounded, and returned
 * as text. The class keeps one eagerly built instance, and Register hands it to FormulaFactory
 * under its formula key so the factory can later call GetResult with the form's calculation
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
    class FormulaCalculator01 : IFormulaCalculator
    {
        private static FormulaCalculator01 instance = new FormulaCalculator01();
        private FormulaCalculator01() 
        {

        }

        public static FormulaCalculator01 Instance
        {
            get { return FormulaCalculator01.instance; }
        }

        public void Register()
        {
            FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.ApplicationRateDivideByPerimeterApplicationVolumeMultiplyTankSize, this);
        }

        public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates, ApplicationCalculationRate selectedApplicationCalculationRate)
        {
            // Returned whenever any of the three fields or its CurrentValue is missing.
            string result = "Unable to Calculate";

            try
            {
                var applicationRate = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
                var perimeter = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.PerimeterApplicationVolume);
                var tankSize = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.TankSize);

                if (applicationRate != null && applicationRate.CurrentValue != null && perimeter != null && perimeter.CurrentValue != null && tankSize != null && tankSize.CurrentValue != null)
                {
                    decimal applicationRateValue = 0;
                    // decimal.TryParse writes 0 on failure, so the starting values of 1 below are
                    // replaced too. An unparsable or zero perimeter makes the division throw, and
                    // the result becomes "0".
                    decimal.TryParse(applicationRate.CurrentValue.Value, out applicationRateValue);

                    decimal perimeterValue = 1;
                    decimal.TryParse(perimeter.CurrentValue.Value, out perimeterValue);


                    decimal tankSizeValue = 1;
                    decimal.TryParse(tankSize.CurrentValue.Value, out tankSizeValue);

                    // Math.Round on decimal rounds halves to even. Rate 1, perimeter 4 and tank 10
                    // give 2.5 and return "2"; rate 5, perimeter 2 and tank 3 give 7.5 and return
                    // "8".
                    return string.Format("{0}", Math.Round((applicationRateValue / perimeterValue) * tankSizeValue));
                }
            }
            catch (DivideByZeroException)
            {
                result = "0";
            }

            return result;
        }
    }
}
