/*
 * Extends the bank card model with a diagram display string and a checked flag, both raising
 * PropertyChanged on every set. Two factories build it: one from a BankCardDto through the
 * inherited ToModel, one from an existing BankCardInfoModel through AutoMapperHelper.
 */
using RelationshipDepict.Dto;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 银行卡模型(扩展属性)
    /// </summary>
    public class EBankCardInfoModel : BankCardInfoModel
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



        public static EBankCardInfoModel BindToModel(BankCardDto dto)
        {
            // A null dto yields null rather than an empty model.
            if (dto == null)
            {
                return null;
            }

            // The new instance is filled in place by ToModel, so the extension fields keep their
            // defaults unless that call sets them.
            var model = new EBankCardInfoModel();
            model.ToModel(dto);
            return model;
        }

        public static EBankCardInfoModel To(BankCardInfoModel model)
        {
            return AutoMapperHelper.MapTo<EBankCardInfoModel>(model);
        }
    }
}
