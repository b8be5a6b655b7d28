// Written from its subclasses (the door's and the elevator's tile contents) and the door content builder: the
// contents a tile shows for an access point group, the group being the entity of the contents.
using System;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Tiles.Contents;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    public abstract class AccessPointGroupContent : EntityContentGroup
    {
        protected AccessPointGroupContent()
        {
        }

        /// <summary>The group built from an event's fields; the subclass reads its access point group from them.</summary>
        protected AccessPointGroupContent(FieldsCollection data)
            : base(data)
        {
        }

        /// <summary>The access point group shown: the entity of the contents.</summary>
        public Guid AccessPointGroup
        {
            get { return EntityGuid; }
            protected set { EntityGuid = value; }
        }

        /// <summary>The access point group, under the name of the event field it is read from (the elevator content builder checks that field by it).</summary>
        public Guid AccessPointGroupGuid
        {
            get { return AccessPointGroup; }
        }

        /// <summary>What an access point group's contents are dragged as.</summary>
        [XmlType(nameof(AccessPointGroupContent))]
        public class AccessPointGroupContentGroupSerializationDragDropData : TileContentGroupSerializationDragDropData
        {
        }
    }
}
