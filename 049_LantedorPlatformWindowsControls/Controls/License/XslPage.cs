using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// A page made of XML content and the XSL view that renders it (the licence's purchase order): the
    /// HTML is made once, when the page is built, so content that does not transform fails there.
    /// </summary>
    public class XslPage
    {
        public XslPage(string content, string view)
        {
            Html = Transform(content, view);
        }

        /// <summary>The rendered page; empty when there is no content or no view.</summary>
        public string Html { get; private set; }

        private static string Transform(string content, string view)
        {
            if (string.IsNullOrWhiteSpace(content) || string.IsNullOrWhiteSpace(view))
            {
                return string.Empty;
            }

            // No DTDs, no external documents and no scripts: the licence's own texts only.
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

            var transform = new XslCompiledTransform();
            using (XmlReader viewReader = XmlReader.Create(new StringReader(view), readerSettings))
            {
                transform.Load(viewReader, new XsltSettings(false, false), null);
            }

            using (XmlReader contentReader = XmlReader.Create(new StringReader(content), readerSettings))
            using (var writer = new StringWriter())
            {
                transform.Transform(contentReader, null, writer);
                return writer.ToString();
            }
        }
    }
}
