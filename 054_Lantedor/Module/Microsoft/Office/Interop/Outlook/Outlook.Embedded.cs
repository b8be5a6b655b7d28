// The rest of the embedded (NoPIA) pieces of the mail client's COM type library that VaultPresenter calls to e-mail
// vault snapshots (src/Microsoft/Office/Interop/Outlook holds the first ones). No registry serves the type library;
// the members are reached by dispatch id, so only the called ones are declared. COM does not run here: the job
// ends in GetOutlookApplication, which returns null, and Email reports that no client is available.
#pragma warning disable 1591

namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("00063001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.Application")]
    public interface Application
    {
        [DispId(0x10a)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateItem([In] OlItemType ItemType);
    }

    [ComImport]
    [Guid("00063034-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.MailItem")]
    public interface MailItem
    {
        [DispId(0x37)]
        string Subject { get; set; }

        [DispId(0xf815)]
        Attachments Attachments { get; }

        [DispId(0xf03e)]
        Inspector GetInspector { get; }
    }

    [ComImport]
    [Guid("00063005-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.Inspector")]
    public interface Inspector
    {
        [DispId(0x2113)]
        void Activate();
    }

    [ComImport]
    [Guid("00063007-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.Attachment")]
    public interface Attachment
    {
    }
}

#pragma warning restore 1591
