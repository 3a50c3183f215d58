/*
 * Installs or removes a SQL Server Management Studio extension by writing or deleting one folder
 * under the SQL Server 110 ManagementStudio Extensions directory. Main reads the first
 * command-line argument: "1" runs InstallPackage and "2" runs UninstallPackage. Both actions call
 * GetInstallPackagePath, which searches every drive for the Extensions folder and appends the
 * extension's subfolder. Installing writes a VSIX manifest and a pkgdef into that subfolder, and
 * the pkgdef's CodeBase is built from the folder this assembly was loaded from. Uninstalling
 * deletes the subfolder and everything in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace MireRex.SSMSTools2012.SetupActions
{
    public class CustomActions
    {
        /// <summary>
        /// {0} takes a drive name such as "C:\", which already ends in a backslash, so no separator
        /// is needed before "Program Files". This x86 layout is tried on every drive before the
        /// 64-bit one.
        /// </summary>
        private static readonly string SSMS_EXTENSIONS_X32_PATH = @"{0}Program Files (x86)\Microsoft SQL Server\110\Tools\Binn\ManagementStudio\Extensions";
        private static readonly string SSMS_EXTENSIONS_X64_PATH = @"{0}Program Files\Microsoft SQL Server\110\Tools\Binn\ManagementStudio\Extensions";

        private static readonly string VSIX_MANIFEST_FILE_NAME = "extension.vsixmanifest";
        private static readonly string PACKAGE_DEFINITION_FILE_NAME = "MireRex.SSMSTools2012.pkgdef";
        /// <summary>
        /// The VsPackage element names the pkgdef file, so it must stay equal to
        /// PACKAGE_DEFINITION_FILE_NAME or the manifest points at a file that is never written.
        /// </summary>
        private static readonly string VSIX_MANIFEST = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Vsix xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" Version=\"1.0.0\" xmlns=\"http://schemas.microsoft.com/developer/vsx-schema/2010\">\r\n    <Identifier Id=\"9b9c9c76-b013-43cb-ab81-6125724b8d1e\">\r\n        <Name>Sample Vendor(r) - SSMS Tools 2012</Name>\r\n        <Author>Sample Vendor(r)</Author>\r\n        <Version>2.0</Version>\r\n        <Description xml:space=\"preserve\">Tools for SQL Server Management Studio 2012</Description>\r\n        <Locale>1033</Locale>\r\n        <InstalledByMsi>true</InstalledByMsi>\r\n        <SupportedProducts>\r\n          <IsolatedShell Version=\"1.0\">ssms</IsolatedShell>\r\n        </SupportedProducts>\r\n        <SupportedFrameworkRuntimeEdition MinVersion=\"4.0\" MaxVersion=\"4.5\" />\r\n        <SystemComponent>true</SystemComponent>\r\n    </Identifier>\r\n    <References />\r\n    <Content>\r\n        <VsPackage>MireRex.SSMSTools2012.pkgdef</VsPackage>\r\n    </Content>\r\n</Vsix>\r\n";
        /// <summary>
        /// Ends inside an open quote right after CodeBase=, so it is only valid text once a folder
        /// and PACKAGE_DEFINITION_SECOND_PART are appended.
        /// </summary>
        private static readonly string PACKAGE_DEFINITION_FIRST_PART = "[$RootKey$\\InstalledProducts\\MireRexPackage]\r\n" +
            "@=\"#110\"\r\n" +
            "\"Package\"=\"{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}\"\r\n" +
            "\"PID\"=\"2.0\"\r\n" +
            "\"ProductDetails\"=\"#112\"\r\n" +
            "\"LogoID\"=\"#400\"\r\n" +
            "[$RootKey$\\Packages\\{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}]\r\n" +
            "@=\"MireRexPackage\"\r\n" +
            "\"InprocServer32\"=\"$WinDir$\\SYSTEM32\\MSCOREE.DLL\"\r\n" +
            "\"Class\"=\"MireRex.SSMSTools2012.MireRexPackage\"\r\n" +
            "\"CodeBase\"=\"";
        /// <summary>
        /// Closes the CodeBase value, then adds the package GUID under five AutoLoadPackages keys,
        /// each with a dword of 0.
        /// </summary>
        private static readonly string PACKAGE_DEFINITION_SECOND_PART = "\\MireRex.SSMSTools2012.dll\"\r\n" +
            "[$RootKey$\\AutoLoadPackages\\{93694fa0-0397-11d1-9f4e-00a0c911004f}]\r\n" +
            "\"{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}\"=dword:00000000\r\n" +
            "[$RootKey$\\AutoLoadPackages\\{adfc4e64-0397-11d1-9f4e-00a0c911004f}]\r\n" +
            "\"{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}\"=dword:00000000\r\n" +
            "[$RootKey$\\AutoLoadPackages\\{adfc4e66-0397-11d1-9f4e-00a0c911004f}]\r\n" +
            "\"{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}\"=dword:00000000\r\n" +
            "[$RootKey$\\AutoLoadPackages\\{e80ef1cb-6d64-4609-8faa-feacfd3bc89f}]\r\n" +
            "\"{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}\"=dword:00000000\r\n" +
            "[$RootKey$\\AutoLoadPackages\\{f1536ef8-92ec-443c-9ed7-fdadf150da82}]\r\n" +
            "\"{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}\"=dword:00000000\r\n";

        private static void Main(string[] args)
        {
            try
            {
                // The value is trimmed first, so " 1 " also installs. Any other value does
                // nothing, and with no arguments args[0] throws, which the empty catch absorbs, so
                // the program exits quietly.
                if (args[0].Trim().Equals("1", StringComparison.InvariantCultureIgnoreCase))
                {
                    InstallPackage();
                }

                if (args[0].Trim().Equals("2", StringComparison.InvariantCultureIgnoreCase))
                {
                    UninstallPackage();
                }
            }
            catch (Exception)
            {
            }
        }

        public static uint InstallPackage()
        {
            string installPackagePath = null;
            try
            {
                installPackagePath = GetInstallPackagePath();
                // If no Extensions folder was found, the path is null. Exists then returns false
                // and CreateDirectory throws ArgumentNullException, so the install fails.
                if (!Directory.Exists(installPackagePath))
                {
                    Directory.CreateDirectory(installPackagePath);
                }

                // WriteAllText overwrites existing files, so running the install again refreshes
                // both files in place.
                File.WriteAllText(Path.Combine(installPackagePath, VSIX_MANIFEST_FILE_NAME), VSIX_MANIFEST, Encoding.UTF8);
                // The DLL folder is spliced between the two parts so CodeBase reads as that folder
                // followed by \MireRex.SSMSTools2012.dll inside quotes. The pkgdef is written as
                // big-endian UTF-16 while the manifest is UTF-8.
                File.WriteAllText(Path.Combine(installPackagePath, PACKAGE_DEFINITION_FILE_NAME), PACKAGE_DEFINITION_FIRST_PART + GetDLLInstalationPath() + PACKAGE_DEFINITION_SECOND_PART, Encoding.BigEndianUnicode);
            }
            catch (Exception)
            {
                // The rethrow keeps the original stack trace, and the return below is then
                // skipped.
                throw;
            }

            // Returns 1 only once both files were written; any failure is passed on to the caller.
            return 1;
        }

        /// <summary>
        /// Unlike InstallPackage, every failure is swallowed and 1 is still returned. A null path
        /// makes Exists false, so nothing is deleted.
        /// </summary>
        public static uint UninstallPackage()
        {
            string installPackagePath = null;
            try
            {
                installPackagePath = GetInstallPackagePath();
                if (Directory.Exists(installPackagePath))
                {
                    // The recursive flag removes both written files and anything else placed in
                    // the subfolder.
                    Directory.Delete(installPackagePath, true);
                }
            }
            catch (Exception)
            {
            }

            return 1;
        }

        private static string GetInstallPackagePath()
        {
            string ssmsExtensionsPath = null;
            string[] driveNames = null;

            try
            {
                // Drive names include the trailing backslash, for example "C:\" and "D:\".
                driveNames = DriveInfo.GetDrives().Select(item => item.Name).ToArray();

                // Stops at the first drive whose folder exists. With drives C:\ and D:\ and the
                // folder only on D:, the C: candidate is reset to null and the D: path is kept.
                for (int i = 0; i < driveNames.Length && ssmsExtensionsPath == null; i++)
                {
                    ssmsExtensionsPath = string.Format(SSMS_EXTENSIONS_X32_PATH, driveNames[i]);
                    if (!Directory.Exists(ssmsExtensionsPath))
                    {
                        ssmsExtensionsPath = null;
                    }
                }

                // The 64-bit layout is searched only when no drive has the x86 layout.
                if (ssmsExtensionsPath == null)
                {
                    for (int i = 0; i < driveNames.Length && ssmsExtensionsPath == null; i++)
                    {
                        ssmsExtensionsPath = string.Format(SSMS_EXTENSIONS_X64_PATH, driveNames[i]);
                        if (!Directory.Exists(ssmsExtensionsPath))
                        {
                            ssmsExtensionsPath = null;
                        }
                    }
                }

                if (ssmsExtensionsPath != null)
                {
                    // The subfolder is appended only to a found path, and it need not exist yet,
                    // since InstallPackage creates it. Otherwise null is returned.
                    ssmsExtensionsPath = ssmsExtensionsPath + @"\MireRex_SSMSTools2012";
                }
            }
            catch (Exception)
            {
            }

            // An exception while listing drives also leaves null here.
            return ssmsExtensionsPath;
        }

        private static string GetDLLInstalationPath()
        {
            string dllInstalationPath = null;

            try
            {
                // Takes the directory of this assembly's own file, so the pkgdef expects
                // MireRex.SSMSTools2012.dll beside this executable. If an exception occurs, null
                // is returned, and concatenating it adds nothing, so CodeBase would start with
                // "\MireRex".
                dllInstalationPath = Path.GetDirectoryName(typeof(CustomActions).Assembly.Location);
            }
            catch (Exception)
            {
            }

            return dllInstalationPath;
        }
    }
}
