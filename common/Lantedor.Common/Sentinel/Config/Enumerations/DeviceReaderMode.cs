namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    /// <summary>What a reader asks for: a card, a PIN, or both (written from 039's device editors).</summary>
    public enum DeviceReaderMode
    {
        Undefined,
        CardOnly,
        CardAndKeypad,
        CardOrPinOrKeypad,
    }
}
