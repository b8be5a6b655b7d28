// A description of an event or an activity: its resource template number and parameters (the platform's Directory
// proxy helpers, where 039, 040 and 054 name it).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Directory.Proxy.Helpers
{
    /// <summary>A description made of a resource template number and its parameters, carried as XML and rendered by the reader in its own language.</summary>
    public class DescriptionHelper : IDescriptionHelper
    {
        public DescriptionHelper(int template, IEnumerable<Parameter> parameters)
        {
            Template = template;
            Parameters = new List<Parameter>(parameters ?? new Parameter[0]);
        }

        /// <summary>As 039 and 054 make it: the parameters, then the template.</summary>
        public DescriptionHelper(IEnumerable<Parameter> parameters, int template)
            : this(template, parameters)
        {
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
                    parameter.ParameterValue));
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
