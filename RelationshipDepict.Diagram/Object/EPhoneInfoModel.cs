/*
 * Extends the phone node with display state for lists and the diagram: whether it is checked,
 * shown or visible, and what text the diagram shows. Each of these setters raises its own change
 * notification. BindToModel builds an instance from a PhoneDto through the base class mapping, and
 * To converts an existing base model with AutoMapperHelper. ImageSource picks an icon from
 * application resources according to HMType.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using System;
using System.Windows;
using System.Windows.Media;

namespace RelationshipDepict.Diagram.Object
{
    public class EPhoneInfoModel : PhoneInfoModel
    {
        /// <summary>
        /// IsShow starts true, and Visibility starts at the enum's zero value, Visible.
        /// </summary>
        private bool _IsShow = true;
        private string _DiagramShow;
        private bool _IsChecked;
        private Visibility _Visibility;
        public string DiagramShow
        {
            get { return _DiagramShow; }
            set { _DiagramShow = value; OnPropertyChanged("DiagramShow"); }
        }
        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; OnPropertyChanged("IsChecked"); }
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get { return _IsShow; }
            set { _IsShow = value; OnPropertyChanged("IsShow"); }
        }
        /// <summary>
        /// 图片是否显示
        /// </summary>
        public Visibility Visibility
        {
            get { return _Visibility; }
            set { _Visibility = value; OnPropertyChanged("Visibility"); }
        }

        #region dto转model
        /// <summary>
        /// dto转model
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static EPhoneInfoModel BindToModel(PhoneDto dto)
        {
            // A fresh instance is filled by the inherited MapToModel, so the display state keeps
            // its initial values.
            EPhoneInfoModel model = new EPhoneInfoModel();
            model.MapToModel(dto);
            return model;
        }
        #endregion

        #region

        /// <summary>
        /// 将基础模型转换成扩展模型
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static EPhoneInfoModel To(PhoneInfoModel model)
        {
           // Returns a new EPhoneInfoModel built by the helper from the base model. Which members
           // carry over depends on that helper's mapping.
           return   AutoMapperHelper.MapTo<EPhoneInfoModel>(model);
        }

        #endregion

        /// <summary>
        /// Only HMType "1" assigns an image: the IconPhonetemplate resource, cast with as, which
        /// gives null if it is not an ImageSource. Other values leave the cached field as it was,
        /// so a model that once had HMType "1" keeps that image. No notification is raised for this
        /// property.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                string iconType = HMType;
                switch (iconType)
                {
                    case "1":
                        _imageSource = Application.Current.Resources["IconPhonetemplate"] as ImageSource;
                        break;
                    case "2":
                        break;
                    case "3":
                        break;
                    default:
                        break;
                }
                return _imageSource;
            }
        }

        #region 
        private ImageSource _imageSource;
        #endregion
    }
}
