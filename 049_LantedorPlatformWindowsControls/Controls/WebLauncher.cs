// Written from its callers in 039 (the browse-to-manufacturer action opens a unit's web page).
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Lantedor.Platform.Windows.Controls
{
    public static class WebLauncher
    {
        /// <summary>Opens the address with the machine's browser; false when it is blank or cannot be opened.</summary>
        public static bool Display(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }
            try
            {
                Process.Start(url);
                return true;
            }
            catch (Exception e) when (e is Win32Exception || e is InvalidOperationException || e is System.IO.FileNotFoundException)
            {
                return false;
            }
        }
    }
}
