/*
 * Tests the cleanup plug-in by writing a products file that the Windows Installer stub reads and
 * rewrites, running the plug-in on a fresh temp folder, and comparing the product lines left.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BackgroundWinNS;
using SetupInitNS;
using Xunit;

namespace SystemCleanupPlugin
{
    public class CSystemCleanupPluginTests
    {
        private readonly string root = Directory.CreateDirectory(Path.GetTempPath() + Path.GetRandomFileName()).FullName;
        /// <summary>
        /// Each line reads "{code} {upgrade} 1.0 P", with upgrade codes made only of A, B or C
        /// digits, so Substring(39, 38) is a line's braced upgrade code.
        /// </summary>
        private readonly string[] installed = "ABC".Select(c => String.Format("{0:B} {1:B} 1.0 P", Guid.NewGuid(), new Guid(new string(c, 32))).ToUpper()).ToArray();

        private string[] Run(Form window)
        {
            Environment.SetEnvironmentVariable("MSI_PRODUCTS", root + "/products");
            File.WriteAllLines(root + "/products", installed);
            new SystemCleanupPlugin().RunPreInstallCleanup(root, window, "Setup");
            return File.ReadAllLines(root + "/products");
        }

        [Fact]
        public void RemovesRelatedProductsWithLogs()
        {
            // The first entry is lowercased and keeps the trailing " 1.0 P", yet its product is
            // still expected to be removed, while "no code" matches nothing.
            File.WriteAllLines(root + "/OblUpgradeCodes.txt", new[] { installed[0].Substring(39).ToLower(), "no code", installed[1].Substring(39, 38) });
            CSetupInit.GetInstance(false).MSILoggingFolder = root + "/MSI-Logs";
            Assert.Equal(new[] { installed[2] }, Run(new CBackgroundWin()));
            Assert.True(File.Exists(root + "/MSI-Logs/TMOSetupLogs/" + installed[1].Substring(1, 36).Replace("-", "") + ".log"));
        }

        [Fact]
        public void DoesNothingWithoutCodesFile()
        {
            Assert.Equal(installed, Run(new CBackgroundWin()));
        }

        [Fact]
        public void RefusesOtherWindows()
        {
            File.WriteAllText(root + "/OblUpgradeCodes.txt", "");
            Assert.Throws<ArgumentException>(() => Run(new Form()));
        }
    }
}
