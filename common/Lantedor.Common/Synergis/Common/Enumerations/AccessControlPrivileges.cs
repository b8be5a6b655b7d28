/*
 * Adds the largest set of access-control instances to Privilege. Each field is built from a Guid
 * literal parsed by new Guid(string), and that parse throws FormatException on a badly formed
 * string. Thrown inside a static initializer, the exception surfaces as
 * TypeInitializationException on first use of Privilege. After that every Privilege member fails,
 * including those declared in the other files.
 */
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    // Named by 040 (the credential status report shows a credential's advanced information only with it).
    public partial struct Privilege
    {
        /// <summary>
        /// Kept apart from the alphabetical run that follows. Its place in the file has no effect
        /// on its value, which comes only from its Guid.
        /// </summary>
        public static readonly Privilege ViewAdvancedCredentialInformation = new Privilege(new Guid("3a9d6c41-5e2b-4f70-8c1d-9b0e7a2f4c01"));
        // Named by 039 (the access-control module's pages, commands and contextual actions).
        public static readonly Privilege AccessTroubleshooterReport = new Privilege(new Guid("058ce940-52d4-4246-930f-8584723cad4d"));
        /// <summary>
        /// This run is alphabetical by field name, with AccessTroubleshooterReport at its head. A
        /// new field can go in its sorted place, because no field reads another.
        /// </summary>
        public static readonly Privilege AddAccessControlUnits = new Privilege(new Guid("0223f423-83b0-46df-849c-286f69989da4"));
        public static readonly Privilege AddCardholders = new Privilege(new Guid("9e28043f-c3ad-4631-a0c1-0a8bc4c3ab50"));
        public static readonly Privilege AddCredentials = new Privilege(new Guid("8c04e8f2-bd56-425b-b5e3-ef1c29fb0924"));
        public static readonly Privilege AutoUnlockOverride = new Privilege(new Guid("fcdc98e8-ea3f-4a2a-98e6-e2ac35577e1d"));
        public static readonly Privilege ChangeCardholderStatus = new Privilege(new Guid("5328a47b-2b4f-4436-aa37-028f019aaee8"));
        public static readonly Privilege ChangeCredentialStatus = new Privilege(new Guid("173f466a-16fc-4534-9a22-f01fbf20c768"));
        public static readonly Privilege CheckInVisitors = new Privilege(new Guid("567c9309-732a-47cb-8b82-4abd41b06e83"));
        public static readonly Privilege CheckOutVisitors = new Privilege(new Guid("29f9c14f-b336-456f-a9f5-fc7681cc721c"));
        public static readonly Privilege DeleteAccessControlUnits = new Privilege(new Guid("81969b6d-a128-48b0-ad7a-6b3994df6cbf"));
        public static readonly Privilege DeleteCardholders = new Privilege(new Guid("308fd395-2366-4a91-8fad-6a831ebbad4a"));
        public static readonly Privilege DeleteCredentials = new Privilege(new Guid("ba87d86c-c50a-4b08-87f9-a8c0822d8868"));
        /// <summary>
        /// Like every field here, it keeps its Guid for the life of the process. The value can't be
        /// reassigned, and editing the literal produces a different Privilege.
        /// </summary>
        public static readonly Privilege ExplicitlyUnlockDoor = new Privilege(new Guid("65b26d34-22f3-420c-98a5-9b8989f9a1cc"));
        public static readonly Privilege MaintenanceMode = new Privilege(new Guid("9553f09a-3e78-48c6-9145-8da4f470a86c"));
        public static readonly Privilege ModifyAccessControlUnits = new Privilege(new Guid("3010e9fe-4f27-4c5d-bb18-0db4374835e4"));
        public static readonly Privilege ModifyAccessRules = new Privilege(new Guid("f11e2699-79a4-4063-a28b-d93f584d072c"));
        public static readonly Privilege ModifyCardholders = new Privilege(new Guid("12924edb-9c5e-4305-b1c5-d0d2938907a0"));
        public static readonly Privilege ModifyCredentialAssociationToCardholder = new Privilege(new Guid("3081df81-997c-4ae2-a6db-be0f8409c415"));
        public static readonly Privilege ModifyCredentials = new Privilege(new Guid("0094aa70-7d50-4861-b753-9fbd6f150ed9"));
        public static readonly Privilege ModifyVisitors = new Privilege(new Guid("9caa7d0b-25a0-4d70-a2ea-3be07a5c53fa"));
        public static readonly Privilege ModifyZones = new Privilege(new Guid("0966e195-17ae-4722-8866-04fc3a735b97"));
        public static readonly Privilege PeopleCounting = new Privilege(new Guid("92c38058-bec4-4534-9b21-9136da83ef13"));
        public static readonly Privilege PrintBadges = new Privilege(new Guid("c204549f-31ae-4fef-9aff-55d3036ad0b7"));
        public static readonly Privilege TriggerOutput = new Privilege(new Guid("a5c402ef-0f66-479a-9896-14778c994b47"));
        /// <summary>
        /// A name added here must differ from every Privilege field in all the partial files, or
        /// the build fails.
        /// </summary>
        public static readonly Privilege ViewCardholders = new Privilege(new Guid("3ce57872-9ca1-4078-bb11-60b4499fb11a"));
    }
}
