using System;
using System.IO;
using Newtonsoft.Json;

namespace MireRex.SSMSTools2012.SaveFiles
{
    /// <summary>
    /// Reads and writes the JSON files of the program's settings, one file per settings class
    /// under Constants.AppDataPath.
    /// </summary>
    internal static class SettingsFile
    {
        #region Methods

        /// <summary>
        /// Fills Target from the file. A missing file leaves Target with its defaults; lists in the
        /// file replace the lists of Target rather than being appended to them.
        /// </summary>
        internal static void Populate(string FileName, object Target)
        {
            string _fileName = Path.Combine(Constants.AppDataPath, FileName);

            if (File.Exists(_fileName))
            {
                JsonConvert.PopulateObject(File.ReadAllText(_fileName), Target,
                                           new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            }
        }

        /// <summary>
        /// Creates the folder if needed and overwrites the previous file.
        /// </summary>
        internal static void Write(string FileName, object Source)
        {
            if (!(Directory.Exists(Constants.AppDataPath)))
            {
                Directory.CreateDirectory(Constants.AppDataPath);
            }

            File.WriteAllText(Path.Combine(Constants.AppDataPath, FileName), JsonConvert.SerializeObject(Source, Formatting.Indented));
        }

        #endregion
    }
}
