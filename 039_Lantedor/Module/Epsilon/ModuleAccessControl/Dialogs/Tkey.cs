// Written from its caller (the access diagnostic page): the strings it reads by name (TLanguage.GetString(string)).
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// The string, not the constant's name, is what the lookup receives. Each value repeats its
    /// identifier, so a key can be found by searching for either, and a renamed identifier still
    /// asks for the old string.
    /// </summary>
    internal static class Tkey
    {
        /// <summary>
        /// Members are kept in alphabetical order of their values, which shows where a new key
        /// belongs.
        /// </summary>
        public const string Blocked = "Blocked";
        public const string Cautionary = "Cautionary";
        public const string Conclusion = "Conclusion";
        public const string Credential = "Credential";
        public const string Denialistic = "Denialistic";
        /// <summary>
        /// The DialogDiag_ prefix is part of the value itself, so it is part of every key looked
        /// up.
        /// </summary>
        public const string DialogDiag_CantQueryOnSynchronizedEntities = "DialogDiag_CantQueryOnSynchronizedEntities";
        public const string DialogDiag_NoTimeZone = "DialogDiag_NoTimeZone";
        public const string DialogDiag_WarningDifferentCredential = "DialogDiag_WarningDifferentCredential";
        public const string DialogDiag_WarningSameCredential = "DialogDiag_WarningSameCredential";
        public const string DialogDiag_When = "DialogDiag_When";
        public const string DialogDiag_WhereDoor = "DialogDiag_WhereDoor";
        public const string DialogDiag_WhereDoorElevator = "DialogDiag_WhereDoorElevator";
        public const string DialogDiag_WhereElevator = "DialogDiag_WhereElevator";
        public const string DialogDiag_WhereSideFloor = "DialogDiag_WhereSideFloor";
        public const string DialogDiag_WhoCardholder = "DialogDiag_WhoCardholder";
        public const string Dissuasive = "Dissuasive";
        public const string Floor = "Floor";
        public const string Go = "Go";
        public const string Permissive = "Permissive";
        public const string Side = "Side";
    }
}
