/*
 * Describes one target column as XML attributes. Equality and the hash code use only key, with
 * case-sensitive string comparison, so headers with the same key but different names or flags
 * count as equal. A null key makes these overrides throw.
 */
using System;

namespace RelationshipDepict.Import
{
    using System.Xml.Serialization;

    [Serializable]
    public class TableHeader
    {
        #region 属性

        /// <summary>
        /// 键
        /// </summary>
        [XmlAttribute]
        public string key { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        [XmlAttribute]
        public string DisplayName { get; set; }

        /// <summary>
        /// 是否必填项
        /// </summary>
        [XmlAttribute]
        public bool IsMust { get; set; }

        /// <summary>
        /// 二选一
        /// </summary>
        [XmlAttribute]
        public bool IsTwoChooseOne { get; set; }

        [XmlAttribute]
        public bool IsDefaultMust { get; set; }

        #endregion
        /// <summary>
        /// 用于判断是否相等
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var TObj = obj as TableHeader;
            return TObj != null && TObj.key.Equals(this.key) ? true : false;
        }

        /// <summary>
        /// 用于返回哈希值
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return this.key.GetHashCode();
        }
    }
}
