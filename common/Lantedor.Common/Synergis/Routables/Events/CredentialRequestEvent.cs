// Written from its callers in 039 (the credential service counts the card requests a user may see): a card request of a
// credential for a cardholder was made, cancelled or done (Event.Type tells which).
using System;

namespace Lantedor.Synergis.Routables.Events
{
    public class CredentialRequestEvent : Event
    {
        public Guid CardholderId { get; set; }

        public Guid CredentialId
        {
            get => SourceEntity;
            set => SourceEntity = value;
        }
    }
}
