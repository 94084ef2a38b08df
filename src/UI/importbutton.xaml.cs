/*
 * A user control that plays the KindlePluggedAnimation storyboard each time devices are added to
 * the shared device manager's plugged list, and closes its popup from a close button.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media.Animation;
using Kindler.Devices;
using Kindler.Extensions;

namespace Kindler.UI
{
    public partial class ImportButton : UserControl
    {
        public ImportButton()
        {
            InitializeComponent();

            eBookDevicesManager.Singleton.PluggedDevices.CollectionChanged += PluggedDevices_CollectionChanged;
        }

        private async void PluggedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals and resets carry null or empty NewItems, so they play nothing.
            if (e.NewItems?.Count > 0)
            {
                // With an async lambda, Dispatcher.Invoke returns the lambda's Task, so awaiting
                // it waits until the storyboard finishes; the resource lookup and start run on the
                // UI thread.
                await this.Dispatcher.Invoke(async () =>
                {
                    var kindleIsPluggedAnimation = FindResource("KindlePluggedAnimation") as Storyboard;
                    await kindleIsPluggedAnimation.BeginAsync().ConfigureAwait(false);
                })
                    .ConfigureAwait(false);
            }            
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
            => PopupControl.IsOpen = false;
    }
}
