/*
 * Gives a total number of blocks by multiplying the number of bait stations by the number of
 * blocks per station. Its single instance registers with FormulaFactory like the other
 * calculators. Only these two fields are read from the input.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
    class FormulaCalculator10 : IFormulaCalculator
    {
        private static FormulaCalculator10 instance = new FormulaCalculator10();
        private FormulaCalculator10()
        { }

        public static FormulaCalculator10 Instance
        {
            get { return FormulaCalculator10.instance; }
        }

        public void Register()
        {
            FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.NumberOfBaitStationsMultiplyWithNumberOfBlocksPerBaitStation, this);
        }


        public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates, ApplicationCalculationRate selectedApplicationCalculationRate)
        {
            string result = "Unable to Calculate";

            var numberOfBaitStations = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.NumberOfBaitStationsInput);
            var numberOfBlocksPerBaitStation = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.NumberOfBlocksPerBaitStation);

            // Both fields must be present. If either text is not a number it counts as 0, making
            // the total 0.
            if (numberOfBaitStations != null && numberOfBlocksPerBaitStation != null)
            {
                decimal numberOfBaitStationsInput = 0;
                decimal.TryParse(numberOfBaitStations.CurrentValue.Value, out numberOfBaitStationsInput);

                decimal numberOfBlocksPerBaitStationInput = 0;
                decimal.TryParse(numberOfBlocksPerBaitStation.CurrentValue.Value, out numberOfBlocksPerBaitStationInput);

                // For example, 4 stations with 2 blocks each return "8".
                return string.Format("{0}", numberOfBaitStationsInput * numberOfBlocksPerBaitStationInput);
            }

            return result;
        }
    }
}
