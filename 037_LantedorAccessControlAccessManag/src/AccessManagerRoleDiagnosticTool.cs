/*
 * Copies two folders from the process's current directory into the diagnostic output folder and
 * records the copies in a manifest. The one registered step builds the search entries and resolves
 * their paths. It then totals the bytes it expects to copy and copies the files recursively,
 * keeping the subfolder layout. Last, it builds manifest data points from the copied folders and
 * merges them into the tool's manifest. Missing folders and most enumeration and copy failures are
 * written to result.log in the output folder rather than thrown. The two byte counters are shared
 * state: the total is set before copying, and the copied count grows during it.
 */
using Lantedor.Diagnostics.Common;
using Lantedor.Diagnostics.Common.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.Platform.Diagnostics;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// Diagnostic tool whose constructor passes a display name and a short name to the base class,
    /// and whose work is the list of step methods it registers.
    /// </summary>
    public class AccessManagerRoleDiagnosticTool : DiagnosticToolBase
    {
        /// <summary>
        /// Datastore proxy passed to the constructor; in this class only FetchUnitsInfo uses it, to
        /// query unit entities.
        /// </summary>
        private IDatastoreProxy m_proxy;

        /// <summary>
        /// Sum of source file lengths, added once for each file whose copy succeeded.
        /// </summary>
        private long m_totalBytesCopied;
        /// <summary>
        /// Expected byte total, computed by DetermineSizeOfAllFilesToCopy before any file is
        /// copied.
        /// </summary>
        private long m_totalBytesToCopy;

        public AccessManagerRoleDiagnosticTool(IDatastoreProxy proxy)
            : base("Access Manager Role", "AMRole")
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_proxy = proxy;
        }

        /// <summary>
        /// Only CopyFilesystemArtefacts is added to the step list, so it is the only step this tool
        /// runs.
        /// </summary>
        public override void LoadDiagnosticToolSteps()
        {
            diagnosticMethodList.Add(CopyFilesystemArtefacts);
        }

        #region Diagnostic tool steps

        /// <summary>
        /// Queries the unit entity list, then writes units.xml to the output folder with a Units
        /// root element that carries a UtcTimestamp attribute; a failure is reported on the
        /// returned progress object instead of being thrown.
        /// </summary>
        private DiagnosticToolProgressReport FetchUnitsInfo()
        {
            var progress = new DiagnosticToolProgressReport
            {
                DiagToolStepName = "Retrieving access units information"
            };

            try
            {
                m_proxy.EntityManager.GetEntityList(EntityType.Unit);

                using (var writer = new System.IO.StreamWriter(System.IO.Path.Combine(m_outputFolder, "units.xml")))
                {
                    var unitsAsXml = new XElement("Units");

                    // XElement turns the DateTime into its XML date-time text form.
                    unitsAsXml.SetAttributeValue("UtcTimestamp", DateTime.UtcNow);

                    writer.Write(unitsAsXml.ToString());
                }
            }
            catch (Exception ex)
            {
                // The report is still returned on failure, so the caller gets an Error status and
                // the exception message rather than an exception.
                progress.DiagToolProgressStatus = DiagnosticToolState.Error;
                progress.AddProgressDetails(ex.Message);
            }

            return progress;
        }

        /// <summary>
        /// Main step: resolves both search entries, sizes and copies them, and builds manifest data
        /// points for the copied folders. Errors mark the progress report as Error, and the finally
        /// block still merges whatever the local manifest holds.
        /// </summary>
        private DiagnosticToolProgressReport CopyFilesystemArtefacts()
        {            
            var progress = new DiagnosticToolProgressReport
            {
                DiagToolStepName = "Retrieving configuration files"
            };

            // Local manifest that is merged into the tool manifest in the finally block, so data
            // points added before an exception are still kept.
            var manifest = new ManifestFactory().Create(ManifestType.Service);

            try
            {
                // Both entries use relative folder names, match every file, have an empty
                // destination and recurse. After AdjustPaths each destination becomes a folder of
                // the same name inside the output folder.
                var datapointsList = new List<FilesystemSearchInfo>
                {
                    new FilesystemSearchInfo("VertXFileCache", "*", string.Empty, recurse: true),
                    new FilesystemSearchInfo("VertXTempFiles", "*", string.Empty, recurse: true)
                };

                // Worked case: SrcDir "VertXFileCache" with DstDir "" becomes DstDir
                // "VertXFileCache", then SrcDir becomes currentDir\VertXFileCache and DstDir
                // becomes outputFolder\VertXFileCache.
                AdjustPaths(datapointsList);

                // A missing source folder adds 0 and is logged. An enumeration exception during
                // sizing is not caught there and lands in this method's catch.
                m_totalBytesToCopy = DetermineSizeOfAllFilesToCopy(datapointsList);

                CopyFiles(datapointsList);

                // Data points are read from the copied folder under the output folder, not from
                // the source, so the manifest describes what the bundle actually contains.
                var vertxDatapoints =
                    ManifestHelpers.GetDataPointsFromFolder(
                        System.IO.Path.Combine(m_outputFolder, "VertXFileCache"),
                        string.Empty,
                        DataType.VertxCacheFolder,
                        CollectorInfo,
                        true,
                        ManifestType.Service,
                        true);
                manifest.AddMany(vertxDatapoints);

                // Same as above for the second copied folder, tagged with its own data type.
                vertxDatapoints =
                    ManifestHelpers.GetDataPointsFromFolder(
                        System.IO.Path.Combine(m_outputFolder, "VertXTempFiles"),
                        string.Empty,
                        DataType.VertxTempFilesFolder,
                        CollectorInfo,
                        true,
                        ManifestType.Service,
                        true);
                manifest.AddMany(vertxDatapoints);
            }
            catch (Exception ex)
            {
                progress.DiagToolProgressStatus = DiagnosticToolState.Error;
                progress.AddProgressDetails(ex.Message);
            }
            finally
            {
                // We want to make sure we use the real folder name (that contain paths separator),
                // to avoid incorrect redisplay of hierarchy in History Viewer.
                manifest.UpdateMultipleDataPoints(System.IO.Path.Combine(m_outputFolder, "VertXFileCache"), "VertXFileCache");
                manifest.UpdateMultipleDataPoints(System.IO.Path.Combine(m_outputFolder, "VertXTempFiles"), "VertXTempFiles");

                // Adds this step's data points to the manifest the tool keeps across steps.
                m_manifest.MergeManifestFiles(manifest);
            }

            return progress;
        }

        #endregion        
        
        #region Utility methods

        /// <summary>
        /// Splits on both the primary and alternate separators. For example, "C:\data\cache" gives
        /// ["C:", "data", "cache"], and the caller takes the last item as the folder name.
        /// </summary>
        private static string[] GetPathComponents(string path)
        {
            return path.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Mutable description of one copy job: where to read, which file pattern, where to write
        /// and whether to descend into subfolders. AdjustPaths rewrites SrcDir and DstDir in place.
        /// </summary>
        internal class FilesystemSearchInfo
        {
            public string DstDir { get; set; }
            public string Glob { get; set; }
            public bool Recurse { get; set; }
            public string SrcDir { get; set; }

            /// <summary>
            /// True for a non-empty SrcDir that does not end in the primary separator. "Logs" then
            /// gets its own "Logs" folder under DstDir, while "Logs\" copies its contents straight
            /// into DstDir. Only the primary separator is checked.
            /// </summary>
            internal bool ShouldAppendSrcDirToDstDir => !string.IsNullOrEmpty(SrcDir) &&
                                                        !SrcDir.EndsWith(
                                                            Path.DirectorySeparatorChar.ToString(
                                                                System.Globalization.CultureInfo.InvariantCulture));

            /// <summary>
            /// Convenience overloads default the destination to an empty string and recursion to
            /// false.
            /// </summary>
            internal FilesystemSearchInfo(string srcDir, string glob, bool recurse) : this(srcDir, glob, string.Empty, recurse)
            {
            }

            internal FilesystemSearchInfo(string srcDir, string glob) : this(srcDir, glob, string.Empty, false)
            {
            }

            /// <summary>
            /// Main constructor that every other overload chains to; it stores the values as given,
            /// with no validation or path resolution.
            /// </summary>
            internal FilesystemSearchInfo(string srcDir, string glob, string dstDir, bool recurse)
            {
                Glob = glob;
                SrcDir = srcDir;
                DstDir = dstDir;
                Recurse = recurse;
            }
            internal FilesystemSearchInfo(string srcDir, string glob, string dstDir) : this(srcDir, glob, dstDir, false)
            {
            }
        }

        /// <summary>
        /// Updates paths entries to make sure their source directory path is absolute and 
        /// their target directory is correctly set relatively to the bundle root directory.
        /// </summary>
        private void AdjustPaths(IEnumerable<FilesystemSearchInfo> elements)
        {
            // Relative source folders are resolved against the process's current working
            // directory, so the result depends on where the process was started.
            string rootPath = Environment.CurrentDirectory;

            foreach (FilesystemSearchInfo elem in elements)
            {
                // This must run before SrcDir is made absolute, because Path.Combine with an
                // absolute second part discards the first part and would replace DstDir entirely.
                if (elem.ShouldAppendSrcDirToDstDir)
                {
                    elem.DstDir = Path.Combine(elem.DstDir, elem.SrcDir);
                }
                
                // If SrcDir is already absolute, Path.Combine returns it unchanged.
                elem.SrcDir = Path.Combine(rootPath, elem.SrcDir);
                // Destinations become relative to the output folder; an absolute DstDir would be
                // kept as is.
                elem.DstDir = Path.Combine(m_outputFolder, elem.DstDir);
            }
        }

        /// <summary>
        /// Copies the entries one after another. A missing folder, a failed enumeration or a failed
        /// file copy inside one entry is logged and does not stop the next entry.
        /// </summary>
        private void CopyFiles(IEnumerable<FilesystemSearchInfo> entries)
        {
            foreach (var entry in entries)
            {                
                RecursivelyCopyFiles(entry);
            }
        }

        /// <summary>
        /// Adds up the per-entry byte totals as a long, so large trees do not overflow an int.
        /// </summary>
        private long DetermineSizeOfAllFilesToCopy(IEnumerable<FilesystemSearchInfo> entries)
        {
            return entries.Sum(entry => GetTotalBytesToCopy(entry.SrcDir, entry.Glob, entry.Recurse));
        }

        /// <summary>
        /// Counts matching files at this level, then, if recurse is set, recurses into every
        /// subfolder with the same pattern. Example: two files of 100 and 50 bytes plus a subfolder
        /// with a 25-byte file give 175 with recursion and 150 without.
        /// </summary>
        private long GetTotalBytesToCopy(string srcDir, string glob, bool recurse)
        {
            var totalBytes = 0L;
            if (System.IO.Directory.Exists(srcDir))
            {
                var srcDirFilesPath = System.IO.Directory.GetFiles(srcDir, glob);

                for (int i = 0, count = srcDirFilesPath.Length; i < count; ++i)
                {
                    totalBytes += new System.IO.FileInfo(srcDirFilesPath[i]).Length;
                }

                if (!recurse)
                {
                    return totalBytes;
                }

                // Subfolders are listed without the pattern, so recursion enters every subfolder
                // whatever the file pattern.
                var subDirs = System.IO.Directory.GetDirectories(srcDir);

                for (var i = 0; i < subDirs.Length; i++)
                {
                    totalBytes += GetTotalBytesToCopy(subDirs[i], glob, recurse);
                }
            }
            else
            {
                LogToFile("Directory \"{0}\" doesn't exist.", srcDir);
            }

            return totalBytes;
        }

        /// <summary>
        /// Appends one UTC-stamped "time - message" line to result.log in UTF-8, opening and
        /// closing the file on every call. Any exception is swallowed so logging can never
        /// interrupt collection; msg is a format string, so literal braces in it need escaping.
        /// </summary>
        private void LogToFile(string msg, params object[] parameters)
        {
            try
            {
                using (var writer = new System.IO.StreamWriter(System.IO.Path.Combine(m_outputFolder, "result.log"), true, System.Text.Encoding.UTF8))
                {
                    writer.WriteLine(string.Format("{0} - {1}", DateTime.UtcNow, string.Format(msg, parameters)));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the matching files of one folder into its destination, then, if recursion is on,
        /// calls itself for each subfolder with a mirrored destination path. Each problem is logged
        /// and ends only the current folder.
        /// </summary>
        private void RecursivelyCopyFiles(FilesystemSearchInfo entry)
        {
            var srcDir = entry.SrcDir;
            var dstDir = entry.DstDir;
            var glob = entry.Glob;
            var recurse = entry.Recurse;

            if (!System.IO.Directory.Exists(srcDir))
            {
                LogToFile("Directory \"{0}\" doesn't exist.", srcDir);
                return;
            }

            string[] files;

            try
            {
                // A failed enumeration abandons this folder and all its subfolders.
                files = System.IO.Directory.GetFiles(srcDir, glob);
            }
            catch (Exception)
            {
                LogToFile("Failed to enumerate \"{0}\" in \"{1}\"", glob, srcDir);
                return;
            }

            var numFiles = files.Length;

            // The destination is created only when files match, so source folders with no matching
            // files leave no empty folder behind; their subfolders are still visited.
            if (numFiles > 0)
            {
                if (!System.IO.Directory.Exists(dstDir) && !System.IO.Directory.CreateDirectory(dstDir).Exists)
                {
                    LogToFile("Could not create directory \"{0}\"", dstDir);
                    return;
                }

                for (var i = 0; i < numFiles; ++i)
                {
                    var filename = System.IO.Path.GetFileName(files[i]);
                    var dst = System.IO.Path.Combine(dstDir, filename); ;

                    try
                    {
                        // Existing files are overwritten, so running the step again replaces
                        // earlier copies.
                        System.IO.File.Copy(files[i], dst, true);
                    }
                    catch (Exception ex)
                    {
                        LogToFile("Failed to copy file \"{0}\": {1}", files[i], ex.ToString());
                        // A failed file is skipped and not added to the copied byte count.
                        continue;
                    }

                    // The length is read from the source after a successful copy.
                    m_totalBytesCopied += new System.IO.FileInfo(files[i]).Length;
                }
            }

            if (!recurse)
            {
                return;
            }

            string[] subdirs;

            try
            {
                subdirs = System.IO.Directory.GetDirectories(srcDir);
            }
            catch (Exception ex)
            {
                LogToFile("Failed to enumerate directories in \"{0}\": {1}", srcDir, ex.ToString());
                return;
            }

            for (var i = 0; i < subdirs.Length; ++i)
            {
                // The last path component names the destination subfolder, mirroring the tree; for
                // example src\cache\a goes to dst\cache\a.
                var subdir = GetPathComponents(subdirs[i]).Last();

                // Child entries get recurse true and a finished DstDir and do not pass through
                // AdjustPaths.
                RecursivelyCopyFiles(new FilesystemSearchInfo(subdirs[i], glob, System.IO.Path.Combine(dstDir, subdir), true));
            }
        }

        /// <summary>
        /// Spawns an external process and attaches itself to capture both stdout and stderr.
        /// </summary>
        /// <param name="feedback"> Tuple of stdout and stderr of executed command. </param>
        private bool TryExecuteCommand(string command, string arguments, out Tuple<System.IO.StreamReader, System.IO.StreamReader> feedback)
        {
            // Stays null whenever the process could not be started, so callers test the return
            // value before using it.
            feedback = null;

            // Suppress the error pop-up when executing a command,
            // which would prevent execution of the command until the pop-up is manually clicked away.
            // And indeed sometimes the process crashes.
            //
            var psi = new ProcessStartInfo
            {
                FileName = command,
                Arguments = arguments,
                CreateNoWindow = true,
                ErrorDialog = false,
                RedirectStandardOutput=true,
                RedirectStandardError = true,
                UseShellExecute = false
            };

            Process proc;

            try
            {
                // Redirecting stdout and stderr requires UseShellExecute to be false, as set
                // above.
                proc = Process.Start(psi);
            }
            catch (Exception ex)
            {
                LogToFile("Could not execute command \"{0} {1}\": {2}", command, arguments, ex.ToString());
                return false;
            }

            // Only the two stream readers leave this method; the Process object is not returned,
            // so the caller has no exit code or wait handle from it.
            feedback = new Tuple<System.IO.StreamReader, System.IO.StreamReader>(proc.StandardOutput, proc.StandardError);

            return true;
        }

        /// <summary>
        /// Overload that starts the command with no arguments.
        /// </summary>
        private bool TryExecuteCommand(string command, out Tuple<System.IO.StreamReader, System.IO.StreamReader> feedback)
        {
            return TryExecuteCommand(command, string.Empty, out feedback);
        }
        #endregion
    }
}
