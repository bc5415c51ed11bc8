using System;

namespace RelationshipDepict.Diagram.DiagramObject.CustomImport
{
    /// <summary>
    /// Marks a node property that the custom import can map: its label, how it is mapped, whether
    /// it must be mapped, and its place in the property list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ImportMappingFieldAttribute : Attribute
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 映射方式
        /// </summary>
        public PropertyMapType MapType { get; set; }

        /// <summary>
        /// 是否必须映射
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Order { get; set; }
    }
}
