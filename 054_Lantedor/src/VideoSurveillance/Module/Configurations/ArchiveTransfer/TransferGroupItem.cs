using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    /// <summary>
    /// The view model of the transfer group item
    /// </summary>
    public sealed class TransferGroupItem : DependencyObject
    {
        #region Fields
        //Proxy used to retrieve the source names
        private readonly Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy m_proxy;

        //The states associated with the transfer group.
        private readonly Dictionary<Guid, TransferGroupState> m_transferGroupStates = new Dictionary<Guid, TransferGroupState>();
        #endregion Fields

        #region Properties
        /// <summary>
        /// Defines whether the item has been modified
        /// </summary>
        public bool IsDirty { get; internal set; }

        #region IsNextTransferRelative
        /// <summary>
        /// Defines whether the time in <see cref="NextTransferStart"/> is relative to the timezone of a role
        /// </summary>
        public bool IsNextTransferRelative
        {
            get { return (bool)GetValue(IsNextTransferRelativeProperty); }
            set { SetValue(IsNextTransferRelativeProperty, value); }
        }

        /// <summary>
        /// IsNextTransferRelative dependency property
        /// </summary>
        public static readonly DependencyProperty IsNextTransferRelativeProperty =
            DependencyProperty.Register(nameof(IsNextTransferRelative), typeof(bool), typeof(TransferGroupItem), new PropertyMetadata(false));
        #endregion IsNextTransferRelative

        #region IsTemporaryTransfer
        /// <summary>
        /// Defines whether an archive transfer group is a temporary.
        /// </summary>
        public bool IsTemporaryTransfer
        {
            get { return (bool)GetValue(IsTemporaryTransferProperty); }
            set
            {
                SetValue(IsTemporaryTransferProperty, value);
                // The editable and deletable flags derive from the temporary flag and must be
                // recomputed here. The same rules are repeated in Update, so both places must
                // change together.
                IsEditableTransfer = !value && (Type != TransferGroupType.ArchiveConsolidation || ArchiveTransferConfiguration.Default.ViewArchiveConsolidationTransfer);
                IsDeletableTransfer = !value && Type != TransferGroupType.ArchiveConsolidation;
            }
        }

        /// <summary>
        /// IsTemporaryTransfer dependency property
        /// </summary>
        public static readonly DependencyProperty IsTemporaryTransferProperty =
            DependencyProperty.Register(nameof(IsTemporaryTransfer), typeof(bool), typeof(TransferGroupItem), new PropertyMetadata(false));
        #endregion IsTemporaryTransfer

        #region IsEditableTransfer
        /// <summary>
        /// Defines whether an archive transfer group can be edited.
        /// </summary>
        public bool IsEditableTransfer
        {
            get { return (bool)GetValue(IsEditableTransferProperty); }
            set { SetValue(IsEditableTransferProperty, value); }
        }

        /// <summary>
        /// IsEditableTransfer dependency property
        /// </summary>
        public static readonly DependencyProperty IsEditableTransferProperty =
            DependencyProperty.Register(nameof(IsEditableTransfer), typeof(bool), typeof(TransferGroupItem), new PropertyMetadata(false));
        #endregion EditableTransfer

        #region IsDeletableTransfer
        /// <summary>
        /// Defines whether an archive transfer group can be deleted.
        /// </summary>
        public bool IsDeletableTransfer
        {
            get { return (bool)GetValue(IsDeletableTransferProperty); }
            set { SetValue(IsDeletableTransferProperty, value); }
        }

        /// <summary>
        /// IsDeletableTransfer dependency property
        /// </summary>
        public static readonly DependencyProperty IsDeletableTransferProperty =
            DependencyProperty.Register(nameof(IsDeletableTransfer), typeof(bool), typeof(TransferGroupItem), new PropertyMetadata(false));
        #endregion DeletableTransfer

        #region IsVisibleTransfer
        /// <summary>
        /// Defines whether an archive transfer group is visible.
        /// </summary>
        public bool IsVisibleTransfer
        {
            get { return (bool)GetValue(IsVisibleTransferProperty); }
            set { SetValue(IsVisibleTransferProperty, value); }
        }

        /// <summary>
        /// IsVisibleTransfer dependency property
        /// </summary>
        public static readonly DependencyProperty IsVisibleTransferProperty =
            DependencyProperty.Register(nameof(IsVisibleTransfer), typeof(bool), typeof(TransferGroupItem), new PropertyMetadata(false));
        #endregion VisibleTransfer

        #region LastTransferEnd
        /// <summary>
        /// The last transfer end value
        /// </summary>
        public DateTime LastTransferEnd
        {
            get { return (DateTime)GetValue(LastTransferEndProperty); }
            set { SetValue(LastTransferEndProperty, value); }
        }

        /// <summary>
        /// LastTransferEnd dependency property
        /// </summary>
        public static readonly DependencyProperty LastTransferEndProperty =
            DependencyProperty.Register(nameof(LastTransferEnd), typeof(DateTime), typeof(TransferGroupItem), new PropertyMetadata(DateTime.MinValue));
        #endregion LastTransferEnd

        #region LastTransferStart
        /// <summary>
        /// The last transfer start value
        /// </summary>
        public DateTime LastTransferStart
        {
            get { return (DateTime)GetValue(LastTransferStartProperty); }
            set { SetValue(LastTransferStartProperty, value); }
        }

        /// <summary>
        /// LastTransferStart dependency property
        /// </summary>
        public static readonly DependencyProperty LastTransferStartProperty =
            DependencyProperty.Register(nameof(LastTransferStart), typeof(DateTime), typeof(TransferGroupItem), new PropertyMetadata(DateTime.MinValue));
        #endregion LastTransferStart

        #region LastTransferStatus
        /// <summary>
        /// The last transfer status value
        /// </summary>
        public TransferStateStatus LastTransferStatus
        {
            get { return (TransferStateStatus)GetValue(LastTransferStatusProperty); }
            set { SetValue(LastTransferStatusProperty, value); }
        }

        /// <summary>
        /// LastTransferStatus dependency property
        /// </summary>
        public static readonly DependencyProperty LastTransferStatusProperty =
            DependencyProperty.Register(nameof(LastTransferStatus), typeof(TransferStateStatus), typeof(TransferGroupItem), new PropertyMetadata(TransferStateStatus.Disabled));
        #endregion LastTransferStatus

        #region Name
        /// <summary>
        /// The name of the transfer group
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Name dependency property
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(nameof(Name), typeof(string), typeof(TransferGroupItem), new PropertyMetadata(string.Empty));
        #endregion Name

        #region NextTransferStart
        /// <summary>
        /// The next transfer start time
        /// </summary>
        public DateTime NextTransferStart
        {
            get { return (DateTime)GetValue(NextTransferStartProperty); }
            set
            {
                SetValue(NextTransferStartProperty, value);
            }
        }

        /// <summary>
        /// NextTransferStart dependency property
        /// </summary>
        public static readonly DependencyProperty NextTransferStartProperty =
            DependencyProperty.Register(nameof(NextTransferStart), typeof(DateTime), typeof(TransferGroupItem), new PropertyMetadata(DateTime.MinValue));
        #endregion NextTransferStart

        #region Sources
        /// <summary>
        /// The source IDs of the <see cref="TransferGroupItem"/>
        /// </summary>
        public ObservableCollection<Guid> Sources
        {
            get { return (ObservableCollection<Guid>)GetValue(SourcesProperty); }
            set { SetValue(SourcesProperty, value); }
        }

        /// <summary>
        /// Sources dependency property
        /// </summary>
        public static readonly DependencyProperty SourcesProperty =
            DependencyProperty.Register(nameof(Sources), typeof(ObservableCollection<Guid>), typeof(TransferGroupItem));
        #endregion Sources

        /// <summary>
        /// The time used to sort recurrences
        /// </summary>
        public double ScheduleRecurrenceSortValue
        {
            get
            {
                // Frequency is read before the Enabled check, so TransferGroupSchedule must be
                // non-null even for disabled schedules.
                int frequency = TransferGroupSchedule.Frequency;

                if (TransferGroupSchedule.Enabled)
                {
                    if (TransferGroupSchedule.UseDaysOfWeek)
                    {
                        // Both counters start at 1 rather than 0, so a weekly schedule with no
                        // days ticked still sorts above a plain frequency.
                        double timeInDays = 1;
                        // Each weekday adds a distinct power of two, so the set of days gives a
                        // unique bit pattern; for example, Monday and Wednesday give 1 + 1 + 4 =
                        // 6.
                        double daysInBin = 1;

                        if (TransferGroupSchedule.Monday)
                        {
                            daysInBin++;
                            timeInDays++;
                        }

                        if (TransferGroupSchedule.Tuesday)
                        {
                            daysInBin += 2;
                            timeInDays++;
                        }

                        if (TransferGroupSchedule.Wednesday)
                        {
                            daysInBin += 4;
                            timeInDays++;
                        }

                        if (TransferGroupSchedule.Thursday)
                        {
                            daysInBin += 8;
                            timeInDays++;
                        }

                        if (TransferGroupSchedule.Friday)
                        {
                            daysInBin += 16;
                            timeInDays++;
                        }

                        if (TransferGroupSchedule.Saturday)
                        {
                            daysInBin += 32;
                            timeInDays++;
                        }

                        if (TransferGroupSchedule.Sunday)
                        {
                            daysInBin += 64;
                            timeInDays++;
                        }

                        // Day count dominates (1e9), then the day pattern (1e6), then seconds of
                        // day (at most 86399). For example, Monday and Wednesday at 02:00 give 3e9
                        // + 6e6 + 7200.
                        return (timeInDays * 1e9) + (daysInBin * 1e6) + TransferGroupSchedule.StartTime.TimeOfDay.TotalSeconds;
                    }

                    // If the frequency is daily, we add the time of the day in seconds to the frequency
                    return (frequency % 1440 == 0) ? (frequency + TransferGroupSchedule.StartTime.TimeOfDay.TotalSeconds) : frequency;
                }
                // Disabled schedules sort before every enabled one.
                return -1;
            }
        }

        /// <summary>
        /// The <see cref="Guid"/> of the transfer group.
        /// </summary>
        public Guid TransferGroupId { get; set; }

        #region TransferGroupSchedule
        /// <summary>
        /// The schedule of the <see cref="TransferGroupItem"/>
        /// </summary>
        public TransferGroupScheduleXml TransferGroupSchedule
        {
            get { return (TransferGroupScheduleXml)GetValue(TransferGroupScheduleProperty); }
            set { SetValue(TransferGroupScheduleProperty, value); }
        }

        /// <summary>
        /// TransferGroupSchedule dependency property
        /// </summary>
        public static readonly DependencyProperty TransferGroupScheduleProperty =
            DependencyProperty.Register(nameof(TransferGroupSchedule), typeof(TransferGroupScheduleXml), typeof(TransferGroupItem));
        #endregion TransferGroupSchedule

        /// <summary>
        /// The Xml describing the criterias associated with the <see cref="TransferGroupItem"/>.
        /// </summary>
        internal TransferGroupCriteriaXml TransferGroupCriteria { get; private set; }

        /// <summary>
        /// Transfer group states
        /// </summary>
        internal IEnumerable<TransferGroupState> TransferGroupStates => m_transferGroupStates.Values;

        /// <summary>
        /// The Xml describing the <see cref="TransferGroupItem"/>.
        /// </summary>
        internal TransferGroupXml TransferGroupXml { get; private set; }

        #region TransferredDataSize
        /// <summary>
        /// The amount of data transfered to the archive
        /// </summary>
        public long TransferredDataSize
        {
            get { return (long)GetValue(TransferredDataSizeProperty); }
            set { SetValue(TransferredDataSizeProperty, value); }
        }

        /// <summary>
        /// TransferredDataSize dependency property
        /// </summary>
        public static readonly DependencyProperty TransferredDataSizeProperty =
            DependencyProperty.Register(nameof(TransferredDataSize), typeof(long), typeof(TransferGroupItem), new PropertyMetadata(0L));
        #endregion TransferredDataSize

        #region TransferStatus
        /// <summary>
        /// Information about the transfer status
        /// </summary>
        public TransferStatusData TransferStatus
        {
            get { return (TransferStatusData)GetValue(TransferStatusProperty); }
            set { SetValue(TransferStatusProperty, value); }
        }

        /// <summary>
        /// TransferStatus dependency property
        /// </summary>
        public static readonly DependencyProperty TransferStatusProperty =
            DependencyProperty.Register(nameof(TransferStatus), typeof(TransferStatusData), typeof(TransferGroupItem));
        #endregion TransferStatus

        #region Type
        /// <summary>
        /// The type of the transfer group
        /// </summary>
        public TransferGroupType Type
        {
            get { return (TransferGroupType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Type dependency property
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(nameof(Type), typeof(TransferGroupType), typeof(TransferGroupItem), new PropertyMetadata(default(TransferGroupType)));
        #endregion Property
        #endregion Properties

        /// <summary>
        /// The default constructor
        /// </summary>
        /// <param name="proxy">The SDK proxy</param>
        public TransferGroupItem(IDatastoreProxy proxy) : this(Guid.Empty, string.Empty, TransferGroupType.Standard, new List<Guid>(), null, proxy)
        {
        }

        /// <summary>
        /// The default constructor given the type
        /// </summary>
        /// <param name="proxy">The SDK proxy</param>
        /// <param name="transferGroupType">The type of the transfer group</param>
        public TransferGroupItem(IDatastoreProxy proxy, TransferGroupType transferGroupType) : this(Guid.Empty, string.Empty, transferGroupType, new List<Guid>(), null, proxy)
        {
        }

        /// <summary>
        /// The default constructor given the transfer group
        /// </summary>
        /// <param name="transferGroup">The transfer group itself</param>
        /// <param name="proxy">The SDK proxy</param>
        public TransferGroupItem(Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOTransferGroup transferGroup, IDatastoreProxy proxy) : this(transferGroup.EntityGuid, transferGroup.Name, transferGroup.TransferGroupType, transferGroup.Sources, transferGroup.Config, proxy)
        {
        }


        /// <summary>
        /// The default constructor
        /// </summary>
        /// <param name="state">The state</param>
        /// <param name="proxy">The SDK proxy</param>
        public TransferGroupItem(TransferGroupState state, IDatastoreProxy proxy) : this(Guid.Empty, string.Empty, TransferGroupType.Standard, new List<Guid>(), null, proxy)
        {
            UpdateState(state);
        }

        /// <summary>
        /// The default constructor
        /// </summary>
        /// <param name="entityGuid">The entity Guid</param>
        /// <param name="name">The name</param>
        /// <param name="type">The type</param>
        /// <param name="sources">The list of sources</param>
        /// <param name="transferGroupXml">The xml</param>
        /// <param name="proxy"></param>
        private TransferGroupItem(Guid entityGuid, string name, TransferGroupType type, IList<Guid> sources, string transferGroupXml, IDatastoreProxy proxy)
        {
            // Each item keeps the proxy passed to its own constructor.
            m_proxy = proxy;

            // TransferStatus must exist before Update, because Update can reach
            // UpdateTransferStatusData through UpdateState.
            TransferStatus = new TransferStatusData();
            TransferGroupId = entityGuid;

            Update(name, type, sources, transferGroupXml);
        }

        /// <summary>
        /// Serializes this instance
        /// </summary>
        public string Serialize()
        {
            return TransferGroupXml.Serialize();
        }

        /// <summary>
        /// Updates the item from another instance
        /// </summary>
        public void Update(Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOTransferGroup transferGroup)
        {
            Update(transferGroup.Name, transferGroup.TransferGroupType, transferGroup.Sources, transferGroup.Config);
        }

        /// <summary>
        /// Updates the item from another instance
        /// </summary>
        public void Update(TransferGroupItem other)
        {
            Update(other.Name, other.Type, other.Sources, other.TransferGroupXml, other.TransferGroupStates);
        }

        /// <summary>
        /// Updates the item from a state
        /// </summary>
        /// <param name="state">The transfer state</param>
        /// <param name="removeAttachedState">
        /// True if the state must be removed fro the transfer group. Used when a transfer group has multiple states
        /// </param>
        public void UpdateState(TransferGroupState state, bool removeAttachedState = false)
        {
            if (state == null)
            {
                return;
            }

            // Keyed by archive source, so a later state for the same source replaces the earlier
            // one instead of adding a duplicate.
            if (m_transferGroupStates.ContainsKey(state.ArchiveSourceId))
            {
                if (removeAttachedState)
                {
                    m_transferGroupStates.Remove(state.ArchiveSourceId);
                }
                else
                {
                    m_transferGroupStates[state.ArchiveSourceId] = state;
                }
            }
            else if (!removeAttachedState)
            {
                m_transferGroupStates.Add(state.ArchiveSourceId, state);
            }
            else
            {
                // Removing a state that was never attached changes nothing, so the aggregates are
                // not recomputed.
                return;
            }

            // On removal the group identity is kept, because the removed state must not overwrite
            // the name or type.
            if (!removeAttachedState)
            {
                TransferGroupId = state.TransferGroupId;
                Type = state.Type;
                Name = state.Name;
            }

            // Aggregates are rebuilt from every remaining state. With no states left, the start
            // and end fall back to DateTime.MaxValue and MinValue, and the status falls back to
            // Disabled.
            UpdateLastTransferTimes();
            UpdateNextTransferStart();
            UpdateTransferredDataSize();
            UpdateLastTransferStatus();
            UpdateTransferStatusData();
        }

        /// <summary>
        /// Check if the schedule of the transfer group is timezone relative
        /// </summary>
        /// <returns>True if the transfer group timezone is relative, false otherwise</returns>
        private bool IsTimeZoneRelative()
        {
            var transferGroup = m_proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOTransferGroup>(TransferGroupId);

            //Check if the transfer group is owned by more than one role
            if (transferGroup != null && transferGroup.Owners.Roles.Count > 1)
            {
                if (TransferGroupSchedule.Enabled && (Type == TransferGroupType.FullTransfer || Type == TransferGroupType.Standard))
                {
                    int frequency = TransferGroupSchedule.Frequency;
                    // Weekly schedules and whole-day frequencies (a multiple of 1440 minutes) run
                    // at a wall-clock time, so their next start depends on the role's timezone.
                    if (TransferGroupSchedule.UseDaysOfWeek || frequency % 1440 == 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Update the item from a string xml
        /// </summary>
        /// <param name="name">Name of the item</param>
        /// <param name="type">Type of the item</param>
        /// <param name="sources">Source IDs</param>
        /// <param name="transferGroupXml">Xml associated with the item</param>
        private void Update(string name, TransferGroupType type, IList<Guid> sources, string transferGroupXml)
        {
            TransferGroupXml transferGroupXmlClass = null;

            try
            {
                // An unparsable or missing XML leaves the object null, so the defaults below are
                // used instead of throwing.
                transferGroupXmlClass = TransferGroupXml.Deserialize(transferGroupXml);
            }
            catch (Exception)
            {
                //Do nothing
            }

            // Existing states are replayed so the aggregates are recomputed for the new name and
            // type.
            Update(name, type, sources, transferGroupXmlClass, TransferGroupStates.ToList());
        }

        /// <summary>
        /// Updates the item from provided information.
        /// </summary>
        /// <param name="name">Name of the transfer group</param>
        /// <param name="type">Type of the transfer group</param>
        /// <param name="sources">Source IDs</param>
        /// <param name="transferGroupXml">The transfer group XML object associated with the item</param>
        /// <param name="states">The transfer group states</param>
        private void Update(string name, TransferGroupType type, IList<Guid> sources, TransferGroupXml transferGroupXml, IEnumerable<TransferGroupState> states)
        {
            //Backwards compatiblity, closed environment
            if (transferGroupXml == null)
            {
                TransferGroupXml = new TransferGroupXml();

                switch (type)
                {
                    case TransferGroupType.Bookmarks:
                    case TransferGroupType.FullTransfer:
                    case TransferGroupType.ArchiveConsolidation:

                        // The default number of simultaneous downloads depends on the type; types
                        // not listed keep the TransferGroupXml default.
                        TransferGroupXml.SimultaneousDownload = 3;
                        break;

                    case TransferGroupType.Standard:

                        TransferGroupXml.SimultaneousDownload = 12;
                        break;
                }
            }
            else
            {
                // A copy is taken, so later edits to this item do not change the instance passed
                // in, such as another item's XML.
                TransferGroupXml = new TransferGroupXml(transferGroupXml);
            }

            TransferGroupCriteria = TransferGroupXml.Criterias;
            TransferGroupSchedule = TransferGroupXml.Schedule;

            Name = name;
            Type = type;
            Sources = new ObservableCollection<Guid>(sources);

            IsEditableTransfer = !IsTemporaryTransfer && (type != TransferGroupType.ArchiveConsolidation || ArchiveTransferConfiguration.Default.ViewArchiveConsolidationTransfer);
            IsDeletableTransfer = !IsTemporaryTransfer && type != TransferGroupType.ArchiveConsolidation;
            IsVisibleTransfer = type != TransferGroupType.ArchiveConsolidation || ArchiveTransferConfiguration.Default.ViewArchiveConsolidationTransfer;

            if (states != null)
            {
                foreach (var state in states)
                {
                    UpdateState(state);
                }
            }
        }

        /// <summary>
        /// Updates LastTransferStart and LastTransferEnd
        /// </summary>
        private void UpdateLastTransferTimes()
        {
            DateTime inactiveLastTransferStart = DateTime.MaxValue,
                     activeLastTransferStart = DateTime.MaxValue,
                     inactiveLastTransferEnd = DateTime.MinValue,
                     activeLastTransferEnd = DateTime.MinValue;

            foreach (var state in m_transferGroupStates.Values)
            {
                if (state.IsActive)
                {
                    if (state.LastTransferStart < activeLastTransferStart)
                    {
                        activeLastTransferStart = state.LastTransferStart;
                    }

                    if (state.LastTransferEnd > activeLastTransferEnd)
                    {
                        activeLastTransferEnd = state.LastTransferEnd;
                    }
                }
                else
                {
                    // Inactive states whose times are still MinValue or MaxValue are ignored as
                    // never set.
                    if (state.LastTransferStart < inactiveLastTransferStart && state.LastTransferStart > DateTime.MinValue)
                    {
                        inactiveLastTransferStart = state.LastTransferStart;
                    }

                    if (state.LastTransferEnd > inactiveLastTransferEnd && state.LastTransferEnd < DateTime.MaxValue)
                    {
                        inactiveLastTransferEnd = state.LastTransferEnd;
                    }
                }

                // If there are no active sources, use the last inactive start and end instead.
                if (activeLastTransferStart == DateTime.MaxValue || (inactiveLastTransferStart > activeLastTransferEnd && inactiveLastTransferStart < activeLastTransferStart))
                {
                    LastTransferStart = inactiveLastTransferStart;
                }
                else
                {
                    LastTransferStart = activeLastTransferStart;
                }

                // Assignment happens inside the loop, so the values set after the final state are
                // the ones that stand.
                LastTransferEnd = activeLastTransferStart < DateTime.MaxValue ? activeLastTransferEnd : inactiveLastTransferEnd;
            }
        }

        /// <summary>
        /// Updates the NextTransferStart
        /// </summary>
        private void UpdateNextTransferStart()
        {
            var earliestTransferStart = DateTime.MaxValue;

            foreach (var state in m_transferGroupStates.Values)
            {
                if (state.NextTransferStart < earliestTransferStart)
                {
                    earliestTransferStart = state.NextTransferStart;
                }
            }

            IsNextTransferRelative = IsTimeZoneRelative();
            // If the schedule is relative, use the schedule's start time on the local day of the next transfer
            if (IsNextTransferRelative)
            {
                // earliestTransferStart is treated as UTC. It stays DateTime.MaxValue when there
                // are no states, and converting that is clamped by ToLocalTime.
                var localTransferTime = earliestTransferStart.ToLocalTime();
                var localTimeStartOfDay = new DateTime(localTransferTime.Year, localTransferTime.Month, localTransferTime.Day, 0, 0, 0, DateTimeKind.Local);

                // Only the hour and minute of the schedule are applied, so seconds in StartTime
                // are dropped.
                localTimeStartOfDay = localTimeStartOfDay
                    .AddHours(TransferGroupSchedule.StartTime.Hour)
                    .AddMinutes(TransferGroupSchedule.StartTime.Minute);

                earliestTransferStart = localTimeStartOfDay.ToUniversalTime();
            }

            NextTransferStart = earliestTransferStart;
        }

        /// <summary>
        /// Updates the LastTransferStatus
        /// </summary>
        private void UpdateLastTransferStatus()
        {
            var status = 0;

            foreach (var state in m_transferGroupStates.Values)
            {
                // The highest numeric status wins, so the enum order sets which state dominates.
                if (state.LastTransferStatus > status)
                {
                    status = state.LastTransferStatus;
                }
            }
            // 0 means no states, or none reported, and is shown as Disabled.
            if (status == 0)
                status = (int)TransferStateStatus.Disabled;

            LastTransferStatus = (TransferStateStatus)status;
        }

        /// <summary>
        /// Updates the transfered data
        /// </summary>
        private void UpdateTransferredDataSize()
        {
            long totalTranfered = 0;

            foreach (var state in m_transferGroupStates.Values)
            {
                totalTranfered += state.TransferredDataSize;
            }

            TransferredDataSize = totalTranfered;
        }

        /// <summary>
        /// Updates the status of the item
        /// </summary>
        private void UpdateTransferStatusData()
        {
            int maxStatus = 0;
            // Progress is the slowest source, starting at 100, so an item with no states reads as
            // complete.
            double minProgress = 100;
            double totalBitrate = 0;

            foreach (TransferGroupState state in m_transferGroupStates.Values)
            {
                if (state.Status > maxStatus)
                {
                    maxStatus = state.Status;
                }

                if (state.Progress < minProgress)
                {
                    minProgress = state.Progress;
                }

                // Bitrates add up, because the sources transfer in parallel.
                totalBitrate += state.Bitrate;
            }
            if (maxStatus == 0)
                maxStatus = (int)TransferStateStatus.Disabled;
            TransferStatus.Update((TransferStateStatus)maxStatus, minProgress, totalBitrate);
        }
    }
}
