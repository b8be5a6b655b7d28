// Written from its callers in 054 (the vault's and archive transfer's lists sort again when a column is clicked).
using System;
using System.ComponentModel;

namespace Lantedor.Windows.Controls
{
    /// <summary>The column a sortable list was sorted by, and in which direction.</summary>
    public class SortingEventArgs : EventArgs
    {
        public SortingEventArgs(string sortBy, ListSortDirection direction)
        {
            SortBy = sortBy;
            Direction = direction;
        }

        public string SortBy { get; private set; }

        public ListSortDirection Direction { get; private set; }
    }
}
