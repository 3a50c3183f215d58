using System;
using System.IO;

namespace MireRex.SSMSTools2012.SaveFiles
{
    /// <summary>
    /// Defines the folders used by the save files when no path is given.
    /// </summary>
    static class Constants
    {
        private static string _appDataPath = null;
        private static string _temporaryPath = null;

        /// <summary>
        /// Gets pathname of the application.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                if (String.IsNullOrEmpty(_appDataPath))
                {
                    _appDataPath =
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                     "MireRex.SSMSTools2012");
                }
                return _appDataPath;
            }
        }

        /// <summary>
        /// Gets pathname of the specific folder of the user on %TEMP%.
        /// </summary>
        public static string TemporaryPath
        {
            get
            {
                if (String.IsNullOrEmpty(_temporaryPath))
                {
                    _temporaryPath = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "MireRex.SSMSTools2012");
                }
                return _temporaryPath;
            }
        }
    }
}
