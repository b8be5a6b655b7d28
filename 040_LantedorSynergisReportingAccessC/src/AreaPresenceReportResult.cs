/*
 * Extends the proxy report result so that, when the cardholder guid column is merged, two text
 * columns are added: the sorted names of the groups each cardholder belongs to, and the name of a
 * visitor's escort. MergeAssociatedColumns lets the base merge first and then inserts the two
 * columns. It calls PrefetchCardholders once for the whole table before filling any row, so the
 * per-row lookups in GetMembershipInfo and in the escort resolution find entities that are already
 * loaded. The flag it returns is the one from the base merge, and the extra columns do not change
 * it.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    public class AreaPresenceReportResult : ProxyReportResult
    {
        /// <summary>
        /// As there is an extra request needed to resolve Escort guid (the "visitor escort" result column),
        /// we want to prefetch Entities for all cardholders that will be displayed, ie. that belong to "Cardholders" or in "Visitors".
        /// The Visitors need to be prefetched differently since they require a different Entity type in the prefetch API, 
        /// but the visitor's escorts can be prefetched all together.
        /// </summary>
        private void PrefetchCardholders(DataTable dataTable, DataColumn dataColumn)
        {
            var visitorIDs = new List<Guid>();
            var cardholderIDs = new List<Guid>();
            var allParents = new List<Guid>();

            foreach (DataRow row in dataTable.Rows)
            {
                // The as Guid? cast gives null for DBNull or any non-Guid cell, so such rows are
                // skipped instead of throwing.
                var guid = row[dataColumn.Ordinal] as Guid?;
                if (guid.HasValue == false)
                    continue;

                // Each cardholder is loaded once to learn whether it is a visitor, because
                // visitors and regular cardholders must be prefetched under different entity types
                // below.
                var cardholder = this.Proxy.EntityManager.GetEntity<IBOCardholder>(guid.Value);
                if (cardholder == null)
                    continue;

                if (cardholder.IsVisitor)
                    visitorIDs.Add(cardholder.EntityGuid);
                else
                    cardholderIDs.Add(cardholder.EntityGuid);
            }

            // Both prefetches ask only for minimal data plus the local name; later per-row lookups
            // read names and parents from these entities.
            Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, visitorIDs, EntityType.GuestCardholder, ValidFlags.Minimum | ValidFlags.LocalName);
            Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, cardholderIDs, EntityType.Cardholder, ValidFlags.Minimum | ValidFlags.LocalName);

            // Union drops guids repeated across rows or lists, so each cardholder's parents are
            // collected once; allParents can still hold one group several times when cardholders
            // share it.
            foreach (var id in cardholderIDs.Union(visitorIDs))
            {
                var entity = this.Proxy.EntityManager.GetEntity<IBOCardholder>(id);
                if (entity == null)
                    continue;

                var parents = entity.Parents;
                allParents.AddRange(parents);
            }

            // Should load nearest parent group names
            Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, allParents, EntityType.CardholderGroup, ValidFlags.ParentIds);
        }

        /// <summary>
        /// Returns the cardholder's group names, sorted and joined with ", ", or an empty string
        /// when the cardholder or every group fails to come back from GetSecureEntity. Example:
        /// groups named Staff and Admins give "Admins, Staff".
        /// </summary>
        private string GetMembershipInfo(Guid cardholderId)
        {
            var cardholder = GetSecureEntity<IBOCardholder>(cardholderId);
            if (cardholder == null)
                return string.Empty;

            var parents = new List<Guid>();
            // The list is filled through the ref parameter; any group that GetSecureEntity does
            // not return is left out of the names.
            cardholder.GetAllParents(ref parents);

            var allParentsNames = new List<string>();
            foreach (var parentId in parents)
            {
                var parent = GetSecureEntity<IBOCardholderGroup>(parentId);
                if (parent == null)
                    continue;

                allParentsNames.Add(parent.Name);
            }
            // Aggregate without a seed throws on an empty sequence, so the case with no names must
            // return before it.
            if (!allParentsNames.Any())
                return string.Empty;

            // Sorting makes the text independent of the order in which the parents were returned.
            allParentsNames.Sort();

            return allParentsNames.Aggregate((cell, groupName) => cell + ", " + groupName);
        }

        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null)
                throw new ArgumentNullException(nameof(dataTable));

            var columnMerged = base.MergeAssociatedColumns(dataTable, dataColumn);

            var columnName = dataColumn.ColumnName;
            // Only the CardholderGuid column triggers the extra columns; every other column gets
            // just the base merge.
            if (columnName == "CardholderGuid")
            {
                var col = this.InsertColumn(dataTable, "MemberOf", typeof(string));
                var colVisitorEscort = this.InsertColumn(dataTable, "VisitorEscort", typeof(string));

                // The prefetch runs after the new columns exist and before the row loop, so the
                // lookups per row hit data that is already loaded.
                PrefetchCardholders(dataTable, dataColumn);

                foreach (DataRow row in dataTable.Rows)
                {
                    var value = row[dataColumn.Ordinal];
                    // Rows whose cardholder cell is not a Guid leave both new cells at their
                    // default value.
                    if (value is Guid)
                    {
                        // Build the "MemberOf" column
                        row[col.Ordinal] = GetMembershipInfo((Guid)value);

                        // Build the "VisitorEscort" column
                        Guid guestGuid = this.ApplySecurity("GuestGuid", (Guid)value);
                        // Without a visitor manager, the VisitorEscort cell stays empty for every
                        // row.
                        if (this.Proxy != null && this.Proxy.VisitorManager != null)
                        {
                            var visitorInfo = this.Proxy.VisitorManager.GetCachedVisitor(guestGuid);
                            // An escort of Guid.Empty means none is set; an escort entity that
                            // cannot be loaded also leaves the cell empty.
                            if (visitorInfo != null && visitorInfo.Escort != Guid.Empty)
                            {
                                var escort = this.Proxy.EntityManager.GetEntity<IBOEntity>(visitorInfo.Escort);
                                if (escort != null)
                                    row[colVisitorEscort.Ordinal] = escort.Name;
                            }
                        }
                    }
                }
            }

            return columnMerged;
        }
    }
}
