using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    // Named by 039 (the access-control client module's pages and commands).
    public partial struct Privilege
    {
        public static readonly Privilege AddCardholders = new Privilege(new Guid("a6a5f5f9-62cf-4a34-ba6a-d97e6b258267"));
        public static readonly Privilege AddCredentials = new Privilege(new Guid("884d444b-c614-4858-8cd6-dafbd2d7d84f"));
        public static readonly Privilege AutoUnlockOverride = new Privilege(new Guid("a4b4b06c-0799-49ca-9d53-e5b9c4d3d761"));
        public static readonly Privilege ChangeCredentialStatus = new Privilege(new Guid("88b5793b-b1a4-41f1-8f06-2a76bc0e9384"));
        public static readonly Privilege CheckInVisitors = new Privilege(new Guid("6e41dd43-9651-453b-b8d8-b1bb2bff5b36"));
        public static readonly Privilege CheckOutVisitors = new Privilege(new Guid("c945f8a0-6747-4942-bb24-75ee3ac187ef"));
        public static readonly Privilege ExplicitlyUnlockDoor = new Privilege(new Guid("9e86593b-4a4a-442c-a369-36a6fd538006"));
        public static readonly Privilege ForgiveAntipassbackViolation = new Privilege(new Guid("99ec9b1d-42f6-4072-b38e-014984d2b44f"));
        public static readonly Privilege MaintenanceMode = new Privilege(new Guid("ed749801-06b5-4f50-8f61-c5549d9cf4db"));
        public static readonly Privilege ModifyAccessRules = new Privilege(new Guid("9ced095b-3730-435f-a04a-89189cd7275d"));
        public static readonly Privilege ModifyCardholderGroups = new Privilege(new Guid("e92e230c-3deb-4cf3-93f0-7a1e97a8f0df"));
        public static readonly Privilege ModifyCardholderPicture = new Privilege(new Guid("89cee6a3-788b-454f-9752-ba45119cfaf1"));
        public static readonly Privilege ModifyCredentialAssociationToCardholder = new Privilege(new Guid("371a1dd5-0a16-4f14-a774-94c92ac9ea75"));
        public static readonly Privilege ModifyCredentialCustomFields = new Privilege(new Guid("723784ed-9354-4975-a30a-250d19f7d5bc"));
        public static readonly Privilege ModifyCredentialInformation = new Privilege(new Guid("8277a41c-08b3-424f-a75b-311a4c4a0277"));
        public static readonly Privilege ModifyCredentialName = new Privilege(new Guid("d6ac7b3e-e3c5-44bd-bfc0-f30d8692d7e4"));
        public static readonly Privilege ModifyCredentials = new Privilege(new Guid("fda27de7-89f6-46ee-a9f7-4a71fe036429"));
        public static readonly Privilege ModifyDoors = new Privilege(new Guid("a0fdc6ab-0887-4818-974f-077c9aff0e85"));
        public static readonly Privilege PrintBadges = new Privilege(new Guid("f1fa6fcc-546d-4d64-a9cb-60669451b663"));
        public static readonly Privilege ViewAccessRules = new Privilege(new Guid("1564ffbe-495a-4288-bf07-0c85cc6f90b6"));
        public static readonly Privilege ViewCredentials = new Privilege(new Guid("37dbee62-1400-4bad-a3c4-d96c2b128be9"));
    }
}
