// Stands in for the column filter of Telerik UI for WPF (Telerik.Windows.Controls.GridView.ColumnFilterDescriptor): two conditions on the column's member joined by And/Or; once resumed it takes part in the grid's filters.
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class FieldFilterDescriptor
    {
        public FieldFilterDescriptor(string member)
        {
            Filter1 = new FilterDescriptor { Member = member };
            Filter2 = new FilterDescriptor { Member = member };
        }

        public FilterDescriptor Filter1 { get; }

        public FilterDescriptor Filter2 { get; }

        public FilterCompositionLogicalOperator LogicalOperator { get; set; }
    }

    public class ColumnFilterDescriptor : IFilterDescriptor
    {
        private readonly GridViewColumn column;
        private int suspendCount;

        internal ColumnFilterDescriptor(GridViewColumn column)
        {
            this.column = column;
            var bound = column as GridViewBoundColumnBase;
            var member = bound != null && bound.DataMemberBinding != null && bound.DataMemberBinding.Path != null ? bound.DataMemberBinding.Path.Path : column.UniqueName;
            FieldFilter = new FieldFilterDescriptor(member);
        }

        public FieldFilterDescriptor FieldFilter { get; }

        public void SuspendNotifications()
        {
            suspendCount++;
        }

        /// <summary>Puts the descriptor into the grid's filters (once) and lets the grid filter again.</summary>
        public void ResumeNotifications()
        {
            if (suspendCount > 0 && --suspendCount > 0)
            {
                return;
            }
            var grid = column.DataControl;
            if (grid == null)
            {
                return;
            }
            if (!grid.FilterDescriptors.Contains(this))
            {
                grid.FilterDescriptors.Add(this);
            }
            else
            {
                grid.FilterDescriptors.RaiseReset();
            }
        }

        public bool SatisfiesFilter(object item)
        {
            bool first = FieldFilter.Filter1.SatisfiesFilter(item);
            bool second = FieldFilter.Filter2.SatisfiesFilter(item);
            return FieldFilter.LogicalOperator == FilterCompositionLogicalOperator.And ? first && second : first || second;
        }
    }
}
