// Written from its callers in 039 (the asset contents and their builders): an asset entity (a tracked object), the
// area it is in and its picture.
using System;
using System.Windows.Media;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOAsset : IBOEntity
    {
        /// <summary>The area the asset is in; empty when none is known.</summary>
        Guid Area { get; }

        /// <summary>The asset's picture, or null when it has none.</summary>
        ImageSource GetPicture();
    }
}
