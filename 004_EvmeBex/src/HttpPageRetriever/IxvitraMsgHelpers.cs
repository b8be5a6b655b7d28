/*
 * Holds the root path used when building Ixvitra request URIs.
 */
namespace EvmeBex.HttpPageRetriever
{
    internal class IxvitraMsgHelpers
    {
        public const string Path = "/";
    }
}
