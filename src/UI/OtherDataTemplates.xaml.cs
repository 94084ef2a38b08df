/*
 * Code-behind for a dictionary of data templates whose one handler imports clippings from the
 * eBookDevice held in the clicked button's Tag, plays a success storyboard found through the
 * button's resources, and then drops that device from the manager's plugged-device list.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

using Kindler.Devices;
using Kindler.Extensions;
using Kindler.UI.Commands;

namespace Kindler.UI
{
	/// <summary>
	/// All the named data templates that are not
	/// <see cref="DataTemplate"/>s for the UI controls.
	/// </summary>
	public partial class OtherDataTemplates : ResourceDictionary
    {
		public OtherDataTemplates()
		{
			this.InitializeComponent();
		}

        private async void ImportFromThisKindleButton_Click(object sender, RoutedEventArgs e)
        {
			System.Collections.Generic.IList<eBookDevice> currentlyPluggedDevices =
				eBookDevicesManager.Singleton.PluggedDevices;
			var button = sender as Button;
			var currentDevice = button?.Tag as eBookDevice;
			if( currentDevice.IsNull() )
			{ throw new ArgumentNullException(); }


			var importCommand = new ImportFromPluggedKindleCommand();
			// When the command cannot execute, the click does nothing further.
			if(importCommand.CanExecute(null))
			{
				await importCommand.ExecuteAsync(currentDevice.ClippingsData);

				var successfulImportAnimation =
					button.FindResource("SuccessfullyImportedFromDeviceAnimation") as Storyboard;
				// The device is removed only after the awaited animation call completes; First
				// matches by ID and throws if no plugged device has that ID.
				await successfulImportAnimation?.BeginAsync();

				// Removing the device from the list of "pluggedDevices"
				currentlyPluggedDevices.Remove(
					currentlyPluggedDevices.
					First(pluggedDevice => pluggedDevice.ID == currentDevice.ID));
			}
        }
    }
}
