/*
 * Chooses the WPF data template for an icon item: either a shared template looked up by the icon's
 * key in the application's icon resources, or the custom-image template for user-supplied icons.
 */
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Common;

namespace RelationshipDepict.Diagram
{
    public class IconTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CustomImageTemplate { get; set; }

        public DataTemplate SvgTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IconModel icon)
            {
                // Icons whose Type is not "custom", and the one whose Key is "custom", are
                // resolved by key. If that key is not in the resources, they fall through to the
                // base selector.
                if (icon.Type != "custom" || icon.Key == "custom")
                {
                    if (SystemContext.IconResource.Contains(icon.Key))
                    {
                        return SystemContext.IconResource[icon.Key] as DataTemplate;
                    }
                }
                else
                {
                    return CustomImageTemplate;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
