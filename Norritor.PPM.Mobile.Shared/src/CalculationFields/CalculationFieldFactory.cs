/*
 * Maps each calculation field type to the one handler object that deals with it. Load touches each
 * handler singleton, and that singleton's Register call stores it here. Callers then use
 * GetCalculationField to fetch the handler by enum or raw int id. A type that was never registered
 * yields null.
 */
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.CalculationFields
{
    class CalculationFieldFactory
    {
        private Dictionary<int, BaseCaculationField> caculationFields = new Dictionary<int, BaseCaculationField>();

        private CalculationFieldFactory()
        {
        }

        private static CalculationFieldFactory instance = new CalculationFieldFactory();
        public static CalculationFieldFactory Instance
        {
            get
            {
                return instance;
            }
        }

		/// <summary>
		/// Accessing each Instance here constructs that singleton, so AppSession's platform must
		/// already be available. Five handlers are registered.
		/// </summary>
		public void Load()
		{
			DropDownCaculationField.Instance.Register();
			DropDownWithMasterDataCaculationField.Instance.Register();
			TextInputCaculationField.Instance.Register();
            DisplayCaculationField.Instance.Register();
            DisplayWithFormulaCaculationField.Instance.Register();
		}

		public void RegisterCalculationField(Constants.CalculationFieldType calculationFieldTypeId, BaseCaculationField calculationField)
        {
            // Overwrites silently, so a second registration for the same type replaces the first.
            caculationFields[(int)calculationFieldTypeId] = calculationField;
        }

        public BaseCaculationField GetCalculationField(Constants.CalculationFieldType calculationFieldTypeId)
        {
            return GetCalculationField((int)calculationFieldTypeId);
        }

        /// <summary>
        /// Returns null instead of throwing for an unknown id, so every caller must check the
        /// result.
        /// </summary>
        public BaseCaculationField GetCalculationField(int calculationFieldTypeId)
        {
            if (caculationFields.ContainsKey(calculationFieldTypeId))
            {
                return caculationFields[calculationFieldTypeId];
            }
            return null;
        }

    }
}
