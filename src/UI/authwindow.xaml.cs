/*
 * A sign-in window collects a login and password, checks that neither is blank, shows a processing
 * overlay and passes them to the injected authorizer. On success it offers to save the pair in the
 * configuration's VK account list, which is also the DataContext, so saved accounts can be picked
 * or deleted from the window. Any attempt that passes validation closes the window afterwards,
 * whether authorization succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Kindler.Extensions;
using Kindler.Config;
using Kindler.Data;
using Kindler.Web;
using Kindler.Web.VK;
using System.Diagnostics.CodeAnalysis;

namespace Kindler.UI
{
    /// <summary>
    /// Interaction logic for AuthWindow.xaml
    /// </summary>
    public partial class AuthWindow : Window
    {
        #region Private fields        

        private readonly TargetWebService _targetWebService;
        private readonly iWebServiceAuthorizator _webServiceAuthorizator;

        #endregion

        #region Nested types and animation

		/// <summary>
		/// Only vk exists, so SetDataContext and the switch in OK_Button_Click handle just that
		/// case; another value would leave the DataContext unset and skip authorization.
		/// </summary>
		public enum TargetWebService : byte { vk };

		private Storyboard _processingAnimation;

		#endregion

		#region Constructor method(s)
		public AuthWindow(TargetWebService webService, iWebServiceAuthorizator webServiceAuthorizator)
        {
            InitializeComponent();

            _targetWebService = webService;
            _webServiceAuthorizator = webServiceAuthorizator;

            SetDataContext();

            // The as-cast yields null if the resource is not a Storyboard, and both animation
            // methods would then throw.
            _processingAnimation = FindResource("ProcessingAnimation") as Storyboard;
        }
        
        #endregion

        #region Private methods
        private void SetDataContext()
        {
            // The null-conditional leaves DataContext null when no web accounts are configured.
            if (_targetWebService == TargetWebService.vk)
                DataContext = ConfigHelper.WebAccounts?.VK;
        }

        private async void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            var login = LoginInput.Text;
            var password = PasswordInput.Password;
                        
            // Invalid input does nothing but mark the event handled, and the window stays open.
            if (ValidateUserInput(login, password))
            {
                await StartProcessingAnimation();

                switch (_targetWebService)
                {
                    case TargetWebService.vk: {
                            if (await _webServiceAuthorizator.AuthAsync(login, password, VkAuthAccessOptions.wall))
                            {
                                // When no saved pair matches both login and password,
                                // FirstOrDefault returns the default KeyValuePair with null Key
                                // and Value, which is what the next check tests; a saved login
                                // with a different password does not match, so it is offered as a
                                // new entry.
                                var tryingGetThisAccountFromConfig = ConfigHelper.WebAccounts.VK.FirstOrDefault(_keyValuePair => (_keyValuePair.Key == login & _keyValuePair.Value == password));
                                if (tryingGetThisAccountFromConfig.Key == null & tryingGetThisAccountFromConfig.Value == null)
                                {
                                    var yesNoMessageBoxResult = MessageBox.Show("Would you like to remember your account data?",
                                                                                "Remember?",
                                                                                MessageBoxButton.YesNo);

                                    if (yesNoMessageBoxResult == MessageBoxResult.Yes)
                                    {
                                        // The pair is added to the list that serves as
                                        // DataContext, so it can appear among the saved accounts.
                                        ConfigHelper.WebAccounts.VK.Add(new KeyValuePair<string,string>(login,password));                                        
                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show("Authorization failed.", "Authorization");
                            }

                            e.Handled = true;
                        }
                        break;
                }
                
                // Runs after the authorization attempt completes, success or failure, so the
                // overlay is removed before the window closes.
                StopProcessingAnimation();
                this.Close();
            }

            e.Handled = true;            
        }

        /// <summary>
        /// Dims the form content to 0.1 opacity and shows the processing panel before the
        /// authorization call starts.
        /// </summary>
        private async Task StartProcessingAnimation()
        {
            ContentHolderRoot.Opacity   = 0.1;
            ProcessingRootPanel.Visibility    = Visibility.Visible;

            // The worker task only hands the storyboard start back to the UI thread through the
            // dispatcher, because ProcessingIcon belongs to that thread.
            await Task.Run(() => {
                this.Dispatcher.Invoke(() => {
                    _processingAnimation.Begin(ProcessingIcon);
                });
            });
        }
        /// <summary>
        /// Undoes StartProcessingAnimation in reverse order, restoring full opacity.
        /// </summary>
        private void StopProcessingAnimation()
        {
            _processingAnimation.Stop();
            ProcessingRootPanel.Visibility = Visibility.Collapsed;
            ContentHolderRoot.Opacity = 1;
        }

        /// <summary>
        /// True only when both are non-blank; for example "user" with a password of "  " gives
        /// false.
        /// </summary>
        private bool ValidateUserInput(string login, string password)
            => (!string.IsNullOrWhiteSpace(login) & !string.IsNullOrWhiteSpace(password));

        private void cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }
        
        
        private void SelectThisAccount_Click(object sender, RoutedEventArgs e)
        {
            // The Tag of the clicked button must hold the account's KeyValuePair, otherwise the
            // cast throws.
            var webAccount = (KeyValuePair<string, string>)(sender as Button).Tag;

            LoginInput.Text = webAccount.Key;
            PasswordInput.Password = webAccount.Value;

            e.Handled = true;
        }

        private void DeleteLoginFromConfigButton_Click(object sender, RoutedEventArgs e)
        {
            var webAccount = (KeyValuePair<string,string>)(sender as Button).Tag;
            
            // The command receives a tuple of the target service and the account, and runs only if
            // CanExecute accepts it.
            var deleteAccountDataFromConfigCommand = new Commands.DeleteAccountDataFromConfiguration();
            var commandParameterAsTuple            =  new Tuple<TargetWebService, KeyValuePair<string, string>>(_targetWebService, webAccount);
            if (deleteAccountDataFromConfigCommand.CanExecute(commandParameterAsTuple))
            {
                deleteAccountDataFromConfigCommand.Execute(commandParameterAsTuple);
            }
            e.Handled = true;
        }
        #endregion
    }
}
