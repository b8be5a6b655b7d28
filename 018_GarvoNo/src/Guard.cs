/*
 * Checks a condition. On failure it reports the message, prefixed, through the supplied error
 * delegate, then throws an Exception carrying the bare message. The delegate must not be null.
 */
using System;

namespace GarvoNo
{
    internal static class Guard
    {
        public static void Validate(bool condition, string errorMessage, DebugDelegates.DebugErrorDelegate debugErrorDelegate)
        {
            if (!condition)
            {
                debugErrorDelegate($"Validation failed ({errorMessage})");
                throw new Exception(errorMessage);
            }
        }
    }
}
