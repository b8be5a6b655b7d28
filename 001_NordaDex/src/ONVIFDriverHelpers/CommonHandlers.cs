using System;

namespace ONVIFDriverHelpers
{
    /// <summary>
    /// Choice handlers for SOAP calls whose reply or failure the caller does not use.
    /// </summary>
    public static class CommonHandlers
    {
        public static void IgnoreResponse<T>(T response)
        {
        }

        public static void IgnoreException(Exception exception)
        {
        }
    }
}
