namespace Lantedor.AccessControl.Common.Enumerations
{
    /// <summary>How a Mercury reader sends its keys (written from 039's SMC reader editor).</summary>
    public enum KeypadMode
    {
        Wiegand,
        OffsetAndFourBit,
    }
}
