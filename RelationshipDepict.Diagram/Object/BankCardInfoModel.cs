/*
 * Models a bank-card account node on the relationship diagram. It holds the account identity,
 * transaction counts and amounts, tags, and three analysis commands that JSON serialization skips.
 * The amount properties whose names end in Show print a nullable decimal as is below 10000; from
 * 10000 up they divide it by 10000, round to two places and append 万. MapToDto and ToModel copy a
 * fixed subset of fields to and from BankCardDto, converting tags one at a time, and GetData
 * serializes through MapToDto. The TagList setter hooks the new collection, so adding or removing
 * a tag raises a change notification for the derived Tag string.
 */
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;


namespace RelationshipDepict.Diagram.Object
{
    public class BankCardInfoModel : TargetObjectModel, ISynModel, IModelSerialize
    {
        public string Id { get; set; }
        /// <summary>
        /// The sync key is Constant.ACCOUNT_ELEMENT_ETypeID followed by the account number, so two
        /// models with the same AccountNumber get the same SynID. A null AccountNumber yields the
        /// prefix alone, because string concatenation treats null as empty.
        /// </summary>
        public string SynID
        {
            get
            {
                return Constant.ACCOUNT_ELEMENT_ETypeID + this.AccountNumber;
            }
        }
        public string TaskId { get; set; }
        public string PersonID { get; set; }
        public string AccountNumber { get; set; }
        public string ThisNo { get; set; }

        public string BankName { get; set; }
        public string AccountName { get; set; }
        /// <summary>
        /// 入账分析命令
        /// </summary>
        [JsonIgnore]
        public DelegateCommand BankBillInAnalysisCommand { get; set; }
        /// <summary>
        /// 出账分析命令
        /// </summary>
        [JsonIgnore]
        public DelegateCommand BankBillOutAnalysisCommand { get; set; }
        /// <summary>
        /// 快进快出分析命令
        /// </summary>
        [JsonIgnore]
        public DelegateCommand BankBillFastInOutAnalysisCommand { get; set; }

        /// <summary>
        /// DisplayName and ValidName both read AccountNumber, which raises no change notification,
        /// so a later change of AccountNumber does not refresh bindings to either of them.
        /// </summary>
        public string DisplayName {
            get
            {
                return AccountNumber;
            }
        }
        public string ValidName { get { return this.AccountNumber; } }

        /// <summary>
        /// 银行卡账户类型
        /// </summary>
        private string _BankCardUser;
        public string BankCardUser
        {
            get { return _BankCardUser; }
            set
            {
                _BankCardUser = value;
                this.OnPropertyChanged("BankCardUser");
            }
        }

        private string _Icon;
        /// <summary>
        /// Any assignment, even of the same value, sets OperationType to 3 unless it is currently
        /// 1, so a 1 is never overwritten here.
        /// </summary>
        public string Icon
        {
            get { return _Icon; }
            set
            {
                this._Icon = value;
                if (this.OperationType != 1) this.OperationType = 3;
                this.OnPropertyChanged(() => this.Icon);
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private string _Remark;
        public string Remark
        {
            get { return _Remark; }
            set
            {
                _Remark = value;
                this.OnPropertyChanged("Remark");
            }
        }

        private ObservableCollection<TagTitleAplyViewModel> _TagList;
        /// <summary>
        /// The setter hooks List_CollectionChanged to the new collection but does not unhook the
        /// old one. Assigning null raises only the TagList notification.
        /// </summary>
        public ObservableCollection<TagTitleAplyViewModel> TagList
        {
            get { return _TagList; }
            set
            {
                _TagList = value;
                if (_TagList != null)
                    _TagList.CollectionChanged += List_CollectionChanged;
                this.OnPropertyChanged("TagList");
            }
        }

        private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender check against the current TagList is what stops collections replaced
            // earlier from still raising Tag notifications.
            if (TagList.Equals(sender))
            {
                OnPropertyChanged("Tag");
            }
        }

        #region 用于前台表示的标签字符串
        /// <summary>
        /// Builds the tag text from each tag's Content, sorted by default string comparison and
        /// joined by semicolons, so tags "b" and "a" give "a;b". A null or empty TagList gives an
        /// empty string.
        /// </summary>
        public string Tag
        {
            get
            {
                if (TagList != null)
                {
                    var list = TagList.Select(T => T.Content).ToList();
                    list.Sort();
                    return string.Join(";", list);
                }
                return string.Empty;
            }
        }
        #endregion


        /// <summary>
        /// 交易笔数
        /// </summary>
        public int TradeNumber { get; set; }
        /// <summary>
        /// 交易人民币金额
        /// </summary>
        public decimal? TrandMoney { get; set; }
        /// <summary>
        /// 交易人民币金额(已格式化)
        /// </summary>
        public string TrandMoneyShow
        {
            // Values below 10000, including every negative value, are printed by the decimal's own
            // ToString. 123456 becomes 12.3456, rounds to 12.35 and shows as "12.35万", while
            // 120000 shows as "12万" because the ###0.## format drops trailing zeros. Math.Round on
            // a decimal rounds halves to even, so 123450 gives "12.34万". Null gives null.
            get
            {
                var decY = 10000;
                if (this.TrandMoney != null)
                {
                    return (decimal)this.TrandMoney < decY
                        ? this.TrandMoney.ToString()
                        : Math.Round(((decimal)this.TrandMoney / decY), 2).ToString("###0.##") + "万";
                }
                return null;
            }
        }
        /// <summary>
        /// 交易美元金额
        /// </summary>
        public decimal? TrandMoneyUSA { get; set; }

        public string TrandMoneyUSAShow
        {
            // Applies the same 10000 threshold and 万 formatting as TrandMoneyShow to
            // TrandMoneyUSA.
            get
            {
                var decY = 10000;
                if (this.TrandMoneyUSA != null)
                {
                    return (decimal)this.TrandMoneyUSA < decY
                        ? this.TrandMoneyUSA.ToString()
                        : Math.Round(((decimal)this.TrandMoneyUSA / decY), 2).ToString("###0.##") + "万";
                }
                return null;
            }
        }
        /// <summary>
        /// 交易美元金额次数
        /// </summary>
        public int TradeNumberUSA { get; set; }
        /// <summary>
        /// 用于前台显示的标签
        /// </summary>
        public string TagString { get; set; }
        /// <summary>
        /// Starts true, so a new card counts as enabled until something sets it false.
        /// </summary>
        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// 关联人员
        /// </summary>
        public PersonInfoModel AddPerson { get; set; }
        /// <summary>
        /// 交易方向交易
        /// </summary>
        public int Tradedirection { get; set; }
        /// <summary>
        /// 最后交易日期
        /// </summary>
        public DateTime? LastTradeDate { get; set; }
        /// <summary>
        /// 首次交易日期
        /// </summary>
        public DateTime? FirstTradeDate { get; set; }
        /// <summary>
        /// 收入笔数
        /// </summary>
        public int? TrandInCount { get; set; }
        /// <summary>
        /// 收入金额
        /// </summary>
        public decimal? TrandInMoney { get; set; }
        /// <summary>
        /// 收入金额（已格式化）
        /// </summary>
        public string TrandInMoneyShow
        {
            // Same threshold rule as TrandMoneyShow: a TrandInMoney of 9999.99 is shown unchanged,
            // and 10000 becomes "1万".
            get
            {
                var decY = 10000;
                if (this.TrandInMoney != null)
                {
                    return (decimal)this.TrandInMoney < decY
                        ? this.TrandInMoney.ToString()
                        : Math.Round(((decimal)this.TrandInMoney / decY), 2).ToString("###0.##") + "万";
                }
                return null;
            }
        }
        /// <summary>
        /// 收入金额（已格式化）
        /// </summary>
        public string TrandInMoneyStaticShow
        {
            // Returns exactly what TrandInMoneyShow returns for the same TrandInMoney.
            get
            {
                var decY = 10000;
                if (this.TrandInMoney != null)
                {
                    return (decimal)this.TrandInMoney < decY
                        ? this.TrandInMoney.ToString()
                        : Math.Round(((decimal)this.TrandInMoney / decY), 2).ToString("###0.##") + "万";
                }
                return null;
            }
        }
        /// <summary>
        /// 支出笔数
        /// </summary>
        public int? TrandOutCount { get; set; }
        /// <summary>
        /// 支出金额
        /// </summary>
        public decimal? TrandOutMoney { get; set; }
        /// <summary>
        /// 支出金额（已格式化）
        /// </summary>
        public string TrandOutMoneyShow
        {
            // Same rule on TrandOutMoney: 56789 becomes 5.6789, rounds to 5.68 and shows as
            // "5.68万".
            get
            {
                var decY = 10000;
                if (this.TrandOutMoney != null)
                {
                    return (decimal)this.TrandOutMoney < decY
                        ? this.TrandOutMoney.ToString()
                        : Math.Round(((decimal)this.TrandOutMoney / decY), 2).ToString("###0.##") + "万";
                }
                return null;
            }
        }
        /// <summary>
        /// 支出金额（已格式化）
        /// </summary>
        public string TrandOutMoneyStaticShow
        {
            // Returns exactly what TrandOutMoneyShow returns for the same TrandOutMoney.
            get
            {
                var decY = 10000;
                if (this.TrandOutMoney != null)
                {
                    return (decimal)this.TrandOutMoney < decY
                        ? this.TrandOutMoney.ToString()
                        : Math.Round(((decimal)this.TrandOutMoney / decY), 2).ToString("###0.##") + "万";
                }
                return null;
            }
        }
        /// <summary>
        /// 结余金额
        /// </summary>
        public decimal? TrandBalance { get; set; }

        /// <summary>
        /// 结余金额（已格式化）
        /// </summary>
        public string TrandBalanceShow
        {
            // A balance may be negative, so the threshold applies on both sides of zero. Values
            // strictly between -10000 and 10000 print as is, and the rest are divided by 10000.
            // For example, -25000 gives "-2.5万", -10000 gives "-1万" because it is not greater than
            // -10000, and 9999 stays "9999".
            get
            {
                var decMore10000 = -10000;
                var decY = 10000;
                if (this.TrandBalance != null)
                {
                    return (decimal)this.TrandBalance < 0
                        ? (decimal)this.TrandBalance > decMore10000
                            ? this.TrandBalance.ToString()
                            : Math.Round(((decimal)this.TrandBalance / decY), 2).ToString("###0.##") + "万"
                        : (decimal)this.TrandBalance < decY
                            ? this.TrandBalance.ToString()
                            : Math.Round(((decimal)this.TrandBalance / decY), 2).ToString("###0.##") + "万";
                }
                return null;
            }
        }
        /// <summary>
        /// 结余金额（已格式化）静态
        /// </summary>
        public string TrandBalanceStaticShow
        {
            // Produces the same text as TrandBalanceShow for every balance, null included.
            get
            {
                var decMore10000 = -10000;
                var decY = 10000;
                if (this.TrandBalance != null)
                {
                    return (decimal)this.TrandBalance < 0
                        ? (decimal)this.TrandBalance > decMore10000
                            ? this.TrandBalance.ToString()
                            : Math.Round(((decimal)this.TrandBalance / decY), 2).ToString("###0.##") + "万"
                        : (decimal)this.TrandBalance < decY
                            ? this.TrandBalance.ToString()
                            : Math.Round(((decimal)this.TrandBalance / decY), 2).ToString("###0.##") + "万";
                }
                return null;
            }
        }
        /// <summary>
        /// 虚假账户，异常账户，关联账户，一般账户
        /// </summary>
        public string BankcardTagType{ get; set; }
        /// <summary>
        /// 归属 其他 境内 境外
        /// </summary>
        public string Attribution { get; set; }
        /// <summary>
        /// 账户状态
        /// </summary>
        public string Accountstatus { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string Cardno { get; set; }
        /// <summary>
        /// 卡类型
        /// </summary>
        public string Bankcardtype { get; set; }





        #region dto-model转换

        /// <summary>
        /// 将model装换为DTO
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static BankCardDto MapToDto(BankCardInfoModel model)
        {
            // A null model gives null. Only the listed fields reach the DTO. TrandMoney,
            // TrandMoneyUSA, TradeNumberUSA, Tradedirection, Attribution, Accountstatus, Cardno,
            // AddPerson and IsEnabled are not copied, and ToModel does not read them back either.
            if (model == null) return null;
            var _Model = new BankCardDto()
            {
                Id = model.Id,
                TaskId = model.TaskId,
                PersonID = model.PersonID,
                AccountNumber = model.AccountNumber,
                BankName = model.BankName,
                AccountName = model.AccountName,
                OperationType = model.OperationType,
                Remark = model.Remark,
                TradeNumber = model.TradeNumber,
                TagString = model.TagString,
                IsFollow = model.IsFollow,
                FollowSort = model.FollowSort,
                Icon = model.Icon,
                BankCardUser = model.BankCardUser,
                FirstTradeDate = model.FirstTradeDate,
                LastTradeDate = model.LastTradeDate,
                TrandBalance = model.TrandBalance,
                TrandInCount = model.TrandInCount,
                TrandInMoney = model.TrandInMoney,
                TrandOutCount = model.TrandOutCount,
                TrandOutMoney = model.TrandOutMoney,
                Bankcardtype = model.Bankcardtype,
                BankCardTagType = model.BankcardTagType,
                ThisNo = model.ThisNo
            };
            // A null or empty TagList leaves the DTO's TagList unassigned rather than set to an
            // empty list. Otherwise each tag is converted by its own MapToDto, keeping list order.
            if (model.TagList != null && model.TagList.Count > 0)
            {
                _Model.TagList = new List<TagTitleAplyDto>();
                for (int i = 0; i < model.TagList.Count; i++)
                {
                    _Model.TagList.Add(model.TagList[i].MapToDto());
                }
            }
            return _Model;
        }
        /// <summary>
        /// 将DTO转换成Model
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static BankCardInfoModel MapToModel(BankCardDto dto)
        {
            // Unlike MapToDto, a null DTO gives a new blank model rather than null, because
            // ToModel just returns early.
            var model = new BankCardInfoModel();
            model.ToModel(dto);
            return model;
        }
        /// <summary>
        /// Overwrites this instance in place, and a null DTO leaves it untouched. The notifying
        /// setters (Remark, Icon, BankCardUser and TagList) raise their change events as they are
        /// assigned.
        /// </summary>
        public void ToModel(BankCardDto dto)
        {
            if (dto == null)
                return;
            this.Id = dto.Id;
            this.TaskId = dto.TaskId;
            this.PersonID = dto.PersonID;
            this.AccountNumber = dto.AccountNumber;
            this.BankName = dto.BankName;
            this.AccountName = dto.AccountName;
            this.OperationType = dto.OperationType;
            this.Remark = dto.Remark;
            this.TradeNumber = dto.TradeNumber;
            this.TagString = dto.TagString;
            this.IsFollow = dto.IsFollow;
            this.FollowSort = dto.FollowSort;
            // This goes through the Icon setter, so OperationType is copied again afterwards to
            // keep the loaded value.
            this.Icon = dto.Icon;
            this.OperationType = dto.OperationType;
            this.BankCardUser = dto.BankCardUser;
            this.FirstTradeDate = dto.FirstTradeDate;
            this.LastTradeDate = dto.LastTradeDate;
            this.TrandBalance = dto.TrandBalance;
            this.TrandInCount = dto.TrandInCount;
            this.TrandInMoney = dto.TrandInMoney;
            this.TrandOutCount = dto.TrandOutCount;
            this.TrandOutMoney = dto.TrandOutMoney;
            this.Bankcardtype = dto.Bankcardtype;
            this.BankcardTagType = dto.BankCardTagType;
            ThisNo = dto.ThisNo;

            // When the DTO has no tags, the TagList this instance already holds is kept as it is.
            if (dto.TagList != null && dto.TagList.Count > 0)
            {
                // Assigning through the setter hooks the collection before filling it, so every
                // Add below raises a Tag notification.
                this.TagList = new ObservableCollection<TagTitleAplyViewModel>();
                dto.TagList.ForEach(t => { this.TagList.Add(TagTitleAplyViewModel.MapToModel(t)); });
            }
        }

        /// <summary>
        /// OperationType is set to 0 only on the DTO copy; the model keeps its own value. The
        /// result is a BankCardDto returned as object.
        /// </summary>
        public object GetData(bool ignoreOperationType)
        {
            var data = MapToDto(this);
            if (ignoreOperationType)
            {
                data.OperationType = 0;
            }
            return data;
        }

        /// <summary>
        /// Forces bindings to re-read Tag and BankCardUser. This covers, for example, a tag's
        /// Content changing, which raises no CollectionChanged.
        /// </summary>
        public void UpdatePropertyChanged()
        {
            OnPropertyChanged("Tag");
            OnPropertyChanged("BankCardUser");
        }
        #endregion
    }
}
