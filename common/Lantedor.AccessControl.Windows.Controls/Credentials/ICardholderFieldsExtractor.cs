using System;

// Written from its callers (039's cardholder creator and its options): a tool that fills a cardholder's fields from
// an outside source (a scanned identity document, say). Other modules hand them in as workspace components of the
// category CardholderFieldsExtractor; none
// ships in this checkout.
namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    public interface ICardholderFieldsExtractor
    {
        /// <summary>The name the creator's import button shows.</summary>
        string Name { get; }

        /// <summary>The extractor's own id, under which the user's choice is saved.</summary>
        Guid UniqueId { get; }

        /// <summary>Fills the cardholder's fields; false when nothing was extracted.</summary>
        bool Extract(CardholderModel cardholder);
    }
}
