using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Web.Http.Routing;

namespace Lantedor.Media.Gateway.Controllers.Helpers
{
    /// <summary>A route segment that must be a GUID.</summary>
    public class GuidConstraint : IHttpRouteConstraint
    {
        public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values, HttpRouteDirection routeDirection)
        {
            return values.TryGetValue(parameterName, out var value) && value != null && Guid.TryParse(value.ToString(), out _);
        }
    }

    /// <summary>A route segment that must be a date and time (ISO 8601, as the web clients write it).</summary>
    public class DateTimeConstraint : IHttpRouteConstraint
    {
        public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values, HttpRouteDirection routeDirection)
        {
            return values.TryGetValue(parameterName, out var value) && value != null
                   && DateTime.TryParse(Uri.UnescapeDataString(value.ToString()), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out _);
        }
    }
}
