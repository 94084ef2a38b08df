/*
 * Window shown at startup. Its runner's success handler opens the main window and closes this one,
 * and waiting for a successful start begins once the window has loaded.
 */
using Kindler.Startup;

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


namespace Kindler.UI
{
    public partial class StartupWindow : Window
    {
        /////////////////////////////////////// local fields
        private StartupProcedureRunner _StartupManager;

        #region public
        public StartupWindow()
        {
            InitializeComponent();

            _StartupManager = new StartupProcedureRunner(
                successfulStartHandler: (s, args) =>
                {
                    new MainWindow().Show();
                    this.Close();
                });
        }
        #region async EventHandlers
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing runs after this await, so leaving the UI context through
            // ConfigureAwait(false) changes nothing here.
            await _StartupManager.WhenSuccessfullyStarted()
                .ConfigureAwait(false);
        }
        #endregion
        #endregion
    }
}
