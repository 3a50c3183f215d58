using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using EnvDTE80;
using Microsoft.Win32;
using MireRex.SSMSTools2012;
using Moq;
using Xunit;

namespace MireRex.Tests
{
    /// <summary>
    /// The start of the package: the host and version check that decides whether rules, menus,
    /// tab colouring and regions are set up, and the SkipLoading registry guard.
    /// </summary>
    public class PackageTests
    {
        /// <summary>
        /// A package as SSMS sites it, with its DTE; the constructor of the shell's Package base
        /// needs the shell, so it is left out.
        /// </summary>
        private static MireRexPackage Sited(DTE2 ApplicationObject)
        {
            MireRexPackage package = (MireRexPackage)FormatterServices.GetUninitializedObject(typeof(MireRexPackage));
            typeof(MireRexPackage).GetField("_applicationObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(package, ApplicationObject);
            return package;
        }

        [Theory]
        [InlineData("Microsoft SQL Server Management Studio", "2011.0110", true)]
        [InlineData("Microsoft SQL Server Management Studio", "2014.0120", false)]
        [InlineData("Microsoft SQL Server Management Studio", "2011.0100", false)]
        [InlineData("Microsoft SQL Server Management Studio", "2011.0110.3000.00", false)]
        [InlineData("Microsoft Visual Studio", "2011.0110", false)]
        public void IsForThisSSMSVersion_AcceptsOnlySSMS2012(string Name, string Version, bool Expected)
        {
            Mock<DTE2> applicationObject = new Mock<DTE2>();
            applicationObject.SetupGet(d => d.Name).Returns(Name);
            applicationObject.SetupGet(d => d.Version).Returns(Version);

            object result = typeof(MireRexPackage).GetMethod("IsForThisSSMSVersion", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Sited(applicationObject.Object), null);

            Assert.Equal(Expected, result);
        }

        [Fact]
        public void ControlSkipLoading_CreatesThePackageKeyWithSkipLoadingOne()
        {
            const string studioKey = "Software\\Microsoft\\SQL Server Management Studio";
            const string packageKey = studioKey + "\\11.0\\Packages\\{e5fe41df-f6bb-43ee-9edf-9d89b383f6b9}";
            // The topmost key that the test makes; a package key that was there stays, with its
            // SkipLoading value put back.
            string made = new[] { studioKey, studioKey + "\\11.0", studioKey + "\\11.0\\Packages", packageKey }.FirstOrDefault(name => Registry.CurrentUser.OpenSubKey(name) == null);
            object saved = null;
            RegistryValueKind savedKind = RegistryValueKind.DWord;
            Registry.CurrentUser.CreateSubKey(studioKey + "\\11.0\\Packages").Close();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(packageKey, true))
            {
                if (key != null)
                {
                    saved = key.GetValue("SkipLoading");
                    if (saved != null) { savedKind = key.GetValueKind("SkipLoading"); }
                    key.DeleteValue("SkipLoading", false);
                }
            }
            try
            {
                typeof(MireRexPackage).GetMethod("ControlSkipLoading", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Sited(null), null);

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(packageKey))
                {
                    Assert.Equal(1, key.GetValue("SkipLoading"));
                }
            }
            finally
            {
                if (made != null)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(made, false);
                }
                else
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(packageKey, true))
                    {
                        if (saved != null) { key.SetValue("SkipLoading", saved, savedKind); } else { key.DeleteValue("SkipLoading", false); }
                    }
                }
            }
        }
    }
}
