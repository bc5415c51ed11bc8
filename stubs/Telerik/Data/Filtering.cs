// Stands in for the filtering model of Telerik UI for WPF (Telerik.Windows.Data: FilterDescriptor, FilterOperator, the descriptor collection): descriptors that test an item's property, which the grid stand-in applies to its rows.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        IsEqualTo,
        Contains,
        IsGreaterThanOrEqualTo,
        IsLessThanOrEqualTo,
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or,
    }

    public interface IFilterDescriptor
    {
        bool SatisfiesFilter(object item);
    }

    /// <summary>Tests one property of an item (Member, a dotted path) against Value with Operator. With no Value it lets every item through.</summary>
    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor()
        {
        }

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue)
        {
            Member = member;
            Operator = filterOperator;
            Value = filterValue;
        }

        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        public bool IsCaseSensitive { get; set; }

        internal bool IsActive
        {
            get { return Value != null; }
        }

        public bool SatisfiesFilter(object item)
        {
            if (!IsActive)
            {
                return true;
            }
            var actual = ReadMember(item, Member);
            switch (Operator)
            {
                case FilterOperator.Contains:
                    {
                        var text = actual == null ? string.Empty : actual.ToString();
                        var part = Value.ToString();
                        return IsCaseSensitive ? text.Contains(part) : text.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) >= 0;
                    }
                case FilterOperator.IsEqualTo:
                    return Compare(actual, Value) == 0;
                case FilterOperator.IsGreaterThanOrEqualTo:
                    return actual != null && Compare(actual, Value) >= 0;
                case FilterOperator.IsLessThanOrEqualTo:
                    return actual != null && Compare(actual, Value) <= 0;
                default:
                    return true;
            }
        }

        private int Compare(object actual, object expected)
        {
            if (actual == null)
            {
                return expected == null ? 0 : -1;
            }
            if (actual is string || expected is string)
            {
                return string.Compare(actual.ToString(), expected.ToString(), IsCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
            }
            if (actual is IComparable comparable)
            {
                try
                {
                    return comparable.CompareTo(Convert.ChangeType(expected, actual.GetType(), CultureInfo.CurrentCulture));
                }
                catch (InvalidCastException)
                {
                }
                catch (FormatException)
                {
                }
            }
            return Equals(actual, expected) ? 0 : -1;
        }

        internal static object ReadMember(object item, string member)
        {
            if (string.IsNullOrEmpty(member))
            {
                return item;
            }
            object current = item;
            foreach (var name in member.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }
                var property = TypeDescriptor.GetProperties(current)[name];
                if (property == null)
                {
                    return null;
                }
                current = property.GetValue(current);
            }
            return current;
        }
    }

    /// <summary>The grid's filters; while notifications are suspended, changes are gathered into one reset.</summary>
    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
        private int suspendCount;
        private bool changedWhileSuspended;

        public void SuspendNotifications()
        {
            suspendCount++;
        }

        public void ResumeNotifications()
        {
            if (suspendCount > 0 && --suspendCount == 0 && changedWhileSuspended)
            {
                changedWhileSuspended = false;
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        internal void RaiseReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (suspendCount > 0)
            {
                changedWhileSuspended = true;
                return;
            }
            base.OnCollectionChanged(e);
        }
    }
}
