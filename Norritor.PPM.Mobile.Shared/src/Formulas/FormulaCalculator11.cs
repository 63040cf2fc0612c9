/*
 * Computes application rate divided by perimeter application volume, times tank size, times 1000.
 * Each value is read as decimal text from the calculation fields, and the result is returned
 * rounded to two places. Rate and volume must be present with values, and the tank size field must
 * exist, or "Unable to Calculate" is returned. A zero volume makes the decimal division throw,
 * which is caught and reported as "0". The shared instance is registered with FormulaFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
	internal class FormulaCalculator11 : IFormulaCalculator
	{
		private static FormulaCalculator11 instance = new FormulaCalculator11();
		private FormulaCalculator11 ()
		{
		}

		public static FormulaCalculator11 Instance
		{
			get
			{
				return instance;
			}
		}
		public void Register()
		{
			FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.ApplicationRateDivideByPerimeterApplicationVolumeMultiplyTankSizeMultiply1000, this);
		}


		public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates,ApplicationCalculationRate selectedApplicationCalculationRate)
		{
			string result = "Unable to Calculate";
			try {
				var calField1 = calculationFields.FirstOrDefault (x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
				var calField2 = calculationFields.FirstOrDefault (x => x.CalculationFieldId == (int)Constants.CalculationField.PerimeterApplicationVolume);
				var calField3 = calculationFields.FirstOrDefault (x => x.CalculationFieldId == (int)Constants.CalculationField.TankSize);
				if (calField1 != null && calField1.CurrentValue != null && calField2 != null && calField2.CurrentValue != null && calField3 != null) {
					decimal calFieldOneValue = 0;
					decimal.TryParse (calField1.CurrentValue.Value, out calFieldOneValue);

					decimal calFieldTwoValue = 1;
					decimal.TryParse (calField2.CurrentValue.Value, out calFieldTwoValue);

					decimal calFieldThreeValue = 1;
					// Fields 7 and 8 need a current value; a null value in field 6 counts as 1.
					if (calField3.CurrentValue == null) {
						calFieldThreeValue = 1;
					} else {
						decimal.TryParse (calField3.CurrentValue.Value, out calFieldThreeValue);
					}

					// Example: rate "2", volume "4" and tank size "10" give 0.5 * 10 * 1000 =
					// 5000, formatted as "5000.00"; a volume text that does not parse becomes 0
					// and takes the catch path.
					var calFieldCalculationFieldRateValue = (calFieldOneValue / calFieldTwoValue) * calFieldThreeValue * 1000;
					return string.Format("{0:0.00}",calFieldCalculationFieldRateValue);
				}
			} catch(DivideByZeroException) {
				result = "0";
			}
			return result;
		}

	}
}
