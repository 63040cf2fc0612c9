/*
 * Multiplies the number of spots by the application rate, both read as text from the supplied
 * calculation fields, and returns the product as text. If either field or its current value is
 * missing, it returns "Unable to Calculate" instead. A single shared instance registers itself
 * with FormulaFactory under its formula id, so callers reach it through the factory after Load.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
	internal class FormulaCalculator06 : IFormulaCalculator
	{
		/// <summary>
		/// Created once when the type initialises; the private constructor keeps this the only
		/// instance.
		/// </summary>
		private static FormulaCalculator06 instance = new FormulaCalculator06();
		private FormulaCalculator06 ()
		{
		}

		public static FormulaCalculator06 Instance
		{
			get
			{
				return instance;
			}
		}
		public void Register()
		{
			FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.NumberOfSpotsMultipliyWithApplicationRate, this);
		}


		public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates,ApplicationCalculationRate selectedApplicationCalculationRate)
		{
			string result = "Unable to Calculate";
			var calField1 = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.NumberOfSpots);
			var calField2 = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
			if (calField1 != null && calField1.CurrentValue != null && calField2 != null && calField2.CurrentValue != null) {
				decimal calFieldOneValue = 0;
				// Text that does not parse leaves the value at 0, so the product becomes zero
				// rather than an error; for example "4" and "2.5" give "10.0".
				decimal.TryParse (calField1.CurrentValue.Value, out calFieldOneValue);

				decimal calFieldTwoValue = 0;
				decimal.TryParse (calField2.CurrentValue.Value, out calFieldTwoValue);

				var calFieldCalculationFieldRateValue = calFieldOneValue * calFieldTwoValue;

				return string.Format ("{0}", calFieldCalculationFieldRateValue);
			}

			return result;
		}  

	}
}
