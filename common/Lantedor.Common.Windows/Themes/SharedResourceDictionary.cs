// Written from its callers in 039 (the system status resources): a resource dictionary that a source loads once, the
// dictionaries naming the same source afterwards sharing the first one's resources.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Themes
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        private static readonly Dictionary<Uri, ResourceDictionary> s_loaded = new Dictionary<Uri, ResourceDictionary>();
        private Uri m_source;

        public new Uri Source
        {
            get { return m_source; }
            set
            {
                m_source = value;
                ResourceDictionary loaded;
                lock (s_loaded)
                {
                    if (!s_loaded.TryGetValue(value, out loaded))
                    {
                        base.Source = value;
                        s_loaded[value] = this;
                        return;
                    }
                }

                MergedDictionaries.Add(loaded);
            }
        }
    }
}
