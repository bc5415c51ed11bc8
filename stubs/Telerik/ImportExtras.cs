// Stands in for DataItemCollection.Remove(object) of Telerik UI for WPF (used by RelationshipDepict.Import's ImportView):
// removes the item from the grid's source collection when that collection is a list.
using System.Collections;
using System.Reflection;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public static class ImportExtras
    {
        public static void Remove(this DataItemCollection items, object item)
        {
            var view = typeof(DataItemCollection).GetField("view", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(items) as System.Windows.Controls.ItemCollection;
            var source = view?.SourceCollection as IList;
            if (source != null && !source.IsReadOnly && !source.IsFixedSize)
            {
                source.Remove(item);
            }
        }
    }
}
