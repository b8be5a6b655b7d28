using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Search.Views
{
    /// <summary>
    /// A base visual for the search result.
    /// </summary>
    public abstract class SearchResultViewBase : GridView
    {
        /// <summary>
        /// Gets the search object.
        /// </summary>
        protected Providers.SearchProviderBase SearchProvider { get; set; }

        /// <summary>
        /// Builds the search view.
        /// </summary>
        /// <param name="proxy">The proxy object.</param>
        public virtual void BuildView(IDatastoreProxy proxy)
        {
            foreach (Field field in SearchProvider.Fields)
            {
                // Width NaN makes the column size itself to its content.
                var col = new SortableGridViewColumn
                {
                    Header = field.Title,
                    Width = double.NaN,//i.e. auto = true
                    IsVisible = field.IsVisible
                };

                // A field's own template takes precedence; otherwise the cell binds to the
                // property named by the field, through its converter.
                if (field.DataTemplate != null)
                {
                    col.CellTemplate = field.DataTemplate;
                }
                else
                {
                    col.DisplayMemberBinding = new Binding(field.Name)
                    {
                        Converter = field.DisplayValueConverter
                    };
                }

                Columns.Add(col);
            }
        }
    }
}
