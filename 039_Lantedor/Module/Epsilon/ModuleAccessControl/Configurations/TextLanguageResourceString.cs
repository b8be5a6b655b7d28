// Resource numbers of the strings the unit synchronization page shows, known by name. The numbers behind the
// names are not in the checkout: only the names the code uses are declared, and no text is written.
namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    internal enum TextLanguageResourceString
    {
        ToBeDefiened_TextString_Common_Automatic,
        ToBeDefiened_TextString_Common_Everyday,
        ToBeDefiened_TextString_Common_Friday,
        ToBeDefiened_TextString_Common_Monday,
        ToBeDefiened_TextString_Common_None,
        ToBeDefiened_TextString_Common_Saturday,
        ToBeDefiened_TextString_Common_Sunday,
        ToBeDefiened_TextString_Common_SynchronizationSettings,
        ToBeDefiened_TextString_Common_Thursday,
        ToBeDefiened_TextString_Common_Tuesday,
        ToBeDefiened_TextString_Common_WarningSynchronizationModeX,
        ToBeDefiened_TextString_Common_Wedenesday,
        ToBeDefiened_TextString_ToBeDefiened_Common_Scheduled,
    }
}
