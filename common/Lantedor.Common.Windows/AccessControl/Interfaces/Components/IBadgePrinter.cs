using System;
using System.Windows.Documents;
using Lantedor.AccessControl.Credentials;

namespace Lantedor.AccessControl.Interfaces.Components
{
    /// <summary>A workspace component that prints badges (and may encode or read the card while printing).</summary>
    public interface IBadgePrinter
    {
        int Priority { get; }

        bool SupportsDecoding { get; }

        bool SupportsEncoding { get; }

        /// <summary>Prints the badge design for the credential; false when it was not printed.</summary>
        bool Print(Guid credential, Guid badge);

        /// <summary>Prints the document and returns the credential the printer's encoder read from the card.</summary>
        ICredential PrintAndEnroll(FixedDocument document);

        /// <summary>The printer's own id, under which the user's choice of printer is saved.</summary>
        Guid UniqueId { get; }

        /// <summary>Prints the document and encodes the credential on the card; false when it was not done.</summary>
        bool PrintAndEncode(FixedDocument document, ICredential credential);
    }
}
