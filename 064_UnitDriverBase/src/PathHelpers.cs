using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Ccr.Core;
using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// Help generate Path to media file.  
    /// </summary>
    public class PathHelpers
    {
        /// <summary>
        /// Service handler return value signature
        /// </summary>
        /// <param name="pathValidationException">The exception raised while validating the path, or null.</param>
        public delegate void ValidatePathReturnValueDelegate(Exception pathValidationException);

        /// <summary>
        /// Processor method for validating that a folder path exists and is writable.
        /// This is a DispatcherQueue version, so you have to provide a return delegate
        /// </summary>
        /// <param name="connectParams">The connection parameters holding the path.</param>
        /// <param name="returnValue">Called with the validation exception, or null if the path is valid.</param>
        public static IEnumerator<ITask> ValidateFolderPathAccess(ConnectParams connectParams, ValidatePathReturnValueDelegate returnValue)
        {
            // Runs as a CCR iterator. The result is reported through returnValue only and never
            // thrown.
            Exception pathValidationException = null;
            try
            {
                if (string.IsNullOrEmpty(connectParams.Path))
                {
                    throw new Exception("Provided path was empty.");
                }

                var dirInfo = new DirectoryInfo(connectParams.Path);
                if (!dirInfo.Exists)
                {
                    throw new Exception($"The target directory does not exist: {connectParams.Path}");
                }
            }
            catch (Exception ex)
            {
                pathValidationException = ex;
            }

            // make sure the folder path is writable, user-wise
            if (pathValidationException == null)
            {
                // The file access runs in AsyncAction so that slow disk or network I/O does not
                // block the dispatcher thread.
                yield return AsyncAction.Execute(() =>
                {
                    try
                    {
                        var rand = new Random();
                        // The random suffix makes it less likely that concurrent checks in the
                        // same folder pick the same file name.
                        var tempfilePath = Path.Combine(connectParams.Path, $"AccessTest_{rand.Next(9999)}.txt");
                        // Creating the file proves write permission. DeleteOnClose removes it when
                        // the stream is disposed, so nothing is left behind.
                        using (var fs = File.Create(tempfilePath, 4096, FileOptions.DeleteOnClose))
                        {
                            // should be empty
                        }
                    }
                    catch (Exception ex)
                    {
                        pathValidationException = ex;
                    }
                });
            }

            // This is always called exactly once, with null when the path is valid.
            returnValue(pathValidationException);

            yield break;
        }
    }
}
