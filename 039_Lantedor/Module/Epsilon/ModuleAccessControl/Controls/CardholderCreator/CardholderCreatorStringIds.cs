// Resource numbers of the strings the cardholder creator shows, known by name. The numbers behind the names are
// not in the checkout: only the names the code uses are declared, and no text is written.
namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator
{
    internal enum CardholderID
    {
        CardholderDetails,
        CustomFieldRequired,
        PaperBadgeAddMore,
        PromptSaveFirst,
    }

    internal enum ID
    {
        Import,
        OK,
    }

    internal enum SecurityDeskID
    {
        CardholderActivityReport,
        ItemDeleted,
        ItemModified,
        SaveChanges,
    }

    internal enum VisitorID
    {
        VisitorActivityReport,
    }

    internal enum CredentialID
    {
        Credentials,
    }
}
