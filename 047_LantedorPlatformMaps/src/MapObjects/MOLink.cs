using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Directory.Proxy.Helpers;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Base class for all our map items: polygons, ellipses, text boxes, images.
    /// </summary>
    public abstract class MOLink : MapObject
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the children of this item.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<Uri> Links
        {
            get;
            set;
        }

        /// <summary>
        /// Link-based items never join clusters.
        /// </summary>
        public override bool IsClusterable
        {
            get { return false; }
        }
        #endregion

        #region C/Dtor
        /// <summary>
        /// Initializes a new instance of the MOLink class.
        /// </summary>
        protected MOLink()
        {
            // Starts empty, so new items always have a collection to add to.
            Links = new ObservableCollection<Uri>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Reverses the "entityguid:" form built in FillWithSerializedData. For example,
        /// "entityguid:" followed by a guid text yields that guid. The link must not be null,
        /// because its Scheme is read first.
        /// </summary>
        public static Guid ExtractEntityGuid(Uri link)
        {
            if (link.Scheme == "entityguid")
            {
                if (Guid.TryParse(link.AbsolutePath, out Guid guid))
                    return guid;
            }

            // Any other scheme, or a path that does not parse as a guid, gives Guid.Empty.
            return Guid.Empty;
        }

        #endregion

        /// <summary>
        /// Prefetching runs before the loop that looks up each saved guid. With a proxy, guids the
        /// proxy cannot return an entity for are dropped. With a null proxy, every guid is kept.
        /// Links is replaced by a new collection, so handlers on the previous collection see none
        /// of these changes.
        /// </summary>
        protected override void FillWithSerializedData(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);

            if (data is LinkSerializedData serializedData)
            {
                PrefetchHelper.PrefetchEntitiesStandard(proxy, serializedData.Links, ValidFlags.ParentGuid | ValidFlags.Name | ValidFlags.ReferenceCount | ValidFlags.ReferenceCountValue | ValidFlags.Status | ValidFlags.StatusFeature);

                Links = new ObservableCollection<Uri>();
                foreach (var linkGuid in serializedData.Links)
                {
                    if (proxy == null || proxy.EntityManager.GetEntity<IBOEntity>(linkGuid) != null)
                    {
                        Links.Add(new Uri("entityguid:" + linkGuid));
                    }
                }
            }
        }


        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        public class LinkSerializedData : SerializedData
        {
            /// <summary>
            /// Gets or sets the links of the map item.
            /// </summary>
            [XmlArray("Links")]
            [XmlArrayItem("Link")]
            public List<Guid> Links
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the LinkSerializedData class.
            /// </summary>
            protected LinkSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the LinkSerializedData class using an existing map item.
            /// </summary>
            /// <param name="item">The map item.</param>
            protected LinkSerializedData(MOLink item)
                : base(item)
            {
                Links = new List<Guid>();

                // Every link is saved in order, including those that reduce to Guid.Empty.
                foreach (var link in item.Links)
                    Links.Add(ExtractEntityGuid(link));
            }
        }
        #endregion
    }
}
