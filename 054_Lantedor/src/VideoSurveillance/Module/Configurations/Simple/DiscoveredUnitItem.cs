/*
 * Wraps either a unit found by network discovery or the status of a unit being added, and copies
 * its details into dependency properties that a WPF view can bind to. Both public constructors go
 * through a private one that stores the workspace, its datastore proxy and the enrollment service.
 * They then pass their source to UpdateUnit or UpdateAddStatus. UpdateAddStatus copies fields only
 * when no discovered unit is held, checks privileges on the datastore entity, and ends with
 * RefreshStatus, which maps the add result onto DiscoveryStatus. The Equals overloads match by id
 * when both ids are set, and otherwise by address and port.
 */
#region

using System;
using System.Net;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Interfaces.Unit;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Unit;

#endregion

namespace Lantedor.VideoSurveillance.Module.Configurations.Simple
{
    /// <summary>
    ///     Represents an item holding information about a discovered entity
    /// </summary>
    public sealed class DiscoveredUnitItem : DependencyObject, IVideoUnitItem, IEquatable<DiscoveredUnitItem>,
        IEquatable<DiscoveredUnit>, IEquatable<UnitAddStatus>
    {
        #region Constants

        /// <summary>
        ///     CommandPort identifier.
        /// </summary>
        public static readonly DependencyProperty CommandPortProperty =
            DependencyProperty.Register(nameof(CommandPort), typeof(int),
                typeof(DiscoveredUnitItem), new PropertyMetadata(0));

        /// <summary>
        ///     DiscoveryStatus identifier.
        /// </summary>
        public static readonly DependencyProperty DiscoveryStatusProperty =
            DependencyProperty.Register(nameof(DiscoveryStatus), typeof(DiscoveredUnitItemStatus),
                typeof(DiscoveredUnitItem), new PropertyMetadata(DiscoveredUnitItemStatus.Manual));

        /// <summary>
        ///     DisplayGroup identifier.
        /// </summary>
        public static readonly DependencyProperty DisplayGroupProperty =
            DependencyProperty.Register(nameof(DisplayGroup), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     DiscoveryPort identifier.
        /// </summary>
        public static readonly DependencyProperty DiscoveryPortProperty =
            DependencyProperty.Register(nameof(DiscoveryPort), typeof(int),
                typeof(DiscoveredUnitItem), new PropertyMetadata(0));

        /// <summary>
        ///     HardwareVersion identifier.
        /// </summary>
        public static readonly DependencyProperty HardwareVersionProperty =
            DependencyProperty.Register(nameof(HardwareVersion), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     Icon identifier.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(ImageSource),
                typeof(DiscoveredUnitItem), new PropertyMetadata(null));

        /// <summary>
        ///     Id identifier.
        /// </summary>
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register(nameof(Id), typeof(Guid),
                typeof(DiscoveredUnitItem), new PropertyMetadata(Guid.Empty));

        /// <summary>
        ///     IPAddress identifier.
        /// </summary>
        public static readonly DependencyProperty IPAddressProperty =
            DependencyProperty.Register(nameof(IPAddress), typeof(IPAddress),
                typeof(DiscoveredUnitItem), new PropertyMetadata(null));

        /// <summary>
        ///     IpAddressToLong identifier.
        /// </summary>
        public static readonly DependencyProperty IpAddressToLongProperty =
            DependencyProperty.Register(nameof(IpAddressToLong), typeof(long),
                typeof(DiscoveredUnitItem), new PropertyMetadata(0L));

        /// <summary>
        ///     IsAudioSupported identifier.
        /// </summary>
        public static readonly DependencyProperty IsAudioSupportedProperty =
            DependencyProperty.Register(nameof(IsAudioSupported), typeof(bool),
                typeof(DiscoveredUnitItem), new PropertyMetadata(false));

        /// <summary>
        ///     IsChangeCommandPortSupported identifier.
        /// </summary>
        public static readonly DependencyProperty IsChangeCommandPortSupportedProperty =
            DependencyProperty.Register(nameof(IsChangeCommandPortSupported), typeof(bool),
                typeof(DiscoveredUnitItem), new PropertyMetadata(false));

        /// <summary>
        ///     IsChangeDiscoveryPortSupported identifier.
        /// </summary>
        public static readonly DependencyProperty IsChangeDiscoveryPortSupportedProperty =
            DependencyProperty.Register(nameof(IsChangeDiscoveryPortSupported), typeof(bool),
                typeof(DiscoveredUnitItem), new PropertyMetadata(false));

        /// <summary>
        ///     IsChangeIPSupported identifier.
        /// </summary>
        public static readonly DependencyProperty IsChangeIPSupportedProperty =
            DependencyProperty.Register(nameof(IsChangeIPSupported), typeof(bool),
                typeof(DiscoveredUnitItem), new PropertyMetadata(false));

        /// <summary>
        ///     IsFirmwareUpgradeSupported identifier.
        /// </summary>
        public static readonly DependencyProperty IsFirmwareUpgradeSupportedProperty =
            DependencyProperty.Register(nameof(IsFirmwareUpgradeSupported), typeof(bool),
                typeof(DiscoveredUnitItem), new PropertyMetadata(false));

        /// <summary>
        ///     IsIdentifySupported identifier.
        /// </summary>
        public static readonly DependencyProperty IsIdentifySupportedProperty =
            DependencyProperty.Register(nameof(IsIdentifySupported), typeof(bool),
                typeof(DiscoveredUnitItem), new PropertyMetadata(false));

        /// <summary>
        ///     IsRebootSupported identifier.
        /// </summary>
        public static readonly DependencyProperty IsRebootSupportedProperty =
            DependencyProperty.Register(nameof(IsRebootSupported), typeof(bool),
                typeof(DiscoveredUnitItem), new PropertyMetadata(false));

        /// <summary>
        ///     ManufacturerName identifier.
        /// </summary>
        public static readonly DependencyProperty ManufacturerNameProperty =
            DependencyProperty.Register(nameof(ManufacturerName), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     Name identifier.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(nameof(Name), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     ProductType identifier.
        /// </summary>
        public static readonly DependencyProperty ProductTypeProperty =
            DependencyProperty.Register(nameof(ProductType), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     SerialNumber identifier.
        /// </summary>
        public static readonly DependencyProperty SerialNumberProperty =
            DependencyProperty.Register(nameof(SerialNumber), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     SoftwareVersion identifier.
        /// </summary>
        public static readonly DependencyProperty SoftwareVersionProperty =
            DependencyProperty.Register(nameof(SoftwareVersion), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     SSLSupport identifier.
        /// </summary>
        public static readonly DependencyProperty SSLSupportProperty =
            DependencyProperty.Register(nameof(SSLSupport), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        ///     StatusDetails identifier.
        /// </summary>
        public static readonly DependencyProperty StatusDetailsProperty =
            DependencyProperty.Register(nameof(StatusDetails), typeof(string),
                typeof(DiscoveredUnitItem));

        /// <summary>
        ///     Unit identifier.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register(nameof(Unit), typeof(DiscoveredUnit),
                typeof(DiscoveredUnitItem), new PropertyMetadata(null));

        /// <summary>
        ///     UnitAddStatus identifier.
        /// </summary>
        public static readonly DependencyProperty UnitAddStatusProperty =
            DependencyProperty.Register(nameof(UnitAddStatus), typeof(UnitAddStatus),
                typeof(DiscoveredUnitItem), new PropertyMetadata(null));

        /// <summary>
        ///     MacAddress identifier.
        /// </summary>
        public static readonly DependencyProperty MacAddressProperty =
            DependencyProperty.Register(nameof(MacAddress), typeof(string),
                typeof(DiscoveredUnitItem), new PropertyMetadata(null));

        #endregion

        #region Fields

        /// <summary>
        /// Credentials live in plain fields, not dependency properties. The Username and Password
        /// setters also push each new value into Unit and into the add status's AddVideoUnitInfo
        /// when those exist.
        /// </summary>
        private string m_password;
        /// <summary>
        /// Starts as an empty string, set by the private constructor, the same as the password
        /// field.
        /// </summary>
        private string m_username;
        /// <summary>
        /// Held by each instance and set by the private constructor. UpdateAddStatus and
        /// UpdateUnit call through it.
        /// </summary>
        private IUnitEnrollmentService m_unitEnrollmentService;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the Command Port.
        /// </summary>
        public int CommandPort
        {
            // Kept as an int, but ToDiscoveredUnit casts it to ushort when it rebuilds a
            // DiscoveredUnit. UpdateAddStatus fills it from UnitPort only when no discovered unit
            // is held.
            get { return (int)GetValue(CommandPortProperty); }
            private set { SetValue(CommandPortProperty, value); }
        }

        /// <summary>
        ///     Gets the discovery Port.
        /// </summary>
        public int DiscoveryPort
        {
            // Only UpdateUnit sets this, so an item built from an add status keeps the metadata
            // default of 0.
            get { return (int)GetValue(DiscoveryPortProperty); }
            private set { SetValue(DiscoveryPortProperty, value); }
        }

        /// <summary>
        ///     Gets the status.
        /// </summary>
        public DiscoveredUnitItemStatus DiscoveryStatus
        {
            // The setter is public, unlike most properties here. RefreshStatus writes it from add
            // results and progress states, and it starts as Manual through its metadata default.
            get { return (DiscoveredUnitItemStatus)GetValue(DiscoveryStatusProperty); }
            set { SetValue(DiscoveryStatusProperty, value); }
        }

        /// <summary>
        ///     Gets the group in which this entity has been discovered
        /// </summary>
        private string DisplayGroup
        {
            // UpdateUnit and UpdateAddStatus each set this to the TLanguage string for a different
            // fixed key, so the two kinds of item carry different values.
            get { return (string)GetValue(DisplayGroupProperty); }
            set { SetValue(DisplayGroupProperty, value); }
        }

        /// <summary>
        ///     Gets the HardwareVersion.
        /// </summary>
        public string HardwareVersion
        {
            get { return (string)GetValue(HardwareVersionProperty); }
            private set { SetValue(HardwareVersionProperty, value); }
        }

        /// <summary>
        ///     Gets the image to use on the UI.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            private set { SetValue(IconProperty, value); }
        }

        /// <summary>
        ///     Gets the GUID.
        /// </summary>
        public Guid Id
        {
            get { return (Guid)GetValue(IdProperty); }
            private set { SetValue(IdProperty, value); }
        }

        /// <summary>
        ///     Gets the IP address.
        /// </summary>
        public IPAddress IPAddress
        {
            get { return (IPAddress)GetValue(IPAddressProperty); }
            private set { SetValue(IPAddressProperty, value); }
        }

        /// <summary>
        /// Numeric form of the address. UpdateUnit copies it from the unit's IpToLong.
        /// UpdateAddStatus computes it with DiscoveredUnit.GetIpToLong, and only when the address
        /// string parses.
        /// </summary>
        private long IpAddressToLong
        {
            get { return (long)GetValue(IpAddressToLongProperty); }
            set { SetValue(IpAddressToLongProperty, value); }
        }

        /// <summary>
        ///     Gets whether audio is supported.
        /// </summary>
        public bool IsAudioSupported
        {
            // Only set from a discovered unit. Items filled from an add status stay false.
            get { return (bool)GetValue(IsAudioSupportedProperty); }
            private set { SetValue(IsAudioSupportedProperty, value); }
        }

        /// <summary>
        ///     Gets whether the CommandPort is supported.
        /// </summary>
        public bool IsChangeCommandPortSupported
        {
            // UpdateUnit copies this from the discovered unit. UpdateAddStatus copies it from the
            // datastore video unit only when the workspace grants ModifyVideoUnits for this id.
            // Otherwise it stays false.
            get { return (bool)GetValue(IsChangeCommandPortSupportedProperty); }
            private set { SetValue(IsChangeCommandPortSupportedProperty, value); }
        }

        /// <summary>
        ///     Gets whether the discovery port is supported.
        /// </summary>
        public bool IsChangeDiscoveryPortSupported
        {
            // Filled the same way as the command port flag: from the discovered unit, or from the
            // datastore entity under the ModifyVideoUnits privilege.
            get { return (bool)GetValue(IsChangeDiscoveryPortSupportedProperty); }
            private set { SetValue(IsChangeDiscoveryPortSupportedProperty, value); }
        }

        /// <summary>
        ///     Gets whether IP change is supported.
        /// </summary>
        public bool IsChangeIPSupported
        {
            // Filled the same way as the port flags, with the same ModifyVideoUnits privilege gate
            // on the add status path.
            get { return (bool)GetValue(IsChangeIPSupportedProperty); }
            private set { SetValue(IsChangeIPSupportedProperty, value); }
        }

        /// <summary>
        ///     Gets whether the UnitAddStatus is finished.
        /// </summary>
        public bool IsFinished => UnitAddStatus != null && UnitAddStatus.IsFinished;

        /// <summary>
        ///     Gets whether firmware upgrade is supported.
        /// </summary>
        public bool IsFirmwareUpgradeSupported
        {
            // UpdateUnit combines the datastore entity, the enrollment service's CanUpgrade check
            // and the unit's AddUnitSupported flag. UpdateAddStatus copies the entity's flag, and
            // only with the VideoUnitFirmwareUpgrade privilege.
            get { return (bool)GetValue(IsFirmwareUpgradeSupportedProperty); }
            private set { SetValue(IsFirmwareUpgradeSupportedProperty, value); }
        }

        /// <summary>
        ///     Gets whether identify is supported.
        /// </summary>
        public bool IsIdentifySupported
        {
            // Set from the discovered unit, or from the datastore video unit under
            // ModifyVideoUnits. Default false.
            get { return (bool)GetValue(IsIdentifySupportedProperty); }
            private set { SetValue(IsIdentifySupportedProperty, value); }
        }

        /// <summary>
        ///     Gets whether reboot is supported.
        /// </summary>
        public bool IsRebootSupported
        {
            // The setter is public, unlike the other capability flags. UpdateUnit asks the
            // enrollment service. UpdateAddStatus uses the video unit's flag under
            // ResetVideoUnits, or for an access control unit the ResetAccessControlUnits privilege
            // alone.
            get { return (bool)GetValue(IsRebootSupportedProperty); }
            set { SetValue(IsRebootSupportedProperty, value); }
        }

        /// <summary>
        ///     Gets whether the unit has been added successfully.
        /// </summary>
        public bool IsSuccess => UnitAddStatus != null && UnitAddStatus.IsSuccess;

        /// <summary>
        ///     Gets whether the unit is in the system.
        /// </summary>
        public bool IsUnitInSystem => (Unit != null && Unit.IsUnitInSystem) || (UnitAddStatus != null && UnitAddStatus.IsSuccess);

        /// <summary>
        ///     Gets the manufacturer's name.
        /// </summary>
        public string ManufacturerName
        {
            // On the add status path this comes from AddVideoUnitInfo. If that name is empty, the
            // enrollment service looks it up from the extension id.
            get { return (string)GetValue(ManufacturerNameProperty); }
            private set { SetValue(ManufacturerNameProperty, value); }
        }

        /// <summary>
        ///     Gets the name.
        /// </summary>
        public string Name
        {
            // When an add status has no entity name, this becomes Description and
            // DescriptionAddress joined by one space. For example, description D and address A
            // give "D A".
            get { return (string)GetValue(NameProperty); }
            private set { SetValue(NameProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the password.
        /// </summary>
        public string Password
        {
            // Returns the backing field, which is not kept in sync if Unit.Password is changed
            // elsewhere.
            get { return m_password; }
            set
            {
                // The field is written first, so the getter shows the new value even when neither
                // Unit nor an AddVideoUnitInfo exists.
                m_password = value;
                // Writes through to the held discovered unit, so ToDiscoveredUnit, which returns
                // that same instance, carries the new password.
                if (Unit != null)
                {
                    Unit.Password = value;
                }

                // Only an AddVideoUnitInfo carries credentials here. Any other UnitInfo type is
                // left alone.
                if (UnitAddStatus != null && UnitAddStatus.UnitInfo is AddVideoUnitInfo tempAddVideoUnitInfo)
                {
                    tempAddVideoUnitInfo.Password = value;
                }
            }
        }

        /// <summary>
        ///     Gets the ProductType.
        /// </summary>
        public string ProductType
        {
            // Only set from a discovered unit. Items built from an add status keep the empty
            // default.
            get { return (string)GetValue(ProductTypeProperty); }
            private set { SetValue(ProductTypeProperty, value); }
        }

        /// <summary>
        ///     Gets the SerialNumber.
        /// </summary>
        public string SerialNumber
        {
            // Copied from a discovered unit only. The empty default stays for add status items.
            get { return (string)GetValue(SerialNumberProperty); }
            private set { SetValue(SerialNumberProperty, value); }
        }

        /// <summary>
        ///     Gets the firmware or software version.
        /// </summary>
        public string SoftwareVersion
        {
            // Copied from a discovered unit only. The empty default stays for add status items.
            get { return (string)GetValue(SoftwareVersionProperty); }
            private set { SetValue(SoftwareVersionProperty, value); }
        }

        /// <summary>
        ///     Gets if this unit supports secure communication or not.
        /// </summary>
        public string SSLSupport
        {
            // Held as a string, not a flag. It is copied unchanged from the discovered unit and
            // back in ToDiscoveredUnit.
            get { return (string)GetValue(SSLSupportProperty); }
            private set { SetValue(SSLSupportProperty, value); }
        }

        /// <summary>
        ///     Gets the additional status detail, if an error occurred during the front-end communication.
        /// </summary>
        public string StatusDetails
        {
            // No metadata default is given, so it starts as null. RefreshStatus overwrites it only
            // with a non-empty status, so an earlier message stays when a later status is empty.
            get { return (string)GetValue(StatusDetailsProperty); }
            private set { SetValue(StatusDetailsProperty, value); }
        }

        /// <summary>
        ///     Gets the DiscoveredUnit.
        /// </summary>
        public DiscoveredUnit Unit
        {
            // A held unit takes precedence over the add status. Equals compares through it first,
            // ToDiscoveredUnit returns it as is, and UpdateAddStatus skips copying fields while it
            // is set.
            get { return (DiscoveredUnit)GetValue(UnitProperty); }
            private set { SetValue(UnitProperty, value); }
        }

        /// <summary>
        ///     Gets the UnitType.
        /// </summary>
        public UnitType UnitType { get; private set; }

        /// <summary>
        ///     Gets the add status.
        /// </summary>
        public UnitAddStatus UnitAddStatus
        {
            // Its null state is what IsFinished, IsSuccess and IsUnitInSystem test before reading
            // its flags.
            get { return (UnitAddStatus)GetValue(UnitAddStatusProperty); }
            private set { SetValue(UnitAddStatusProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the username.
        /// </summary>
        public string Username
        {
            // Returns the backing field, which starts empty and changes only through this setter.
            get { return m_username; }
            set
            {
                // Stored before the write-through, so the getter is correct even when there is no
                // Unit or AddVideoUnitInfo.
                m_username = value;
                if (Unit != null)
                {
                    // Keeps the held discovered unit's username in step, because ToDiscoveredUnit
                    // returns that instance.
                    Unit.Username = value;
                }

                // Only an AddVideoUnitInfo receives the username. Note that its property is
                // spelled UserName.
                if (UnitAddStatus != null && UnitAddStatus.UnitInfo is AddVideoUnitInfo tempAddVideoUnitInfo)
                {
                    tempAddVideoUnitInfo.UserName = value;
                }
            }
        }

        /// <summary>
        /// Gets the MacAddress
        /// </summary>
        public string MacAddress
        {
            // Defaults to null, unlike the other string properties, which default to empty. Only
            // UpdateUnit sets it.
            get { return (string)GetValue(MacAddressProperty); }
            private set { SetValue(MacAddressProperty, value); }
        }

        /// <summary>
        ///     Gets the proxy.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        /// <summary>
        ///     Gets the workspace.
        /// </summary>
        private IWorkspace Workspace { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DiscoveredUnitItem" /> class.
        /// </summary>
        public DiscoveredUnitItem(IWorkspace workspace, DiscoveredUnit unit, IUnitEnrollmentService unitEnrollmentService)
            : this(workspace, unitEnrollmentService)
        {
            // The caller must pass a non-null unit. UpdateUnit skips a null one, but the next line
            // reads unit.UnitType.
            UpdateUnit(unit);
            // Set after UpdateUnit, so UpdateUnit does not depend on UnitType.
            UnitType = unit.UnitType;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DiscoveredUnitItem" /> class.
        /// </summary>
        public DiscoveredUnitItem(IWorkspace workspace, IUnitAddStatus unitAddStatus,
            IUnitEnrollmentService unitEnrollmentService)
            : this(workspace, unitEnrollmentService)
        {
            // Only the concrete UnitAddStatus type is handled. Any other IUnitAddStatus leaves the
            // item empty, with UnitType at its default and DiscoveryStatus at Manual.
            if (unitAddStatus is UnitAddStatus addStatus)
            {
                // Runs before UnitType is set. UpdateAddStatus does not read UnitType, so the
                // order does not matter here.
                UpdateAddStatus(addStatus);
                UnitType = UnitType.VideoUnit;
            }
        }

        /// <summary>
        ///     Private constructor common for the other constructors.
        /// </summary>
        private DiscoveredUnitItem(IWorkspace workspace, IUnitEnrollmentService unitEnrollmentService)
        {
            // With a null workspace, Proxy stays null. UpdateAddStatus then skips its datastore
            // lookup.
            Workspace = workspace;
            if (workspace != null)
            {
                Proxy = workspace.Proxy;
            }

            // Each item keeps the enrollment service passed to its own constructor.
            m_unitEnrollmentService = unitEnrollmentService;

            // Both credentials start as empty strings, so they do not read as null before a source
            // assigns them.
            m_username = string.Empty;
            m_password = string.Empty;
        }
        #endregion

        #region Implementation

        /// <inheritdoc />
        public bool Equals(DiscoveredUnit other)
        {
            // A null argument never matches.
            if (other == null)
            {
                return false;
            }

            // A held discovered unit decides on its own, using DiscoveredUnit's equality. The add
            // status is not consulted.
            if (Unit != null)
            {
                return Unit.Equals(other);
            }

            if (UnitAddStatus != null)
            {
                // Ids are compared only when both are non-empty. If either is empty, the check
                // falls through to the address test.
                if (UnitAddStatus.UnitId != Guid.Empty && other.Id != Guid.Empty)
                {
                    return UnitAddStatus.UnitId == other.Id;
                }

                // The add status address must equal other.Ip.ToString() exactly. A UnitPort of 0
                // matches any port; otherwise it must equal the command or discovery port. For
                // example, address A with port 0 matches any unit at A, while port 80 needs one of
                // its ports to be 80.
                return !string.IsNullOrEmpty(UnitAddStatus.UnitAddress) &&
                    other.Ip != null &&
                    UnitAddStatus.UnitAddress.Equals(other.Ip.ToString()) &&
                    (UnitAddStatus.UnitPort == 0 || UnitAddStatus.UnitPort == other.CommandPort ||
                        UnitAddStatus.UnitPort == other.DiscoveryPort);
            }

            // Neither a unit nor an add status is held, so nothing can match.
            return false;
        }

        /// <inheritdoc />
        public bool Equals(UnitAddStatus other)
        {
            // A null argument never matches.
            if (other == null)
            {
                return false;
            }

            // The cast picks UnitAddStatus's IUnitAddStatus equality overload for the comparison.
            if (UnitAddStatus != null)
            {
                return UnitAddStatus.Equals((IUnitAddStatus)other);
            }

            if (Unit != null)
            {
                // Uses the same id-then-address rule as the DiscoveredUnit overload, with the
                // roles swapped: the held Unit supplies the id, Ip and ports.
                if (Unit.Id != Guid.Empty && other.UnitId != Guid.Empty)
                {
                    return Unit.Id == other.UnitId;
                }

                // Address and port matching: the string must equal Unit.Ip.ToString(), and a
                // UnitPort of 0 accepts any port.
                return !string.IsNullOrEmpty(other.UnitAddress) &&
                    Unit.Ip != null &&
                    other.UnitAddress.Equals(Unit.Ip.ToString()) &&
                    (other.UnitPort == 0 || other.UnitPort == Unit.CommandPort || other.UnitPort == Unit.DiscoveryPort);
            }

            // An item holding neither source never equals an add status.
            return false;
        }

        /// <inheritdoc />
        public bool Equals(DiscoveredUnitItem other)
        {
            // Checks like-for-like pairs first, then mixed pairs through the other overloads. If
            // either item holds neither source, the result is false.
            if (other != null)
            {
                if (Unit != null && other.Unit != null)
                {
                    // When both sides hold discovered units, that comparison alone decides, even
                    // if both also hold add statuses.
                    return Unit.Equals(other.Unit);
                }

                if (UnitAddStatus != null && other.UnitAddStatus != null)
                {
                    // The cast selects the IUnitAddStatus overload on the held status.
                    return UnitAddStatus.Equals((IUnitAddStatus)other.UnitAddStatus);
                }

                if (Unit != null && other.UnitAddStatus != null)
                {
                    // At this point this item's UnitAddStatus must be null, or the previous branch
                    // would have returned. So Equals(UnitAddStatus) reaches its Unit-based test.
                    return Equals(other.UnitAddStatus);
                }

                if (UnitAddStatus != null && other.Unit != null)
                {
                    // Here this item's Unit must be null, since a held Unit with other.Unit set
                    // would have returned at the first branch. So Equals(DiscoveredUnit) uses the
                    // add status test.
                    return Equals(other.Unit);
                }
            }

            return false;
        }

        /// <inheritdoc />
        public int GetHashCode(DiscoveredUnitItem obj)
        {
            // Hashes the item passed in, not this instance. Only a discovered unit's non-empty id
            // contributes.
            if (obj.Unit != null && obj.Unit.Id != Guid.Empty)
            {
                return obj.Unit.Id.GetHashCode();
            }

            // Items built from add statuses, or with an empty unit id, all share the hash of
            // Guid.Empty.
            return Guid.Empty.GetHashCode();
        }

        /// <summary>
        ///     Refresh the current unit with the latest information
        /// </summary>
        /// <param name="unitAddStatus">The unit's Addition status.</param>
        public void RefreshStatus(UnitAddStatus unitAddStatus)
        {
            // AddInProgress together with the Adding state maps straight to Adding. A finished
            // result goes through the first switch. AddInProgress with any other progress state
            // goes through the second switch.
            if (unitAddStatus.Result == AddUnitResultsAction.AddResult.AddInProgress &&
                unitAddStatus.ProgressState == ManualUnitEnrollmentState.Adding)
            {
                DiscoveryStatus = DiscoveredUnitItemStatus.Adding;
            }
            else if (unitAddStatus.Result != AddUnitResultsAction.AddResult.AddInProgress)
            {
                // Results fall into groups: success gives Added, already present gives
                // AlreadyAdded, bad credentials give InvalidCredentials, the creation and path
                // failures below give Manual, and the listed failures give Error.
                switch (unitAddStatus.Result)
                {
                    case AddUnitResultsAction.AddResult.Succeed:
                        DiscoveryStatus = DiscoveredUnitItemStatus.Added;
                        break;
                    case AddUnitResultsAction.AddResult.UnityUnitAlreadyExist:
                    case AddUnitResultsAction.AddResult.UnitAlreadyExist:
                        DiscoveryStatus = DiscoveredUnitItemStatus.AlreadyAdded;
                        break;
                    case AddUnitResultsAction.AddResult.InvalidCredentials:
                        DiscoveryStatus = DiscoveredUnitItemStatus.InvalidCredentials;
                        break;
                    case AddUnitResultsAction.AddResult.CannotBuildUnitPath:
                    case AddUnitResultsAction.AddResult.CannotConnectWithProvidedCredentials:
                    case AddUnitResultsAction.AddResult.ManualCreationAuthenticationFailure:
                    case AddUnitResultsAction.AddResult.ManualCreationIncompatibleUnity:
                    case AddUnitResultsAction.AddResult.ManualCreationNoUnitExtensionFound:
                    case AddUnitResultsAction.AddResult.ManualCreationSystemFailure:
                    case AddUnitResultsAction.AddResult.ManualCreationUnknownType:
                    case AddUnitResultsAction.AddResult.EntitiesNotFoundForEnrollment:
                        // These results map to Manual, the same value a new item starts with.
                        DiscoveryStatus = DiscoveredUnitItemStatus.Manual;
                        break;
                    case AddUnitResultsAction.AddResult.CameraNotActivated:
                    case AddUnitResultsAction.AddResult.Cancelled:
                    case AddUnitResultsAction.AddResult.Failed:
                    case AddUnitResultsAction.AddResult.FirmwareUpdateNeeded:
                    case AddUnitResultsAction.AddResult.ManualCreationCannotConnectUnit:
                    case AddUnitResultsAction.AddResult.ManualCreationGenericFailure:
                    case AddUnitResultsAction.AddResult.ManualCreationUnitExtensionStub:
                    case AddUnitResultsAction.AddResult.Unknown:
                    case AddUnitResultsAction.AddResult.UnknownHardwareType:
                    case AddUnitResultsAction.AddResult.UPnPConnectionTimeout:
                        // Every listed failure, including Cancelled and Unknown, is shown as
                        // Error.
                        DiscoveryStatus = DiscoveredUnitItemStatus.Error;
                        break;
                    default:
                        // Any result not listed above becomes New.
                        DiscoveryStatus = DiscoveredUnitItemStatus.New;
                        break;
                }
            }
            else
            {
                // Progress states not listed here leave DiscoveryStatus unchanged.
                switch (unitAddStatus.ProgressState)
                {
                    case ManualUnitEnrollmentState.Adding:
                    case ManualUnitEnrollmentState.Manual:
                    case ManualUnitEnrollmentState.Rebooting:
                        DiscoveryStatus = DiscoveredUnitItemStatus.Adding;
                        break;
                    case ManualUnitEnrollmentState.Complete:
                        DiscoveryStatus = DiscoveredUnitItemStatus.Added;
                        break;
                    case ManualUnitEnrollmentState.NotSetup:
                        DiscoveryStatus = DiscoveredUnitItemStatus.Error;
                        break;
                }
            }

            // An empty or null status keeps the previous StatusDetails.
            if (!string.IsNullOrEmpty(unitAddStatus.Status))
            {
                StatusDetails = unitAddStatus.Status;
            }
        }

        /// <summary>
        ///     Converts the DiscoveredUnitItem to DiscoveredUnit.
        /// </summary>
        public DiscoveredUnit ToDiscoveredUnit()
        {
            // Returns the held instance itself, not a copy, so changes made by the caller affect
            // this item's Unit.
            if (Unit != null)
            {
                return Unit;
            }

            // Always built as a video unit with this item's Id, whatever the UnitType property
            // holds. The ports are narrowed to ushort.
            var discoveredUnit = new DiscoveredUnit(Id, UnitType.VideoUnit)
            {
                Ip = IPAddress,
                Name = Name,
                Icon = Icon,
                CommandPort = (ushort)CommandPort,
                DiscoveryPort = (ushort)DiscoveryPort,
                HardwareVersion = HardwareVersion,
                SupportsAudio = IsAudioSupported,
                ChangeCommandPortSupported = IsChangeCommandPortSupported,
                ChangeDiscoveryPortSupported = IsChangeDiscoveryPortSupported,
                ChangeIPSupported = IsChangeIPSupported,
                IdentifySupported = IsIdentifySupported,
                RebootSupported = IsRebootSupported,
                ManufacturerName = ManufacturerName,
                ProductType = ProductType,
                SerialNumber = SerialNumber,
                SoftwareVersion = SoftwareVersion,
                SSLSupport = SSLSupport,
                Username = Username,
                Password = Password
            };

            // The extension id is only available from an AddVideoUnitInfo. Otherwise it stays at
            // the DiscoveredUnit default.
            if (UnitAddStatus != null && UnitAddStatus.UnitInfo is AddVideoUnitInfo addVideoUnitInfo)
            {
                discoveredUnit.ExtensionId = addVideoUnitInfo.ExtensionId;
            }

            return discoveredUnit;
        }

        /// <summary>
        ///     Updates the add status.
        /// </summary>
        public void UpdateAddStatus(UnitAddStatus unitAddStatus)
        {
            // Stored before the null check, so passing null clears the status but leaves every
            // copied field and DiscoveryStatus as they were.
            UnitAddStatus = unitAddStatus;

            if (UnitAddStatus != null)
            {
                // Fields belonging to a held discovered unit are not overwritten. DisplayGroup and
                // DiscoveryStatus are updated either way.
                if (Unit == null)
                {
                    // UnitPort goes to CommandPort only. DiscoveryPort is not touched.
                    CommandPort = UnitAddStatus.UnitPort;
                    // Prefers the entity name. Without one, it joins Description and
                    // DescriptionAddress with a space.
                    Name = string.IsNullOrEmpty(UnitAddStatus.DescriptionEntityName)
                        ? string.Format("{0} {1}", UnitAddStatus.Description, UnitAddStatus.DescriptionAddress)
                        : UnitAddStatus.DescriptionEntityName;
                    Icon = UnitAddStatus.Image;
                    Id = UnitAddStatus.UnitId;
                    // If UnitAddress does not parse, IPAddress and IpAddressToLong keep their
                    // previous values.
                    if (IPAddress.TryParse(UnitAddStatus.UnitAddress, out var address))
                    {
                        IPAddress = address;
                        IpAddressToLong = DiscoveredUnit.GetIpToLong(IPAddress);
                    }

                    // The credential, manufacturer and extension data all depend on UnitInfo being
                    // an AddVideoUnitInfo.
                    var addVideoUnitInfo = UnitAddStatus.UnitInfo as AddVideoUnitInfo;
                    if (addVideoUnitInfo != null)
                    {
                        // UnitAddStatus is already set, so these setters write the same values
                        // back into this AddVideoUnitInfo.
                        Username = addVideoUnitInfo.UserName;
                        Password = addVideoUnitInfo.Password;
                        // An empty manufacturer name is looked up by extension id through this
                        // item's service.
                        if (string.IsNullOrEmpty(addVideoUnitInfo.ManufacturerName))
                        {
                            ManufacturerName =
                                m_unitEnrollmentService.GetManufacturerName(addVideoUnitInfo.ExtensionId);
                        }
                        else
                        {
                            ManufacturerName = addVideoUnitInfo.ManufacturerName;
                        }
                    }

                    // The datastore lookup needs a non-empty id and both Workspace and Proxy.
                    // Without them the capability flags keep their current values.
                    if (Id != Guid.Empty && Workspace != null && Proxy != null)
                    {
                        var entity = Proxy.EntityManager.GetEntity<IBOUnit>(Id);

                        if (entity is IBOVideoUnit videoUnit)
                        {
                            // Each capability group has its own privilege check against this id. A
                            // missing privilege leaves that flag unchanged.
                            if (Workspace.Privileges.HasPrivilege(Id, Privilege.ModifyVideoUnits))
                            {
                                IsChangeCommandPortSupported = videoUnit.SupportsChangeCommandPort;
                                IsChangeDiscoveryPortSupported = videoUnit.SupportsChangeDiscoveryPort;
                                IsChangeIPSupported = videoUnit.SupportsChangeIP;
                                IsIdentifySupported = videoUnit.SupportsIdentify;
                            }

                            // Firmware upgrade has its own privilege, separate from
                            // ModifyVideoUnits.
                            if (Workspace.Privileges.HasPrivilege(Id, Privilege.VideoUnitFirmwareUpgrade))
                            {
                                IsFirmwareUpgradeSupported = videoUnit.SupportsFirmwareUpgrade;
                            }

                            // Reboot follows the entity flag only when ResetVideoUnits is granted.
                            if (Workspace.Privileges.HasPrivilege(Id, Privilege.ResetVideoUnits))
                            {
                                IsRebootSupported = videoUnit.SupportsReboot;
                            }
                        }
                        else if (entity != null && ((IBOEntity)entity).Type == EntityType.AccessControlUnit)
                        {
                            // For an access control entity only the reboot flag is set. It depends
                            // on the privilege alone, not on any entity capability.
                            IsRebootSupported =
                                Workspace.Privileges.HasPrivilege(Id, Privilege.ResetAccessControlUnits);
                        }
                    }
                }

                // The group label is the TLanguage string for a fixed key, which differs from the
                // one UpdateUnit uses.
                DisplayGroup = TLanguage.GetString(5527);
                // RefreshStatus runs last, so DiscoveryStatus and StatusDetails follow the status
                // just stored.
                RefreshStatus(UnitAddStatus);
            }
        }

        /// <summary>
        ///     Updates the unit.
        /// </summary>
        public void UpdateUnit(DiscoveredUnit unit)
        {
            // Passing null clears Unit but leaves every copied field, and DisplayGroup, as they
            // were.
            Unit = unit;

            if (Unit != null)
            {
                // Unlike the add status path, every field is copied whether or not an add status
                // is also held.
                CommandPort = Unit.CommandPort;
                DiscoveryPort = Unit.DiscoveryPort;
                HardwareVersion = Unit.HardwareVersion;
                Icon = Unit.Icon;
                Id = Unit.Id;
                IPAddress = Unit.Ip;
                // Taken from the unit's own precomputed value, not recomputed from Ip.
                IpAddressToLong = Unit.IpToLong;
                IsAudioSupported = Unit.SupportsAudio;
                IsChangeCommandPortSupported = Unit.ChangeCommandPortSupported;
                IsChangeDiscoveryPortSupported = Unit.ChangeDiscoveryPortSupported;
                IsChangeIPSupported = Unit.ChangeIPSupported;
                IsIdentifySupported = Unit.IdentifySupported;
                ManufacturerName = Unit.ManufacturerName;
                Name = Unit.Name;
                ProductType = Unit.ProductType;
                SerialNumber = Unit.SerialNumber;
                SoftwareVersion = Unit.SoftwareVersion;
                SSLSupport = Unit.SSLSupport;
                // These go through the setters, which also write the values back into Unit and
                // into any AddVideoUnitInfo held by UnitAddStatus.
                Username = Unit.Username;
                Password = Unit.Password;
                MacAddress = Unit.MacAddress;
                // Units not yet in the system are checked with Guid.Empty, so both the datastore
                // lookup and CanUpgrade receive an empty id.
                var id = unit.IsUnitInSystem ? unit.Id : Guid.Empty;
                var success = true;
                // This path needs Proxy to be set, which means the item must have been built with
                // a non-null workspace.
                var entity = Proxy.EntityManager.GetEntity<IBOVideoUnit>(id);
                // Firmware upgrade is offered only when all three checks pass: no datastore entity
                // reports it unsupported, the enrollment service's CanUpgrade agrees, and the unit
                // supports being added. For example, if the lookup returns null, CanUpgrade is
                // true and AddUnitSupported is true, the flag becomes true.
                if ((entity != null && !entity.SupportsFirmwareUpgrade) ||
                    !m_unitEnrollmentService.CanUpgrade(id, unit.ExtensionId, unit.Ip, unit.CommandPort,
                        unit.FirmwareUpgradeSupported) || !unit.AddUnitSupported)
                {
                    success = false;
                }

                // On this path the flag ignores the VideoUnitFirmwareUpgrade privilege that
                // UpdateAddStatus checks.
                IsFirmwareUpgradeSupported = success;
                // The enrollment service decides reboot support from the whole unit, with no
                // privilege check here.
                IsRebootSupported = m_unitEnrollmentService.CanRebootUnit(unit);
                // Sets the label for discovered items, a different TLanguage key from the one
                // UpdateAddStatus uses.
                DisplayGroup = TLanguage.GetString(335);
            }
        }

        #endregion
    }
}
