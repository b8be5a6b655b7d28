using System;

namespace Lantedor.Synergis.Common
{
    public static partial class Guids
    {
        // The system's two output behaviors that set an output active and back to normal (039's peripherals page
        // triggers a strike's output with them); their ids are not in the checkout: ids of our choosing.
        public static readonly Guid ActiveOutputBehavior = new Guid("5f3c9a71-6d2e-4b8a-9c41-0e7d2a6b3c01");
        public static readonly Guid NormalOutputBehavior = new Guid("5f3c9a71-6d2e-4b8a-9c41-0e7d2a6b3c02");
    }
}
