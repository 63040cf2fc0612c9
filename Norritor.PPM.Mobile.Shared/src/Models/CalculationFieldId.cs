namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Ids of the calculation fields looked up by kind; the values are those of
    /// Constants.CalculationField.
    /// </summary>
    public enum CalculationFieldId
    {
        /// <summary>
        /// The product field
        /// </summary>
        Products = 1
    }
}
