using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Security.Authorization
{
    public class CustomIssuersSecurityTokenValidator
    {
    }
}
