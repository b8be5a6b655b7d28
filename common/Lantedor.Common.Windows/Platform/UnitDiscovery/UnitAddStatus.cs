using System;
using System.Net;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.Unit;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.Platform.UnitDiscovery
{
    /// <summary>Where one unit's enrolment stands: what an enroller reports to the enrolment tool.</summary>
    public class UnitAddStatus : IUnitAddStatus
    {
        private readonly IDatastoreProxy m_proxy;

        public UnitAddStatus(IDatastoreProxy proxy)
        {
            m_proxy = proxy;
        }

        /// <summary>The unit created, once it is.</summary>
        public Guid Guid { get; set; }
        public Guid UnitId { get; set; }
        public EntityType Type { get; set; }
        public string Name { get; set; }
        public AddUnitInfo UnitInfo { get; set; }
        public ImageSource Image { get; set; }
        public UnitEndPointType EndPointType { get; set; }
        public string UnitAddress { get; set; }
        public ushort UnitPort { get; set; }
        public string SerialPort { get; set; }
        public ManualUnitEnrollmentState ProgressState { get; set; }
        public string Status { get; set; }
        public AddUnitResultsAction.AddResult Result { get; set; }
        public bool IsFinished { get; set; }
        public bool IsSuccess { get; set; }
        public bool HasWarning { get; set; }
        /// <summary>True when the unit already belongs to another role.</summary>
        public bool DifferentOwner { get; set; }
        /// <summary>The results of the unit's children; a warning when one failed.</summary>
        public System.Collections.Generic.List<EntityAddResult> ChildrenAddResults { get; set; } = new System.Collections.Generic.List<EntityAddResult>();

        /// <summary>The unit as the list names it: its name and where it is reached.</summary>
        public string DescriptionName { get; private set; }

        /// <summary>The name of the unit's entity in the list.</summary>
        public string DescriptionEntityName { get; set; }

        /// <summary>Builds <see cref="DescriptionName"/> from the name and the end point (the created unit's name once it exists).</summary>
        public void UpdateDescription()
        {
            string name = Name;
            var entity = Guid != Guid.Empty && m_proxy != null ? m_proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(Guid) : null;
            if (entity != null)
                name = entity.Name;

            string endPoint = EndPointType == UnitEndPointType.Serial ? SerialPort : string.IsNullOrEmpty(UnitAddress) ? null : UnitAddress + ":" + UnitPort;
            DescriptionName = string.IsNullOrEmpty(endPoint) ? name : string.IsNullOrEmpty(name) ? endPoint : name + " (" + endPoint + ")";
            Description = name;
            DescriptionAddress = endPoint;
        }

        /// <summary>The two parts of <see cref="DescriptionName"/>: the unit's name, and where it is reached.</summary>
        public string Description { get; private set; }
        public string DescriptionAddress { get; private set; }

        /// <summary>True when the other status is about the same unit; by default only the same status is.</summary>
        public virtual bool Equals(IUnitAddStatus other)
        {
            return ReferenceEquals(this, other);
        }

        // Used by 039's enroller: one row per warning of a unit, each a copy of the unit's row.
        /// <summary>A copy of the other status (its end point, progress, result and description), of the same proxy.</summary>
        public UnitAddStatus(UnitAddStatus other)
            : this(other.m_proxy)
        {
            Guid = other.Guid;
            UnitId = other.UnitId;
            Type = other.Type;
            Name = other.Name;
            UnitInfo = other.UnitInfo;
            Image = other.Image;
            EndPointType = other.EndPointType;
            UnitAddress = other.UnitAddress;
            UnitPort = other.UnitPort;
            SerialPort = other.SerialPort;
            ProgressState = other.ProgressState;
            Status = other.Status;
            Result = other.Result;
            IsFinished = other.IsFinished;
            IsSuccess = other.IsSuccess;
            HasWarning = other.HasWarning;
            DifferentOwner = other.DifferentOwner;
            ChildrenAddResults = new System.Collections.Generic.List<EntityAddResult>(other.ChildrenAddResults);
            DescriptionEntityName = other.DescriptionEntityName;
            UpdateDescription();
        }
    }
}
