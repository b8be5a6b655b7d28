/*
 * A map item for an access control unit entity. It reports fixed layer, type and supported-entity
 * values, takes its icon from the template when none is set, and decides whether an incoming event
 * belongs to it. SupportsEvent first defers to the base Unit check. It then matches the event's
 * unit field against the item's own id, and finally the event's source entity against the linked
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.DataModel;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Managers;
using Lantedor.Synergis.Common.Methods;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// Access Control Unit Item
    /// </summary>
    [MapLayer("{C8039958-3DDF-4B53-9F3E-FA527C432B98}", 104, 2900)]
    public class AccessControlUnit : Unit
    {
        /// <summary>
        /// This is the same GUID as the MapLayer attribute on the class; it is parsed anew on each
        /// read.
        /// </summary>
        public override Guid LayerId
        {
            get
            {
                return new Guid("{C8039958-3DDF-4B53-9F3E-FA527C432B98}");
            }
        }

        public override IList<Guid> LinkedEntities
        {
            get
            {
                return m_linkedEntities;
            }
        }

        /// <summary>
        /// A new single-entry list is built on each read, so a caller that changes it doesn't
        /// affect the item.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes
        {
            get
            {
                return new List<EntityType>() { EntityType.BaseAccessControlUnit };
            }
        }

        public override Guid Type
        {
            get
            {
                return EntityTypeId.AccessControlUnit;
            }
        }

        static AccessControlUnit()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AccessControlUnit), new FrameworkPropertyMetadata(typeof(AccessControlUnit)));
        }

        public AccessControlUnit() : base()
        {
        }

        public AccessControlUnit(Guid entityId) : base(entityId)
        {
        }

        public AccessControlUnit(MOAccessControlUnit unit) : base(unit)
        {
        }

        /// <summary>
        /// Build our template. Our template is composed of an ellipse to highlight our button. We query this ellipse in order to be able to trigger it when required.
        /// </summary>
        public override void OnApplyTemplate()
        {            
            // An icon that is already assigned is kept. Otherwise the template's UnitImage
            // resource is used, and a resource that isn't a BitmapSource leaves Icon null.
            if (Icon == null)
            {
                Icon = Template.Resources["UnitImage"] as BitmapSource;
            }
            // Null when the template has no Ellipse named PART_Ellipse.
            EllipseSelection = this.Template.FindName("PART_Ellipse", this) as Ellipse;
            base.OnApplyTemplate();
        }

        public override bool SupportsEvent(FieldsCollection fields)
        {
            // If the fields, the workspace or the item's own id is missing, the event is rejected
            // before the base check runs.
            if (fields == null || Workspace == null || EntityId.Equals(Guid.Empty))
                return false;

            bool retCode = base.SupportsEvent(fields);
            if(retCode == true)
                return true;

            // Because EntityId is non-empty at this point, an empty unit GUID in the fields can
            // never match.
            Guid unitGuid = fields.GetValueOrDefault<Guid>("AccessControlUnitGuid");
            if (EntityId.Equals(unitGuid))
            {
                return true;
            }

            // An event whose source is any linked entity also counts as this unit's event; an
            // empty source GUID is skipped.
            Guid itemGuid = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
            if (itemGuid != Guid.Empty && m_linkedEntities != null)
            {
                if (m_linkedEntities.Contains(itemGuid))
                {
                    return true; 
                }
            }
            return false;
        }

        /// <summary>
        /// Supplies a fresh MOAccessControlUnit whenever the base class asks for a map object.
        /// </summary>
        protected override IMapObject CreateMapObject()
        {
            return new MOAccessControlUnit();
        }
    }
}
