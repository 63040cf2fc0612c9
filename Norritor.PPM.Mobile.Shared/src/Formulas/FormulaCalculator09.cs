/*
 * Multiplies the number of bait stations entered by the application rate, both found by field id
 * in the list, and returns the result as text. If either field or its current value is missing,
 * the text "Unable to Calculate" comes back instead. FormulaFactory holds the one instance once
 * Register has run.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
namespace Norritor.PPM.Mobile.Shared.Formulas
{
	internal class FormulaCalculator09 : IFormulaCalculator
	{
		private static FormulaCalculator09 instance = new FormulaCalculator09();
		private FormulaCalculator09 ()
		{
		}

		public static FormulaCalculator09 Instance
		{
			get
			{
				return instance;
			}
		}
		public void Register()
		{
			// Registration is keyed only by formula id, so this entry is what GetFormulaCalculator
			// returns for that id.
			FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.NumberOfBaitStationsMultiplyWithApplicationRate, this);
		}


		public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates,ApplicationCalculationRate selectedApplicationCalculationRate)
		{
			string result = "Unable to Calculate";
			var calField1 = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.NumberOfBaitStationsInput);
			var calField2 = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
			if (calField1 != null && calField1.CurrentValue != null && calField2 != null && calField2.CurrentValue != null) {
				decimal calFieldOneValue = 0;
				decimal.TryParse (calField1.CurrentValue.Value, out calFieldOneValue);

				decimal calFieldTwoValue = 0;
				decimal.TryParse (calField2.CurrentValue.Value, out calFieldTwoValue);

				// For example, 12 stations at rate "0.5" give "6.0"; unparseable text counts as 0.
				var calFieldCalculationFieldRateValue = calFieldOneValue * calFieldTwoValue;

				return string.Format ("{0}", calFieldCalculationFieldRateValue);
			}

			return result;
		}  

	}
}
