using Lantedor.AccessControl.Credentials;

namespace Lantedor.AccessControl.Interfaces.Components
{
    /// <summary>A workspace component that writes a credential onto a card.</summary>
    public interface ICredentialEncoder
    {
        string Name { get; }

        int Priority { get; }

        void Encode(ICredential credential);

        // Read by 039's encode action, which keeps the encoder last chosen in the workspace's options by it.
        /// <summary>The encoder's id, the same from one session to the next (its component id, as the options keep it).</summary>
        System.Guid UniqueId { get; }
    }
}
