using System;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Epsilon.ModuleAccessControl.Wizards
{
	/// <summary>
	/// DoorDefinition class represents possible inputs and outputs associated to parent Access Control Unit.
	/// </summary>
	public sealed class DoorDefinition : IFlyweight
	{
		#region Properties

		/// <summary>
		/// Door Name
		/// </summary>
		public string DoorName
		{
			get { return m_sDoorName; }
			set { m_sDoorName = value; }
		}

		/// <summary>
		/// Door Partition
		/// </summary>
		public Guid Partition
		{
			get { return m_guidPartition; }
			set { m_guidPartition = value; }
		}

        /// <summary>
        /// Alpha door side definition.
        /// </summary>
		public DoorSideDefinition AlphaDoorSide
		{
            get { return m_oAlphaDoorSide; }
            // A null value is replaced by a fresh empty side, so AlphaDoorSide never returns null.
            set
            {
                if (value == null)
                {
                    m_oAlphaDoorSide = new DoorSideDefinition();
                }
                else
                {
                    m_oAlphaDoorSide = value;
                }  
			}
		}

        /// <summary>
        /// Omega door side definition.
        /// </summary>
		public DoorSideDefinition OmegaDoorSide
		{
            get { return m_oOmegaDoorSide; }
            set
            {
                // A null value is replaced by a fresh empty side, so OmegaDoorSide never returns
                // null.
                if (value == null)
                {
                    m_oOmegaDoorSide = new DoorSideDefinition();
                }
                else
                {
                    m_oOmegaDoorSide = value;
                }
			}
		}
		/// <summary>
		/// Lock Control Guid.
		/// </summary>
		public Guid LockControl
		{
			get { return m_guidLockControl; }
			set { m_guidLockControl = value; }
		}

		/// <summary>
		/// Rex Guid.
		/// </summary>
		public Guid Rex
		{
			get { return m_guidRex; }
			set { m_guidRex = value; }
		}

		/// <summary>
		/// Pullstation Guid.
		/// </summary>
		public Guid PullStation
		{
			get { return m_guidPullStation; }
			set { m_guidPullStation = value; }
		}

		/// <summary>
		/// Door Sensor Guid.
		/// </summary>
		public Guid DoorSensor
		{
			get { return m_guidDoorSensor; }
			set { m_guidDoorSensor = value; }
		}

		/// <summary>
		/// Buzzer guid
		/// </summary>
		public Guid Buzzer
		{
			get { return m_guidBuzzer; }
			set { m_guidBuzzer = value; }
		}
        #endregion

        #region Private members

        /// <summary>
        /// Starts empty rather than null, but the setter accepts null.
        /// </summary>
        private string m_sDoorName = String.Empty;
		/// <summary>
		/// New doors default to the root partition until another one is assigned.
		/// </summary>
		private Guid m_guidPartition = Guids.RootPartition;
		private DoorSideDefinition m_oAlphaDoorSide = new DoorSideDefinition();
		private DoorSideDefinition m_oOmegaDoorSide = new DoorSideDefinition();

		/// <summary>
		/// Guid.Empty is the unassigned default for each input and output of the door.
		/// </summary>
		private Guid m_guidLockControl = Guid.Empty;
		private Guid m_guidRex = Guid.Empty;
        private Guid m_guidPullStation = Guid.Empty;
		private Guid m_guidDoorSensor = Guid.Empty;
		private Guid m_guidBuzzer = Guid.Empty;
		/// <summary>
		/// A new identifier is made per instance and never changes. Two definitions with equal
		/// contents still have distinct identifiers.
		/// </summary>
		private readonly Guid m_guidIdentifier = Guid.NewGuid();
		#endregion

		#region IFlyweight members
		/// <summary>
		/// Identifier implementation used for ListBox control.
		/// </summary>
		public Guid Identifier
		{
			get { return m_guidIdentifier; }
		}

		/// <summary>
		/// Text implementation used by ListBox control for display.
		/// </summary>
		public string Text
		{
			// The display text is the door name itself, so renaming the door changes what the list
			// shows.
			get { return m_sDoorName; }
		}
		#endregion

		/// <summary>
		/// DoorSideDefinition class encompasses the configuration data for a Door Side.
		/// </summary>
		public sealed class DoorSideDefinition
        {
            /// <summary>
            /// Side name.
            /// </summary>
			public string SideName
			{
				get { return m_sSideName; }
				set { m_sSideName = value; }
            }

            /// <summary>
            /// Reader guid.
            /// </summary>
			public Guid Device
			{
				get { return m_guidDevice; }
				set { m_guidDevice = value; }
            }

            /// <summary>
            /// Access control unit guid.
            /// </summary>
			public Guid Unit
			{
				get { return m_guidUnit; }
				set { m_guidUnit = value; }
            }

            /// <summary>
            /// Cardholder guid.
            /// </summary>
			public Guid Cardholder
			{
				get { return m_guidCardholder; }
				set { m_guidCardholder = value; }
            }

            /// <summary>
            /// Event time stamp associated to the configuration.
            /// </summary>
			public DateTime EventTimeStamp
			{
				get { return m_dtEvent; }
				set { m_dtEvent = value; }
			}

            /// <summary>
            /// Flag indicating whether the side was intially set.
            /// </summary>
			public bool InitiallySet
			{
				// This property has no setter. Its value is fixed when the side is constructed.
				get { return m_fInitiallySet; }
            }

            /// <summary>
            /// Device type.
            /// </summary>
			public DeviceType DeviceType
			{
				get { return m_eDeviceType; }
				set { m_eDeviceType = value; }
            }
            #region Private members

            private string m_sSideName = String.Empty;

			private Guid m_guidDevice = Guid.Empty;
			private Guid m_guidUnit = Guid.Empty;
			private Guid m_guidCardholder = Guid.Empty;

			/// <summary>
			/// Each side is stamped with the local time at which it was created, not in UTC.
			/// </summary>
			private DateTime m_dtEvent = DateTime.Now;
			private readonly bool m_fInitiallySet;
			private DeviceType m_eDeviceType;
			#endregion

			public DoorSideDefinition(Guid guidDevice, DeviceType eDeviceType)
            {
                m_guidDevice = guidDevice;
                m_eDeviceType = eDeviceType;
                // True only when a non-empty device was passed in. For example, the empty
                // constructor gives false, and setting Device afterwards does not change the flag.
                m_fInitiallySet = !guidDevice.Equals(Guid.Empty);
            }

			/// <summary>
			/// Empty constructor
			/// </summary>
			public DoorSideDefinition()
				: this(Guid.Empty, DeviceType.Reader)
            {
            }
        }
    }
}
