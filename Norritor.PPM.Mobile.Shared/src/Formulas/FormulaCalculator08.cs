/*
 * Multiplies the application rate by the number of treatments, taking both from the calculation
 * fields by id, and formats the product in the default decimal string form. A missing field or a
 * null current value yields "Unable to Calculate" instead. Register adds the shared instance to
 * FormulaFactory's table.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
namespace Norritor.PPM.Mobile.Shared.Formulas
{
	internal class FormulaCalculator08 : IFormulaCalculator
	{
		private static FormulaCalculator08 instance = new FormulaCalculator08();
		private FormulaCalculator08 ()
		{
		}

		public static FormulaCalculator08 Instance
		{
			get
			{
				return instance;
			}
		}
		public void Register()
		{
			FormulaFactory.Instance.RegisterFormulaCalculator(Constants.Formula.ApplicationRateMultiplyWithNumberOfTreatment, this);
		}


		public string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates,ApplicationCalculationRate selectedApplicationCalculationRate)
		{
			string result = "Unable to Calculate";
			var calField1 = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.ApplicationRate);
			var calField2 = calculationFields.FirstOrDefault(x => x.CalculationFieldId == (int)Constants.CalculationField.NumberOfTreatment);
			if (calField1 != null && calField1.CurrentValue != null && calField2 != null && calField2.CurrentValue != null) {
				decimal calFieldOneValue = 0;
				// TryParse sets the value to 0 on failure, so text such as "n/a" makes the whole
				// product zero; "1.5" and "3" give "4.5".
				decimal.TryParse (calField1.CurrentValue.Value, out calFieldOneValue);

				decimal calFieldTwoValue = 0;
				decimal.TryParse (calField2.CurrentValue.Value, out calFieldTwoValue);

				var calFieldCalculationFieldRateValue = calFieldOneValue * calFieldTwoValue;

				// The "{0}" format keeps the decimal's scale, so trailing zeros carried by the
				// inputs stay in the text.
				return string.Format ("{0}", calFieldCalculationFieldRateValue);
			}

			return result;
		}  

	}
}
