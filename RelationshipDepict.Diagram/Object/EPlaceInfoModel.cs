/*
 * Extends the place node with display state for lists and the diagram: a checked flag, a shown
 * flag that starts true, and a display text, each setter raising a change notification. To
 * converts a base PlaceInfoModel into this type through the MapTo extension.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using System;

namespace RelationshipDepict.Diagram.Object
{
    public class EPlaceInfoModel : PlaceInfoModel
    {
        private bool _IsShow=true;
        private bool _IsChecked;
        private string _DiagramShow;
        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value;OnPropertyChanged("IsChecked"); }
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get { return _IsShow; }
            set { _IsShow = value; OnPropertyChanged("IsShow"); }
        }
            public string DiagramShow
            {
                get { return _DiagramShow; }
                set { _DiagramShow = value; OnPropertyChanged("DiagramShow"); }
            }

        #region

        /// <summary>
        /// 将基础模型转换成扩展模型
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static EPlaceInfoModel To(PlaceInfoModel model)
        {
            // Produces a new EPlaceInfoModel from the members that MapTo carries over from the
            // base model.
            return  model.MapTo<PlaceInfoModel, EPlaceInfoModel>();
        }

        #endregion
    }
}
