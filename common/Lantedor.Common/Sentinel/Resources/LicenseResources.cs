// Resource lookups of the licence viewer, written from their callers in 049 (License).
namespace Lantedor.Sentinel.Resources
{
    /// <summary>The product and trademark names of the platform, by resource number.</summary>
    public static class TTrademark
    {
        /// <summary>The name: "#id", as no trademark names are loaded.</summary>
        public static string GetString(int id)
        {
            return "#" + id;
        }
    }

    /// <summary>The Sentinel resource strings (TLanguage.GetString((int)Sentinel.TID.X)).</summary>
    public static class Sentinel
    {
        public enum TID
        {
            LicenseGranted = 5001,
            LicenseDeny,
            Unlimited,
        }
    }
}
