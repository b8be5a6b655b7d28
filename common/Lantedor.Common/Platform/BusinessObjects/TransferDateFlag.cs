// Written from its caller in 054 (ManualTransferDlg.DaysOfWeek: the days a transfer group runs on).
using System;

namespace Lantedor.Platform.BusinessObjects
{
    /// <summary>Days of the week, combined.</summary>
    [Flags]
    public enum TransferDateFlag
    {
        None = 0,
        Sunday = 1 << 0,
        Monday = 1 << 1,
        Tuesday = 1 << 2,
        Wednesday = 1 << 3,
        Thursday = 1 << 4,
        Friday = 1 << 5,
        Saturday = 1 << 6,
    }
}
