/*
 * A tool category titled by a localized string fetched from the language resources by id.
 */
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Designer.Tools.Categories
{
    public sealed class VisualToolCategoy : MapToolCategory
    {
        public override string Title
        {
            get { return TLanguage.GetString(1376); }
        }
    }
}
