/*
 * Holds the URL path, the query prefixes and the separator that request URIs are built from.
 */
namespace CanonUnitDriver
{
    class CanonMsgHelpers
    {
        public static string requestPathBase = @"admin/-set-";
        public static string readUrlPrefix = @"?lg=en&em=3&el=";
        public static string writeUrlPrefix = @"?lg=en&pt=4&em=3";
        public static string comma = @",";
    }
}
