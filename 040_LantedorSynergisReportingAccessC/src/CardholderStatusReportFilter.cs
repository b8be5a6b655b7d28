/*
 * Defines the filter criteria for the cardholder status report. Each criterion is a nullable
 * property carrying a ReportFilter attribute, and most are serialized as nullable XML elements.
 * The constructor leaves every criterion null except CardholderGroups, which starts as an empty
 * EntityCriteria. SetDefaultFilter relies on that instance to seed the filter with one cardholder
 * group, but only after resolving the Guid through Proxy.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Platform.Windows.Controls.ConfigFilters;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Enumerations;
using Lantedor.Synergis.Reporting.AccessControl.Filters;
using Lantedor.AccessControl.Windows.Controls.Resources;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// With no name given, XmlSerializer uses the class name as the root element name.
    /// </summary>
    [XmlRoot]
    public class CardholderStatusReportFilter : AccessStatusReportFilterBase
    {
        /// <summary>
        /// IsNullable = true makes XmlSerializer write a null criterion as an element marked
        /// xsi:nil="true" instead of leaving it out.
        /// </summary>
        [ReportFilter(1731, false, typeof(DateTimeFilter), 1)]
        [XmlElement(IsNullable = true)]
        public DateTimeCriteria ActivationDate { get; set; }

        [ReportFilter(830, false, typeof(DateTimeFilter), 2)]
        [XmlElement(IsNullable = true)]
        public DateTimeCriteria ExpirationDate { get; set; }

        [ReportFilter(13441, false, typeof(DateTimeFilter), 3)]
        [XmlElement(IsNullable = true)]
        public DateTimeCriteria UnusedCards { get; set; }

        /// <summary>
        /// The enumeration choices are limited to Enabled, Disabled and Void. XmlIgnore keeps this
        /// override out of this class's XML output, and both accessors only forward to base.Status,
        /// so the value is stored in the base class.
        /// </summary>
        [ReportFilter(478, false, typeof(EnumerationFilter), 4, typeof(AccessStatus), AccessStatus.Enabled, AccessStatus.Disabled, AccessStatus.Void)]
        [XmlIgnore]
        public override EnumCriteria<AccessStatus> Status
        {
            get
            {
                return base.Status;
            }

            set
            {
                base.Status = value;
            }
        }

        [ReportFilter(1044, false, typeof(StringFilter), 5)]
        [XmlElement(IsNullable = true)]
        public StringCriteria FirstName { get; set; }

        [ReportFilter(1045, false, typeof(StringFilter), 6)]
        [XmlElement(IsNullable = true)]
        public StringCriteria LastName { get; set; }

        [ReportFilter(1885, false, typeof(StringFilter), 7)]
        [XmlElement(IsNullable = true)]
        public StringCriteria Email { get; set; }

        [ReportFilter(118, false, typeof(StringFilter), 8)]
        [XmlElement(IsNullable = true)]
        public StringCriteria Description { get; set; }

        /// <summary>
        /// Picture filters on whether a picture is assigned, with only the Assigned and Unassigned
        /// choices offered.
        /// </summary>
        [ReportFilter(4511, false, typeof(EnumerationFilter), 9, typeof(SearchAssignments), SearchAssignments.Assigned, SearchAssignments.Unassigned)]
        [XmlElement(IsNullable = true)]
        public EnumCriteria<SearchAssignments> Picture { get; set; }

        [ReportFilter(100, false, typeof(EntityFilter), 10, typeof(PartitionFilterConfigWithoutSystem))]
        [XmlElement(IsNullable = true)]
        public EntityCriteria Partition { get; set; }

        /// <summary>
        /// CardholderGroups is the one criterion marked DefaultFilter, and SetDefaultFilter writes
        /// into it.
        /// </summary>
        [DefaultFilter]
        [ReportFilter(145, false, typeof(EntityFilter), 11, EntityType.CardholderGroup)]
        [XmlElement(IsNullable = true)]
        public virtual EntityCriteria CardholderGroups { get; set; }

        [ReportFilter(113, false, typeof(StringFilter), 12)]
        [XmlElement(IsNullable = true)]
        public StringCriteria CredentialName { get; set; }

        /// <summary>
        /// CredentialStatus offers five values, including Deleted and Lost, which the Status list
        /// above does not offer.
        /// </summary>
        [ReportFilter(2347, false, typeof(EnumerationFilter), 13, typeof(AccessStatus), AccessStatus.Enabled, AccessStatus.Void, AccessStatus.Disabled, AccessStatus.Deleted, AccessStatus.Lost)]
        [XmlElement(IsNullable = true)]
        public EnumCriteria<AccessStatus> CredentialStatus { get; set; }

        [ReportFilter(552, false, typeof(CredentialFilter), 14)]
        [XmlElement(IsNullable = true)]
        public CredentialCriteria CredentialData { get; set; }

        /// <summary>
        /// Custom fields can be picked from both Cardholder and Visitor entity types.
        /// </summary>
        [ReportFilter(1823, false, typeof(CustomFieldFilter), 15, EntityType.Cardholder, EntityType.Visitor)]
        [XmlElement(IsNullable = true)]
        public virtual CustomFieldCriteria CustomFields { get; set; }

        /// <summary>
        /// Unlike the other criteria, this attribute is given no position argument after the filter
        /// type.
        /// </summary>
        [ReportFilter(8185, false, typeof(EntitySharingFilter))]
        [XmlElement(IsNullable = true)]
        public virtual EntitySharingCriteria SharingCriteria { get; set; }

        public CardholderStatusReportFilter()
        {
            // CardholderGroups must be non-null here, because SetDefaultFilter adds to its
            // IncludedEntities and returns false when it is null.
            CardholderGroups = new EntityCriteria();
            SharingCriteria = null;
            CustomFields = null;
            ActivationDate = null;
            ExpirationDate = null;
            // This assignment goes through the Status override, so it clears base.Status.
            Status = null;
            FirstName = null;
            LastName = null;
            Email = null;
            Description = null;
            Picture = null;
            Partition = null;
            CredentialName = null;
            CredentialStatus = null;
            CredentialData = null;
            UnusedCards = null;
        }

        /// <summary>
        /// Returns true only when Proxy is set, objValue is a Guid, that Guid resolves to an
        /// IBOCardholderGroup, and CardholderGroups is not null. In every other case the filter is
        /// left unchanged and false is returned.
        /// </summary>
        public override bool SetDefaultFilter(object objValue)
        {
            // If default filter was applied to a valid cardholder group.
            bool result = false;
            if (Proxy != null && objValue is Guid)
            {
                // A Guid that does not yield a cardholder group leaves result false, so no group
                // is added.
                IBOCardholderGroup cardholderGroup = Proxy.EntityManager.GetEntity<IBOCardholderGroup>((Guid)objValue);
                if (cardholderGroup != null && CardholderGroups != null)
                {
                    CardholderGroups.IncludedEntities.Add((Guid)objValue);
                    result = true;
                }
            }

            return result;
        }
    }
}
