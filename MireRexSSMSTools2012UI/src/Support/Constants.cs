/*
 * Builds and caches three folder paths: a subfolder named MireRex.SSMSTools2012 under the local
 * application data folder, the user's desktop folder, and the same subfolder name under the folder
 * in the TEMP environment variable. Each getter works out its path on the first read and stores it
 * in a static field, so later reads return the stored string. Only path strings are built here; no
 * folder is created.
 */
using System;
using System.IO;

namespace MireRex.SSMSTools2012.UI.Support
{
    /// <summary>
    /// Defines several constants used by the application.
    /// </summary>
    static class Constants
    {
        /// <summary>
        /// The cache fields start as null. A getter fills its field again whenever it is null or
        /// empty, so an empty result from the system call is looked up again on the next read.
        /// </summary>
        private static string _appDataPath = null;
        private static string _destktopPath = null;
        private static string _temporaryPath = null;

        /// <summary>
        /// Gets pathname of the application.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(_appDataPath))
                    {
                        _appDataPath =
                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                         "MireRex.SSMSTools2012");
                    }

                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                return _appDataPath;
            }
        }

        /// <summary>
        /// Gets pathname of the specific folder of the user on desktop.
        /// </summary>
        public static string DesktopPath
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(_destktopPath))
                    {
                        _destktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    }

                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                return _destktopPath;
            }
        }

        /// <summary>
        /// Gets pathname of the specific folder of the user on %TEMP%.
        /// </summary>
        public static string TemporaryPath
        {
            get
            {
                try
                {

                    if (String.IsNullOrEmpty(_temporaryPath))
                    {
                        // TEMP is read once, so later changes to the variable are not seen. If
                        // TEMP is unset, GetEnvironmentVariable returns null and Path.Combine
                        // throws ArgumentNullException, which the catch passes on to the caller.
                        _temporaryPath = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "MireRex.SSMSTools2012");
                    }

                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                return _temporaryPath;
            }
        }
    }

}
