/*
 * Window whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Kindler.UI
{
    // test
    public partial class Test : Window
    {
        public Test()
        {
            InitializeComponent();
        }
    }
}
