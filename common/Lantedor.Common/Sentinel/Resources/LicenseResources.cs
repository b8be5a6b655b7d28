using System.Collections.Generic;

// Resource lookups of the licence viewer, written from their callers in 049 (License).
namespace Lantedor.Sentinel.Resources
{
    /// <summary>The product and trademark names of the platform, by resource number.</summary>
    public static class TTrademark
    {
        private static readonly Dictionary<int, string> s_strings = new Dictionary<int, string>();

        /// <summary>Adds or replaces trademark names.</summary>
        public static void Load(IDictionary<int, string> strings)
        {
            lock (s_strings)
                foreach (var pair in strings) s_strings[pair.Key] = pair.Value;
        }

        /// <summary>The name, or "#id" when none is loaded for it.</summary>
        public static string GetString(int id)
        {
            lock (s_strings)
            {
                string value;
                return s_strings.TryGetValue(id, out value) ? value : "#" + id;
            }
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
