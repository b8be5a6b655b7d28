// Written from its callers in 054 and 039 (the unit swappers): the outcome of a unit swap.
namespace Lantedor.Synergis.Routables.Actions.VideoManagement
{
    public class SwapUnitResult
    {
        public SwapUnitResult(bool isSuccessful, string message, bool showAdvancedProperties)
        {
            IsSuccessful = isSuccessful;
            Message = message;
            ShowAdvancedProperties = showAdvancedProperties;
        }

        public bool IsSuccessful { get; private set; }

        /// <summary>What the operator is told of the swap.</summary>
        public string Message { get; private set; }

        /// <summary>True when the swapper has advanced properties (GetAdvancedPropertiesUserControl) to show before CompleteSwap.</summary>
        public bool ShowAdvancedProperties { get; set; }
    }
}
