/*
 * Picks the item template for rows in the designer's tab list: FormGroup items use the
 * "designerTabListTemplateReal" resource and every other item uses "designerTabListTemplateFixed".
 * It returns null, so the default template applies, when the item is null or the container is not
 * a FrameworkElement; FindResource looks the key up from that element outward.
 */
using System.Windows;
using System.Windows.Controls;
using CymeNex.Design.Form;

namespace IxbeFen
{
    public class FormDesignerTabListTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null)
            {
                if (item is FormGroup)
                {
                    return element.FindResource("designerTabListTemplateReal") as DataTemplate;
                }
                return element.FindResource("designerTabListTemplateFixed") as DataTemplate;
            }
            return null;
        }
    }
}
