// Stand-in for GMap.NET's provider list: every provider created with registration on.
namespace GMap.NET.MapProviders
{
    using System.Collections.Generic;

    public static class GMapProviders
    {
        private static readonly List<GMapProvider> s_list = new List<GMapProvider>();

        public static List<GMapProvider> List
        {
            get { return s_list; }
        }

        internal static void Register(GMapProvider provider)
        {
            lock (s_list)
            {
                if (!s_list.Exists(p => p.Id == provider.Id))
                {
                    s_list.Add(provider);
                }
            }
        }
    }
}
