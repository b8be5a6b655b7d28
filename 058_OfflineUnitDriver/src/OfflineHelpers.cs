/*
 * Constants and static helpers used by the driver and its units when connecting, pinging and
 * tracing. The path check is a CCR iterator, so callers can yield it inside their own iterators.
 * It reports failure only by filling in the ResponseMsg it is given.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnitDriverBase;
using UnitDriverCommon;
using Microsoft.Ccr.Core;
using Cameras.Common.Parameters;

namespace OfflineUnitDriver
{
    public class OfflineHelpers
    {
        public const string TargetTypeNetworkShare = "Network Share";
        public const string TargetTypeFTP = "FTP";
        public const string SupportedFileTypesRegex = ".+(\\.avi$|\\.mov$|\\.mp4$|.g64x$)";
        public const int MinSecondsToConsiderFileUploaded = 10;

        public static string FormatDebugException(Exception exception)
        {
            // Returns empty for a null exception, and also for one with an empty message even when
            // it has an inner exception. Only the first inner message is included, never deeper
            // ones. For example, "Access denied" with inner "Network unreachable" gives "
            // Exception: Access denied InnerException: Network unreachable".
            if (exception == null) return string.Empty;

            StringBuilder exceptionBuilder = new StringBuilder();
            if (!String.IsNullOrEmpty(exception.Message))
            {
                exceptionBuilder.Append(" Exception: ").Append(exception.Message);

                if (exception.InnerException != null && !String.IsNullOrEmpty(exception.InnerException.Message))
                {
                    exceptionBuilder.Append(" InnerException: ").Append(exception.InnerException.Message);
                }
            }        
            return exceptionBuilder.ToString();
        }

        public static Guid GenerateGuidFromParams(ConnectParams connectParams, uint guidDisambiguator)
        {
            int guidA = 0;
            short guidB = 0;
            short guidC = 0;

            // The name's UTF-16 code units are copied byte for byte, two bytes per character, and
            // hashed with MD5. The same name and disambiguator therefore always give the same
            // Guid.
            var unitNameUTFBytes = new byte[connectParams.UnitName.Length * sizeof(char)];
            Buffer.BlockCopy(connectParams.UnitName.ToCharArray(), 0, unitNameUTFBytes, 0, unitNameUTFBytes.Length);
            byte[] md5Hash = MD5.Create().ComputeHash(unitNameUTFBytes);

            byte[] guidDArray = new byte[8];
            // Hash bytes 10 to 15 fill the last six bytes of the Guid, while the first three
            // fields stay zero.
            Buffer.BlockCopy(md5Hash, 10, guidDArray, 2, 6);

            // The disambiguator is cut to 16 bits and stored high byte first. With a little-endian
            // BitConverter, 134 (0x86) gives the bytes 0x86,0x00, which are stored as 0x00,0x86.
            byte[] guidDisambiguatorArray = BitConverter.GetBytes((short)guidDisambiguator);
            guidDArray[0] = guidDisambiguatorArray[1];
            guidDArray[1] = guidDisambiguatorArray[0];

            return new Guid(guidA, guidB, guidC, guidDArray);
        }

        public static IEnumerator<ITask> ValidatePath(ConnectParams connectParams, Guid unitGuid, ResponseMsg responseMsg)
        {
            Exception pathValidationException = null;
            if (String.Equals(connectParams.ModelName, TargetTypeNetworkShare, StringComparison.CurrentCultureIgnoreCase))
            {
                // The callback stores any exception in the local, which is read only after the
                // yielded task has finished.
                yield return new SafeIterativeTask(
                    () => PathHelpers.ValidateFolderPathAccess(
                        connectParams,
                        (Exception pathValidationExceptionReturnValue) 
                            => pathValidationException = pathValidationExceptionReturnValue));
            }
            else
            {
                pathValidationException = new NotImplementedException(String.Format("{0} support is not implemented.", connectParams.ModelName));
            }
            // On success the response is left as it came in. On failure, including an unsupported
            // model name, both the exception and the PathNotFoundOrAccessDenied status are set.
            if (pathValidationException != null)
            {
                responseMsg.Exception = pathValidationException;
                responseMsg.ResponseParams.StatusCode = StatusCode.PathNotFoundOrAccessDenied;
            }
        }
    }
}
