using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Names, on a member of a public (SDK) enumeration, the member of the platform's internal enumeration it
    /// stands for; <see cref="EnumerationConverter"/> converts by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumerationConverterAttribute : Attribute
    {
        public EnumerationConverterAttribute(object internalValue)
        {
            InternalValue = internalValue;
        }

        public object InternalValue { get; private set; }
    }
}
