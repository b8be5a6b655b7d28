/*
 * Lists the parameters and the request actions used by Ixvitra HTTP messages.
 */
namespace EvmeBex.HttpPageRetriever
{
    public enum IxvitraMsgParam
    {
        Unknown,
        MacAddress,
    }

    public enum IxvitraMsgAction
    {
        Unknown,
        FetchMacAddress,
    }
}
