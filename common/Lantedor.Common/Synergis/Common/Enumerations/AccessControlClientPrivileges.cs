/*
 * Adds more access-control instances to Privilege. The partial parts compile into one struct, so
 * callers reach these fields as Privilege.Name, next to the fields declared in the other files.
 * Each field is built once, when the struct's statics are initialized, from a fixed Guid literal.
 * Because these are static readonly fields of a struct, none of them can be reassigned and every
 * read hands the caller a copy.
 */
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    // Named by 039 (the access-control client module's pages and commands).
    public partial struct Privilege
    {
        /// <summary>
        /// The fields run in alphabetical order. That makes a repeated name easy to spot, and the
        /// build fails on such a name in any case.
        /// </summary>
        public static readonly Privilege ForgiveAntipassbackViolation = new Privilege(new Guid("99ec9b1d-42f6-4072-b38e-014984d2b44f"));
        public static readonly Privilege ModifyCardholderGroups = new Privilege(new Guid("e92e230c-3deb-4cf3-93f0-7a1e97a8f0df"));
        public static readonly Privilege ModifyCardholderPicture = new Privilege(new Guid("89cee6a3-788b-454f-9752-ba45119cfaf1"));
        public static readonly Privilege ModifyCredentialCustomFields = new Privilege(new Guid("723784ed-9354-4975-a30a-250d19f7d5bc"));
        public static readonly Privilege ModifyCredentialInformation = new Privilege(new Guid("8277a41c-08b3-424f-a75b-311a4c4a0277"));
        public static readonly Privilege ModifyCredentialName = new Privilege(new Guid("d6ac7b3e-e3c5-44bd-bfc0-f30d8692d7e4"));
        public static readonly Privilege ModifyDoors = new Privilege(new Guid("a0fdc6ab-0887-4818-974f-077c9aff0e85"));
        public static readonly Privilege ViewAccessRules = new Privilege(new Guid("1564ffbe-495a-4288-bf07-0c85cc6f90b6"));
        public static readonly Privilege ViewCredentials = new Privilege(new Guid("37dbee62-1400-4bad-a3c4-d96c2b128be9"));
        // Named by 039's area pages; a Guid of its own (the product's is not in the checkout).
        public static readonly Privilege ModifyAreas = new Privilege(new Guid("5b8ef0c4-04bb-4597-93e9-ab4cb2d90d1f"));
    }
}
