/*
 * Callback signatures, each taking one message string, for error, info and warning text.
 */
namespace GarvoNo
{
    public static class DebugDelegates
    {
        public delegate void DebugErrorDelegate(string message);

        public delegate void DebugInfoDelegate(string message);

        public delegate void DebugWarningDelegate(string message);
    }
}
