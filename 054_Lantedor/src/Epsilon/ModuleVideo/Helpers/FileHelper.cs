/*
 * Picks free names for files and folders, and moves or copies a file into a directory, asking the
 * user what to do when the target name is taken. GenerateIndexedFileName and
 * GenerateIndexedFolderName list the entries of the parent directory and pass them, together with
 * a caller list of names, to GenerateIndexedName. That method keeps raising a "(n)" suffix through
 * CheckRegex until no entry clashes. TryToMoveFile works out the target path and transfers the
 * file directly when the path is free. Otherwise it takes an indexed name from
 * GenerateIndexedFileName and the user's choice from the modal dialog shown by
 * AskForFileReplacementConfirmation. An IOException during the transfer is shown in a message box
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Dialogs;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Helpers
{
    /// <summary>
    /// This helper class provides functions to deal with file system in UniversalDesktop
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// Only subdirectory names count as clashes on disk here. The regex passed on recognises a
        /// name that already ends in "(n)", such as "Export(2)".
        /// </summary>
        public static string GenerateIndexedFolderName(string defaultFileName, string parentDirectoryPath,
            List<string> existingNames)
        {
            var parentDirectory = new DirectoryInfo(parentDirectoryPath);
            // A parent directory that does not exist returns defaultFileName unchanged, so
            // existingNames is not checked in that case.
            if (!parentDirectory.Exists)
                return defaultFileName;

            var existingFolderNames = parentDirectory.EnumerateDirectories().Select(dir => dir.Name).ToList();

            var newName = GenerateIndexedName(defaultFileName, existingFolderNames, existingNames, "^.*\\([0-9]+\\)$");

            return newName;
        }

        /// <summary>
        /// Only files in the directory count as clashes. The regex recognises "(n)" just before an
        /// extension, so an existing "clip(2).mp4" turns the candidate "clip(2)" into "clip(3)".
        /// </summary>
        public static string GenerateIndexedFileName(string defaultFileName, string parentDirectoryPath,
            List<string> existingNames)
        {
            var parentDirectory = new DirectoryInfo(parentDirectoryPath);
            if (!parentDirectory.Exists)
                return defaultFileName;

            var existingFileNames = parentDirectory.EnumerateFiles().Select(file => file.Name).ToList();

            //Find the index of file or folder with same name
            var newName = GenerateIndexedName(defaultFileName, existingFileNames, existingNames,
                "^.*\\([0-9]+\\)\\.[a-zA-Z0-9]+$");

            return newName;
        }

        /// <summary>
        /// Any exception from FileInfo, for example for a null, empty or malformed path, is
        /// reported as false instead of being thrown.
        /// </summary>
        public static bool DoesFileExist(string path)
        {
            var exists = false;
            try
            {
                exists = new FileInfo(path).Exists;
            }
            catch (Exception)
            {
                exists = false;
            }

            return exists;
        }

        public static ReplacementConfirmationDlg.UserActions AskForFileReplacementConfirmation(IWorkspace workspace,
            FileInfo source, FileInfo dest, string newNameForMovedFile)
        {
            // The dialog is owned by the active monitor's window and is disposed when the using
            // block ends.
            using (var confirmationDlg = new ReplacementConfirmationDlg {Owner = workspace.ActiveMonitor.Window})
            {
                // The destination folder name falls back to an empty string when dest has no
                // parent directory.
                confirmationDlg.Initialize(workspace, source, dest, newNameForMovedFile, dest.Directory != null ? dest.Directory.Name : String.Empty, true);
                var result = confirmationDlg.ShowDialog();

                // ShowDialog returns a nullable bool. Only an explicit true yields the action the
                // user chose; false or null maps to Cancel.
                if (result != null && result.Value)
                    return confirmationDlg.Action;

                return ReplacementConfirmationDlg.UserActions.Cancel;
            }
        }

        /// <summary>
        /// Try to move a file to a target directory 
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="destinationDirectoryPath">Path to the destination directory</param>
        /// <param name="sourceFilePath">Path to the file being moved</param>
        /// <param name="keepOriginal">Keep original or not</param>
        /// <returns>result</returns>
        public static bool TryToMoveFile(IWorkspace workspace, string destinationDirectoryPath, string sourceFilePath,
            bool keepOriginal)
        {
            // Passes an empty destFilePath so the source file keeps its own name, and discards the
            // resulting path.
            return TryToMoveFile(workspace, destinationDirectoryPath, sourceFilePath, "", keepOriginal, out string destFileName);
        }

        /// <summary>
        /// Try to move a file to a target directory 
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="destinationDirectoryPath">Path to the destination directory</param>
        /// <param name="sourceFilePath">Path to the file being moved</param>
        /// <param name="destFilePath">Optionnal destination file path, if set will rename the target file to this name</param>
        /// <param name="keepOriginal">Keep original or not</param>
        /// <returns>result</returns>
        public static bool TryToMoveFile(IWorkspace workspace, string destinationDirectoryPath, string sourceFilePath,
            string destFilePath, bool keepOriginal)
        {
            // Same as the full overload, with the resulting path discarded.
            return TryToMoveFile(workspace, destinationDirectoryPath, sourceFilePath, destFilePath, keepOriginal, out string destFileName);
        }

        /// <summary>
        /// Try to move a file to a target directory 
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="destinationDirectoryPath">Path to the destination directory</param>
        /// <param name="sourceFilePath">Path to the file being moved</param>
        /// <param name="destFilePath">Optionnal destination file path, if set will rename the target file to this name</param>
        /// <param name="keepOriginal">Keep original or not</param>
        /// <param name="resultFilePath">The resulting path of the file</param>
        /// <returns>result</returns>
        public static bool TryToMoveFile(
            IWorkspace workspace, 
            string destinationDirectoryPath, 
            string sourceFilePath, 
            string destFilePath, 
            bool keepOriginal, 
            out string resultFilePath)
        {
            // resultFilePath starts as the requested destFilePath. It keeps that value when the
            // source is missing, in the same-path case, and when an IOException is caught.
            resultFilePath = destFilePath;

            string newDestPath;
            FileInfo destFile;
            var fileToMove = new FileInfo(sourceFilePath);
            var destinationDirectory = new DirectoryInfo(destinationDirectoryPath);

            // Only String.Empty selects the source's own name. A null destFilePath takes the else
            // branch, where new FileInfo(null) throws outside the try block.
            if(destFilePath == String.Empty)
            {
                newDestPath = Path.Combine(destinationDirectory.FullName, fileToMove.Name);
                destFile = new FileInfo(newDestPath);
            }
            else
            {
                // Only the file name of destFilePath is kept and its folder is replaced, so
                // "C:\a\new.mp4" with directory "D:\out" gives "D:\out\new.mp4".
                destFile = new FileInfo(destFilePath);
                newDestPath = Path.Combine(destinationDirectory.FullName, destFile.Name);
                destFile = new FileInfo(newDestPath);
            }

            try
            {
                // When the source file is missing, neither branch runs and nothing is transferred.
                if (fileToMove.Exists && !destFile.Exists)
                {
                    if (keepOriginal)
                        fileToMove.CopyTo(newDestPath);
                    else
                        fileToMove.MoveTo(newDestPath);

                    resultFilePath = newDestPath;
                }
                else if (fileToMove.Exists && destFile.Exists)
                {
                    // The indexed name is computed first because both the same-path case and the
                    // KeepBoth choice use it. For example, "a.mp4" next to an existing "a(1).mp4"
                    // gives "a(2).mp4".
                    var newName = GenerateIndexedFileName(destFile.Name, destinationDirectory.FullName, new List<string>());

                    // When source and target are the same file (compared ignoring case), the file
                    // is copied or moved to the indexed name without asking. For example,
                    // "D:\out\a.mp4" moved into "D:\out" with no other copies becomes
                    // "D:\out\a(1).mp4".
                    if (String.Equals(fileToMove.FullName, destFile.FullName, StringComparison.CurrentCultureIgnoreCase)) //if they are the same
                    {
                        newDestPath = Path.Combine(destinationDirectory.FullName, newName);

                        if (keepOriginal)
                            fileToMove.CopyTo(newDestPath);
                        else
                            fileToMove.MoveTo(newDestPath);

                        return false;
                    }

                    var action = AskForFileReplacementConfirmation(workspace, fileToMove, destFile, newName);
                    switch (action)
                    {
                        case ReplacementConfirmationDlg.UserActions.Cancel:
                            // Cancel and KeepOld transfer nothing and set resultFilePath to null.
                            resultFilePath = null;
                            return true;
                        case ReplacementConfirmationDlg.UserActions.KeepOld:
                            resultFilePath = null;
                            return false;
                        case ReplacementConfirmationDlg.UserActions.KeepBoth:
                            // KeepBoth writes the incoming file under the indexed name and leaves
                            // the existing file untouched.
                            newDestPath = Path.Combine(destinationDirectory.FullName, newName);
                            break;
                        case ReplacementConfirmationDlg.UserActions.Replace:
                            // Replace deletes the existing target first, so that the MoveTo below,
                            // which takes no overwrite flag, can succeed.
                            if (!String.Equals(destFile.FullName, fileToMove.FullName, StringComparison.CurrentCultureIgnoreCase))
                                destFile.Delete();
                            break;
                    }
                    // This ordinal comparison skips the transfer when the target path is the
                    // source's own path.
                    if (newDestPath != fileToMove.FullName)
                    {
                        if (keepOriginal)
                            fileToMove.CopyTo(newDestPath, true);
                        else
                            fileToMove.MoveTo(newDestPath);
                    }

                    resultFilePath = newDestPath;
                }
            }
            catch (IOException)
            {
                // Only IOException is caught here; it is shown as an error box made of localized
                // texts. Other exceptions propagate to the caller.
                EmoMessageBox.Show(TLanguage.GetString(10868), TLanguage.GetString(10867), TLanguage.GetString(2322),
                    EmoMessageBoxImage.Error);
            }

            return false;
        }

        /// <summary>
        /// Repeats full passes until one finds no clash. The on-disk names are checked first, by
        /// name and extension, then the caller's names, by name without extension. Each clash
        /// rewrites fileName through CheckRegex and starts a new pass. Example: "clip.mp4" with
        /// files "clip.mp4" and "clip(1).mp4" goes clip, clip(1), clip(2) and returns
        /// "clip(2).mp4".
        /// </summary>
        private static string GenerateIndexedName(string defaultFileName, List<string> existingFileNames, List<string> existingNames, string regex)
        {
            var extention = Path.GetExtension(defaultFileName);
            var fileName = Path.GetFileNameWithoutExtension(defaultFileName);

            var found = false;
            while (!found)
            {
                found = true;

                foreach (var existingFileName in existingFileNames)
                {
                    var exsistingExtension = Path.GetExtension(existingFileName);
                    if (fileName == Path.GetFileNameWithoutExtension(existingFileName) && exsistingExtension.Equals(extention))
                    {
                        CheckRegex(existingFileName, ref fileName, regex);

                        found = false;
                        break;
                    }
                }

                // A clash among the on-disk names restarts the whole check before existingNames
                // are looked at.
                if (!found)
                    continue;

                foreach (var existingName in existingNames)
                {
                    // Extensions are ignored for the caller's names, so "clip.avi" in
                    // existingNames also blocks the candidate "clip.mp4".
                    if (fileName == Path.GetFileNameWithoutExtension(existingName))
                    {
                        CheckRegex(existingName, ref fileName, regex);
                        found = false;
                        break;
                    }
                }
            }

            // The original extension is added back. For a name without a dot, such as a typical
            // folder name, Path.GetExtension returned an empty string.
            return $"{fileName}{extention}";
        }

        /// <summary>
        /// The regex is tested on the clashing existing name. If that name already ends in "(n)",
        /// newFileName, which equals its stem, gets its last "(n)" raised by one. Otherwise "(1)"
        /// is appended, so "clip" becomes "clip(1)".
        /// </summary>
        private static void CheckRegex(string existingFileName, ref string newFileName, string regex)
        {
            if (Regex.IsMatch(existingFileName, regex))
            {
                newFileName = Regex.Replace(newFileName, @"\([0-9]+\)", match =>
                {
                    // NextMatch on the last match returns an empty match whose Index is 0, so only
                    // the final "(n)" group is raised; "v(2)(5)" becomes "v(2)(6)".
                    var evaluateExistingIndex = match.NextMatch().Index == 0;
                    // Strips the parentheses from the match to parse the digits.
                    var currentIndex = int.Parse(match.Value.Substring(1, match.Value.Length - 2));
                    currentIndex++;
                    if (evaluateExistingIndex)
                        return $"({currentIndex})";

                    return match.Value;
                });
            }
            else
            {
                newFileName = $"{newFileName}(1)";
            }
        }
    }
}
