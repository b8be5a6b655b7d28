/*
 * Turns any object into a JSON string for logging, falling back to ToString when serialization
 * fails.
 */
using System;
using Newtonsoft.Json;

namespace Lantedor.AccessControl.Utils
{
    public static class LoggerHelper
    {
        private static JsonSerializerSettings settings;

        static LoggerHelper()
        {
            settings = new JsonSerializerSettings();
            // Reference cycles are left out of the output instead of making serialization throw.
            settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
        }

        public static string ToJson(this object obj)
        {
            if (obj == null)
            {
                return "null";
            }

            try
            {
                return JsonConvert.SerializeObject(obj, settings);
            }
            catch (Exception)
            {
                return obj.ToString();
            }
        }
    }
}
