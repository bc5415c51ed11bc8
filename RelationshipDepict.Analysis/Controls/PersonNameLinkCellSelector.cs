/*
 * Chooses whether a grid cell that shows a person's name uses LinkTemplate or TextTemplate. The
 * choice depends on the row item's type (BankCardDetailsDto or BankCardFormDetailsModel), on
 * IsOther, which picks the side of the record the cell shows, and on whether that side's in-person
 * flag is set. Any other item, including null, falls back to the base selector.
 */
using RelationshipDepict.Dto;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.Controls
{
    /// <summary>
    /// 模板选择器
    /// </summary>
    public class PersonNameLinkCellSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// 是否为对方
        /// </summary>
        public bool IsOther { get; set; }

        /// <summary>
        /// 文本模板
        /// </summary>
        public System.Windows.DataTemplate TextTemplate { get; set; }
        /// <summary>
        /// 链接模板
        /// </summary>
        public System.Windows.DataTemplate LinkTemplate { get; set; }

        /// <summary>
        /// 选择模板
        /// </summary>
        /// <param name="item">选择项</param>
        /// <param name="container">选择器容器</param>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The as-cast yields null for any other type, so such items fall through to the next
            // check without throwing.
            var selectItem = item as BankCardDetailsDto;

            if(selectItem != null)
            {
                // IsOther chooses the flag to test: IsOtherInPerson when set, IsSourceInPerson
                // otherwise. A true flag gives LinkTemplate and a false one gives TextTemplate, so
                // one selector class serves both name columns.
                if (IsOther)
                {
                    if (selectItem.IsOtherInPerson)
                    {
                        return LinkTemplate;
                    }
                    else
                    {
                        return TextTemplate;
                    }
                }
                else
                {
                    if (selectItem.IsSourceInPerson)
                    {
                        return LinkTemplate;
                    }
                    else
                    {
                        return TextTemplate;
                    }
                }
            }

            
            // Same decision as above for the form model type, so both row types render a given
            // column alike.
            var formDetailsItem = item as BankCardFormDetailsModel;
            if (formDetailsItem != null)
            {
                if (IsOther)
                {
                    if (formDetailsItem.IsOtherInPerson)
                    {
                        return LinkTemplate;
                    }
                    else
                    {
                        return TextTemplate;
                    }
                }
                else
                {
                    if (formDetailsItem.IsSourceInPerson)
                    {
                        return LinkTemplate;
                    }
                    else
                    {
                        return TextTemplate;
                    }
                }
            }
            // Reached only when the item is neither of the two types; the base class supplies the
            // result.
            return base.SelectTemplate(item, container);
        }
    }
}
