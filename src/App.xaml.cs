using System.Windows;
using System.Windows.Markup;
using System.IO;
using System.Reflection;

using Kindler.Devices;

namespace Kindler
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Substring(6) strips the "file:\" prefix that GetDirectoryName leaves on a CodeBase URI.
        /// </summary>
        private static string _RootFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(6);
        public static string RootFolder => string.Format("{0}\\", _RootFolder);

        /// <summary>
        /// Mostly used for cleaning up
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Release a USB storage lock
            if (eBookDevicesManager.NowListening)
            {
                eBookDevicesManager.NowListening = false;
                eBookDevicesManager.Singleton.Dispose();
            }

            // The archive is only written on a normal exit; a crash loses changes since the last
            // save.
            Archive.Serialize();
        }
    }
}
