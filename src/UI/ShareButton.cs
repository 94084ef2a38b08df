/*
 * User control whose constructor only loads its XAML-defined content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Kindler.UI
{
    public partial class ShareButton : UserControl
    {
        public ShareButton()
        {
            InitializeComponent();
        }
    }
}
