/*
 * Keeps a table from formula id to calculator object and hands out the matching calculator. Load
 * must run first: it calls Register on each calculator singleton, and each one calls back
 * RegisterFormulaCalculator to put itself in the table. Lookups made before that, or for ids with
 * no calculator, return null.
 */
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Formulas
{
	/// <summary>
	/// This class holds the reference
	/// of all the IFormulaCalculator
	/// and calls the appropriate
	/// calculator method
	/// </summary>
	internal class FormulaFactory
	{
        private static FormulaFactory instance = new FormulaFactory();

		Dictionary<int, IFormulaCalculator> formulaCalculators = new Dictionary<int, IFormulaCalculator>();

		private FormulaFactory()
		{
		}

		public static FormulaFactory Instance
		{
			get
			{
				return instance;
			}
		}

        public void Load()
        {
			FormulaCalculator01.Instance.Register();
			FormulaCalculator02.Instance.Register();
			FormulaCalculator03.Instance.Register();
			FormulaCalculator04.Instance.Register();
			FormulaCalculator05.Instance.Register();
			FormulaCalculator06.Instance.Register();
			FormulaCalculator07.Instance.Register();
			FormulaCalculator08.Instance.Register();
			FormulaCalculator09.Instance.Register();
			FormulaCalculator10.Instance.Register();
			FormulaCalculator11.Instance.Register();
        }

		public void RegisterFormulaCalculator(Constants.Formula formulaId,IFormulaCalculator formula)
		{
			// Indexer assignment means a repeated id replaces the earlier calculator instead of
			// throwing, as Add would.
			this.formulaCalculators[(int)formulaId] = formula;
		}

		public IFormulaCalculator GetFormulaCalculator(Constants.Formula formulaId)
		{
			// The enum overload casts to int so both overloads share one lookup.
			return this.GetFormulaCalculator((int) formulaId);
		}

		public IFormulaCalculator GetFormulaCalculator(int formulaId)
		{
			if(this.formulaCalculators.ContainsKey(formulaId))
                return this.formulaCalculators[formulaId];

			return null;
		}
	}
}
