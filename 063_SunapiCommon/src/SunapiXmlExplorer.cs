/*
 * Reads Sunapi XML through a wrapper around one XElement. Build parses a string, and BuildPartial
 * groups existing wrappers under a new root. GetElement and GetElements pick elements by XPath and
 * wrap them again, so lookups can be chained. The GetAttribute overloads read an attribute either
 * from the first XPath match or from the wrapped element itself. They all go through the private
 * TryGet helpers, which give false and a default value when the element or attribute is absent or
 * the text does not parse. Most failures become null or false rather than exceptions, so callers
 * must check results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SunapiCommon
{
    /// <summary>
    /// Wrapper for the XML objects that correspond to the Sunapi XML output.
    /// </summary>
    public class SunapiXmlExplorer
    {
        /// <summary>
        /// The root element.
        /// </summary>
        private readonly XElement m_root;

        /// <summary>
        /// Factory method to build an instance from a string.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static SunapiXmlExplorer Build(string xml)
        {
            try
            {
                // XElement.Parse throws on malformed XML, and the catch turns any such failure
                // into a null result.
                return new SunapiXmlExplorer(XElement.Parse(xml));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Factory method to a partial build an instance from some elements.
        /// </summary>
        /// <param name="rootName">The name of the temp root node</param>
        /// <returns>The instance or null</returns>
        public static SunapiXmlExplorer BuildPartial(string rootName, params SunapiXmlExplorer[] elements)
        {
            // The wrappers' root elements become children of this new element, in argument order.
            var temp = new XElement(rootName);
            if(temp != null)
            {
                foreach (var e in elements)
                {
                    // Null wrappers are skipped, so a failed Build result can be passed in
                    // directly.
                    if (e != null && e.m_root != null)
                    {
                        temp.Add(e.m_root);
                    }
                }
            }

            // When nothing was added, for example with no arguments or only nulls, the result is
            // null instead of an empty root.
            return temp.HasElements ? new SunapiXmlExplorer(temp) : null;
        }

        private SunapiXmlExplorer(XElement root)
        {
            m_root = root;
        }

        public SunapiXmlExplorer GetElement(string xPath)
        {
            try
            {
                // First throws when the expression matches nothing. Cast throws when the first
                // match is not an element, such as an attribute. Both cases are caught and give
                // null.
                return new SunapiXmlExplorer(((IEnumerable)m_root.XPathEvaluate(xPath)).Cast<XElement>().First());
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<SunapiXmlExplorer> GetElements(string xPath)
        {
            // There is no catch here, so an invalid expression or a non-element match throws to
            // the caller. A query that matches nothing gives an empty list.
            var result = ((IEnumerable)m_root.XPathEvaluate(xPath)).Cast<XElement>().ToList();
            var sunapiElements = new List<SunapiXmlExplorer>(result.Count);
            sunapiElements.AddRange(result.Select(t => new SunapiXmlExplorer(t)));

            return sunapiElements;
        }

        public bool GetAttribute(string xPath, string attributeName, out bool value)
        {
            bool ret = false;
            // The out value is set before the try, so it still holds false when the lookup throws
            // partway.
            value = false;
            try
            {
                // Only the first element the XPath matches is read. Later matches are ignored.
                ret = TryGetBooleanValue(((IEnumerable)m_root.XPathEvaluate(xPath)).Cast<XElement>().ToList().First(), attributeName, out value);
            }
            catch (Exception)
            {

            }
            return ret;
        }

        public bool GetAttribute(string xPath, string attributeName, out int value)
        {
            bool ret = false;
            value = 0;
            try
            {
                ret = TryGetIntValue(((IEnumerable)m_root.XPathEvaluate(xPath)).Cast<XElement>().ToList().First(), attributeName, out value);
            }
            catch (Exception)
            {

            }
            return ret;
        }

        public bool GetAttribute(string xPath, string attributeName, out float value)
        {
            bool ret = false;
            value = 0f;
            try
            {
                ret = TryGetFloatValue(((IEnumerable)m_root.XPathEvaluate(xPath)).Cast<XElement>().ToList().First(), attributeName, out value);
            }
            catch (Exception)
            {

            }
            return ret;
        }

        public bool GetAttribute(string xPath, string attributeName, out string value)
        {
            bool ret = false;
            value = null;
            try
            {
                ret = TryGetStringValue(((IEnumerable)m_root.XPathEvaluate(xPath)).Cast<XElement>().ToList().First(), attributeName, out value);
            }
            catch (Exception)
            {

            }
            return ret;
        }

        /// <summary>
        /// These overloads take no XPath and read the attribute straight from the wrapped element.
        /// </summary>
        public bool GetAttribute(string attributeName, out bool value)
        {
            return TryGetBooleanValue(m_root, attributeName, out value);
        }

        public bool GetAttribute(string attributeName, out int value)
        {
            return TryGetIntValue(m_root, attributeName, out value);
        }

        public bool GetAttribute(string attributeName, out float value)
        {
            return TryGetFloatValue(m_root, attributeName, out value);
        }

        public bool GetAttribute(string attributeName, out string value)
        {
            return TryGetStringValue(m_root, attributeName, out value);
        }

        /// <summary>
        /// Specialized methods on atribute value
        /// </summary>
        public bool GetAttributeValue(string xPath, out bool value)
        {
            // Reads the attribute named "value". For example, `<Item value="5"/>` with the int
            // overload yields 5 and true.
            return GetAttribute(xPath, "value", out value);
        }

        public bool GetAttributeValue(string xPath, out int value)
        {
            return GetAttribute(xPath, "value", out value);
        }

        public bool GetAttributeValue(string xPath, out float value)
        {
            return GetAttribute(xPath, "value", out value);
        }

        public bool GetAttributeValue(string xPath, out string value)
        {
            return GetAttribute(xPath, "value", out value);
        }

        private static bool TryGetBooleanValue(XElement element, string attributeName, out bool value)
        {
            value = false;
            bool ret = false;
            if (element != null)
            {
                var temp = element.Attribute(attributeName);
                if (temp != null)
                {
                    // bool.TryParse accepts only "true" or "false", ignoring case, so "1" or "yes"
                    // gives false with value false.
                    ret = bool.TryParse(temp.Value, out value);
                }
            }

            return ret;
        }

        private static bool TryGetIntValue(XElement element, string attributeName, out int value)
        {
            value = 0;
            bool ret = false;
            if (element != null)
            {
                var temp = element.Attribute(attributeName);
                if (temp != null)
                {
                    // No culture or style is passed here, unlike the float helper, so the parse
                    // uses int.TryParse defaults.
                    ret = int.TryParse(temp.Value, out value);
                }
            }

            return ret;
        }

        private static bool TryGetFloatValue(XElement element, string attributeName, out float value)
        {
            value = 0f;
            bool ret = false;
            if (element != null)
            {
                var temp = element.Attribute(attributeName);
                if (temp != null)
                {
                    // Parses with the invariant culture, so the thread culture does not change how
                    // "1.5" is read.
                    ret = float.TryParse(temp.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
                }
            }

            return ret;
        }

        private static bool TryGetStringValue(XElement element, string attributeName, out string value)
        {
            value = null;
            bool ret = false;
            if (element != null)
            {
                var temp = element.Attribute(attributeName);
                if (temp != null)
                {
                    // The raw text is returned unparsed. An attribute that is present but empty
                    // still gives true.
                    value = temp.Value;
                    ret = true;
                }
            }

            return ret;
        }
    }

}
