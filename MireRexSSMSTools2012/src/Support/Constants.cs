/*
 * Holds process-wide settings that the static constructor builds once, on first use of the class:
 * it loads the default header and the highlight configuration, then works out the temporary and
 * desktop folder paths. The two paths can only be read through properties, while the two settings
 * fields are public and other code can replace them.
 */
using System;
using MireRex.SSMSTools2012.SaveFiles;
using System.IO;
using MireRex.SSMSTools2012.DataAccess;

namespace MireRex.SSMSTools2012.Support
{
    static class Constants
    {
        // Standard Settings.
        public static DefaultHeader DEFAULT_HEADER = null;
        public static HighlightConfiguration HIGHLIGHT_CONFIGURATION = null;
        private static string _temporaryPath = null;
        private static string _desktopPath = null;


        static Constants()
        {
            DEFAULT_HEADER = new DefaultHeader();
            DEFAULT_HEADER.Load();

            HIGHLIGHT_CONFIGURATION = HighlightConfiguration.Load();

            if (string.IsNullOrEmpty(_temporaryPath))
            {
                // If TEMP is unset, Path.Combine receives null and throws, so the whole type
                // initializer fails.
                _temporaryPath = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "MireRex.SSMSTools2012");
            }

            if (string.IsNullOrEmpty(_desktopPath))
            {
                _desktopPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }
        }

        #region Properties

        /// <summary>
        /// Gets the temporary path for the new files.
        /// </summary>
        /// <value>The temporary path.</value>
        public static string TemporaryPath 
        { 
            get 
            { 
                return _temporaryPath; 
            } 
        }

        /// <summary>
        /// Gets the desktop path.
        /// </summary>
        /// <value>The desktop path..</value>
        public static string DesktopPath
        {
            get
            {
                return _desktopPath;
            }
        }
        #endregion
    }
}
