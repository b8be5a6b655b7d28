/*
 * Builds the result table for the cardholder status report. RenameColumn turns the raw "Guid"
 * column into "CardholderGuid". MergeAssociatedColumns then adds the cardholder detail columns
 * next to that column and fills them in each row. Before that row loop runs, PrefetchCardholders
 * loads the visitors, the other cardholders and their parent groups in batches, so the per-row
 * GetEntity calls can use the fetched data. GetMembershipInfo turns a cardholder's groups into one
 * sorted, comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.AccessControl.Windows.Controls.Resources;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    public class CardholderStatusReportResult : AccessStatusReportResultBase
    {
        /// <summary>
        /// Override this method to build a special entity column from the ID,
        /// or if you wish to modify the Datatable in any other way
        /// </summary>
        /// <param name="dataTable">DataTable that received the column</param>
        /// <param name="dataColumn">entity id column (Uniqueidentifier)</param>
        /// <returns>
        /// true if Datatable was modified, false if nothing was done
        /// </returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The method returns the base result unchanged; the columns added in the
            // CardholderGuid case do not change that value.
            bool columnsMerged = base.MergeAssociatedColumns(dataTable, dataColumn);

            switch (dataColumn.ColumnName)
            {
                // Only the column renamed from "Guid" by RenameColumn triggers this work. Every
                // other column gets only the base handling.
                case "CardholderGuid":
                    DataColumn memberOf = InsertColumn(dataTable, "MemberOf", typeof(string));
                    // This column stays null unless the report is a CardholderStatusReport with
                    // security clearance available. The null check inside the loop then skips it.
                    DataColumn securityClearanceColumn = null;
                    DataColumn cardholderFirstNameColumn = InsertColumn(dataTable, "CardholderFirstName", typeof(string));
                    DataColumn cardholderLastNameColumn = InsertColumn(dataTable, "CardholderLastName", typeof(string));
                    DataColumn cardholderDescriptionColumn = InsertColumn(dataTable, "CardholderDescription", typeof(string));
                    DataColumn activationDateColumn = InsertColumn(dataTable, "CardholderActivationDate", typeof(DateTime));
                    DataColumn expirationDateColumn = InsertColumn(dataTable, "CardholderExpirationDate", typeof(DateTime));
                    DataColumn accessStatusColumn = InsertColumn(dataTable, "CardholderAccessStatus", typeof(AccessStatus));
                    // ExternalSystemGuid is filled from cardholder.Owners.MasterRole.
                    DataColumn systemColumn = InsertColumn(dataTable, "ExternalSystemGuid", typeof(Guid));
                    DataColumn lastAccessPointInformationColumn = InsertColumn(dataTable, "CardholderLastAccessPointResult", typeof(string));

                    CardholderStatusReport cardholderStatusReport = this.Report as CardholderStatusReport;
                    if (cardholderStatusReport != null && cardholderStatusReport.IsSecurityClearanceAvailable)
                    {
                        securityClearanceColumn = InsertColumn(dataTable, "SecurityClearance", typeof(int));
                    }

                    // The prefetch has to run before the row loop so that the GetEntity calls
                    // below find entities already loaded, rather than making one server call per
                    // row.
                    PrefetchCardholders(dataTable, dataColumn);

                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        object value = dataRow[dataColumn.Ordinal];
                        // A row whose id cell is DBNull or not a Guid keeps all the added columns
                        // empty.
                        if (value is Guid)
                        {
                            Guid cardholderId = (Guid)value;
                            // MemberOf is filled for every Guid row before the null check below.
                            // It uses GetSecureEntity and comes out as an empty string if the
                            // cardholder cannot be read.
                            dataRow[memberOf.Ordinal] = GetMembershipInfo(cardholderId);

                            // getting cardholder
                            IBOCardholder cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderId);
                            if (cardholder != null)
                            {
                                if (securityClearanceColumn != null)
                                {
                                    dataRow[securityClearanceColumn.Ordinal] = cardholder.AccessPermissionLevel;
                                }

                                // These two cells are indexed by DataColumn instead of Ordinal,
                                // which sets the same cell.
                                dataRow[cardholderFirstNameColumn] = cardholder.FirstName;
                                dataRow[cardholderLastNameColumn] = cardholder.LastName;
                                dataRow[cardholderDescriptionColumn.Ordinal] = cardholder.Description;
                                dataRow[activationDateColumn.Ordinal] = cardholder.ActivationDate;
                                // A cardholder with ExpirationMode.None and AccessStatus.Enabled
                                // gets DateTime.MinValue. A Disabled cardholder with
                                // ExpirationMode.None still shows its ExpirationDate.
                                dataRow[expirationDateColumn.Ordinal] = cardholder.ExpirationMode == ExpirationMode.None && cardholder.AccessStatus == AccessStatus.Enabled ? DateTime.MinValue : cardholder.ExpirationDate;
                                dataRow[accessStatusColumn.Ordinal] = cardholder.AccessStatus;
                                dataRow[lastAccessPointInformationColumn.Ordinal] = CardholderModel.GetLastAccessInformation(Proxy, cardholder);
                                dataRow[systemColumn] = cardholder.Owners.MasterRole;
                            }
                        }
                    }

                    break;
            }

            return columnsMerged;
        }

        /// <summary>
        /// Renames table columns that are kept in the report's datatable
        /// </summary>
        /// <param name="dataTable">DataTable that received the column</param>
        /// <param name="dataColumn">DataColumn to rename</param>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            // Only dataTable is checked for null. The exception is thrown before any column is
            // renamed.
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            switch (dataColumn.ColumnName)
            {
                // The new name "CardholderGuid" is the key that MergeAssociatedColumns switches
                // on.
                case "Guid":
                    dataColumn.ColumnName = "CardholderGuid";
                    break;
                default:
                    base.RenameColumn(dataTable, dataColumn);
                    break;
            }
        }

        /// <summary>
        /// Get parent information for a given cardholder
        /// </summary>
        private string GetMembershipInfo(Guid cardholderId)
        {
            // Uses GetSecureEntity, not Proxy.EntityManager, and returns an empty string when no
            // cardholder comes back.
            IBOCardholder cardholder = GetSecureEntity<IBOCardholder>(cardholderId);
            if (cardholder == null)
            {
                return string.Empty;
            }

            List<Guid> cardholderGroups = new List<Guid>();
            // GetAllParents fills the list passed by ref with the cardholder's parent group ids.
            cardholder.GetAllParents(ref cardholderGroups);

            List<string> cardholderGroupNames = new List<string>();

            foreach (var groupGuid in cardholderGroups)
            {
                IBOCardholderGroup group = GetSecureEntity<IBOCardholderGroup>(groupGuid);
                // Groups that GetSecureEntity does not return are left out of the names.
                if (group != null)
                {
                    cardholderGroupNames.Add(group.Name);
                }
            }

            // This guard is required, because Aggregate without a seed throws on an empty
            // sequence.
            if (!cardholderGroupNames.Any())
            {
                return string.Empty;
            }

            // For example, the names ["Staff", "Admins"] sort and join to "Admins, Staff".
            cardholderGroupNames.Sort();
            return cardholderGroupNames.Aggregate((cell, groupName) => cell + ", " + groupName);
        }

        /// <summary>
        /// Prefetchs all entity to avoid many calls to server.
        /// </summary>
        /// <param name="dataTable">DataTable that receives the columns.</param>
        /// <param name="dataColumn">Cardholder id column (Uniqueidentifier).</param>
        private void PrefetchCardholders(DataTable dataTable, DataColumn dataColumn)
        {
            // Get cardholder list
            List<Guid> cardholders = new List<Guid>();
            // Visitors and other cardholders go into separate lists because each prefetch call
            // takes a single EntityType.
            List<Guid> visitors = new List<Guid>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                // The as-cast gives null for DBNull or any non-Guid cell, so those rows are
                // skipped.
                Guid? cardholderGuid = dataRow[dataColumn.Ordinal] as Guid?;

                if (cardholderGuid.HasValue)
                {
                    // Each row's cardholder is still fetched one at a time here, because it must
                    // be loaded to read IsVisitor. A cardholder that appears in several rows is
                    // added to its list once per row.
                    IBOCardholder cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderGuid.Value);

                    if (cardholder != null)
                    {
                        if (cardholder.IsVisitor)
                        {
                            visitors.Add(cardholder.EntityGuid);
                        }
                        else
                        {
                            cardholders.Add(cardholder.EntityGuid);
                        }
                    }
                }
            }

            // prefetch visitor
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, visitors, EntityType.Visitor);

            // prefetch cardholder
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, cardholders, EntityType.Cardholder);

            // populate parent list to prefetch everything
            List<Guid> cardholderGroups = new List<Guid>();
            // Union removes repeated ids, so each cardholder's parents are gathered once. Groups
            // shared by several cardholders can still appear more than once in cardholderGroups.
            foreach (Guid cardholderGuid in cardholders.Union(visitors))
            {
                IBOCardholder cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderGuid);
                if (cardholder != null)
                {
                    List<Guid> parentIds = cardholder.Parents;
                    cardholderGroups.AddRange(parentIds);
                }
            }

            // Prefetch all entities parent's
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, cardholderGroups, EntityType.CardholderGroup, ValidFlags.Name | ValidFlags.Description | ValidFlags.Parents);
        }
    }
}
