using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Security.Trust
{
    public sealed class TrustedIssuer
    {
    }
}
