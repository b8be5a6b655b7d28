// Written from its callers in 039 (the manual unit enrolment dialog and wizard page): the view a device extension
// offers to take what enrolling one of its units by hand needs.
using System;
using System.Net;

namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public interface IManualEnrollmentControl
    {
        /// <summary>Raised when IsStateValid may have changed.</summary>
        event EventHandler StateChanged;

        /// <summary>True when what was entered suffices to enrol the unit.</summary>
        bool IsStateValid { get; }

        /// <summary>What was entered, as the unit's enrolment information.</summary>
        ManualEnrollmentInfoBase EnrollmentInfo { get; }

        void SetInitialFocus();

        /// <summary>Fills in the address of the unit to enrol (one a discovery found).</summary>
        void SetIPAddress(IPAddress address);
    }
}
