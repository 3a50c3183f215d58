using System;
using System.IO;
using System.IO.Compression;

namespace MireRex.SSMSTools2012.DataAccess.Compression
{
    /// <summary>
    /// Writes and reads the zip files that carry the copy files.
    /// </summary>
    public class ZipCompressor : IDisposable
    {
        #region Events

        public delegate void CompressionStatusEvent(int CurrentFile, int FileQuantity);

        /// <summary>
        /// Raised after each file is written into the zip or out of it.
        /// </summary>
        public event CompressionStatusEvent CompressionStatus;

        #endregion

        #region Public Methods

        /// <summary>
        /// Zips every file under a folder, the entries named relative to the folder. Level goes
        /// from 0 (stored) to 9 (smallest); the zip format of the framework has three steps: 0
        /// stores, 1 to 5 compress fast, 6 and above compress best. Returns false when the output
        /// exists and OverrideFile is false. OnlyContentsOfFolder is taken as the copy gives it:
        /// only the folder's contents are zipped.
        /// </summary>
        public bool Compress(string Folder, string OutputFile, int Level, bool OverrideFile, bool OnlyContentsOfFolder)
        {
            bool returnValue = false;
            string[] files = null;
            string root = null;
            CompressionLevel compressionLevel = (Level <= 0) ? CompressionLevel.NoCompression : ((Level < 6) ? CompressionLevel.Fastest : CompressionLevel.Optimal);

            try
            {
                files = Directory.GetFiles(Folder, "*", SearchOption.AllDirectories);
                root = Path.GetFullPath(Folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                if (File.Exists(OutputFile))
                {
                    if (!OverrideFile)
                    {
                        return false;
                    }
                    File.Delete(OutputFile);
                }

                using (ZipArchive archive = ZipFile.Open(OutputFile, ZipArchiveMode.Create))
                {
                    for (int index = 0; index < files.Length; index++)
                    {
                        string entryName = Path.GetFullPath(files[index]).Substring(root.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                        archive.CreateEntryFromFile(files[index], entryName.Replace(Path.DirectorySeparatorChar, '/'), compressionLevel);
                        this.OnCompressionStatus(index + 1, files.Length);
                    }
                }

                returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Extracts every file of the zip into OutputFolder, keeping the entries' relative paths.
        /// A file that exists is replaced only when OverrideFiles is true; otherwise it throws.
        /// </summary>
        public bool Decompress(string CompressedFile, string OutputFolder, bool OverrideFiles)
        {
            bool returnValue = false;

            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(CompressedFile))
                {
                    for (int index = 0; index < archive.Entries.Count; index++)
                    {
                        ZipArchiveEntry entry = archive.Entries[index];
                        string destination = Path.Combine(OutputFolder, entry.FullName.Replace('/', Path.DirectorySeparatorChar));

                        Directory.CreateDirectory(Path.GetDirectoryName(destination));
                        if (entry.Name.Length > 0)
                        {
                            entry.ExtractToFile(destination, OverrideFiles);
                        }
                        this.OnCompressionStatus(index + 1, archive.Entries.Count);
                    }
                }

                returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return returnValue;
        }

        public void Dispose()
        {
            this.CompressionStatus = null;
        }

        #endregion

        #region Private Methods

        private void OnCompressionStatus(int CurrentFile, int FileQuantity)
        {
            if (this.CompressionStatus != null)
            {
                this.CompressionStatus(CurrentFile, FileQuantity);
            }
        }

        #endregion
    }
}
