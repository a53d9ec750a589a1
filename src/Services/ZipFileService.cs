namespace PAS_901.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Packs files into a new ZIP and then deletes the originals.
    /// </summary>
    public static class ZipFileService
    {
        /// <summary>
        /// Creates an archive from the list of file paths
        /// </summary>
        /// <param name="zipFileName"></param>
        /// <param name="filePaths"></param>
        public static void ZipFiles(string zipFileName, List<string> filePaths)
        {
            // File.Delete does nothing when the file is missing, so the archive is always created
            // fresh and never appended to.
            File.Delete(zipFileName);
            using (ZipArchive zipArchive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
            {
                foreach (string filePath in filePaths)
                {
                    // Entries take only the file name, so folder structure is not kept in the
                    // archive.
                    string fileName = Path.GetFileName(filePath);
                    zipArchive.CreateEntryFromFile(filePath, fileName);
                }
            }

            // Runs only after the archive is closed. If zipping throws, no source file is deleted.
            DeleteArchivedFiles(filePaths);
        }

        /// <summary>
        /// Gets the file paths from the directory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static IEnumerable<string> GetFilePaths(string path)
        {
            List<string> items = new List<string>();

            items.AddRange(Directory.GetFiles(path));

            return items;
        }

        /// <summary>
        /// Deletes the "temp" files that have been added to the archive
        /// </summary>
        /// <param name="filePaths"></param>
        private static void DeleteArchivedFiles(List<string> filePaths)
        {
            foreach (string filePath in filePaths)
            {
                File.Delete(filePath);
            }
        }
    }
}
