/*
 * Routes driver debug messages to listeners registered by name. SubscribeListener stores a
 * DebugTraceListener under a unique non-empty name. Info, Warning and Error build a ResponseParams
 * with the matching StatusCode and the concatenated text, then hand it to the listener registered
 * under the unit's name. The shared dictionary is guarded by locking on itself, so subscription
 * and notification may come from different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public static class DebugTrace
    {
        private static readonly Dictionary<string, DebugTraceListener> dict_;
        public const string locOnvif = "ONVIF";
        static DebugTrace()
        {
            dict_ = new Dictionary<string, DebugTraceListener>();
        }

        public static bool SubscribeListener(DebugTraceListener listener, string name)
        {
            lock (dict_)
            {
                // Empty names and names already taken are refused with false; the first
                // registration for a name stays.
                if (string.IsNullOrEmpty(name) || dict_.ContainsKey(name))
                    return false;

                dict_.Add(name, listener);
            }
            return true;
        }
        public static bool UnsubscribeListener(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            lock (dict_)
            {
                // Returns false when no listener was registered under that name.
                return dict_.Remove(name);
            }
        }

        public static void NotifyListener(Guid unitGuid, ResponseParams responseParams, string UnitName)
        {
            DebugTraceListener listener;
            bool found;
            lock (dict_)
            {
                // Only the lookup happens under the lock; the listener is called after the lock is
                // released, so a slow handler does not block subscription changes.
                found = dict_.TryGetValue(UnitName, out listener);
            }
            // Messages for a unit name with no subscribed listener are dropped.
            if (found)
                listener.WriteLine(unitGuid, responseParams);
        }

        /// <summary>
        /// This method is used to neatly format a single informational debug trace entry before notifying the debug trace listeners
        /// </summary> 
        /// <param name="unitGuid">The unique GUID of the device driver posting a message to the debug trace</param>
        /// <param name="debugInfo">An array of strings that will be concatenated together and posted to the listeners as a single string</param>
        public static void Info(string unitName, Guid unitGuid, params string[] debugInfo)
        {
            NotifyListener(unitGuid, new ResponseParams(StatusCode.Info, MergeStrings(debugInfo)), unitName);
        }

        /// <summary>
        /// This method is used to neatly format a single warning debug trace entry before notifying the debug trace listeners
        /// </summary> 
        /// <param name="unitGuid">The unique GUID of the device driver posting a message to the debug trace</param>
        /// <param name="debugInfo">An array of strings that will be concatenated together and posted to the listeners as a single string</param>
        public static void Warning(string unitName, Guid unitGuid, params string[] debugInfo)
        {
            NotifyListener(unitGuid, new ResponseParams(StatusCode.Warning, MergeStrings(debugInfo)), unitName);
        }

        /// <summary>
        /// This method is used to neatly format a single error debug trace entry before notifying the debug trace listeners
        /// </summary> 
        /// <param name="unitGuid">The unique GUID of the device driver posting a message to the debug trace</param>
        /// <param name="debugInfo">An array of strings that will be concatenated together and posted to the listeners as a single string</param>
        public static void Error(string unitName,Guid unitGuid, params string[] debugInfo)
        {
            // Errors are sent with StatusCode.UnknownError.
            NotifyListener(unitGuid, new ResponseParams(StatusCode.UnknownError, MergeStrings(debugInfo)), unitName);
        }

        /// <summary>
        /// Concatenates with no separator, so ("Frame ", "12", " lost") becomes "Frame 12 lost".
        /// </summary>
        private static string MergeStrings(params string[] partialStrings)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (String partialString in partialStrings)
            {
                stringBuilder.Append(partialString);
            }

            return stringBuilder.ToString();
        }
    }
}
