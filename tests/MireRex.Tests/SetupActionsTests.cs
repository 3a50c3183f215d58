using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MireRex.SSMSTools2012.SetupActions;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// Runs the setup helper as the installer does, with "1" and then "2", against an SSMS 2012
    /// Extensions folder made for the test at the root of the file system.
    /// </summary>
    public class SetupActionsTests
    {
        /// <summary>
        /// Rooted with forward slashes and no drive letter, so the path means the same under
        /// Windows and Mono.
        /// </summary>
        private const string ProgramFiles = "/Program Files (x86)";
        private static readonly string Extensions = ProgramFiles + "/Microsoft SQL Server/110/Tools/Binn/ManagementStudio/Extensions";
        private static readonly string AddIn = Extensions + "/MireRex_SSMSTools2012";

        private static void RunSetup(string mode)
        {
            string exe = typeof(CustomActions).Assembly.Location;
            // Under Mono the helper runs through "mono" with its quoted path first. Otherwise the
            // assembly is started directly with the mode alone.
            var start = new ProcessStartInfo(Type.GetType("Mono.Runtime") != null ? "mono" : exe,
                                             Type.GetType("Mono.Runtime") != null ? "\"" + exe + "\" " + mode : mode);
            // Required for EnvironmentVariables to be passed to the child process.
            start.UseShellExecute = false;
            // Lets Mono resolve the helper's Windows-style paths (backslashes, letter case) onto
            // this folder tree.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // The files are read only after the helper exits. Its exit code is not checked.
                process.WaitForExit();
            }
        }

        [Fact]
        public void InstallWritesTheRegistrationFilesAndUninstallRemovesThem()
        {
            // The topmost folder that the test makes, none when the Extensions folder is there.
            string made = Directory.Exists(Extensions) ? null : Extensions;
            // Walks up to the topmost missing folder, so the finally block removes everything the
            // test created and nothing that was already there.
            while (made != null && !Directory.Exists(Path.GetDirectoryName(made))) { made = Path.GetDirectoryName(made); }
            Directory.CreateDirectory(Extensions);
            // An add-in folder that is there is moved aside for the test and put back.
            bool addInThere = Directory.Exists(AddIn);
            // Uninstall would delete an add-in folder that is already there, so it is kept safe
            // under ".aside".
            if (addInThere) Directory.Move(AddIn, AddIn + ".aside");
            try
            {
                RunSetup("1");

                byte[] manifest = File.ReadAllBytes(AddIn + "/extension.vsixmanifest");
                // The manifest must begin with the UTF-8 byte order mark.
                Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, manifest.Take(3).ToArray());
                Assert.Contains("<VsPackage>MireRex.SSMSTools2012.pkgdef</VsPackage>", Encoding.UTF8.GetString(manifest));

                byte[] pkgdef = File.ReadAllBytes(AddIn + "/MireRex.SSMSTools2012.pkgdef");
                // The pkgdef must begin with the UTF-16 big-endian mark FE FF. The text is decoded
                // from byte 2 on.
                Assert.Equal(new byte[] { 0xFE, 0xFF }, pkgdef.Take(2).ToArray());
                string text = Encoding.BigEndianUnicode.GetString(pkgdef, 2, pkgdef.Length - 2);
                string folder = Path.GetDirectoryName(typeof(CustomActions).Assembly.Location);
                Assert.Contains("\"Class\"=\"MireRex.SSMSTools2012.MireRexPackage\"", text);
                // CodeBase joins the helper's folder, a backslash and the package dll name.
                Assert.Contains("\"CodeBase\"=\"" + folder + "\\MireRex.SSMSTools2012.dll\"", text);

                // Uninstall must remove the add-in folder even when it holds a file the helper did
                // not write.
                File.WriteAllText(AddIn + "/extra.txt", "left by the user");
                RunSetup("2");

                Assert.False(Directory.Exists(AddIn));
                Assert.True(Directory.Exists(Extensions));
            }
            finally
            {
                // Order matters: the test's add-in folder must be gone before the user's folder
                // can move back to its name.
                if (Directory.Exists(AddIn)) Directory.Delete(AddIn, true);
                if (addInThere) Directory.Move(AddIn + ".aside", AddIn);
                if (made != null) Directory.Delete(made, true);
            }
        }

        [Fact]
        public void InstallWithoutAnExtensionsFolderWritesNothing()
        {
            // Extensions folders that are there are moved aside for the test and put back.
            string[] aside = new[] { Extensions, Extensions.Replace(" (x86)", "") }.Where(Directory.Exists).ToArray();
            // Both the x86 and the plain Program Files paths are moved aside, so install finds no
            // Extensions folder at all.
            foreach (string folder in aside) Directory.Move(folder, folder + ".aside");
            try
            {
                RunSetup("1");

                Assert.False(Directory.Exists(Extensions));
                Assert.False(Directory.Exists(Extensions.Replace(" (x86)", "")));
            }
            finally
            {
                foreach (string folder in aside) Directory.Move(folder + ".aside", folder);
            }
        }
    }
}
