/*
 * Holds a product's application rate per gallon and its dilution rate under a mix calculator id.
 */
namespace Norritor.PPM.Mobile.Android.Model
{
    public class HandApplicationCalculator
    {
        public int MixCalculatorId { get; set; }

        public int ProductId { get; set; }

        public decimal ApplicationRatePerGallon { get; set; }

        public decimal DilutionRate { get; set; }
    }
}
