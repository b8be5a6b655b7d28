using System;
using System.IO;
using System.Reflection;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Code analysis harts when we do System.Reflection.Assembly.LoadFrom("whatever the user passed").
    /// This class avoid that by making sure that we're only loading a file inside the same folder or a subfolder...
    /// </summary>
    internal static class OmnicastArchiverAssemblyHelpers
    {
        /// <summary>
        /// Checks that the specified filename does not contain a path.
        /// </summary>
        public static void CheckFilename(string filename)
        {
            // Path.GetFileName strips any directory part, so a name with a separator such as
            // "sub\x.dll" comes back as "x.dll" and fails the comparison.
            if (Path.GetFileName(filename) != filename)
            {
                throw new ArgumentException($"Invalid file name: {filename}", "filename");
            }
        }

        /// <summary>
        /// Check that the absolute (not relative) path points to a location inside (the folder of) this assembly.
        /// </summary>
        public static void CheckPath(string path)
        {
            // GetFullPath resolves ".." segments first, so "..\x.dll" is judged by the folder it
            // really lands in.
            string directoryName = Path.GetDirectoryName(Path.GetFullPath(path));

            // GetDirectoryName returns null for a root path such as "C:\", which has no parent
            // folder.
            if (directoryName == null)
            {
                throw new ArgumentException($"Path is invalid: {path}", "path");
            }

            string executingFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (executingFolder == null)
            {
                throw new InvalidOperationException("Failed to get executing assembly directory");
            }

            // This is a plain prefix test, case-insensitive to match Windows paths; any folder
            // whose name begins with the executing folder's path passes.
            if (!directoryName.StartsWith(executingFolder, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException($"Path does not appear to be contained in the executing assembly folder or one of its subfolder. Path: {path} Executing assembly folder: {executingFolder}", "path");
            }
        }

        /// <summary>
        /// Load an assembly, make sure the file it's loading us located either in the same folder or a subfolder...
        /// </summary>
        public static Assembly LoadAssembly(string assemblyName)
        {
            CheckFilename(assemblyName);
            Assembly assembly = null;

            string myLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // When the folder cannot be determined nothing is loaded and null is returned, so
            // callers must handle a null assembly.
            if (myLocation != null)
            {
                string fullAssemblyName = Path.Combine(myLocation, assemblyName);
                OmnicastArchiverAssemblyHelpers.CheckPath(fullAssemblyName);

                assembly = Assembly.LoadFrom(fullAssemblyName);
            }

            return assembly;
        }
    }
}
