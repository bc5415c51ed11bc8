/*
 * Editable tag row for a management view. Id, type, dates, source and creator are plain
 * properties. Title, Color and Foreground raise change notifications and set IsChange when a value
 * that is already set is replaced by a different one. The first assignment of each of these three,
 * from null or empty, never sets the flag, so loading a fresh instance leaves IsChange false.
 * These setters only ever set IsChange to true, so whoever reads it must clear it.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class CustomTagForManageModel : ViewModelBase
    {
        /// <summary>
        /// 获取或设置 标签唯一标识
        /// </summary>
        public string Id { get; set; }

        private string _Title;

        /// <summary>
        /// 获取或设置 标签的值
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set
            {
                // A null or empty old value counts as the initial load, not an edit: Title null to
                // "A" keeps IsChange false, "A" to "B" sets it true, and "A" again changes
                // nothing.
                if (!string.IsNullOrEmpty(_Title))
                {
                    if (_Title != value)
                        this.IsChange = true;
                }

                // The value is stored and notified even when unchanged; Color and Foreground
                // follow the same pattern.
                _Title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 获取或设置 标签所属的类别
        /// </summary>
        public string TitleType { get; set; }

        private string _Color;

        /// <summary>
        /// 获取或设置 标签背景色
        /// </summary>
        public string Color
        {
            get { return _Color; }
            set
            {
                if (!string.IsNullOrEmpty(_Color))
                {
                    if (_Color != value)
                        this.IsChange = true;
                }

                _Color = value;
                OnPropertyChanged("Color");
            }
        }


        private string _Foreground;

        /// <summary>
        /// 获取或设置 标签前景色
        /// </summary>
        public string Foreground
        {
            get { return _Foreground; }
            set
            {
                if (!string.IsNullOrEmpty(_Foreground))
                {
                    if (_Foreground != value)
                        this.IsChange = true;
                }

                _Foreground = value;
                OnPropertyChanged("Foreground");
            }
        }

        /// <summary>
        /// 获取或设置 标签最近一次修改时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// 获取或设置 标签最近一次使用时间
        /// </summary>
        public DateTime? ApplyTime { get; set; }

        /// <summary>
        /// 获取或设置 标签来源业务
        /// </summary>
        public int BusType { get; set; }

        /// <summary>
        /// 获取或设置 标签创建者
        /// </summary>
        public string Creater { get; set; }

        /// <summary>
        /// 获取或设置 是否发生变化
        /// </summary>
        public bool IsChange { get; set; }

        /// <summary>
        /// 获取或设置 同titletype和title的id集合
        /// </summary>
        public List<string> SameTypeAndTitleIds { get; set; }
    }
}
