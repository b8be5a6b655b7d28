// Written from its callers in 054 (the camera hardware page sets a camera's lens to a type with no configuration).
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using Lantedor.Codec.Dewarping.LensProperties;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Synergis.Common.XmlBusinessObjects
{
    public class Lens : ILens
    {
        public LensType LensType { get; set; }

        public ILensConfiguration Configuration { get; set; }

        LensType ILens.Type => LensType;

        /// <summary>The lens type's id and the configuration's XML, as one element.</summary>
        public string Serialize()
        {
            var lens = new XElement("Lens", new XAttribute("Type", LensType?.Id ?? Guid.Empty));
            if (Configuration != null)
            {
                using (var writer = new StringWriter())
                {
                    new XmlSerializer(Configuration.GetType()).Serialize(writer, Configuration);
                    lens.Add(XElement.Parse(writer.ToString()));
                }
            }
            return lens.ToString(SaveOptions.DisableFormatting);
        }
    }
}
