/*
 * Contract for formula calculators. GetResult returns the computed value as text, and may receive
 * a null selected rate when no rate matched.
 */
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
	interface IFormulaCalculator
	{
		void Register();

		string GetResult(List<CalculationField> calculationFields, List<ApplicationCalculationRate> applicationCalculationRates,
											ApplicationCalculationRate selectedApplicationCalculationRate);
	}
}
