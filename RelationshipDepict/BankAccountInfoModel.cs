/*
 * Bindable bank-account record shown and edited by the manage screens and converted to and from
 * BankCardUserInfoDto. Each setter stores its value and raises a change notification by string
 * name. The two mapping methods carry Id and twelve account fields, treating DateTime.MinValue in
 * the DTO as a missing open date. ToString produces the comma-separated row used for copying. The
 * card number, reserved phone, card attribute, close date, branch attribution and the four agent
 * fields are carried by neither mapping, so they stay on the model only.
 */
using System;
using RelationshipDepict.Dto;

namespace RelationshipDepict
{
    /// <summary>
    /// As a BaseManageModel it carries the string Id that the grid's multi-delete collects and the
    /// IsSelected flag set after editing.
    /// </summary>
    public class BankAccountInfoModel : BaseManageModel
    {
        #region 字段
        private string _bankName;

        private string _cardType;

        private string _BankCardNumber;

        private string _cardNo;

        private string _Phonenumber;

        private string _accountName;

        private string _account;

        private string _accountType;

        private string _currency;

        /// <summary>
        /// Kept as a double and passed through both mappings unchanged; no rounding happens here.
        /// </summary>
        private double _Balance;

        private string _BankCardType;

        private string _accountStatus;

        /// <summary>
        /// Not nullable, so an unset close date reads as DateTime.MinValue, unlike the nullable
        /// open date.
        /// </summary>
        private DateTime _CloseAccountDate;

        private string _openAccountType;

        private string _Attribution;

        /// <summary>
        /// Nullable so a missing open date shows blank. MapToModel turns the DTO's MinValue into
        /// null, and MapToDto turns null back into MinValue.
        /// </summary>
        private DateTime? _openAccountDate;

        private string _AgentName;

        private string _AgentPhone;

        private string _AgentIdentificationType;

        private string _AgencyCardNo;

        private string _remark;
        #endregion

        #region 属性

        /// <summary>
        /// 开户行
        /// </summary>
        public string BankName
        {
            get { return _bankName; }
            set
            {
                _bankName = value;
                // Change notifications in this class use literal names, so renaming a property
                // means changing its string too, or bound views stop refreshing.
                OnPropertyChanged("BankName");
            }
        }

        /// <summary>
        /// 证件类型
        /// </summary>
        public string CardType
        {
            // CardType holds the customer's identity document type and travels through both
            // mappings, while BankCardType below travels through neither.
            get { return _cardType; }
            set
            {
                _cardType = value;
                OnPropertyChanged("CardType");
            }
        }

        /// <summary>
        /// 卡号
        /// </summary>
        public string BankCardNumber
        {
            get { return _BankCardNumber; }
            set
            {
                _BankCardNumber = value;
                OnPropertyChanged("BankCardNumber");
            }
        }

        /// <summary>
        /// 客户身份信息
        /// </summary>
        public string CardNo
        {
            get { return _cardNo; }
            set
            {
                _cardNo = value;
                OnPropertyChanged("CardNo");
            }
        }

        /// <summary>
        /// 预留手机号
        /// </summary>
        public string Phonenumber
        {
            get { return _Phonenumber; }
            set
            {
                _Phonenumber = value;
                OnPropertyChanged("Phonenumber");
            }
        }

        /// <summary>
        /// 户名
        /// </summary>
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                OnPropertyChanged("AccountName");
            }
        }

        /// <summary>
        /// 账号
        /// </summary>
        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                OnPropertyChanged("Account");
            }
        }

        /// <summary>
        /// 账户类型
        /// </summary>
        public string AccountType
        {
            get { return _accountType; }
            set
            {
                _accountType = value;
                OnPropertyChanged("AccountType");
            }
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string Currency
        {
            get { return _currency; }
            set
            {
                _currency = value;
                OnPropertyChanged("Currency");
            }
        }

        /// <summary>
        /// 当前余额
        /// </summary>
        public double Balance
        {
            get { return _Balance; }
            set
            {
                _Balance = value;
                OnPropertyChanged("Balance");
            }
        }

        /// <summary>
        /// 银行卡账户属性
        /// </summary>
        public string BankCardType
        {
            get { return _BankCardType; }
            set
            {
                _BankCardType = value;
                OnPropertyChanged("BankCardType");
            }
        }
        /// <summary>
        /// 账号状态
        /// </summary>
        public string AccountStatus
        {
            get { return _accountStatus; }
            set
            {
                _accountStatus = value;
                OnPropertyChanged("AccountStatus");
            }
        }

        /// <summary>
        /// 销户日期
        /// </summary>
        public DateTime CloseAccountDate
        {
            get { return _CloseAccountDate; }
            set
            {
                _CloseAccountDate = value;
                OnPropertyChanged("CloseAccountDate");
            }
        }

        /// <summary>
        /// 开户方式
        /// </summary>
        public string OpenAccountType
        {
            get { return _openAccountType; }
            set
            {
                _openAccountType = value;
                OnPropertyChanged("OpenAccountType");
            }
        }

        /// <summary>
        /// 开户网点归属地
        /// </summary>
        public string Attribution
        {
            get { return _Attribution; }
            set
            {
                _Attribution = value;
                OnPropertyChanged("Attribution");
            }
        }

        /// <summary>
        /// 开户日期
        /// </summary>
        public DateTime? OpenAccountDate
        {
            get { return _openAccountDate; }
            set
            {
                _openAccountDate = value;
                OnPropertyChanged("OpenAccountDate");
            }
        }

        /// <summary>
        /// 开户代理人名称
        /// </summary>
        public string AgentName
        {
            get { return _AgentName; }
            set
            {
                _AgentName = value;
                OnPropertyChanged("AgentName");
            }
        }

        /// <summary>
        /// 开户代理人联系方式
        /// </summary>
        public string AgentPhone
        {
            get { return _AgentPhone; }
            set
            {
                _AgentPhone = value;
                OnPropertyChanged("AgentPhone");
            }
        }

        /// <summary>
        /// 开户代理人证件类型
        /// </summary>
        public string AgentIdentificationType
        {
            get { return _AgentIdentificationType; }
            set
            {
                _AgentIdentificationType = value;
                OnPropertyChanged("AgentIdentificationType");
            }
        }

        /// <summary>
        /// 开户代理人证件号
        /// </summary>
        public string AgencyCardNo
        {
            get { return _AgencyCardNo; }
            set
            {
                _AgencyCardNo = value;
                OnPropertyChanged("AgencyCardNo");
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return _remark; }
            set
            {
                _remark = value;
                OnPropertyChanged("Remark");
            }
        }
        #endregion

        public override string ToString()
        {
            // Twelve values in fixed order: account, name, identity, card type, bank, open date,
            // open type, status, balance, account type, currency, remark. Nulls, including a
            // missing open date, become empty slots, and the date and balance use the current
            // culture's formatting. For example, a model with only Account "A" and Balance 0 set
            // gives "A,,,,,,,,0,,,".
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}", Account, AccountName, CardNo, CardType, BankName, OpenAccountDate,
                OpenAccountType, AccountStatus, Balance, AccountType, Currency, Remark);
        }

        /// <summary>
        /// Returns null for a null DTO. Only Id and the twelve fields listed in ToString are
        /// copied; the DTO spells currency, OpenaccountType and OpenaccountDate differently from
        /// the model.
        /// </summary>
        public static BankAccountInfoModel MapToModel(BankCardUserInfoDto dto)
        {
            if (dto == null)
                return null;
            // The ternary casts to DateTime? so both branches share a type. A DTO date equal to
            // MinValue, the default for an unset DateTime, becomes null.
            return new BankAccountInfoModel()
            {
                Id = dto.Id,
                BankName = dto.BankName,
                CardType = dto.CardType,
                CardNo = dto.CardNo,
                AccountName = dto.AccountName,
                Account = dto.Account,
                AccountType = dto.AccountType,
                Currency = dto.currency,
                Balance = dto.Balance,
                AccountStatus = dto.AccountStatus,
                OpenAccountType = dto.OpenaccountType,
                OpenAccountDate = dto.OpenaccountDate == DateTime.MinValue ? (DateTime?)null : dto.OpenaccountDate,
                Remark = dto.Remark
            };

        }

        /// <summary>
        /// Inverse of MapToModel for the same thirteen values; fields outside that list are not
        /// sent.
        /// </summary>
        public BankCardUserInfoDto MapToDto()
        {
            // GetValueOrDefault sends DateTime.MinValue when no open date is set, which MapToModel
            // reads back as null, so the date survives a round trip.
            return new BankCardUserInfoDto()
            {
                Id = this.Id,
                BankName = this.BankName,
                CardType = this.CardType,
                CardNo = this.CardNo,
                AccountName = this.AccountName,
                Account = this.Account,
                AccountType = this.AccountType,
                currency = this.Currency,
                Balance = this.Balance,
                AccountStatus = this.AccountStatus,
                OpenaccountType = this.OpenAccountType,
                OpenaccountDate = this.OpenAccountDate.GetValueOrDefault(),
                Remark = this.Remark
            };
        }
    }
}
