/*
 * Handles read-only display fields. It reuses the base item list but keeps at most one entry. When
 * that entry has no display text, it is shown as "N/A".
 */
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.CalculationFields
{
    class DisplayCaculationField : BaseCaculationField
    {
        private DisplayCaculationField()
        {
        }

        private static DisplayCaculationField instance = new DisplayCaculationField();
        public static DisplayCaculationField Instance
        {
            get
            {
                return instance;
            }
        }

        public override void Register()
        {
            CalculationFieldFactory.Instance.RegisterCalculationField(Constants.CalculationFieldType.Display, this);
        }

        public override List<CalculationFieldItem> GetFields(List<CalculationField> allCalculationFields, CalculationField calculationField, List<ApplicationCalculationRate> allApplicationCalculationRates, List<ApplicationCalculationRate> filteredApplicationCalculationRates)
        {
            List<CalculationFieldItem> calculationFieldItems = base.GetFields(allCalculationFields, calculationField, allApplicationCalculationRates, filteredApplicationCalculationRates);
            // Only the first item after key de-duplication is kept, and an empty source list stays
            // empty.
            calculationFieldItems = calculationFieldItems.Take(1).ToList();
            if (calculationFieldItems.Count > 0 && string.IsNullOrWhiteSpace(calculationFieldItems[0].DisplayText))
            {
                // This covers null, empty and whitespace-only text alike.
                calculationFieldItems[0].DisplayText = "N/A";
            }
            return calculationFieldItems;
        }
    }
}
