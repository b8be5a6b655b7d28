using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Lantedor.Synergis.Common.Interfaces
{
    /// <summary>One value put into a description template; KeepFormat leaves the value's own text untranslated.</summary>
    public class Parameter
    {
        public Parameter(object value, bool keepFormat)
        {
            Value = value;
            KeepFormat = keepFormat;
        }

        /// <summary>A time value shown in the time zone of this id (054's snapshot audit, in the camera's zone).</summary>
        public Parameter(object value, bool keepFormat, string timeZoneId)
            : this(value, keepFormat)
        {
            TimeZoneId = timeZoneId;
        }

        public object Value { get; private set; }
        public bool KeepFormat { get; private set; }
        public string TimeZoneId { get; private set; }

        /// <summary>The value as text (040's credential request history shows the request's reason by it); a time to the
        /// millisecond, as 054's video content reads a description's times back.</summary>
        public string ParameterValue
        {
            get { return Value is DateTime ? ((DateTime)Value).ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) : System.Convert.ToString(Value, CultureInfo.InvariantCulture); }
        }

        private string m_typeName;

        /// <summary>The name of the value's type (DateTime, String, ...), kept through a description's text form.</summary>
        public string ParameterTypeName
        {
            get { return m_typeName ?? Value?.GetType().Name; }
            internal set { m_typeName = value; }
        }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.User
{
    /// <summary>A user's PTZ priority on one entity (a camera or an area above it); lower is stronger.</summary>
    public interface IPtzPriority
    {
        Guid Task { get; }
        int Priority { get; }
    }
}
