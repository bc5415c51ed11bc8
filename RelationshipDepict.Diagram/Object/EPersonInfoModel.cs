/*
 * Adds selection, visibility and diagram display state to the person model, each setter raising
 * PropertyChanged on every set. Factories build it from an existing PersonInfoModel or from a
 * PersonDto.
 */
using RelationshipDepict.Dto;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 持卡人扩展模型
    /// </summary>
    public class EPersonInfoModel : PersonInfoModel
    {
        private bool _IsChecked;
        /// <summary>
        /// 是否选择
        /// </summary>

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value;OnPropertyChanged("IsChecked"); }
        }

        /// <summary>
        /// Starts true, so a new instance counts as shown until IsShow is set to false.
        /// </summary>
        private bool _IsShow = true;
        /// <summary>
        /// 是否显示
        /// </summary>

        public bool IsShow
        {
            get { return _IsShow; }
            set { _IsShow = value; OnPropertyChanged("IsShow"); }
        }


        private string _DiagramShow;
        /// <summary>
        /// 贴边显示值
        /// </summary>
        public string DiagramShow
        {
            get { return _DiagramShow; }
            set { _DiagramShow = value; OnPropertyChanged("DiagramShow"); }
        }

        public static EPersonInfoModel To(PersonInfoModel model)
        {
            return AutoMapperHelper.MapTo<EPersonInfoModel>(model);
        }

        /// <summary>
        /// Fills a fresh instance through the inherited MapToModel; IsShow keeps its default true
        /// and IsChecked false unless that call sets them.
        /// </summary>
        public static EPersonInfoModel To(PersonDto dto)
        {
            var model = new EPersonInfoModel();
            model.MapToModel(dto);
            return model;
        }
    }
}
