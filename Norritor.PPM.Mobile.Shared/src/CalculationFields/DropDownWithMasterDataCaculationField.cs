using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Shared.CalculationFields
{
    /// <summary>
    /// Builds dropdown options from master data rather than from rate records. Only the tank size
    /// field gets options; any other field of this type gets an empty list. The base class is never
    /// called here, so ApplyFilter and both rate lists are ignored.
    /// </summary>
    class DropDownWithMasterDataCaculationField : BaseCaculationField
    {
        private DropDownWithMasterDataCaculationField()
        {
        }

        private static DropDownWithMasterDataCaculationField instance = new DropDownWithMasterDataCaculationField();
        public static DropDownWithMasterDataCaculationField Instance
        {
            get
            {
                return instance;
            }
        }

        public override void Register()
        {
            CalculationFieldFactory.Instance.RegisterCalculationField(Constants.CalculationFieldType.DropdownWithMasterData, this);
        }

        public override List<CalculationFieldItem> GetFields(List<CalculationField> allCalculationFields, CalculationField calculationField, List<ApplicationCalculationRate> allApplicationCalculationRates, List<ApplicationCalculationRate> filteredApplicationCalculationRates)
        {
            List<CalculationFieldItem> calculationFieldItems = new List<CalculationFieldItem>();
            if (calculationField.CalculationFieldId == (int)Constants.CalculationField.TankSize)
            {
                // Each tank size becomes an item with rate id 0. Unlike the base path, no
                // de-duplication by Key is done.
                calculationFieldItems = MasterService.Instance.GetTankSizes()
                    .Select(x => new CalculationFieldItem(0, x.Id.ToString(), x.Value, x.Key.ToString())).ToList();
                // Sorts by the Value string, then DisplayText. Because this compares text, "10"
                // comes before "9".
                calculationFieldItems = calculationFieldItems.OrderBy(x => x.Value).ThenBy(x => x.DisplayText).ToList();
            }
			return calculationFieldItems;
        }
    }
}
