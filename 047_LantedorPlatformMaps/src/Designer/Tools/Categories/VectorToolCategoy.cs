/*
 * A tool category whose title is a localized string looked up by numeric resource id.
 */
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Designer.Tools.Categories
{
    public sealed class VectorToolCategoy : MapToolCategory
    {
        public override string Title
        {
            get { return TLanguage.GetString(11187); }
        }
    }
}
