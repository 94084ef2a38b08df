/*
 * Code-behind that only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace Kindler.UI
{
    public partial class ArchiveInfo : UserControl
    {
        public ArchiveInfo()
        {
            InitializeComponent();
        }
    }
}
