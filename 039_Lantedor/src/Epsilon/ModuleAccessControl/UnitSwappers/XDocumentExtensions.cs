using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers
{
    /// <summary>
    /// Defines an extension class for XML document swaps
    /// </summary>
    public static class XDocumentExtensions
    {
        /// <summary>
        /// Swaps the node values between xml1 and xml2 for the list of parameters to swap
        /// </summary>
        public static void SwapNodeValues(this XDocument xml1, XDocument xml2, List<string> nodesToSwap)
        {
            // A null list is a no-op, but null documents are not checked.
            if (nodesToSwap == null)
                return;

            foreach (var node in nodesToSwap)
            {
                var element1 = xml1.Descendants(node).FirstOrDefault();
                var element2 = xml2.Descendants(node).FirstOrDefault();

                // An element missing on either side, or identical values, leaves both documents
                // unchanged for that name.
                if (element1 == null || element2 == null || element1.Value == element2.Value)
                    continue;

                var cached = element1.Value;
                // SetValue replaces any child elements with plain text, so only leaf elements keep
                // their structure.
                element1.SetValue(element2.Value);
                element2.SetValue(cached);
            }
        }
    }
}
