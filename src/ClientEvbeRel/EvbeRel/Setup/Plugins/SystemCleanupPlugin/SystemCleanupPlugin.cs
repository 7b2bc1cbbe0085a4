/*
 * Uninstalls obsolete Windows Installer products before setup runs, driven by a list of upgrade
 * codes in OblUpgradeCodes.txt under rootPath. Each valid upgrade code is expanded into its
 * installed related products, which are then removed one at a time with silent MSI UI. Progress
 * and status text go to the background window, which must be a CBackgroundWin. MSI verbose logging
 * per product is set up only when the shared CSetupInit settings enable it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BackgroundWinNS;
using Microsoft.Deployment.WindowsInstaller;
using NativeMethodsNS;
using SetupInitNS;
using SetupNS;
using StatusProgressBarNS;

namespace SystemCleanupPlugin
{
    public class SystemCleanupPlugin : IPreInstallCleanUp
    {
        public void RunPreInstallCleanup(string rootPath, Form backWindow, string appTitle)
        {
            // A missing list is not an error: the method returns before touching the window.
            if(!File.Exists(Path.Combine(rootPath, @"OblUpgradeCodes.txt")))
            {
                Trace.WriteLine(String.Format(@"{0} does not exist; exiting...", Path.Combine(rootPath, @"OblUpgradeCodes.txt")));
                return; // nothing to do if the file doesn't exist
            }
            
            CBackgroundWin clientMainWindow = backWindow as CBackgroundWin;
            if (clientMainWindow == null)
            {
                throw new ArgumentException("backWindow");
            }
            Trace.WriteLine(@"Discovering obsolete products...");
            clientMainWindow.SendStatusProgressBarSetTextEvent(new CStatusProgressBarSetTextEventArgs(@"Discovering obsolete products...", false));
            var relatedProducts = new List<ProductInstallation>();
            var lines = File.ReadAllLines(Path.Combine(rootPath, @"OblUpgradeCodes.txt"));
            foreach(var line in lines)
            {
                Guid id;
                // The 38-character prefix fits the braced GUID form, so text after it on a line is
                // ignored; shorter or unparsable lines are only traced.
                if (line.Length < 38 || !Guid.TryParse(line.Substring(0, 38), out id))
                {
                    Trace.WriteLine(String.Format(@"Skipping {0}...", line));
                }
                else
                {
                    // Re-formats the parsed GUID as uppercase braced text before the
                    // related-product lookup.
                    var guid = id.ToString("B").ToUpper();
                    relatedProducts.AddRange(ProductInstallation.GetRelatedProducts(guid));
                }
            }

            // Distinct drops entries that compare equal before the count is used to size the
            // progress bar.
            relatedProducts = relatedProducts.Distinct().ToList();
            // Silent internal UI makes the uninstalls below show no MSI dialogs.
            Installer.SetInternalUI(InstallUIOptions.Silent);
            Trace.WriteLine(@"Removing obsolete products...");
            // The bar's range is tied to the product count, with one PerformStep per product in
            // the loop.
            clientMainWindow.SendStatusProgressBarSetupEvent(new CStatusProgressBarSetupEventArgs(0, relatedProducts.Count, 1));
            clientMainWindow.SendStatusProgressBarSetTextEvent(new CStatusProgressBarSetTextEventArgs(@"Removing obsolete products...", true));
            foreach (var prod in relatedProducts)
            {
                Trace.WriteLine(String.Format(@"Removing {0} {1}...", prod.ProductName, prod.ProductVersion));
                clientMainWindow.SendStatusProgressBarPerformStepEvent(new CStatusProgressBarPerformStepEventArgs(String.Format(@"Removing {0} {1}...", prod.ProductName, prod.ProductVersion)));
                CSetupInit init = CSetupInit.GetInstance(false);
                if (init.EnableMSILogging)
                {
                    string logDir = Path.Combine(init.MSILoggingFolder, @"TMOSetupLogs");
                    if (!Directory.Exists(logDir))
                    {
                        Directory.CreateDirectory(logDir);
                    }
                    // A 260-character buffer receives the short form of the log folder path.
                    StringBuilder shortLogDir = new StringBuilder(260);
                    CNativeMethods.GetShortPathName(logDir, shortLogDir, shortLogDir.Capacity);
                    // The log file is named from the product code with dashes and braces stripped,
                    // so {1234ABCD-...} becomes 1234ABCD....log.
                    logDir = Path.Combine(shortLogDir.ToString(), String.Format(@"{0}.log", prod.ProductCode.Replace(@"-", String.Empty).Replace(@"{", String.Empty).Replace(@"}", String.Empty)));
                    Installer.EnableLog(InstallLogModes.Verbose, logDir);
                }
                // Setting the product to Absent uninstalls it; an exception here leaves the loop
                // and skips the remaining products.
                Installer.ConfigureProduct(prod.ProductCode, 0, InstallState.Absent, String.Empty);
            }
                
        }
    }
}
