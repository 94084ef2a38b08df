/*
 * Chooses the item template for a wall poster. A VK_API item gets the VK_WallPostTemplate
 * resource, found from the container upward; any other item throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Kindler.UI
{
    public class ShareDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement obj = container as FrameworkElement;

            if (item is Web.VK.VK_API)
            {
                // FindResource throws if no resource with this key is reachable from the
                // container.
                return obj.FindResource("VK_WallPostTemplate") as DataTemplate;
            }
            else
                throw new ArgumentException();
        }
    }
}
