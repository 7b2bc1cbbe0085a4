// Stand-in for Windows Installer: products are the lines of file $MSI_PRODUCTS
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum InstallUIOptions
    {
        Silent
    }

    public enum InstallLogModes
    {
        Verbose
    }

    public enum InstallState
    {
        Absent
    }

    public class ProductInstallation
    {
        public string ProductCode, ProductName;
        public Version ProductVersion;

        public static ProductInstallation[] GetRelatedProducts(string upgradeCode) => File.ReadAllLines(Installer.ProductsFile)
            .Select(line => line.Split(new[] { ' ' }, 4)).Where(fields => fields[1] == upgradeCode)
            .Select(fields => new ProductInstallation { ProductCode = fields[0], ProductVersion = new Version(fields[2]), ProductName = fields[3] }).ToArray();
    }

    public static class Installer
    {
        internal static string ProductsFile => Environment.GetEnvironmentVariable("MSI_PRODUCTS");
        private static string logFile;

        public static void EnableLog(InstallLogModes logModes, string logFile) => Installer.logFile = logFile;

        public static void SetInternalUI(InstallUIOptions uiOptions)
        {
        }

        /// <summary>
        /// Windows Installer would change the product's install state; this stub ignores the level,
        /// state and command line, drops each products-file line starting with the code, and logs
        /// one line.
        /// </summary>
        public static void ConfigureProduct(string productCode, int installLevel, InstallState installState, string commandLine)
        {
            File.WriteAllLines(ProductsFile, File.ReadAllLines(ProductsFile).Where(line => !line.StartsWith(productCode)));
            if (logFile != null)
            {
                File.WriteAllText(logFile, "Removed " + productCode);
            }
        }
    }
}
