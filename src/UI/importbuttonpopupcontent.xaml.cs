/*
 * Content of the import popup. When ParentPopupIsOpened becomes true, it hides the file browser
 * layout and runs a spinner while the shared device manager refreshes its plugged list, then shows
 * the layout again. A manual option lets the user pick a .txt file, which is loaded as UTF-8 into
 * a data transfer object and imported into the archive. The constructor creates the animation,
 * loader and dialog once, and they are reused on every open and click.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Kindler.Devices;
using Kindler.Data;
using Kindler.Extensions;

namespace Kindler.UI
{
	public partial class ImportButtonPopupContent : UserControl
	{
		#region Private fields

		private readonly Storyboard _processingAnimation;
		private readonly iDataTransferObjectLoader _DTOLoader;
		private readonly OpenFileDialog _OpenFileDialogObject;
		#endregion

		#region Constructor
		public ImportButtonPopupContent()
		{
			InitializeComponent();

			_processingAnimation = FindResource("ProcessingAnimation") as Storyboard;
			_DTOLoader = new DataTransferObjectLoader();
			_OpenFileDialogObject = new OpenFileDialog { Filter = "Text files (*.txt)|*.txt" };
		}
		#endregion

		#region Dependency properties
		public bool ParentPopupIsOpened
		{
			get
			{
				return (bool)GetValue(ParentPopupIsOpenedProperty);
			}

			set
			{
				SetValue(ParentPopupIsOpenedProperty, value);
			}
		}

		/// <summary>
		/// Defaults to false, and each change goes through ParentPopupIsOpened_Callback.
		/// </summary>
		public static readonly DependencyProperty ParentPopupIsOpenedProperty
			= DependencyProperty.Register
				("ParentPopupIsOpened",
				typeof(bool),
				typeof(ImportButtonPopupContent),
				new PropertyMetadata(false, new PropertyChangedCallback(ParentPopupIsOpened_Callback)));

		#endregion

		#region Static methods
		/// <summary>
		/// Only a change to true acts, so closing the popup does nothing. The steps run in order:
		/// hide and spin, refresh and wait, then stop the spinner and restore the layout's opacity.
		/// </summary>
		private static async void ParentPopupIsOpened_Callback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				var sender = (d as ImportButtonPopupContent);

				await sender.ActivateProcessingAnimation();
				await eBookDevicesManager.Singleton.RefreshPluggedDevicesList();
				sender.DeactivateProcessingAnimation();

				sender.FileBrowserLayout.Opacity = 1;
			}
		}
		#endregion
		#region Private methods
		private async Task ActivateProcessingAnimation()
		{
			// The layout is faded to 0 and the icon shown on the UI thread before the storyboard
			// starts on ProcessingIcon.
			await Task.Run(() =>
			{
				this.Dispatcher.Invoke(() =>
				{
					if (FileBrowserLayout.Opacity > 0)
						FileBrowserLayout.Opacity = 0;

					ProcessingIcon.Visibility = Visibility.Visible;
					_processingAnimation.Begin(ProcessingIcon);
				});
			})
			.ConfigureAwait(false);
		}

		private void DeactivateProcessingAnimation()
		{
			ProcessingIcon.Visibility = Visibility.Collapsed;
			_processingAnimation.Stop();
		}

		/// <summary>
		/// Cancelling the dialog skips loading; otherwise the loaded object is passed straight to
		/// Archive.ImportAsync.
		/// </summary>
		private async void BrowseMyClippingsManuallyOption_Click(object sender, RoutedEventArgs e)
		{
			if (_OpenFileDialogObject.ShowDialog() == true)
			{
				var toBeImportedDataTransferObject = await _DTOLoader.WhenDataLoaded(_OpenFileDialogObject.FileName, Encoding.UTF8);
				await Archive.ImportAsync(toBeImportedDataTransferObject);
			}

			e.Handled = true;
		}
		#endregion

		#region Invariants для служебных полей
		/// <summary>
		/// Under Code Contracts checking, this states that the three fields set in the constructor
		/// are never null.
		/// </summary>
		[ContractInvariantMethod]
		private void ObjectInvariant()
		{
			Contract.Invariant(_DTOLoader.IsNotNull());

			Contract.Invariant(_OpenFileDialogObject.IsNotNull());

			Contract.Invariant(_processingAnimation.IsNotNull());
		}
		#endregion
	}
}
