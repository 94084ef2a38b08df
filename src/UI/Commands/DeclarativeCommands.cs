/*
 * ICommand implementations for view bindings. One copies a quote's text to the clipboard, one
 * removes a stored web-service account from configuration, and one imports data into the archive.
 * Each takes all of its input from the command parameter.
 */
using Kindler.Config;
using Kindler.Data;

using System;
using System.Diagnostics.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Kindler.UI.Commands
{
    public class CopyQuoteContentCommand : ICommand
    {
        #region ICommand Members
        public event EventHandler CanExecuteChanged;
        public Boolean CanExecute(Object parameter) { return true; }
        /// <summary>
        /// Expects the quote text as a string parameter; any other type reaches the clipboard as
        /// null through the as cast.
        /// </summary>
        public void Execute(Object parameter)
        { Clipboard.SetText(parameter as String); }
        #endregion
    }

    public class DeleteAccountDataFromConfiguration : ICommand
    {
        #region ICommand Members
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Enabled only for the vk service, and only when the configuration has web accounts and a
        /// non-null VK account store. A parameter that is not the expected tuple disables the
        /// command.
        /// </summary>
        public Boolean CanExecute(Object parameter)
        {
            var actualParameter = parameter as Tuple<AuthWindow.TargetWebService, KeyValuePair<string, string>>;

            if (actualParameter.IsNull())
                return false;
            if (ConfigHelper.WebAccounts.IsNull())
                return false;

            var targetWebService = actualParameter.Item1;

            switch (targetWebService)
            {
                case AuthWindow.TargetWebService.vk:
                    {
                        var vkAccounts = ConfigHelper.WebAccounts.VK;
                        return vkAccounts.IsNotNull();
                    }
            }
            return false;
        }
        /// <summary>
        /// Passes the account key/value pair carried in Item2 to the VK store's Remove. Services
        /// other than vk leave the configuration untouched.
        /// </summary>
        public void Execute(Object parameter)
        {
            var actualParameter = parameter as Tuple<AuthWindow.TargetWebService, KeyValuePair<string, string>>;

            var targetWebService = actualParameter.Item1;
            switch (targetWebService)
            {
                case AuthWindow.TargetWebService.vk:
                    {
                        var vkAccounts = ConfigHelper.WebAccounts.VK;
                        vkAccounts.Remove(actualParameter.Item2);

                        break;
                    }
            }
        }
        #endregion
    }

    public class ImportFromPluggedKindleCommand : ICommand
    {
        #region ICommand Members
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) { return true; }
        /// <summary>
        /// async void: an import failure is not returned to the caller; ExecuteAsync returns it.
        /// </summary>
        public async void Execute(object parameter)
        { await ExecuteAsync(parameter); }
        #endregion
        /// <summary>
        /// Casts the parameter to DataTransferObject, which gives null for any other type, and
        /// hands it to Archive.ImportAsync. The task is returned so that callers can await the
        /// import and observe its failure.
        /// </summary>
        public Task ExecuteAsync(object parameter)
        { return Archive.ImportAsync(parameter as Data.DataTransferObject); }
    }

}
