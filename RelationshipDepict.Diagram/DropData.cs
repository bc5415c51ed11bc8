using System.Windows;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 拖放携带的数据：值、来源、格式与拖动的元素
    /// </summary>
    public class DropData
    {
        /// <summary>
        /// 拖动的值
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 拖动的元素
        /// </summary>
        public FrameworkElement SourceElement { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// 格式，落点只接收格式相同的数据
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// 拖放数据中的 DropData：数据本身，或 IDataObject 中保存的一份；没有时为 null
        /// </summary>
        public static DropData GetData(object data)
        {
            if (data is DropData dropData)
            {
                return dropData;
            }
            var dataObject = data as IDataObject;
            if (dataObject != null && dataObject.GetDataPresent(typeof(DropData)))
            {
                return dataObject.GetData(typeof(DropData)) as DropData;
            }
            return null;
        }

        /// <summary>
        /// 拖放数据携带的值，没有时为 null
        /// </summary>
        public static object GetValue(object data)
        {
            return GetData(data)?.Value;
        }
    }
}
