using Lantedor.Directory.DataModel;
using Lantedor.Directory.Proxy;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Common.Enumerations;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.BusinessObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Utilities.SDKComparer;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Datastore.Linq;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using Lantedor.Workspace.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Lantedor.Epsilon.ModuleAccessControl.DrillsDown
{
    [EntityDrillDown(new EntityType[] {EntityType.Door} ) ]
    public sealed class DrillDownDoor:DrillDownBase
    {
        /// <summary>
        /// Get if one of the node can be inserted in the specified node
        /// </summary>
        /// <param name="node">The node to test</param>
        /// <returns>True, if there is no validation error.</returns>
        public override bool CanInsert(IDrillDownTreeNode node)
        {
            CategoryDrillDownTreeNode oCatNode = node as CategoryDrillDownTreeNode;
            if (oCatNode != null)
            {
                switch (oCatNode.CategoryType)
                {
                    case EntityType.AccessPointRule:
                        // A door whose IBODoor has no readers refuses new rules or cardholders,
                        // even in its own access rule category.
                        if (m_boDoor is IBODoor door && !door.Readers.Any())
                            return false;

                        // Only the category registered in RegisterCustomCategoryNodes accepts
                        // insertion; any other access rule category is refused. If that category
                        // was never registered (synchronised door), m_guidAPR stays Guid.Empty and
                        // matches no category.
                        return oCatNode.Category == m_guidAPR;
                }
            }
            return base.CanInsert(node);
        }

        /// <summary>
        /// Check if a node can be remove.  For Card Holder, only the accesspointrule can be remove and inserted.
        /// For AccessPointRule only Card Holder can be remove and inserted.
        /// </summary>
        /// <param name="node">The node to test for removal.</param>
        /// <returns>True, if the node can be removed.</returns>
        public override bool CanRemove(IDrillDownTreeNode node)
        {
            if (node != null)
            {
                CategoryDrillDownTreeNode oCatNode = node as CategoryDrillDownTreeNode;
                if (oCatNode != null)
                {
                    switch (oCatNode.CategoryType)
                    {
                        case EntityType.AccessPointRule:
                            // The door's own access rule category cannot be removed as a whole;
                            // its entries are removed one by one through RemoveSpecific.
                            return oCatNode.Category != m_guidAPR;
                    }
                }
            }
            return base.CanRemove(node);
        }

        /// <summary>
        /// Refresh the access point rules when the door or one of its access points is invalidated.
        /// </summary>
        /// <param name="sender">The tile that has invalidated</param>
        /// <param name="e">The list of updated guid.</param>
        protected override void OnEntityInvalidated(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            base.OnEntityInvalidated(sender, e);
            foreach (EventUpdateData update in e.Updates)
            {
                Guid entityGuid = update.EntityGuid;
                // One repopulation covers the whole event, so the loop returns on the first update
                // that concerns the door or either of its access points.
                if (m_boDoor != null && entityGuid == m_boDoor.EntityGuid)
                {
                    PopulateAPR(m_guidAPR);
                    return;
                }
                // The access point fields are null until FetchAccessPoints finds a door access
                // point on that side, hence the null checks.
                if (m_boAlphaAP != null && entityGuid == m_boAlphaAP.EntityGuid)
                {
                    PopulateAPR(m_guidAPR);
                    return;
                }
                if (m_boOmegaAP != null && entityGuid == m_boOmegaAP.EntityGuid)
                {
                    PopulateAPR(m_guidAPR);
                    return;
                }
            }
        }

        /// <summary>
        /// Custom creation methods
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            // The door and its sides must be resolved before any category is registered, because
            // the populate callbacks and insert/remove handlers read these fields.
            m_boDoor = this.CurrentEntity as IBOAccessPointGroup;
            FetchAccessPoints();

            // Units, access rules and cameras are shown only for a door not synchronised from an
            // external system; areas are always shown.
            if (!this.CurrentEntity.Synchronised)
            {
                this.RegisterCategory(TLanguage.GetString(657), EntityType.Unit, new WaitCallback(this.PopulateUnit));
            }
            this.RegisterCategory(TLanguage.GetString(656),EntityType.Area, new WaitCallback(this.PopulateArea));

            if (!this.CurrentEntity.Synchronised)
            {
                m_guidAPR = this.RegisterCategory(TLanguage.GetString(655), EntityType.AccessPointRule, new WaitCallback(this.PopulateAPR), EntityType.AccessPointRule, EntityType.Schedule, EntityType.Holiday);
            }
            //Always create a category node to support Durable Data from VSDK even if the door is controlled by another ACA Role.
            if (!this.CurrentEntity.Synchronised || CurrentEntity.Owners.MasterRoleType == ExternalSystemType.Vsdk)
            {
                this.RegisterCategory(TLanguage.GetString(1491), EntityType.Camera, new WaitCallback(this.PopulateCameras));
            }

        }

        /// <summary>
        /// Insert all newly added ARP in both Access point.  
        /// </summary>
        /// <param name="oCatNode">The determine which nodes it will be added.</param>
        /// <param name="lstSelectedValues">The list of selected values.</param>
        /// <returns>True, if any value was inserted.</returns>
        protected override bool InsertSpecific(CategoryDrillDownTreeNode oCatNode, List<Guid> lstSelectedValues)
        {
            bool bResult = base.InsertSpecific(oCatNode, lstSelectedValues);
            // Both sides are updated for the access rule category only, after the base insert; the
            // result is true if the base insert or any AddRule/AddCardholder call on either side
            // reported a change.
            if (oCatNode.Category.Equals(m_guidAPR) && m_boDoor != null)
            {
                foreach (Guid guid in lstSelectedValues)
                {
                    //Both Access point must be update.
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    //A rule must be added to have an effect on the state.
                    if (entity is IBOAccessPointRule)
                    {
                        // Cardholders and rules go only to an access point bound to a device
                        // (Device not Guid.Empty); a side with no device is skipped, so a door
                        // with a single wired side still accepts the entry on that side.
                        if (m_boAlphaAP != null && m_boAlphaAP.Device != Guid.Empty && m_boAlphaAP.AddRule(guid)) bResult = true;
                        if (m_boOmegaAP != null && m_boOmegaAP.Device != Guid.Empty && m_boOmegaAP.AddRule(guid)) bResult = true;
                    }
                    else
                    {
                        if (m_boAlphaAP != null && m_boAlphaAP.Device != Guid.Empty && m_boAlphaAP.AddCardholder(guid)) bResult = true;
                        if (m_boOmegaAP != null && m_boOmegaAP.Device != Guid.Empty && m_boOmegaAP.AddCardholder(guid)) bResult = true;
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Remove the rule or cardholder from both access points.
        /// </summary>
        /// <param name="oNode">The node to remove.</param>
        /// <returns>True, if any value was removed.</returns>
        protected override bool RemoveSpecific(EntityDrillDownTreeNode oNode)
        {
            bool bResult = base.RemoveSpecific(oNode);
            CategoryDrillDownTreeNode oCatNode = oNode.Parent as CategoryDrillDownTreeNode;
            if (oCatNode != null)
            {
                if (oCatNode.Category.Equals(m_guidAPR) && m_boDoor != null)
                {
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(oNode.EntityGuid);
                    if (entity is IBOAccessPointRule)
                    {
                        // Unlike insertion, removal applies to both sides without checking Device,
                        // so an entry added to only one side is still cleared from both.
                        if (m_boAlphaAP != null && m_boAlphaAP.RemoveRule(oNode.EntityGuid)) bResult = true;
                        if (m_boOmegaAP != null && m_boOmegaAP.RemoveRule(oNode.EntityGuid)) bResult = true;
                    }
                    else
                    {
                        if (m_boAlphaAP != null && m_boAlphaAP.RemoveCardholder(oNode.EntityGuid)) bResult = true;
                        if (m_boOmegaAP != null && m_boOmegaAP.RemoveCardholder(oNode.EntityGuid)) bResult = true;
                    }
                }
            }
            return bResult;
        }

        private void FetchAccessPoints()
        {
            if (m_boDoor != null)
            {
                List<Guid> lstChildren = m_boDoor.Children;
                // The children are prefetched in one batch so the per-child GetEntity calls below
                // read already loaded entities.
                Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(Proxy, lstChildren, ValidFlags.Standard);
                foreach (Guid child in m_boDoor.Children)
                {
                    IBOAccessPoint ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
                    // Only door-type access points count; a child on a side other than Alpha or
                    // Omega is ignored, and if a side appears twice the last one read is kept.
                    if (ap != null && ap.AccessPointType == AccessPointType.Door)
                    {
                        if (ap.AccessPointSide == AccessPointSide.Alpha)
                            m_boAlphaAP = ap;
                        else if (ap.AccessPointSide == AccessPointSide.Omega)
                            m_boOmegaAP = ap;
                    }
                }
            }
        }

        private void PopulateAPR(object o)
        {
            // The list comes from the door's default rule, so it holds both access rules and
            // cardholders, matching what InsertSpecific adds.
            List<Guid> guids= (CurrentEntity as TBOAccessPointGroup).GetAPRulesAndCardholdersFromDefaultRule();
            InsertInTree(guids,(Guid)o);

        }
        private void PopulateArea(object o)
        {
            List<Guid> guids = new List<Guid>();
            IBOAccessPointGroup door = this.CurrentEntity as IBOAccessPointGroup;
            if (door != null)
            {
                // Hierarchical parents that are not areas are skipped.
                foreach (Guid p in door.HierarchicalParents)
                {
                    IBOArea area = this.Proxy.EntityManager.GetEntity<IBOArea>(p);

                    if (area != null)
                        guids.Add(p);
                }
            }
            InsertInTree(guids, (Guid)o);
          

        }

        private void PopulateCameras(object o)
        {
           
            List<Guid> lstCamera = RetrieveCameraList();
            InsertInTree(lstCamera, (Guid)o);
        }

        /// <summary>
        /// Populate all unit contain in the door.
        /// </summary>
        /// <param name="o">The node that will be populate</param>
        private void PopulateUnit(object o)
        {
            List<Guid> guids = new List<Guid>();
            List<Guid> controllersGuids = new List<Guid>();
            IBOAccessPointGroup door = this.CurrentEntity as IBOAccessPointGroup;
            if (door != null)
            {
                // Each access point contributes its device; the controllers are the devices'
                // physical parents, kept once each, so two readers on one controller give a single
                // entry.
                foreach (Guid p in door.Children)
                {
                    IBOAccessPoint ap = this.Proxy.EntityManager.GetEntity<IBOAccessPoint>(p);
                    if (ap != null)
                        guids.Add(ap.Device);
                }
            }
            foreach (Guid p in guids)
            {
                IBODevice device = this.Proxy.EntityManager.GetEntity<IBODevice>(p);
                if (device != null)
                    if (!controllersGuids.Contains(device.PhysicalParent))
                        controllersGuids.Add(device.PhysicalParent);
            }
            InsertInTree(controllersGuids, (Guid)o);
            
        }

        /// <summary>
        /// Retrieves the Camera List
        /// </summary>
        private List<Guid> RetrieveCameraList()
        {
            List<Guid> lstCameras = new List<Guid>();
            if (m_boDoor != null)
            {
                if (m_boAlphaAP != null)
                {
                    // Cameras from both sides are merged without duplicates; a camera attached to
                    // both sides appears once.
                    foreach (Guid guid in ((IBOSupportCameras)m_boAlphaAP).Cameras)
                    {
                        if (!lstCameras.Contains(guid))
                        {
                            lstCameras.Add(guid);
                        }
                    }
                }

                if (m_boOmegaAP != null)
                {
                    foreach (Guid guid in ((IBOSupportCameras)m_boOmegaAP).Cameras)
                    {
                        if (!lstCameras.Contains(guid))
                        {
                            lstCameras.Add(guid);
                        }
                    }
                }
            }
            return lstCameras;
        }

        private IBOAccessPoint m_boAlphaAP;
        private IBOAccessPointGroup m_boDoor;
        private IBOAccessPoint m_boOmegaAP;

        /// <summary>
        /// AccessPointRule Guid
        /// </summary>
        private Guid m_guidAPR = Guid.Empty;

    }

    /// <summary>
    /// Elevator Drill Down class to show the AreaUnit, relative
    /// To the drill down window.
    /// Add Zone and Area category
    /// </summary>
    [EntityDrillDown(new Synergis.Common.Enumerations.EntityType[] { Synergis.Common.Enumerations.EntityType.Elevator })]
    public sealed class DrillDownElevator : DrillDownBase
    {
        /// <summary>
        /// Get if one of the node can be inserted in the specified node
        /// </summary>
        /// <param name="node">The node to test</param>
        /// <returns>True, if there is no validation error.</returns>
        public override bool CanInsert(IDrillDownTreeNode node)
        {
            CategoryDrillDownTreeNode oCatNode = node as CategoryDrillDownTreeNode;
            if (oCatNode != null)
            {
                switch (oCatNode.CategoryType)
                {
                    case EntityType.AccessPointRule:
                        return oCatNode.Category == m_accessPointRuleGuid;
                }
            }
            return base.CanInsert(node);
        }


        /// <summary>
        /// Event when an entity in our list if invalidated : Output
        /// </summary>
        /// <param name="sender">Object invalidated</param>
        /// <param name="e">Event args</param>
        protected override void OnEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            base.OnEntityInvalidated(sender, e);
            // A deleted or missing elevator must not be repopulated.
            if (CurrentEntity == null || CurrentEntity.Deleted)
                return;

            foreach (EventUpdateData entity in e.Updates)
            {
                // Any Output update triggers a full refresh of the rules, and one refresh covers
                // the whole event.
                if (entity.EntityType == Synergis.Common.Enumerations.EntityType.Output)
                {
                    PopulateAccessPointRules(m_accessPointRuleGuid);
                    return;
                }
            }
        }

        /// <summary>
        /// Insert all newly added ARP in the elevator.  
        /// </summary>
        /// <param name="oCatNode">The determine which nodes it will be added.</param>
        /// <param name="lstSelectedValues">The list of selected values.</param>
        /// <returns>True, if any value was inserted.</returns>
        protected override bool InsertSpecific(CategoryDrillDownTreeNode oCatNode, List<Guid> lstSelectedValues)
        {
            bool bResult = base.InsertSpecific(oCatNode, lstSelectedValues);
            // Each selected rule is added to every elevator-type access point of the elevator;
            // selections that are not TBOAccessPointRule are ignored.
            if (oCatNode.Category.Equals(m_accessPointRuleGuid))
            {
                IBOElevator iboElevator = CurrentEntity as IBOElevator;
                if (iboElevator != null)
                {
                    foreach (Guid child in iboElevator.Children)
                    {
                        IBOAccessPoint ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
                        if (ap != null && ap.AccessPointType == AccessPointType.Elevator)
                        {
                            foreach (Guid guid in lstSelectedValues)
                            {
                                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);

                                if (entity is TBOAccessPointRule)
                                {
                                    ap.AddRule(guid);
                                    // The result is set to true whenever AddRule is called,
                                    // whatever AddRule returns.
                                    bResult = true;
                                }
                            }

                        }
                    }
                }

            }
            return bResult;
        }

        /// <summary>
        /// Custom creation methods
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            // Areas are always listed; units and access rules only for an elevator that is not
            // synchronised.
            this.RegisterCategory(TLanguage.GetString(647),EntityType.Area, new WaitCallback(this.PopulateParents));
            
            if (!this.CurrentEntity.Synchronised)
            {
                this.RegisterCategory(TLanguage.GetString(657), EntityType.Unit, new WaitCallback(this.PopulateUnit));               
                m_accessPointRuleGuid = this.RegisterCategory(TLanguage.GetString(645), EntityType.AccessPointRule, new WaitCallback(this.PopulateAccessPointRules), EntityType.AccessPointRule);
            }
            //Always create a category node to support Durable Data from VSDK even if the elevator is controlled by another ACA Role.
            if (!this.CurrentEntity.Synchronised || CurrentEntity.Owners.MasterRoleType == ExternalSystemType.Vsdk)
            {
                this.RegisterCategory(TLanguage.GetString(1491), EntityType.Camera, new WaitCallback(this.PopulateCameras));
            }

        }

        /// <summary>
        /// Check if a node can be remove.  For Card Holder, only the accesspointrule can be remove and inserted.
        /// For AccessPointRule only Card Holder can be remove and inserted.
        /// </summary>
        /// <param name="node">The node to test for removal.</param>
        /// <returns>True, if the node can be removed.</returns>
        public override bool CanRemove(IDrillDownTreeNode node)
        {
            if (node != null)
            {
                CategoryDrillDownTreeNode oCatNode = node as CategoryDrillDownTreeNode;
                if (oCatNode != null)
                {
                    switch (oCatNode.CategoryType)
                    {
                        case EntityType.AccessPointRule:
                            // The elevator's own access rule category cannot be removed as a
                            // whole; its rules are removed individually.
                            return oCatNode.Category != m_accessPointRuleGuid;
                    }
                }
            }

            return base.CanRemove(node);
        }

        /// <summary>
        /// Remove all the lagacy entity.
        /// </summary>
        /// <param name="oNode">The node to remove.</param>
        /// <returns>True, if all nodes has been successfully removed.</returns>
        protected override bool RemoveSpecific(EntityDrillDownTreeNode oNode)
        {
            bool bResult = base.RemoveSpecific(oNode);
            CategoryDrillDownTreeNode oCatNode = oNode.Parent as CategoryDrillDownTreeNode;
            if (oCatNode != null)
            {
                if (oCatNode.Category.Equals(m_accessPointRuleGuid))
                {
                    IBOElevator elevator = (CurrentEntity as IBOElevator);
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(oNode.EntityGuid);
                    // Only access rules are removed from the access points; other entities in the
                    // category are left to the base removal.
                    if (elevator != null && entity is IBOAccessPointRule)
                    {
                        foreach (Guid child in elevator.Children)
                        {
                            IBOAccessPoint ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
                            if (ap != null && ap.AccessPointType == AccessPointType.Elevator)
                            {
                                ap.RemoveRule(entity.EntityGuid);
                                // The result is set to true whenever RemoveRule is called,
                                // whatever RemoveRule returns.
                                bResult = true;
                            }
                        }
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Populate all the access point Rule of the elevator
        /// </summary>
        /// <param name="o">The node that will be populate</param>
        private void PopulateAccessPointRules(object o)
        {
            List<Guid> guids = new List<Guid>();
            IBOElevator elevator = CurrentEntity as IBOElevator;

            if (elevator != null)
            {
                foreach (Guid child in elevator.Children)
                {
                    IBOAccessPoint ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
                    if (ap != null && ap.AccessPointType == AccessPointType.Elevator)
                    {
                        // Rules shared by several elevator access points are listed once.
                        foreach (Guid guid in ap.AccessPointRule)
                        {
                            if (!guids.Contains(guid))
                            {
                                guids.Add(guid);
                            }
                        }
                    }
                }
            }

            InsertInTree(guids, (Guid)o);
            
        }

        /// <summary>
        /// Populate all the Zone of the elevator
        /// </summary>
        /// <param name="o">The node that will be populate</param>
        private void PopulateParents(object o)
        {
            List<Guid> guids = new List<Guid>();
            IBOElevator elevator = CurrentEntity as IBOElevator;
            if (elevator != null)
            {
                elevator.GetAreas(ref guids);
            }
            InsertInTree(guids, (Guid)o);            
        }

        /// <summary>
        /// Populate all unit in the elevator.
        /// </summary>
        /// <param name="o">The node that will be populate</param>
        private void PopulateUnit(object o)
        {
            IBOElevator elevator = CurrentEntity as IBOElevator;
            List<Guid> unitGuids = elevator != null ? elevator.Units : new List<Guid>();
            InsertInTree(unitGuids, (Guid)o);
        }

        /// <summary>
        /// Populate all the associated camera of the elevator
        /// </summary>
        /// <param name="o">The node that will be populate</param>
        private void PopulateCameras(object o)
        {

            List<Guid> guids = new List<Guid>();
            IBOElevator elevator = CurrentEntity as IBOElevator;
            if (elevator != null)
            {
                //camera
                
                guids.AddRange(elevator.Cameras);

                foreach (Guid child in elevator.Children)
                {
                    IBOAccessPoint ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);
                    if (ap != null)
                    {
                        //ptz
                        foreach (Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.CameraPTZCommand ptzCamera in ap.AttachedCameras)
                        {
                            if (!guids.Contains(ptzCamera.Camera))
                            {
                                guids.Add(ptzCamera.Camera);
                            }
                        }
                    }
                }
            }

            InsertInTree(guids, (Guid)o);


        }

        /// <summary>
        /// AccessPointRule Guid
        /// </summary>
        private Guid m_accessPointRuleGuid = Guid.Empty;
    }
}
