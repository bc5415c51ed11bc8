/*
 * Chooses a WPF data template for an organisation item by its model type (company, department or
 * person) and falls back to the base selector for anything else.
 */
using RelationshipDepict.Diagram.Object;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    public class OrganizeShapeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CompanyTemplate { get; set; }
        public DataTemplate DepartmentTemplate { get; set; }
        public DataTemplate PersonTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The checks use "is", so a subclass gets its base type's template, and the first
            // matching check wins.
            if (item is CompanyInfoModel)
            {
                return CompanyTemplate;
            }
            if (item is DepartmentInfoModel)
            {
                return DepartmentTemplate;
            }
            if (item is PersonInfoModel)
            {
                return PersonTemplate;
            }
            return base.SelectTemplate(item, container);
        }

    }
}
