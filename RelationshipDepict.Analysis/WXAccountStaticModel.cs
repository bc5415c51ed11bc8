/*
 * Holds one WeChat account's statistics for display, with the money totals turned into text
 * through ShowMoney. ToModel copies fields from a WXAccountStaticDto onto an existing instance.
 * MapToModel always builds a new instance and fills it through ToModel, while BindToModel returns
 * null for a null dto and otherwise delegates to MapToModel. Of the properties declared here, only
 * ActualUser and Remark call OnPropertyChanged, so changes to the other fields after binding are
 * not announced to the view.
 */
using System;
using Miverio.IA.Client.Controls;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 微信画像：账户统计Model
    /// </summary>
    public class WXAccountStaticModel : TagModelBase
    {
        public string Id { get; set; }

        public string PersonID { get; set; }

        public string AccountNumber { get; set; }

        public string AccountName { get; set; }

        private string _ActualUser;
        /// <summary>
        /// 实际使用人
        /// </summary>
        public string ActualUser
        {
            get { return _ActualUser; }
            set
            {
                _ActualUser = value;
                OnPropertyChanged("ActualUser");
            }
        }

        private string _Remark;
        public string Remark
        {
            get { return _Remark; }
            set
            {
                _Remark = value;
                OnPropertyChanged("Remark");
            }
        }

        public UserPersonModel AddPerson { get; set; }

        public DateTime? FirstTradeDate { get; set; }

        public DateTime? LastTradeDate { get; set; }

        public int TradeNumber { get; set; }

        public decimal TrandMoney { get; set; }

        public decimal TrandInMoney { get; set; }

        public decimal TrandOutMoney { get; set; }

        public decimal TrandBalance { get; set; }

        public int TradeNumberUSA { get; set; }

        public decimal TrandMoneyUSA { get; set; }

        /// <summary>
        /// 提现金额
        /// </summary>
        public decimal TotalWithDrawMoney { get; set; }

        /// <summary>
        /// 转账金额
        /// </summary>
        public decimal TotalTransferMoney { get; set; }

        /// <summary>
        /// 其它金额（交易总额减去提现和转账）
        /// </summary>
        public decimal OtherMoney { get; set; }

        public string TrandInMoneyStaticShow
        {
            // Each *Show property is computed on every read and raises no notification of its own,
            // so it reflects its amount only when the view reads it again.
            get { return ShowMoney(TrandInMoney); }
        }

        public string TrandOutMoneyStaticShow
        {
            get { return ShowMoney(TrandOutMoney); }
        }

        public string TotalWithDrawMoneyShow
        {
            get { return ShowMoney(TotalWithDrawMoney); }
        }

        public string TotalTransferMoneyShow
        {
            get { return ShowMoney(TotalTransferMoney); }
        }

        public string OtherMoneyShow
        {
            get { return ShowMoney(OtherMoney); }
        }

        /// <summary>
        /// 金额显示：0为空，绝对值不足一万原样显示，否则以万为单位保留两位小数，如123456为"12.35万"
        /// </summary>
        private static string ShowMoney(decimal money)
        {
            // A zero amount yields null, so a bound cell shows blank rather than "0".
            if (money == 0)
            {
                return null;
            }
            if (Math.Abs(money) < 10000)
            {
                // Below ten thousand the decimal keeps its own scale, so 12.50m shows as "12.50"
                // and -9999 as "-9999".
                return money.ToString();
            }
            // Math.Round on decimal rounds half to even, so 11250 gives 1.125, then "1.12万". The
            // "###0.##" format drops trailing zeros, so 20000 shows "2万" and -15000 shows "-1.5万".
            return Math.Round(money / 10000, 2).ToString("###0.##") + "万";
        }

        /// <summary>
        /// 覆盖统计字段；dto为空时不变
        /// </summary>
        public void ToModel(WXAccountStaticDto dto)
        {
            if (dto == null)
            {
                return;
            }
            // OtherMoney and AddPerson are not assigned here, so they keep whatever values the
            // instance already had.
            Id = dto.Id;
            TaskId = dto.TaskId;
            PersonID = dto.PersonID;
            AccountNumber = dto.AccountNumber;
            AccountName = dto.AccountName;
            // These two go through their setters, so copying a dto onto an already-bound model
            // refreshes ActualUser and Remark in the view.
            ActualUser = dto.ActualUser;
            Remark = dto.Remark;
            TradeNumber = dto.TradeNumber;
            TrandMoney = dto.TrandMoney;
            TrandInMoney = dto.TrandInMoney;
            TrandOutMoney = dto.TrandOutMoney;
            TrandBalance = dto.TrandBalance;
            TradeNumberUSA = dto.TradeNumberUSA;
            TrandMoneyUSA = dto.TrandMoneyUSA;
            TotalWithDrawMoney = dto.TotalWithDrawMoney;
            TotalTransferMoney = dto.TotalTransferMoney;
            FirstTradeDate = dto.FirstTradeDate;
            LastTradeDate = dto.LastTradeDate;
        }

        /// <summary>
        /// 从不返回null：dto为空时得到空Model
        /// </summary>
        public static WXAccountStaticModel MapToModel(WXAccountStaticDto dto)
        {
            WXAccountStaticModel model = new WXAccountStaticModel();
            model.ToModel(dto);
            return model;
        }

        /// <summary>
        /// dto为空时返回null
        /// </summary>
        public static WXAccountStaticModel BindToModel(WXAccountStaticDto dto)
        {
            if (dto == null)
            {
                return null;
            }
            return MapToModel(dto);
        }
    }
}
