/*
 * Defines the parameter and read/write action enums for Canon unit messages.
 */
namespace CanonUnitDriver
{
    public enum CanonMsgParam
    {
        Unknown,
        UseConstantBitRate
    }

    public enum CanonMsgAction
    {
        Read,
        Write
    }
}
