// Written from its callers in 049 (search providers and the search dialog's column chooser).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>The ordered columns of a search or report result.</summary>
    public class FieldCollection : Collection<IField>, IFieldCollection
    {
        public IField this[string name]
        {
            get { return this.FirstOrDefault(f => f.Name == name); }
        }

        public bool Contains(string name)
        {
            return this.Any(f => f.Name == name);
        }

        /// <summary>
        /// Takes the order and visibility of the given fields, matched by name (the edited copies the column chooser
        /// returns). Fields not given keep their place after those given.
        /// </summary>
        public void Synchronize(IEnumerable<IField> fields)
        {
            if (fields == null)
            {
                return;
            }

            int index = 0;
            foreach (IField edited in fields)
            {
                IField own = this[edited.Name];
                if (own == null)
                {
                    continue;
                }

                own.IsVisible = edited.IsVisible;
                int current = IndexOf(own);
                if (current != index)
                {
                    RemoveAt(current);
                    Insert(index, own);
                }

                index++;
            }
        }
    }
}
