/*
 * Binding models for bank card form rows. BankCardFormDetailsModel holds one trade record covering
 * both the source side and the counterpart side, and links to card and person tag models for each
 * side. BankCardFormCardTagModel exposes an Id that raises change notification and an Account
 * string. Several read-only properties derive display text from stored values instead of storing
 * it, so they change whenever their source value does.
 */
using Miverio.IA.Client.Controls;
using System;

namespace RelationshipDepict.Analysis
{
    public class BankCardFormCardTagModel : TagModelBase
    {
        /// <summary>
        /// Public field, so writing it directly bypasses the Id setter and raises no change
        /// notification.
        /// </summary>
        public string _Id;

        public string Id
        {
            get
            {
                return _Id;
            }

            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Account { get; set; }
    }

    public class BankCardFormDetailsModel : TagModelBase
    {
        public string Id { get; set; }

        public string ImportNo { get; set; }

        public DateTime? TradeDate { get; set; }

        /// <summary>
        /// Date part of TradeDate as yyyy-MM-dd, or an empty string when TradeDate is null.
        /// </summary>
        public string TradeDay
        {
            get
            {
                if (TradeDate.HasValue)
                {
                    return TradeDate.Value.ToString("yyyy-MM-dd");
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Time part of TradeDate on a 24-hour clock, so a trade at 9:05:07 in the evening shows as
        /// 21:05:07; empty string when TradeDate is null.
        /// </summary>
        public string TradeTime
        {
            get
            {
                if (TradeDate.HasValue)
                {
                    return TradeDate.Value.ToString("HH:mm:ss");
                }
                else
                {
                    return "";
                }
            }
        }
        public string AccountNumber { get; set; }

        public double TradeMoney { get; set; }

        public int TradeDirection { get; set; }

        public string OtherAccountNumber { get; set; }

        public string AccountName { get; set; }

        public string CardNo { get; set; }

        public double Balance { get; set; }

        public string OtherAccountName { get; set; }

        public string OtherCardNo { get; set; }

        public string OtherBankName { get; set; }

        public double OtherBalance { get; set; }

        public string Currency { get; set; }

        public string TradeNo { get; set; }

        public string Remark { get; set; }

        public double MoneyUSA { get; set; }

        public double MoneyCNY { get; set; }

        public string TradeBankNo { get; set; }

        public string OtherBankNo { get; set; }

        public string TradeBankName { get; set; }

        public string CrossIdentifying { get; set; }
        public string AgencyCardNo { get; set; }
        public string TradeIP { get; set; }
        public string ATMNo { get; set; }
        public string ATMBank { get; set; }
        public string TradeMAC { get; set; }
        public int IsFollow { get; set; }
        public int OtherIsFollow { get; set; }

        public string Flag { get; set; }
        public string Inidentifying { get; set; }

        public string CashIdentifying { get; set; }

        /// <summary>
        /// Only 1 gives the outgoing label; every other value, including 0 or any unexpected code,
        /// gives the incoming label.
        /// </summary>
        public string TradeDirectionShow
        {
            get
            {
                return TradeDirection == 1 ? "出账" : "入账";
            }
        }

        public string BankCardNumber { get; set; }

        public string MasterAccount { get; set; }

        public int NotimeEqualHash { get; set; }
        public int IsRepeat { get; set; }
        public string BankCardDetailsHASH { get; set; }

        public string BankCardUser { get; set; }
        public string OtherBankCardUser { get; set; }

        public string CardType { get; set; }
        public string OtherCardType { get; set; }

        public string AgentName { get; set; }
        public string AgentPhone { get; set; }

        public bool IsLast { get; set; }
        public bool IsSourceInPerson { get; set; }
        public bool IsOtherInPerson { get; set; }
        public bool IsSourceInOpenAccount { get; set; }
        public bool IsOtherInOpenAccount { get; set; }

        public string TradeDescribe { get; set; }

        public BankCardFormCardTagModel OtherBankCardTagModel { get; set; }

        private BankCardFormCardTagModel _MasterBankCardTagModel;
        private BankCardFormPersonTagModel _PersonTagModel;

        /// <summary>
        /// Unlike PersonTagModel, this setter raises no change notification, so a bound view does
        /// not see a replacement made after binding.
        /// </summary>
        public BankCardFormCardTagModel MasterBankCardTagModel
        {
            get
            {
                return _MasterBankCardTagModel;
            }

            set
            {
                _MasterBankCardTagModel = value;
            }
        }
        /// <summary>
        /// Raises change notification on every assignment, even when the same instance is set
        /// again.
        /// </summary>
        public BankCardFormPersonTagModel PersonTagModel
        {
            get
            {
                return _PersonTagModel;
            }

            set
            {
                _PersonTagModel = value;
                OnPropertyChanged("PersonTagModel");
            }
        }
        public BankCardFormPersonTagModel OtherPersonTagModel { get; set; }

        public string IsHaveImportFileRecord { get; set; }
    }

}
