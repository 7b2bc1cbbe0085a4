// Stand-in for EvbeRel Setup, the host that loads the plug-in.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace SetupNS
{
    public interface IPreInstallCleanUp
    {
        void RunPreInstallCleanup(string rootPath, Form backWindow, string appTitle);
    }

    public static class CSetup
    {
        // Setup.exe pluginPath rootPath
        [STAThread]
        public static void Main(string[] args)
        {
            Type pluginType = Assembly.LoadFrom(args[0]).GetExportedTypes().First(t => typeof(IPreInstallCleanUp).IsAssignableFrom(t));
            var window = new BackgroundWinNS.CBackgroundWin { Text = "EvbeRel Setup" };
            window.Shown += (sender, e) => ((IPreInstallCleanUp)Activator.CreateInstance(pluginType)).RunPreInstallCleanup(args[1], window, window.Text);
            Application.Run(window);
        }
    }
}

namespace BackgroundWinNS
{
    using StatusProgressBarNS;

    public class CBackgroundWin : Form
    {
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Bottom };

        public CBackgroundWin()
        {
            Controls.Add(progressBar);
        }

        public void SendStatusProgressBarSetTextEvent(CStatusProgressBarSetTextEventArgs e)
        {
            Text = e.Text;
        }

        public void SendStatusProgressBarSetupEvent(CStatusProgressBarSetupEventArgs e)
        {
            progressBar.Maximum = e.Maximum;
            progressBar.Step = e.Step;
        }

        public void SendStatusProgressBarPerformStepEvent(CStatusProgressBarPerformStepEventArgs e)
        {
            Text = e.Text;
            progressBar.PerformStep();
        }
    }
}

namespace StatusProgressBarNS
{
    public class CStatusProgressBarSetTextEventArgs : EventArgs
    {
        public readonly string Text;

        public CStatusProgressBarSetTextEventArgs(string text, bool showProgressBar)
        {
            Text = text;
        }
    }

    public class CStatusProgressBarSetupEventArgs : EventArgs
    {
        public readonly int Maximum, Step;

        public CStatusProgressBarSetupEventArgs(int minimum, int maximum, int step)
        {
            Maximum = maximum;
            Step = step;
        }
    }

    public class CStatusProgressBarPerformStepEventArgs : EventArgs
    {
        public readonly string Text;

        public CStatusProgressBarPerformStepEventArgs(string text)
        {
            Text = text;
        }
    }
}

namespace SetupInitNS
{
    public class CSetupInit
    {
        private static CSetupInit instance;

        public static CSetupInit GetInstance(bool reload)
        {
            return instance = instance ?? new CSetupInit { MSILoggingFolder = Environment.GetEnvironmentVariable("MSI_LOGGING_FOLDER") };
        }

        public string MSILoggingFolder { get; set; }
        public bool EnableMSILogging { get { return !String.IsNullOrEmpty(MSILoggingFolder); } }
    }
}

namespace NativeMethodsNS
{
    public static class CNativeMethods
    {
        // No 8.3 names here: a short path is the path itself.
        public static int GetShortPathName(string longPath, StringBuilder shortPath, int bufferLength)
        {
            shortPath.Append(longPath);
            return longPath.Length;
        }
    }
}
