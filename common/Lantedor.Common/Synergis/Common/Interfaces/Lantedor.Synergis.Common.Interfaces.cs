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

        /// <summary>The value as text (040's credential request history shows the request's reason by it).</summary>
        public string ParameterValue
        {
            get { return System.Convert.ToString(Value, CultureInfo.InvariantCulture); }
        }

        private string m_parameterTypeName;

        /// <summary>The name of the value's type (its Type.Name); a description read back from text keeps the name it was written with (054's playback activity reads its two times by it).</summary>
        public string ParameterTypeName
        {
            get { return m_parameterTypeName ?? (Value == null ? null : Value.GetType().Name); }
            set { m_parameterTypeName = value; }
        }
    }

    /// <summary>A description made of a resource template number and its parameters, carried as XML and rendered by the reader in its own language.</summary>
    public class DescriptionHelper : IDescriptionHelper
    {
        public DescriptionHelper(int template, IEnumerable<Parameter> parameters)
        {
            Template = template;
            Parameters = new List<Parameter>(parameters ?? new Parameter[0]);
        }

        public int Template { get; private set; }
        public IList<Parameter> Parameters { get; private set; }

        public string Serialize()
        {
            var root = new XElement("Description", new XAttribute("Template", Template));
            foreach (var parameter in Parameters)
            {
                root.Add(new XElement("Parameter",
                    new XAttribute("KeepFormat", parameter.KeepFormat),
                    new XAttribute("Type", parameter.ParameterTypeName ?? string.Empty),
                    System.Convert.ToString(parameter.Value, CultureInfo.InvariantCulture)));
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The description <see cref="Serialize"/> wrote (its parameters read back as text); null for no text.</summary>
        public static DescriptionHelper Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            var root = XElement.Parse(text);
            return new DescriptionHelper((int)root.Attribute("Template"),
                root.Elements("Parameter").Select(p => new Parameter(p.Value, (bool)p.Attribute("KeepFormat")) { ParameterTypeName = (string)p.Attribute("Type") }));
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
