// Written from their callers in 054 (the video module's commands, pages and dialogs): the video privileges, each a
// Guid of its own.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    public partial struct Privilege
    {
        /// <summary>
        /// Each field is a Privilege built once from its Guid literal when the struct's statics are
        /// initialized. Because it is static readonly and Privilege is a struct, it can't be
        /// reassigned, and every caller gets a copy.
        /// </summary>
        public static readonly Privilege AddBookmark = new Privilege(new Guid("d2c41aa7-2aab-4fb7-8469-3303a1e3eaa7"));
        public static readonly Privilege AddVideoUnits = new Privilege(new Guid("d80cd0f9-fe55-43dd-9a2f-c1471d2b34d1"));
        public static readonly Privilege ChangeFocusAndIris = new Privilege(new Guid("b586f23a-6c86-477e-9203-123c9ca8f04d"));
        public static readonly Privilege ChangeSecurityDeskOptions = new Privilege(new Guid("1861172c-ad12-4379-b288-06634cbb4bb4"));
        public static readonly Privilege DigitalZoom = new Privilege(new Guid("eefc5ed1-ccf2-42b1-b456-51799693d16c"));
        public static readonly Privilege DisplayVideoOverlays = new Privilege(new Guid("e54a9e44-ab1c-400e-b8d8-d60467fd96da"));
        /// <summary>
        /// The names stay alphabetical all the way through, so related entries sit wherever their
        /// names fall and are not grouped together.
        /// </summary>
        public static readonly Privilege EditPtzPreset = new Privilege(new Guid("fb6c722c-d4a3-46ca-a1c4-4c07d6b057de"));
        public static readonly Privilege LockPtz = new Privilege(new Guid("fb4de818-b094-41dd-b7e9-ed527eafe69d"));
        public static readonly Privilege ModifyCameras = new Privilege(new Guid("8f97d2f3-be19-45ee-925b-6a4e87c65ee7"));
        public static readonly Privilege ModifyVideoUnits = new Privilege(new Guid("8c25b65c-e06c-47f6-a9d3-a28f8351573a"));
        public static readonly Privilege OverrideVideoQuality = new Privilege(new Guid("1d090acf-b77b-4b4e-8083-d724bf3b3450"));
        public static readonly Privilege ProtectVideoFile = new Privilege(new Guid("d6a1dbf0-f9e5-413a-918d-39a21f7cad1c"));
        public static readonly Privilege RecordManually = new Privilege(new Guid("11265363-fedb-437e-aa4d-fb5a4064b90b"));
        /// <summary>
        /// A badly formed Guid string here throws FormatException inside the static initializer.
        /// That makes Privilege unusable everywhere through TypeInitializationException, not just
        /// for this field.
        /// </summary>
        public static readonly Privilege ResetAccessControlUnits = new Privilege(new Guid("17ef0493-0c93-405c-af92-4673bbfd7eff"));
        public static readonly Privilege ResetVideoUnits = new Privilege(new Guid("f15c8a8c-f183-492e-a684-2ddd0fd89bd6"));
        public static readonly Privilege SaveAndPrintSnapshots = new Privilege(new Guid("5a5b3f36-943f-47b8-8a16-2185b1b143df"));
        public static readonly Privilege SetPtzAuxiliaries = new Privilege(new Guid("fd0fa106-efa0-4228-8feb-90a826ec5779"));
        public static readonly Privilege SetPtzPattern = new Privilege(new Guid("0708c7cf-9308-4350-8556-a1e319407a8f"));
        public static readonly Privilege TogglePtzMenu = new Privilege(new Guid("4ef5582c-e3b2-4116-84eb-961f7867e163"));
        public static readonly Privilege UnprotectVideoFile = new Privilege(new Guid("85b13a65-e83a-4b48-b1bb-b74189e5d5b8"));
        public static readonly Privilege UsePtzAuxiliaries = new Privilege(new Guid("fb700d4f-3d36-41f8-8a37-af05029def8a"));
        public static readonly Privilege UsePtzPatterns = new Privilege(new Guid("0f048b62-8ce3-471f-8547-58994bada233"));
        public static readonly Privilege UsePtzPresets = new Privilege(new Guid("96e9989a-6b57-4826-b969-a1a1e3fb3f95"));
        public static readonly Privilege UseSpecificCommands = new Privilege(new Guid("72d08ab1-1795-41cd-a8e3-76d4b7b74b33"));
        public static readonly Privilege VideoUnitFirmwareUpgrade = new Privilege(new Guid("e233353c-15c9-4c17-b3ea-241db2299dcf"));
        public static readonly Privilege ViewStreamStatistics = new Privilege(new Guid("023d8ddc-2857-4bab-8eba-d5541af1428b"));
        /// <summary>
        /// A new field joins the same struct as the fields in the other Privilege files, so its
        /// name must be unique across all of them.
        /// </summary>
        public static readonly Privilege ViewStreamStatus = new Privilege(new Guid("5ab09435-8ac2-4c8d-bfbb-386725b88910"));
    }
}
