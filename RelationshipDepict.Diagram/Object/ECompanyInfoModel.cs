/*
 * Adds a diagram display string and a checked flag to the company model, each setter raising
 * PropertyChanged every time, and offers two factories.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 收付款单位扩展模型
    /// </summary>
    public class ECompanyInfoModel : CompanyInfoModel
    {
        private string _DiagramShow;
        /// <summary>
        /// 贴边显示值
        /// </summary>
        public string DiagramShow
        {
            get { return _DiagramShow; }
            set { _DiagramShow = value; OnPropertyChanged("DiagramShow"); }
        }

        private bool _IsChecked;
        /// <summary>
        /// 是否选择
        /// </summary>

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; OnPropertyChanged("IsChecked"); }
        }

       

        /// <summary>
        /// Converts an already loaded model through AutoMapperHelper.MapTo; the DTO overload below
        /// fills a new instance instead.
        /// </summary>
        public static ECompanyInfoModel To(CompanyInfoModel model)
        {
            return AutoMapperHelper.MapTo<ECompanyInfoModel>(model);
        }

        /// <summary>
        /// Creates an empty instance first, then lets the inherited MapToModel fill it from the
        /// DTO.
        /// </summary>
        public static ECompanyInfoModel To(CompanyDto dto)
        {
            var model = new ECompanyInfoModel();
            model.MapToModel(dto);
            return model;
        }
    }
}
