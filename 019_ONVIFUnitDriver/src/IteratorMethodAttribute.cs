using System;

namespace ONVIFUnitDriver
{
    /// <summary>
    /// Marks a method as a CCR iterator (run through SafeIterativeTask).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class IteratorMethodAttribute : Attribute
    {
    }
}
