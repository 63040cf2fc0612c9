/*
 * Immutable-by-convention holder for one selectable calculation value: an application rate id plus
 * key, display text and value.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class CalculationFieldItem
    {
        public CalculationFieldItem(int applicationRateId, string key, string displayText, string value)
        {
            ApplicationRateId = applicationRateId;
            Key = key;
            DisplayText = displayText;
            Value = value;
        }

        public int ApplicationRateId { get; set; }
        public string Key { get; set; }
        public string DisplayText { get; set; }
        public string Value { get; set; }
        
        /// <summary>
        /// True only when Key, DisplayText and Value are all null, empty or whitespace;
        /// ApplicationRateId is not checked, so (5, "", " ", null) counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(Key) && string.IsNullOrWhiteSpace(DisplayText) && string.IsNullOrWhiteSpace(Value);
        }
    }
}
