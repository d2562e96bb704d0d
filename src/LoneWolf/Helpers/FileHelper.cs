using System;
using System.IO;

namespace LoneWolf.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Copies all files in a folder and recurses down on all subfolders. Will NOT copy the Books folder
        /// </summary>
        /// <param name="sourceDirPath">Source folder</param>
        /// <param name="destDirPath">Destination folder</param>
        /// <param name="copySubDirs">Should subfolders be copied</param>
        public static void PersonalFolderCopy(string sourceDirPath, string destDirPath, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirPath);

            // A missing source throws rather than creating an empty copy.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: " + sourceDirPath);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirPath))
            {
                Directory.CreateDirectory(destDirPath);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirPath, file.Name);
                // Overwrite is false, so an existing file of the same name in the destination
                // makes the copy throw partway through.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    // "Books" and any folder whose name contains "override" are skipped at every
                    // depth, since the recursive call applies the same check.
                    if (subdir.Name == "Books" || subdir.Name.Contains("override"))
                    {
                        continue;
                    }
                    
                    string temppath = Path.Combine(destDirPath, subdir.Name);
                    PersonalFolderCopy(subdir.FullName, temppath, true);
                }
            }
        }

        /// <summary>
        /// Clears all the content in a folder and recurses down on all subfolders 
        /// </summary>
        /// <param name="personalFolderPath">Source folder</param>
        public static void ClearPersonalFolder(string personalFolderPath)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(personalFolderPath);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: " + personalFolderPath);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            
            // Get the files in the directory and delete them
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                file.Delete();
            }

            // Files at this level are deleted first, then each subfolder is removed whole, except
            // the same "Books" and "override" folders the copy skips; those keep all their
            // contents.
            foreach (DirectoryInfo subdir in dirs)
            {
                if (subdir.Name == "Books" || subdir.Name.Contains("override"))
                {
                    continue;
                }

                // Recursive delete removes everything below, so the skip rule is only checked at
                // the top level here.
                subdir.Delete(true);
            }
        }
    }
}
