// Written from its callers (the authorized locations page): the strings they read by name (TLanguage.GetString(string)).
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Each value spells its own identifier, and the value is the key that is looked up. Renaming
    /// an identifier leaves lookups unchanged, while editing a value changes the key requested.
    /// </summary>
    internal static class InternalId
    {
        /// <summary>
        /// Members are kept in alphabetical order of their values.
        /// </summary>
        public const string DefaultGo = "DefaultGo";
        /// <summary>
        /// The numbered title keys skip some numbers; only the ones listed are defined here.
        /// </summary>
        public const string DialogTroubleShooter_SelectTitle10 = "DialogTroubleShooter_SelectTitle10";
        public const string DialogTroubleShooter_SelectTitle11 = "DialogTroubleShooter_SelectTitle11";
        public const string DialogTroubleShooter_SelectTitle13 = "DialogTroubleShooter_SelectTitle13";
        public const string DialogTroubleShooter_SelectTitle14 = "DialogTroubleShooter_SelectTitle14";
        public const string DialogTroubleShooter_SelectTitle15 = "DialogTroubleShooter_SelectTitle15";
        public const string DialogTroubleShooter_SelectTitle16 = "DialogTroubleShooter_SelectTitle16";
        public const string DialogTroubleShooter_SelectTitle17 = "DialogTroubleShooter_SelectTitle17";
        public const string DialogTroubleShooter_SelectTitle27 = "DialogTroubleShooter_SelectTitle27";
        public const string DialogTroubleShooter_SelectTitle28 = "DialogTroubleShooter_SelectTitle28";
        public const string VisitorExpirationDateUndefined = "VisitorExpirationDateUndefined";
        public const string VisitorExpiredDate = "VisitorExpiredDate";
    }
}
