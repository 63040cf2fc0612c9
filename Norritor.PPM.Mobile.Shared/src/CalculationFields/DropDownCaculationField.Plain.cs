/*
 * Registers the plain dropdown type. It inherits base filtering and item building unchanged, so
 * its options are the key-de-duplicated rate items. These come from the filtered or the full list,
 * according to ApplyFilter.
 */
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Shared.CalculationFields
{
    class DropDownCaculationField: BaseCaculationField
    {
        private DropDownCaculationField()
        {
        }

        private static DropDownCaculationField instance = new DropDownCaculationField();
        public static DropDownCaculationField Instance
        {
            get
            {
                return instance;
            }
        }

        public override void Register()
        {
            CalculationFieldFactory.Instance.RegisterCalculationField(Constants.CalculationFieldType.Dropdown, this);
        }
    }
}
