using Lantedor.AccessControl.Credentials;

namespace Lantedor.AccessControl.Interfaces.Components
{
    /// <summary>A workspace component that writes a credential onto a card.</summary>
    public interface ICredentialEncoder
    {
        string Name { get; }

        int Priority { get; }

        void Encode(ICredential credential);
    }
}
