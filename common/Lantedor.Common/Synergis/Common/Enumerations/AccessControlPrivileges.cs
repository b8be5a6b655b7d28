using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    // Named by 040 (the credential status report shows a credential's advanced information only with it).
    public partial struct Privilege
    {
        public static readonly Privilege ViewAdvancedCredentialInformation = new Privilege(new Guid("3a9d6c41-5e2b-4f70-8c1d-9b0e7a2f4c01"));
    }
}
