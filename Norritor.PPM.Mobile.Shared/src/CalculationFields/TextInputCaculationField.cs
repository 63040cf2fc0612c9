/*
 * Handles text input fields. It keeps only the first base item and gives it the default Value "1"
 * when its value is blank, so the input starts with a usable number.
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.CalculationFields
{
    class TextInputCaculationField : BaseCaculationField
    {
        private TextInputCaculationField()
        {
        }

        private static TextInputCaculationField instance = new TextInputCaculationField();
        public static TextInputCaculationField Instance
        {
            get
            {
                return instance;
            }
        }

        public override void Register()
        {
            CalculationFieldFactory.Instance.RegisterCalculationField(Constants.CalculationFieldType.Text, this);
        }

        public override List<CalculationFieldItem> GetFields(List<CalculationField> allCalculationFields, CalculationField calculationField, List<ApplicationCalculationRate> allApplicationCalculationRates, List<ApplicationCalculationRate> filteredApplicationCalculationRates)
        {
            List<CalculationFieldItem> calculationFieldItems = base.GetFields(allCalculationFields, calculationField, allApplicationCalculationRates, filteredApplicationCalculationRates);
            calculationFieldItems = calculationFieldItems.Take(1).ToList();
            if (calculationFieldItems.Count > 0 && string.IsNullOrWhiteSpace(calculationFieldItems[0].Value))
            {
                // Null, empty and whitespace-only values all get this default.
                calculationFieldItems[0].Value = "1";
            }
            
            return calculationFieldItems;
        }
    }
}
