/*
 * Uses the inherited ProtocolClient, with the StorageAccessManager port given to the base, to
 * list, protect, unprotect and remotely copy recorded sequences. Each public method is a CCR
 * iterator that yields one SafeIterativeTask to send a Protocol command, and a callback captures
 * the raw reply into a local. Only when the dispatcher resumes the iterator is responseMsg
 * checked. On success the reply is either parsed into Sequence objects for the caller's list or
 * handed raw to its ResponseCallback.
 */
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriverCommon;
using Microsoft.Ccr.Core;

namespace GarvoNo.Sdk.Playback
{
    internal sealed class StorageController : ControllerBase
    {
        #region Ctor

        /// <summary>
        /// Each instance gets a distinct base name from the shared counter: the first is named
        /// "StorageController 1", the next "StorageController 2", and so on.
        /// </summary>
        public StorageController(DispatcherQueue dispatcherQueue) :
            base("StorageController " + m_counter++, Sdk.CaldaroPorts.StorageAccessManager, dispatcherQueue, false) {
        }

        #endregion

        #region Getter

        /// <summary>
        /// Queries protection records for one input. Each parsed sequence is marked protected and
        /// takes inputId as its SourceName.
        /// </summary>
        public IEnumerator<ITask> GetProtectedSequences(string inputId, int fps,List<Sequence> sequences, ResponseMsg responseMsg)
        {
            string result = null;
            yield return new SafeIterativeTask(
                delegate ()
                {
                    return ProtocolClient.SendReceiveCommand(Protocol.GetProtectionQuery(inputId, fps), delegate (string s) { result = s; }, responseMsg);
                }
            );
            if (responseMsg.IsOk())
            {
                sequences.AddRange(ParseProtectedSequenceQueryResponse(result, inputId));
            }
        }

        #endregion

        #region Private

        private List<Sequence> ParseProtectedSequenceQueryResponse(string querySequenceResult, string inputName)
        {
            return ParseQueryResponse(querySequenceResult, "ProtectedLog_ProtectedLog__size", "Protected sequence query", inputName, true);
        }

        /// <summary>
        /// Turns a key=value reply into sequences. The last line must be the size field, such as
        /// "...__size=2", and the lines before it are read in groups of five, one Sequence per
        /// group.
        /// </summary>
        private List<Sequence> ParseQueryResponse(string querySequenceResult, string querySizeField, string queryType, string inputName, bool isProtected)
        {
            string[] resultByLine;
            // A reply that Response does not accept throws here, inside the caller's iterator.
            if (!IsResultValid(querySequenceResult, out resultByLine))
                throw new Exception("Query sequence failed");

            var sequences = new List<Sequence>();

            // Validate sequence size
            var sequenceSizeLine = resultByLine[resultByLine.Length - 1];

            Guard.Validate(sequenceSizeLine.StartsWith(querySizeField), queryType + " results returned are invalid.\r\nResponse: " + querySequenceResult, onDebugErrorFromMember);
            var splitQuery = sequenceSizeLine.Split('=');
            Guard.Validate(splitQuery.Length == 2, queryType + " results returned are invalid\r\nResponse: " + querySequenceResult, onDebugErrorFromMember);
            int numberOfSequences;
            Guard.Validate(Int32.TryParse(splitQuery[1], out numberOfSequences), "Invalid number of sequences returned.", onDebugErrorFromMember);

            // Construct sequences
            int lastIndex = resultByLine.Length - 1;
            for (int resultIndex = 0; resultIndex < lastIndex; )
            {
                var sequence = new Sequence();

                string key, value;
                // A line without '=' abandons the group. resultIndex has already moved past it, so
                // the half-filled Sequence is dropped and the next group starts on the following
                // line.
                if (!ExtractValues(resultByLine, resultIndex++, out key, out value))
                    continue;
                SetSequenceData(sequence, key, value);

                if (!ExtractValues(resultByLine, resultIndex++, out key, out value))
                    continue;
                SetSequenceData(sequence, key, value);

                if (!ExtractValues(resultByLine, resultIndex++, out key, out value))
                    continue;
                SetSequenceData(sequence, key, value);

                if (!ExtractValues(resultByLine, resultIndex++, out key, out value))
                    continue;
                SetSequenceData(sequence, key, value);

                if (!ExtractValues(resultByLine, resultIndex++, out key, out value))
                    continue;
                SetSequenceData(sequence, key, value);

                // A non-empty inputName overrides any parsed SourceName. The plain sequence query
                // passes an empty string, so the parsed name is kept.
                if (!String.IsNullOrEmpty(inputName))
                    sequence.SourceName = inputName;

                sequence.IsProtected = isProtected;

                // Duplicates are judged by Sequence's own Equals.
                if (!sequences.Contains(sequence))
                    sequences.Add(sequence);
            }

            return sequences;
        }

        private List<Sequence> ParseSequenceQueryResponse(string querySequenceResult)
        {
            return ParseQueryResponse(querySequenceResult, "StorageSearchResultSet_StorageSearchResultSet__size", "Sequence query", string.Empty, false);
        }


        #endregion

        #region Static

        /// <summary>
        /// Splits "name[3]" into "name" and 3. Without '[' it returns false with index -1, and
        /// non-numeric text in the brackets leaves index 0 because TryParse fails.
        /// </summary>
        private static bool ExtractIndexedSetting(string key, out string keyValue, out int index)
        {
            var start = key.IndexOf('[');
            if (start == -1)
            {
                keyValue = string.Empty;
                index = -1;
                return false;
            }

            var end = key.IndexOf(']');
            Int32.TryParse(key.Substring(start + 1, end - start - 1), out index);
            keyValue = key.Substring(0, start);
            return true;
        }

        /// <summary>
        /// Only the text between the first and second '=' becomes the value, so the line "a=b=c"
        /// yields key "a" and value "b".
        /// </summary>
        private static bool ExtractValues(string[] results, int resultIndex, out string key, out string value)
        {
            var split = results[resultIndex].Split('=');
            if (split.Length < 2)
            {
                key = string.Empty;
                value = string.Empty;
                return false;
            }

            key = split[0];
            value = split[1];
            return true;
        }

        /// <summary>
        /// Everything after the first space is trimmed and split on ", ", so "X a=1, b=2" gives
        /// ["a=1", "b=2"]. A reply that Response rejects yields null and false.
        /// </summary>
        private static bool IsResultValid(string resultString, out string[] settings)
        {
            var response = new Response(resultString);
            if (!response.IsOk)
            {
                settings = null;
                return false;
            }

            var result = resultString.Substring(resultString.IndexOf(' ')).Trim();
            settings = result.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
            return true;
        }


        public delegate void ResponseCallback(string s);

        /// <summary>
        /// Sends the protect command with an empty final argument. The raw reply reaches
        /// responseCallback only when responseMsg is OK.
        /// </summary>
        public IEnumerator<ITask> ProtectSequence(string source, int fps, DateTime startTime, DateTime stopTime, ResponseCallback responseCallback, ResponseMsg responseMsg)
        {
            string result = null;
            yield return new SafeIterativeTask(
                delegate ()
                {
                    return ProtocolClient.SendReceiveCommand(Protocol.GetProtectCommand(source, startTime, stopTime,fps, string.Empty), delegate (string s) { result = s; }, responseMsg);
                }
            );
            if (responseMsg.IsOk())
                responseCallback(result);
        }

        /// <summary>
        /// Sequences from this time-range query are not marked protected and keep the SourceName
        /// parsed from the reply.
        /// </summary>
        public IEnumerator<ITask> GetSequences(string source, DateTime startTime, DateTime stopTime,
            List<Sequence> sequences,
            ResponseMsg responseMsg)
        {
            string result = null;
            yield return new SafeIterativeTask(
                    delegate ()
                    {
                        return ProtocolClient.SendReceiveCommand(Protocol.GetSequenceQuery(source, startTime, stopTime),
                            delegate (string s) { result = s; }, responseMsg);
                    }
                    );
            if (responseMsg.IsOk())
            {
                sequences.AddRange(ParseSequenceQueryResponse(result));
            }
        }

        /// <summary>
        /// Follows the same flow as ProtectSequence, but here fps comes after the two times in the
        /// parameter list.
        /// </summary>
        public IEnumerator<ITask> UnprotectSequence(string source, DateTime startTime, DateTime stopTime, int fps, ResponseCallback responseCallback, ResponseMsg responseMsg) {
            string result = null;
            yield return new SafeIterativeTask(
                delegate ()
                {
                    return ProtocolClient.SendReceiveCommand(Protocol.GetUnProtectCommand(source, startTime, stopTime,fps), delegate (string s) { result = s; }, responseMsg);
                }
            );
            if (responseMsg.IsOk())
                responseCallback(result);
        }

        /// <summary>
        /// The client timer is stopped for the copy request and restarted once the yield resumes,
        /// before responseMsg is checked, so a failed reply still restarts it.
        /// </summary>
        public IEnumerator<ITask> RemoteCopy(string source, DateTime startTime, DateTime stopTime, int fps, int port, ResponseCallback responseCallback, ResponseMsg responseMsg)
        {
            ProtocolClient.StopTimer();
            string result = null;
            yield return new SafeIterativeTask(
                delegate()
                {
                    return ProtocolClient.SendReceiveCommand(Protocol.GetRemoteCopyCommand(source, startTime, stopTime, fps, port), delegate(string s) {result = s; }, responseMsg);
                }
                );
            ProtocolClient.StartTimer();
            if (responseMsg.IsOk())
                responseCallback(result);
        }

        /// <summary>
        /// Uses only the part of the key after its last '_', so "Log_ProtectedStartDate" and
        /// "Log_StartDate" both set Start. A key with no '_' is used whole, and unknown names are
        /// ignored. Quoted text values lose their surrounding '"' characters.
        /// </summary>
        private static void SetSequenceData(Sequence sequence, string key, string value)
        {
            var index = key.LastIndexOf('_');
            var lastName = key.Substring(index + 1, key.Length - index - 1);
            switch (lastName)
            {
                case "SourceName":
                    sequence.SourceName = value.Trim('"');
                    break;

                case "DataType":
                    sequence.DataType = value.Trim('"');
                    break;

                case "StartDate":
                case "ProtectedStartDate":
                    sequence.Start = Converter.LongToDateTime(value.LongValue());
                    break;

                case "EndDate":
                case "ProtectedEndDate":
                    sequence.End = Converter.LongToDateTime(value.LongValue());
                    break;

                case "FPS":
                    sequence.Fps = value.IntValue();
                    break;
            }
        }
        /// <summary>
        /// Shared by every instance and advanced in the constructor, so names keep counting up
        /// while the class stays loaded.
        /// </summary>
        private static int m_counter = 1;

        #endregion
    }
}
