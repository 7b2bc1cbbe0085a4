// Stand-in for EvbeRel Setup, the plug-in's host.
using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using StatusProgressBarNS;

namespace SetupNS
{
    public interface IPreInstallCleanUp
    {
        void RunPreInstallCleanup(string rootPath, Form backWindow, string appTitle);
    }

    public static class CSetup
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var plugin = (IPreInstallCleanUp)Activator.CreateInstance(Array.Find(Assembly.LoadFrom(args[0]).GetExportedTypes(), typeof(IPreInstallCleanUp).IsAssignableFrom));
            var window = new BackgroundWinNS.CBackgroundWin();
            window.Shown += (sender, e) => plugin.RunPreInstallCleanup(args[1], window, "EvbeRel Setup");
            Application.Run(window);
        }
    }
}

namespace BackgroundWinNS
{
    public class CBackgroundWin : Form
    {
        public void SendStatusProgressBarSetTextEvent(CStatusProgressBarSetTextEventArgs e) => Text = e.Text;

        public void SendStatusProgressBarSetupEvent(CStatusProgressBarSetupEventArgs e)
        {
        }

        public void SendStatusProgressBarPerformStepEvent(CStatusProgressBarPerformStepEventArgs e) => SendStatusProgressBarSetTextEvent(e);
    }
}

namespace StatusProgressBarNS
{
    public class CStatusProgressBarSetTextEventArgs
    {
        public readonly string Text;

        public CStatusProgressBarSetTextEventArgs(string text, bool showProgressBar) => Text = text;
    }

    public class CStatusProgressBarPerformStepEventArgs : CStatusProgressBarSetTextEventArgs
    {
        public CStatusProgressBarPerformStepEventArgs(string text) : base(text, true)
        {
        }
    }

    public class CStatusProgressBarSetupEventArgs
    {
        public CStatusProgressBarSetupEventArgs(int minimum, int maximum, int step)
        {
        }
    }
}

namespace SetupInitNS
{
    public class CSetupInit
    {
        private static readonly CSetupInit instance = new CSetupInit();
        public string MSILoggingFolder = Environment.GetEnvironmentVariable("MSI_LOGGING_FOLDER");

        public static CSetupInit GetInstance(bool reload) => instance;

        public bool EnableMSILogging => !String.IsNullOrEmpty(MSILoggingFolder);
    }
}

namespace NativeMethodsNS
{
    public static class CNativeMethods
    {
        // no 8.3 names here
        public static int GetShortPathName(string longPath, StringBuilder shortPath, int bufferLength) => shortPath.Append(longPath).Length;
    }
}
