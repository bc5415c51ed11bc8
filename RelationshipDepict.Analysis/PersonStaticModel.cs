/*
 * Holds one person's fund-analysis statistics for display: counts and nullable money totals copied
 * from a PersonStaticDto, plus PersonTarget and Children, which raise change notifications for
 * bindings. MapToModel builds a separate model and leaves the instance it is called on unchanged.
 */
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System.Collections.ObjectModel;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 资金分析人员统计model
    /// </summary>
    public class PersonStaticModel: Miverio.IA.Client.Controls.TagModelBase
    {
        #region 属性

        public string Id { get; set; }
        public string Name { get; set; }
        public string CardNo { get; set; }
        /// <summary>
        /// 电话账户数
        /// </summary>
        public int PhoneNumber { get; set; }
        public int CardNumber { get; set; }
        public decimal? TradeMoneySum { get; set; }
        public int TradeAllCount { get; set; }
        public decimal? TradeInMoney { get; set; }
        public decimal? TradeOutMoney { get; set; }
        public int TradeInCount { get; set; }
        public int TradeOutCount { get; set; }
        public decimal? TradeInOutMoney { get; set; }
        public decimal? CurrencyMoney { get; set; }
        /// <summary>
        /// 同行资金数
        /// </summary>
        public int CurrencyCount { get; set; }

        /// <summary>
        /// Backing field for PersonTarget; the setter raises the notification on every assignment,
        /// even of the same value.
        /// </summary>
        private TargetModel personTarget;

        public TargetModel PersonTarget
        {
            get { return personTarget; }
            set
            {
                personTarget = value;
                this.OnPropertyChanged("PersonTarget");
            }
        }


        /// <summary>
        /// Returns a new model rather than filling this one, so any instance can serve as the
        /// caller. A null dto throws, and a null dto.Children makes the ObservableCollection
        /// constructor throw ArgumentNullException. Children gets a new collection holding the
        /// dto's items, so adding to or removing from it leaves dto.Children as it was.
        /// </summary>
        public PersonStaticModel MapToModel(PersonStaticDto dto)
        {
            return new PersonStaticModel
            {
                CardNo = dto.CardNo,
                CardNumber = dto.CardNumber,
                CurrencyCount = dto.CurrencyCount,
                CurrencyMoney = dto.CurrencyMoney,
                Id = dto.Id,
                Name = dto.Name,
                PhoneNumber = dto.PhoneNumber,
                TradeAllCount = dto.TradeAllCount,
                TradeInCount = dto.TradeInCount,
                TradeInMoney = dto.TradeInMoney,
                TradeInOutMoney = dto.TradeInOutMoney,
                TradeMoneySum = dto.TradeMoneySum,
                TradeOutCount = dto.TradeOutCount,
                TradeOutMoney = dto.TradeOutMoney,
                Children = new ObservableCollection<BankCardStaticDto>(dto.Children),
            };
        }
        /// <summary>
        /// Backing field for Children; like PersonTarget, its setter notifies on every assignment,
        /// including assignment of null.
        /// </summary>
        private ObservableCollection<BankCardStaticDto> _Children;
        /// <summary>
        /// 混合画布使用,关联的银行卡列表
        /// </summary>
        public ObservableCollection<BankCardStaticDto> Children
        {
            get { return _Children; }
            set
            {
                _Children = value;
                OnPropertyChanged("Children");
            }
        }

        #endregion
    }



}
