/*
 * Computes application rate times area to treat, divided by 100, from the calculation fields' text
 * values. It returns the number as text, or "Unable to Calculate" when a field or its value is
 * absent. The single instance is registered in FormulaFactory under its formula id and is looked
 * up there.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
namespace Norritor.PPM.Mobile.Shared.Formulas
{
	internal class FormulaCalculator07 : IFormulaCalculator
	{
		/// <summary>
		/// Built once at type initialisation and handed out through Instance.
		/// </summary>
		private static FormulaCalculator07 instance = new FormulaCalculator07();
		private FormulaCalculator07 ()
		{
		}

		public static FormulaCalculator07 Instance
		{
			get
			{
				return instance;
			}
		}
		public void Register()
		{
			FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.ApplicationRateMultiplyWithAreaToTreatDivideByHundred, this);
		}


		public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates,ApplicationCalculationRate selectedApplicationCalculationRate)
		{
			string result = "Unable to Calculate";

			var calField1 = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
			var calField2 = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.AreaToTreat);
			if (calField1 != null && calField1.CurrentValue != null && calField2 != null && calField2.CurrentValue != null) {
				decimal calFieldOneValue = 0;
				decimal.TryParse (calField1.CurrentValue.Value, out calFieldOneValue);

				decimal calFieldTwoValue = 0;
				decimal.TryParse (calField2.CurrentValue.Value, out calFieldTwoValue);

				// With rate "3" and area "250", 750 / 100 gives "7.5"; unparseable text counts as
				// 0, so the result is then zero.
				var calFieldCalculationFieldRateValue = ((calFieldOneValue * calFieldTwoValue) / 100);

				return string.Format ("{0}", calFieldCalculationFieldRateValue);
			}

			return result;
		}

	}
}
