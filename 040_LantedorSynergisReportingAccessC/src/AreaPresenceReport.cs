/*
 * Builds a presence report from the people counts that areas hold in the entity manager, without
 * sending a query to the server. CreateReportQuery returns null, and Execute calls AsyncQuery
 * directly. AsyncQuery gathers the areas to scan and expands the chosen cardholders and groups
 * into a set of GUIDs. It records in _filtersSelected which criteria are active, and
 * CanBuildRowResult reads that state to admit each people count record. BuildRowResult keeps one
 * entry per cardholder, and these entries become rows that are merged into Result before data
 * arrival and completion are signalled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using Lantedor.Collections.Generic;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Synergis.Reporting.Templates;
using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;
using LargeImage = Lantedor.AccessControl.Resources.Images.LargeImage;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Cardholder presence report generator.
    /// </summary>
    [Report("{A4EE413F-8333-46e9-A35A-D118E840B946}",
         1092,
         "{789E8929-5211-47bc-B834-2F27513D332C}",
         SmallImage.AreaPresence,
         LargeImage.AreaPresence,
         3880,
         7042,
         TechnologyType.Synergis)]
    [DrillDown(EntityType.OrgEntry, typeof(AreaPresenceReportDrillDownConfiguration))]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [ExportFullReport(false)]
    [PrivilegeSecurity("{AD479241-E91A-4ec7-994B-A8B4720F88D9}")]
    public class AreaPresenceReport : ProxyReport
    {
        /// <summary>
        /// Pairs an area GUID with one of its people count records, so the area is kept in the
        /// table indexed by cardholder.
        /// </summary>
        private struct PresenceEntry
        {
            public readonly Guid AreaId;
            public readonly PeopleCountRecord Entry;

            public PresenceEntry(Guid areaId, PeopleCountRecord entry)
            {
                AreaId = areaId;
                Entry = entry;
            }
        }

        /// <summary>
        /// These names are shared by the GetField cases and InsertDefaultFields, so the inserted
        /// defaults and the field definitions match.
        /// </summary>
        public const string LastAccessField = "LastAccess";
        public const string MemberOfField   = "MemberOf";
        public const string VisitorEscortField = "VisitorEscort";

        /// <summary>
        /// Holds which criteria are active. AsyncQuery sets it before any record is tested, and
        /// CanBuildRowResult reads it.
        /// </summary>
        public AreaPresenceFilterSelected _filtersSelected;
        #region Public Methods

        /// <summary>
        /// implements IReport.Execute
        /// </summary>
        public override void Execute()
        {
            base.Execute();
            // No report query exists for this report, so the cookie is taken from the system tick
            // count rather than from a report manager request.
            Cookie = Environment.TickCount;

            AsyncQuery();
        }

        #endregion

        #region Protected Methods

        protected override IQuery CreateReportQuery()
        {
            // Null is returned because Execute builds the result itself instead of sending a
            // query.
            return null;
        }

        public override Lantedor.Synergis.Common.Interfaces.Reporting.IField GetField(string fieldName)
        {
            Lantedor.Synergis.Common.Interfaces.Reporting.IField field;

            // Fields that are already inserted come from the base lookup. The cases below build a
            // field only on its first request, and the new field is then inserted.
            if (ContainsField(fieldName))
                field = base.GetField(fieldName);
            else
            {
                switch (fieldName)
                {
                    case "AccessPointGroupName":
                        field = new Field(fieldName, typeof(string), true, 1896);
                        break;
                    case "EventTimestamp":
                        // The timestamp column uses a date-time template for display and a
                        // converter from UTC to text for printing.
                        var template = new GenericReportingDataTemplate<DateTimeTemplateCtl>(Workspace, fieldName);
                        field = new Field(fieldName, typeof(DateTime), true, 1897, template)
                        {
                            PrintValueConverter = new UtcTimeToStringConverter(Workspace, fieldName)
                        };
                        break;
                    case MemberOfField:
                        field = new Field(fieldName, typeof(string), true, 145);
                        break;

                    case VisitorEscortField:
                        // The header is passed as a string obtained from TLanguage, unlike the
                        // numeric argument the neighbouring fields use.
                        field = new Field(fieldName, typeof(string), true, TLanguage.GetString(1164));
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }

                if(field != null)
                    this.InsertField(field);
            }
            return field;
        }

        /// <summary>
        /// IReport.CreateFilterInterface
        /// </summary>
        /// <returns></returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new AreaPresenceReportFilter();
        }

        /// <summary>
        /// IReport.CreateReportResult
        /// </summary>
        /// <returns></returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new AreaPresenceReportResult();
        }

        /// <summary>
        /// IReport.InsertDefaultFields
        /// </summary>
        protected override void InsertDefaultFields()
        {
            InsertField("AccessPointGroupName", true);
            InsertField("CardholderFirstName", true);
            InsertField("CardholderLastName", true);
            InsertField("EventTimestamp", true);
            InsertField("CardholderPicture", true);
            InsertField("CardholderName", true);
            InsertField("CardholderEmail", true);
            InsertField(MemberOfField, true);
            InsertField(VisitorEscortField, true);
            AddCorrespondingCustomFields(EntityType.Holder); // Cardholder CustomFields
            AddCorrespondingCustomFields(EntityType.HoldersGrp); // Cardholder groups CustomFields
            InsertField("CardholderGuid"); // Added for 'DrillDowns'

            // Rows are ordered by area name, ascending.
            Result.SortDescriptions.Add(new SortDescription("AccessPointGroupName", ListSortDirection.Ascending));
        }

        #endregion

        #region Private Methods

        private void AsyncQuery()
        {
            AreaPresenceReportFilter filter = Filter as AreaPresenceReportFilter;

            var allCardholderGuids = new HashSet<Guid>();
            var orgEntries = new List<Guid>();
            // Selected areas are scanned as given. Without area criteria, every OrgEntry known to
            // the entity manager is scanned.
            if (filter.Areas != null) 
            {
                orgEntries.AddRange(filter.Areas.IncludedEntities);
                // _filtersSelected is set by the branches below; without cardholder criteria it
                // stays OnlyAreas, so every row passes.
                _filtersSelected = AreaPresenceFilterSelected.OnlyAreas;
            }
            else
            {
                _filtersSelected = AreaPresenceFilterSelected.OnlyAreas;
                orgEntries.AddRange(Proxy.EntityManager.GetEntityList(EntityType.OrgEntry));
            }
            // The filter constructor creates both criteria, so this block runs unless the
            // cardholder criteria were set to null. The mode is narrowed to OnlyCardholders here
            // and may be raised to BothAreaAndCardholders below.
            if (filter.CardholdersAndOrCardholderGroups != null)
            {
                _filtersSelected = AreaPresenceFilterSelected.OnlyCardholders;
                List<Guid> cardholderGuids = filter.CardholdersAndOrCardholderGroups.IncludedEntities;

                // Picking the all-cardholders entry clears the list, so nothing is expanded and
                // allCardholderGuids stays empty.
                if (cardholderGuids.Contains(Guids.AllCardholders))
                {
                    cardholderGuids.Clear();
                }

                // Without an entity manager the method returns here, before any result is merged
                // or completion is signalled.
                if (Proxy?.EntityManager == null) { return; }
                // Names and pictures of the picked entities are prefetched as one batch before
                // they are expanded one at a time.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, cardholderGuids, ValidFlags.Name | ValidFlags.Picture);

                foreach (Guid guid in cardholderGuids)
                {
                    GetAllCardholderGuids(guid, allCardholderGuids);
                }
            }

            // Having both criteria gives the final mode. The assignments above run in order, so
            // the last one that applies wins.
            if (filter.Areas != null && filter.CardholdersAndOrCardholderGroups != null)
            {
                _filtersSelected = AreaPresenceFilterSelected.BothAreaAndCardholders;
            }

            // Entries are keyed by cardholder GUID, so each cardholder yields at most one row.
            var presenceRecords = new HashTable<Guid, PresenceEntry>();
            var result = new DataTable();
            result.Columns.Add("AccessPointGroupGuid", typeof(Guid));
            result.Columns.Add("CardholderGuid", typeof(Guid));
            result.Columns.Add("EventTimestamp", typeof(DateTime));

            // With exactly one area, its hierarchical children are appended so sub-areas are
            // scanned too. With two or more areas, no children are added.
            if (orgEntries.Count == 1)
            {
                var area = Proxy.EntityManager.GetEntity<IBOArea>(orgEntries[0]);
                if(area != null)
                {
                    orgEntries.AddRange(area.HierarchicalChildren);
                }
            }
            foreach (var orgEntryId in orgEntries)
            {
                // Areas that do not resolve are skipped.
                var orgEntry = Proxy.EntityManager.GetEntity<TBOArea>(orgEntryId);

                if (orgEntry != null)
                {
                    foreach (var presenceEntry in orgEntry.PeopleCount)
                    {
                        var cardholderID = presenceEntry.Cardholder;
                        // Each people count record is tested against the active criteria before it
                        // is stored.
                        if (CanBuildRowResult(filter, allCardholderGuids, cardholderID)) { BuildRowResult(orgEntryId, presenceEntry, presenceRecords, cardholderID); }
                    }
                }
            }
             
            foreach (PresenceEntry record in presenceRecords.Values)
            {
                // Each row holds the area GUID in AccessPointGroupGuid and the record's LastAccess
                // as EventTimestamp.
                result.Rows.Add(record.AreaId, record.Entry.Cardholder, record.Entry.LastAccess);
            }
            
            // The rows are merged into Result, listeners are notified, and the report is marked
            // completed, all within the same Execute call.
            Result.MergeResult(result);

            // Notify the listener that some result is available
            var argument = new Lantedor.Synergis.Reporting.DataReceivedEventArgs();
            this.OnDataReceived(argument);

            base.OnCompleted();
        }

        private void BuildRowResult(Guid areaId, PeopleCountRecord entry, HashTable<Guid, PresenceEntry> result, Guid cardholderId)
        {
            // A later record for the same cardholder replaces the earlier one, whatever its
            // timestamp. For example, a cardholder counted in area A and then in a child area B
            // that is scanned after it ends up with a single row for B.
            PresenceEntry presence = new PresenceEntry(areaId, entry);
            if (result.ContainsKey(cardholderId))
            {
                result[cardholderId] = presence;
            }
            else
            {
                result.Add(cardholderId, presence);
            }
        }

        

        /// <summary>
        /// A group is expanded through GetAllChildren, adding each descendant that resolves as a
        /// cardholder. A GUID that is not a group is added only if it resolves as a cardholder.
        /// Anything else adds nothing.
        /// </summary>
        private void GetAllCardholderGuids(Guid entityGuid, HashSet<Guid> cardholdersGuids)
        {
            var cardholderGroup = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(entityGuid);
            if (cardholderGroup != null)
            {
                var children = new HashSet<Guid>();
                cardholderGroup.GetAllChildren(children);

                foreach(var guid in children)
                {
                    var cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
                    if(cardholder != null)
                        cardholdersGuids.Add(cardholder.EntityGuid);
                }
            }
            else
            {
                var cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(entityGuid);
                if (cardholder != null)
                {
                    cardholdersGuids.Add(entityGuid);
                }
            }
        }

        private bool CanBuildRowResult(AreaPresenceReportFilter filter, HashSet<Guid> cardholdersGuids, Guid cardholderId)
        {
            // In OnlyAreas mode every record passes. In the other modes a record passes when the
            // cardholder criteria list is empty or when the cardholder is in the expanded set. For
            // example, criteria holding one group with members X and Y admit a record for X but
            // not one for Z.
            return _filtersSelected == AreaPresenceFilterSelected.OnlyAreas ||
                    (filter.CardholdersAndOrCardholderGroups != null && (filter.CardholdersAndOrCardholderGroups.IncludedEntities.Any() == false ||
                      cardholdersGuids.Contains(cardholderId)));
        }
        #endregion
    }
}
