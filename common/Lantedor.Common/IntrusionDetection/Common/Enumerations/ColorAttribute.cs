using System;

namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>The colour a state is shown in (043's area widget paints arming and alarm states with it; a state without one is shown yellow).</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ColorAttribute : Attribute
    {
        public ColorAttribute(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
    }
}
