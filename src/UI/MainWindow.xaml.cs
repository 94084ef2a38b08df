/*
 * Builds the main window and then switches on eBook device listening once its XAML is loaded; any
 * key press while the search bar lacks focus moves focus to its search input.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;


namespace Kindler.UI
{
	/// <summary>
	/// The main class for Kindler.
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			this.InitializeComponent();

			Kindler.Devices.eBookDevicesManager.NowListening = true;
		}


		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (!this.SearchBarCtrl.IsFocused)
			{
				this.SearchBarCtrl.FocusOnTheSearchInput();
			}
		}
	}
}
