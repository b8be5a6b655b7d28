/*
 * Flattens an entity's XML into path-to-value leaves with Build, and then ComputeDiff compares two
 * flattenings. A Change is yielded for each path whose value differs, including paths found on one
 * side only, where the missing side is null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lantedor.Synergis.DatastoreProxy
{
    /// <summary>Lists the values that differ between two versions of an entity's XML, leaf by leaf.</summary>
    public class BODiffer
    {
        /// <summary>An entity's XML as leaves by path.</summary>
        public class Element
        {
            public Element(IDictionary<string, string> leaves)
            {
                Leaves = leaves;
            }

            public IDictionary<string, string> Leaves { get; private set; }
        }

        public Element Build(string xml)
        {
            var leaves = new SortedDictionary<string, string>();
            // Null or empty XML gives no leaves, so diffing against it reports every leaf of the
            // other side.
            if (!string.IsNullOrEmpty(xml))
                Collect(XElement.Parse(xml), string.Empty, leaves);
            return new Element(leaves);
        }

        public IEnumerable<Change> ComputeDiff(Element left, Element right)
        {
            // Changes come out sorted by path whatever order the dictionaries hold.
            foreach (var path in left.Leaves.Keys.Union(right.Leaves.Keys).Distinct().OrderBy(p => p))
            {
                string oldValue, newValue;
                left.Leaves.TryGetValue(path, out oldValue);
                right.Leaves.TryGetValue(path, out newValue);
                // An absent path reads as null, so an empty value on one side and no value on the
                // other still counts as a change.
                if (oldValue != newValue)
                    yield return new Change(path, oldValue, newValue);
            }
        }

        private static void Collect(XElement element, string parent, IDictionary<string, string> leaves)
        {
            // Same-named siblings are told apart by how many precede them: the first is /a/b, the
            // next /a/b[1], then /a/b[2]. The root has no parent and takes index 0.
            var index = element.Parent == null ? 0 : element.ElementsBeforeSelf(element.Name).Count();
            var path = parent + "/" + element.Name.LocalName + (index > 0 ? "[" + index + "]" : string.Empty);
            foreach (var attribute in element.Attributes())
                leaves[path + "@" + attribute.Name.LocalName] = attribute.Value;
            // Only elements without children record their text, so text mixed in beside child
            // elements is not compared.
            if (!element.HasElements)
                leaves[path] = element.Value;
            foreach (var child in element.Elements())
                Collect(child, path, leaves);
        }
    }
}
