/*
 * Fills in readable member details when the base result merges the MemberGuid column. It adds four
 * string columns, then resolves each row's guid with GetSecureEntity and fills the columns
 * according to the entity type. For an access point, the row names its parent access point group
 * and that group's type, plus the access point's full name. For a cardholder, it gets the name,
 * the type and, for some statuses, the status text. Any other entity gets its name and type. Rows
 * whose guid or entity can't be resolved keep the new columns unset.
 */
using System;
using System.Data;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Strategy of how to get data for Manual and Run time report.
    /// </summary>
    public class RuleMembersReportResult : AccessControlReportResult
    {

        #region Protected Method

        /// <summary>
        /// Adds the member name, access point, member type and cardholder status columns for the member guid column.
        /// </summary>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The base merge runs first and its return value is passed back unchanged, so this
            // override only adds columns and never changes the result flag.
            var result = base.MergeAssociatedColumns(dataTable, dataColumn);
            switch (dataColumn.ColumnName)
            {
                // Only the member guid column gets the extra columns; every other column name
                // falls through to default with nothing added.
                case "MemberGuid":
                    // The four inserted columns are kept so their Ordinal values can address the
                    // cells of each row below.
                    var entityNameField = InsertColumn(dataTable, "MemberName", typeof(string));
                    var accessPointField = InsertColumn(dataTable, "AccessPointName", typeof(string));
                    var entityTypeField = InsertColumn(dataTable, "MemberTypeName", typeof(string));
                    var accessStatus = InsertColumn(dataTable, "CardholderAccessStatus", typeof(string));

                    // Every row is visited. A value that is not a boxed Guid, such as DBNull, is
                    // skipped, and the four new cells stay unset for that row.
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        var guidValue = dataRow[dataColumn.Ordinal];

                        if (guidValue is Guid entityGuid)
                        {
                            var membersList = GetSecureEntity<IBOEntity>(entityGuid);
                            // A null lookup leaves the row with its new cells unset rather than
                            // failing the merge.
                            if (membersList != null)
                            {
                                Lantedor.Sentinel.Common.Config.Define.EntityTypeDefinition memberEntityDefinition;

                                // For an access point, the row is described by its parent group,
                                // not by the access point itself. If that group can't be resolved,
                                // the row keeps its new cells unset.
                                if (membersList.Type == EntityType.AccessPoint)
                                {
                                    var parentGroup = ((IBOAccessPoint)membersList).GetParentAPG(); //Get the parent Access Point Group
                                    var secureGroupPoint = GetSecureEntity<IBOAccessPointGroup>(parentGroup); // Get secure entity
                                    if (secureGroupPoint != null)
                                    {
                                        memberEntityDefinition = GlobalTypes.GetEntityDefinition(secureGroupPoint.Type); // Entity Type Definition

                                        dataRow[entityNameField.Ordinal] = secureGroupPoint.Name;
                                        // The full name is looked up from the row's own access
                                        // point guid, while the name and type columns above
                                        // describe the group.
                                        dataRow[accessPointField.Ordinal] = EventHelper.GetAccessPointInfo(Proxy, entityGuid); // Access point Full name
                                        dataRow[entityTypeField.Ordinal] = TLanguage.GetString(memberEntityDefinition.NameResourceID);
                                        dataRow[accessStatus.Ordinal] = string.Empty;
                                    }
                                }
                                else if (membersList.Type == EntityType.Cardholder)
                                {
                                    // The cardholder is fetched again as IBOCardholder to read
                                    // AccessStatus. If that lookup returns null, continue moves to
                                    // the next row with all four cells unset, even though the
                                    // generic lookup found the entity.
                                    var secureCardholder = GetSecureEntity<IBOCardholder>(entityGuid);
                                    if (secureCardholder == null)
                                    {
                                        continue;
                                    }

                                    memberEntityDefinition = GlobalTypes.GetEntityDefinition(membersList.Type); // Entity Type Definition

                                    dataRow[entityNameField.Ordinal] = membersList.Name;
                                    dataRow[accessPointField.Ordinal] = string.Empty; // Access point Full name - NA
                                    dataRow[entityTypeField.Ordinal] = TLanguage.GetString(memberEntityDefinition.NameResourceID);

                                    // Only the six statuses listed are written as text. For
                                    // example, Granted becomes its converted text, while any other
                                    // value leaves the status cell unset rather than empty.
                                    switch (secureCardholder.AccessStatus)
                                    {
                                        case AccessStatus.Granted:
                                        case AccessStatus.Denied:
                                        case AccessStatus.Unreferenced:
                                        case AccessStatus.GrantedAnyway:
                                        case AccessStatus.Overridden:
                                        case AccessStatus.RoleOverridden:
                                            dataRow[accessStatus.Ordinal] = Lantedor.Common.Controls.Converters.EnumToTextConverter.ConvertEnumToText(secureCardholder.AccessStatus, true);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    // Any other member type gets its name and type, with empty
                                    // strings for the access point and status cells.
                                    memberEntityDefinition = GlobalTypes.GetEntityDefinition(membersList.Type); // Entity Type Definition

                                    dataRow[entityNameField.Ordinal] = membersList.Name;
                                    dataRow[accessPointField.Ordinal] = string.Empty; // Access point Full name - NA
                                    dataRow[accessStatus.Ordinal] = string.Empty; // Cardholder status - NA

                                    dataRow[entityTypeField.Ordinal] = TLanguage.GetString(memberEntityDefinition.NameResourceID);
                                }
                            }
                        }
                    }
                    break;

                default:
                    break;
            }

            // The base result is returned whether or not columns were added here.
            return result;
        }

        #endregion
    }
}
