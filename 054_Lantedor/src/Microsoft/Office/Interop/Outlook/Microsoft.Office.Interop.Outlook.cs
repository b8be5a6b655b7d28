#pragma warning disable 1591

namespace Microsoft.Office.Interop.Outlook
{

    #region Enumerations

    #region OlItemType

    /// <summary>
    /// Special note, cf : http://msdn.microsoft.com/en-us/library/office/ff869259(v=office.12).aspx
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
    public enum OlItemType
    {
        /// <summary>
        /// Members up to olDistributionListItem take implicit values 0 through 7, so their order
        /// fixes the numbers sent to Outlook.
        /// </summary>
        olMailItem,
        olAppointmentItem,
        olContactItem,
        olTaskItem,
        olJournalItem,
        olNoteItem,
        olPostItem,
        olDistributionListItem,
        /// <summary>
        /// The explicit 11 and 12 skip 8 to 10, so inserting members above this line would not
        /// shift these two.
        /// </summary>
        olMobileItemSMS = 11,
        olMobileItemMMS = 12,
    }

    #endregion

    #region OlAttachmentType

    [System.Runtime.InteropServices.TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlAttachmentType")]
    public enum OlAttachmentType
    {
        /// <summary>
        /// Values are explicit and non-contiguous, so reordering members does not change what they
        /// mean to Outlook.
        /// </summary>
        olByValue = 1,
        olByReference = 4,
        olEmbeddeditem = 5,
        olOLE = 6,
    }

    #endregion

    #endregion

    #region Interfaces

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("0006303C-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Reflection.DefaultMember("Item")]
    public interface Attachments : System.Collections.IEnumerable
    {
        /// <summary>
        /// Calls go through dispatch id 0x65 (101). Each object argument is marshalled as a
        /// VARIANT, and only Source is required.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0x65)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Attachment Add([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Source, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Type, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Position, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object DisplayName);
    }

    #endregion

}

#pragma warning restore 1591
