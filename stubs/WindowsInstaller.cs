// Stand-in for Windows Installer's .NET API: the installed products are the lines
// "{ProductCode} {UpgradeCode} version name" of the file that MSI_PRODUCTS names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum InstallUIOptions
    {
        Silent
    }

    public enum InstallState
    {
        Absent
    }

    public class ProductInstallation
    {
        public string ProductCode { get; private set; }
        public string ProductName { get; private set; }
        public Version ProductVersion { get; private set; }

        public static IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode)
        {
            return from line in File.ReadAllLines(Installer.ProductsFile)
                   let fields = line.Split(new[] { ' ' }, 4)
                   where fields[1] == upgradeCode
                   select new ProductInstallation { ProductCode = fields[0], ProductVersion = new Version(fields[2]), ProductName = fields[3] };
        }
    }

    public static class Installer
    {
        internal static string ProductsFile { get { return Environment.GetEnvironmentVariable("MSI_PRODUCTS"); } }

        public static void SetInternalUI(InstallUIOptions uiOptions)
        {
            // no UI to set here
        }

        public static void ConfigureProduct(string productCode, int installLevel, InstallState installState, string commandLine)
        {
            File.WriteAllLines(ProductsFile, File.ReadAllLines(ProductsFile).Where(line => !line.StartsWith(productCode)));
            if (commandLine.StartsWith("/l*v "))
            {
                File.WriteAllText(commandLine.Substring(5), "Removed " + productCode);
            }
        }
    }
}
