/*
 * Sets up every duplicate-row window at 900 by 500 with CanMaxBox enabled and exposes a typed row
 * list; each derived class calls the base InitParm and then fills ItemSource from ExtraData.
 */
using Miverio.IA.Client.Windows;
using System.Collections.Generic;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 重复数据详情窗口的基类：子类把 ExtraData 中的重复数据转成 T 放进 ItemSource
    /// </summary>
    public class RepeatDataBaseViewModel<T> : TViewModelBase
    {
        private List<T> itemSource;

        public RepeatDataBaseViewModel()
        {
            Height = 500;
            Width = 900;
            CanMaxBox = true;
        }

        /// <summary>
        /// 重复的数据
        /// </summary>
        public List<T> ItemSource
        {
            get { return itemSource; }
            set
            {
                itemSource = value;
                // Only replacing the list raises a notification; changing its items in place does
                // not refresh the view.
                OnPropertyChanged("ItemSource");
            }
        }
    }
}
