/*
 * Bindable node of an element-type tree. Id, ParetnID and Depth place the node, Name and Meaning
 * describe it, and IsArchives and IsChecked are flags; each of these setters raises a change
 * notice through ViewModelBase. ChildList holds sub-nodes but is a plain auto property, so
 * replacing it raises no notice. The static MapToModel builds a node from a PersonElementTypeDto.
 */
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 元素类型模型
    /// </summary>
    public class PersonElementTypeModel:ViewModelBase
    {
        private string _id;
        /// <summary>
        /// 主键
        /// </summary>
        public string Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
                this.OnPropertyChanged("Id");
            }
        }

        private string _ParetnID;
        /// <summary>
        /// 父节点
        /// </summary>
        public string ParetnID
        {
            get
            {
                return _ParetnID;
            }
            set
            {
                _ParetnID = value;
                this.OnPropertyChanged("ParetnID");
            }
        }

        private int _Depth;
        /// <summary>
        /// 层级
        /// </summary>
        public int Depth
        {
            get
            {
                return _Depth;
            }
            set
            {
                _Depth = value;
                this.OnPropertyChanged("Depth");
            }
        }

        private string _Name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                this.OnPropertyChanged("Name");
            }
        }

        private string _Meaning;
        /// <summary>
        /// 释义
        /// </summary>
        public string Meaning
        {
            get
            {
                return _Meaning;
            }
            set
            {
                _Meaning = value;
                this.OnPropertyChanged("Meaning");
            }
        }

        /// <summary>
        /// Kept as an int rather than a bool and copied unchanged from the DTO.
        /// </summary>
        private int _IsArchives;
        /// <summary>
        /// 是否在人员档案中展示
        /// </summary>
        public int IsArchives
        {
            get
            {
                return _IsArchives;
            }
            set
            {
                _IsArchives = value;
                this.OnPropertyChanged("IsArchives");
            }
        }

        private bool _IsChecked;

        /// <summary>
        /// Selection state only; MapToModel never sets it, so new nodes start unchecked.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 子级
        /// </summary>
        public List<PersonElementTypeModel> ChildList
        {
            // MapToModel leaves this null.
            get;set;
        }


        public static PersonElementTypeModel MapToModel(PersonElementTypeDto dto)
        {
            // A null DTO gives null rather than an empty node. Paretn_Id maps to ParetnID, and
            // ChildList and IsChecked are left unset.
            if (dto == null) return null;
            return new PersonElementTypeModel() { Id = dto.Id, Name = dto.Name, ParetnID = dto.Paretn_Id, Depth = dto.Depth, Meaning = dto.Meaning, IsArchives = dto.IsArchives };
        }

    }
}
