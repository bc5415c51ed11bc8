/*
 * Holds one bank card's statistics for a bindable UI row and converts it to and from
 * BankCardStaticDto. Amounts and counts are stored as plain values, and each *Show property
 * recomputes its display string on every read, scaling values of 10000 or more to units of 万.
 * Selection and display state (IsChecked, IsEnabled, BankCardUser, Icon, Remark, Children) raise
 * change notification, while the statistics are plain auto properties. Loading goes through
 * ToModel, which both MapToModel and BindToModel wrap. Saving goes through MapToDto, which copies
 * only a subset of the fields back.
 */
using Miverio.IA.Client.Controls;
using RelationshipDepict.Dto;
using System;
using System.Collections.ObjectModel;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// Per-card statistics row. Amounts are decimals; the *Show properties format them for display.
    /// </summary>
    public class BankCardStaticModel : TagModelBase
    {
        /// <summary>
        /// Plain auto properties like this one raise no change notification, so assigning them
        /// after the row is bound does not by itself push the new value, or any *Show string
        /// derived from it, to the UI.
        /// </summary>
        public string Id { get; set; }

        public string PersonID { get; set; }

        public string AccountNumber { get; set; }

        /// <summary>
        /// Of these three, only ThisNo is filled by ToModel; ThisName and ThisId keep whatever was
        /// set on the model when a DTO is loaded.
        /// </summary>
        public string ThisNo { get; set; }
        public string ThisName { get; set; }
        public string ThisId { get; set; }

        public string BankName { get; set; }

        public string AccountName { get; set; }

        /// <summary>
        /// DisplayName and ValidName both return AccountNumber, so they are null whenever the
        /// account number is unset.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return AccountNumber;
            }
        }

        public string ValidName
        {
            get
            {
                return AccountNumber;
            }
        }

        /// <summary>
        /// Backing field for a notifying property; the setter raises the event on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        private string _BankCardUser;
        public string BankCardUser
        {
            get
            {
                return _BankCardUser;
            }

            set
            {
                _BankCardUser = value;
                OnPropertyChanged("BankCardUser");
            }
        }

        private string _Icon;

        public string Icon
        {
            get
            {
                return _Icon;
            }

            set
            {
                _Icon = value;
                // Passes the property as a lambda rather than a string; the string names in the
                // other setters must match their properties exactly for bindings to update.
                OnPropertyChanged(() => Icon);
            }
        }

        private string _Remark;

        public string Remark
        {
            get
            {
                return _Remark;
            }

            set
            {
                _Remark = value;
                OnPropertyChanged("Remark");
            }
        }

        /// <summary>
        /// Counts have no *Show form and bind as raw ints, so a zero count shows as 0, not blank.
        /// </summary>
        public int TradeNumber { get; set; }

        public decimal TrandMoney { get; set; }

        /// <summary>
        /// Zero gives null, which shows as a blank cell. Below 10000 the raw value is shown;
        /// otherwise it is shown in units of ten thousand with up to 2 decimals, e.g. 123456 gives
        /// "12.35万" and 50000 gives "5万".
        /// </summary>
        public string TrandMoneyShow
        {
            get
            {
                // Negative amounts always take the raw branch because they are below 10000, so
                // -50000 shows as "-50000". Only the balance properties handle negatives.
                if (TrandMoney != 0)
                {
                    // Worked case: decimal.ToString() keeps the stored scale, so 100.50 shows as
                    // "100.50" in this branch, while the scaled branch trims trailing zeros.
                    if (TrandMoney < 10000)
                    {
                        return TrandMoney.ToString();
                    }
                    else
                    {
                        // Math.Round on decimal uses banker's rounding by default: 12.345 becomes
                        // 12.34, not 12.35.
                        return System.Math.Round(TrandMoney / 10000, 2).ToString("###0.##") + "万";
                    }
                }
                // Both a real zero and the 0 that ToModel substitutes for a missing DTO value end
                // here, so a blank cell cannot tell them apart.
                return null;
            }
        }

        /// <summary>
        /// Largest single trade, shown by MaxTrandMoneyShow with the same zero, raw and 万 rules as
        /// TrandMoneyShow.
        /// </summary>
        public decimal MaxTrandMoney { get; set; }

        public string MaxTrandMoneyShow
        {
            get
            {
                if (MaxTrandMoney != 0)
                {
                    if (MaxTrandMoney < 10000)
                    {
                        return MaxTrandMoney.ToString();
                    }
                    else
                    {
                        // The "###0.##" format has no group separator and trims trailing zeros:
                        // 123456789 / 10000 rounds to 12345.68 and shows "12345.68万", and 100000
                        // shows "10万".
                        return System.Math.Round(MaxTrandMoney / 10000, 2).ToString("###0.##") + "万";
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The USA pair, TrandMoneyUSA and TradeNumberUSA, is never filled by ToModel, so it only
        /// holds values assigned directly on the model.
        /// </summary>
        public decimal TrandMoneyUSA { get; set; }

        public string TrandMoneyUSAShow
        {
            get
            {
                if (TrandMoneyUSA != 0)
                {
                    if (TrandMoneyUSA < 10000)
                    {
                        return TrandMoneyUSA.ToString();
                    }
                    else
                    {
                        return Math.Round(TrandMoneyUSA / 10000, 2).ToString("###0.##") + "万";
                    }
                }
                return null;
            }
        }

        public int TradeNumberUSA { get; set; }

        public string TagString { get; set; }

        /// <summary>
        /// Starts true so a new row is enabled until told otherwise, while IsChecked starts false;
        /// ToModel touches neither, so reloading a row keeps both flags.
        /// </summary>
        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }

            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        private bool _IsChecked;
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }

            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// No mapping method in this class sets or reads this property.
        /// </summary>
        public UserPersonModel AddPerson { get; set; }

        public int Tradedirection { get; set; }

        private ObservableCollection<BankCardFormDetailsModel> children;

        /// <summary>
        /// Replacing the collection notifies the binding, while adding or removing items relies on
        /// ObservableCollection's own events; the field stays null until something assigns it.
        /// </summary>
        public ObservableCollection<BankCardFormDetailsModel> Children
        {
            get
            {
                return children;
            }

            set
            {
                children = value;
                OnPropertyChanged("Children");
            }
        }

        public DateTime? LastTradeDate { get; set; }

        public DateTime? FirstTradeDate { get; set; }

        /// <summary>
        /// In ToModel, the in and out counts and amounts come from nullable DTO fields, so a
        /// missing value becomes 0 here.
        /// </summary>
        public int TrandInCount { get; set; }

        public decimal TrandInMoney { get; set; }

        public string TrandInMoneyShow
        {
            get
            {
                if (TrandInMoney != 0)
                {
                    if (TrandInMoney < 10000)
                    {
                        return TrandInMoney.ToString();
                    }
                    else
                    {
                        return System.Math.Round(TrandInMoney / 10000, 2).ToString("###0.##") + "万";
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Produces exactly the same string as TrandInMoneyShow. Both exist as separate bindable
        /// names.
        /// </summary>
        public string TrandInMoneyStaticShow
        {
            get
            {
                if (TrandInMoney != 0)
                {
                    if (TrandInMoney < 10000)
                    {
                        return TrandInMoney.ToString();
                    }
                    else
                    {
                        return System.Math.Round(TrandInMoney / 10000, 2).ToString("###0.##") + "万";
                    }
                }
                return null;
            }
        }

        public int TrandOutCount { get; set; }

        public decimal TrandOutMoney { get; set; }

        public string TrandOutMoneyShow
        {
            get
            {
                if (TrandOutMoney != 0)
                {
                    if (TrandOutMoney < 10000)
                    {
                        return TrandOutMoney.ToString();
                    }
                    else
                    {
                        return System.Math.Round(TrandOutMoney / 10000, 2).ToString("###0.##") + "万";
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Produces exactly the same string as TrandOutMoneyShow.
        /// </summary>
        public string TrandOutMoneyStaticShow
        {
            get
            {
                if (TrandOutMoney != 0)
                {
                    if (TrandOutMoney < 10000)
                    {
                        return TrandOutMoney.ToString();
                    }
                    else
                    {
                        return System.Math.Round(TrandOutMoney / 10000, 2).ToString("###0.##") + "万";
                    }
                }
                return null;
            }
        }

        public decimal TrandBalance { get; set; }

        /// <summary>
        /// Symmetric around zero: a magnitude under 10000 is shown raw, otherwise it is scaled,
        /// e.g. -123456 gives "-12.35万" and -9999 gives "-9999". Zero gives null.
        /// </summary>
        public string TrandBalanceShow
        {
            get
            {
                if (TrandBalance != 0)
                {
                    if (TrandBalance < 0)
                    {
                        // The boundary is exclusive: -10000 fails this test and shows "-1万", while
                        // -9999.99 is shown raw.
                        if (TrandBalance > -10000)
                        {
                            return TrandBalance.ToString();
                        }
                        else
                        {
                            return System.Math.Round(TrandBalance / 10000, 2).ToString("###0.##") + "万";
                        }
                    }
                    else
                    {
                        // The positive side matches TrandMoneyShow: 10000 shows "1万" and 9999
                        // shows "9999".
                        if (TrandBalance < 10000)
                        {
                            return TrandBalance.ToString();
                        }
                        else
                        {
                            return System.Math.Round(TrandBalance / 10000, 2).ToString("###0.##") + "万";
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same output as TrandBalanceShow.
        /// </summary>
        public string TrandBalanceStaticShow
        {
            get
            {
                if (TrandBalance != 0)
                {
                    if (TrandBalance < 0)
                    {
                        if (TrandBalance > -10000)
                        {
                            return TrandBalance.ToString();
                        }
                        else
                        {
                            return System.Math.Round(TrandBalance / 10000, 2).ToString("###0.##") + "万";
                        }
                    }
                    else
                    {
                        if (TrandBalance < 10000)
                        {
                            return TrandBalance.ToString();
                        }
                        else
                        {
                            return System.Math.Round(TrandBalance / 10000, 2).ToString("###0.##") + "万";
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The model spelling BankcardTagType maps to the DTO's BankCardTagType in both directions,
        /// so a search by one casing misses the other.
        /// </summary>
        public string BankcardTagType { get; set; }

        public string Attribution { get; set; }

        public string Accountstatus { get; set; }

        public string Cardno { get; set; }

        public string Bankcardtype { get; set; }

        /// <summary>
        /// Kept as a string and copied unchanged in both directions; no conversion to bool happens
        /// here.
        /// </summary>
        public string IsHaveImportFileRecord { get; set; }

        /// <summary>
        /// Copies only the persisted fields. Flags such as IsChecked and IsEnabled, plus Children,
        /// AddPerson, the ThisName and ThisId fields, and the currency and count fields, are not
        /// carried to the DTO.
        /// </summary>
        public static BankCardStaticDto MapToDto(BankCardStaticModel model)
        {
            // A null model maps to a null DTO rather than throwing.
            if (model == null)
            {
                return null;
            }

            // Amounts and counts go into the DTO as they stand, so after a DTO value that was
            // missing has passed through ToModel, it is written back as 0.
            BankCardStaticDto dto = new BankCardStaticDto()
            {
                Id = model.Id,
                TaskId = model.TaskId,
                PersonID = model.PersonID,
                AccountNumber = model.AccountNumber,
                BankName = model.BankName,
                AccountName = model.AccountName,
                Remark = model.Remark,
                BankCardUser = model.BankCardUser,
                TradeNumber = model.TradeNumber,
                TagString = model.TagString,
                Icon = model.Icon,
                FirstTradeDate = model.FirstTradeDate,
                LastTradeDate = model.LastTradeDate,
                TrandBalance = model.TrandBalance,
                TrandInCount = model.TrandInCount,
                TrandInMoney = model.TrandInMoney,
                TrandOutCount = model.TrandOutCount,
                TrandOutMoney = model.TrandOutMoney,
                Bankcardtype = model.Bankcardtype,
                BankCardTagType = model.BankcardTagType,
                ThisNo = model.ThisNo,
                TrandMoney = model.TrandMoney,
                MaxTrandMoney = model.MaxTrandMoney,
                IsHaveImportFileRecord = model.IsHaveImportFileRecord
            };

            return dto;
        }

        /// <summary>
        /// Never returns null. A null dto yields an empty model because ToModel returns early; use
        /// BindToModel to get null instead.
        /// </summary>
        public static BankCardStaticModel MapToModel(BankCardStaticDto dto)
        {
            // The model is created before ToModel runs its null check, which is why a null dto
            // still produces an object.
            BankCardStaticModel model = new BankCardStaticModel();
            model.ToModel(dto);
            return model;
        }

        /// <summary>
        /// Overwrites the fields in place and raises notifications for the notifying ones. Fields
        /// not listed, such as IsChecked, keep their current values.
        /// </summary>
        public void ToModel(BankCardStaticDto dto)
        {
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            // TaskId is inherited from the base class and is overwritten like the other fields.
            TaskId = dto.TaskId;
            PersonID = dto.PersonID;
            AccountNumber = dto.AccountNumber;
            BankName = dto.BankName;
            AccountName = dto.AccountName;
            // Remark, BankCardUser and Icon go through notifying setters, so each of them raises a
            // change event during the load even if its value is the same.
            Remark = dto.Remark;
            BankCardUser = dto.BankCardUser;
            TradeNumber = dto.TradeNumber;
            TagString = dto.TagString;
            Icon = dto.Icon;
            FirstTradeDate = dto.FirstTradeDate;
            LastTradeDate = dto.LastTradeDate;
            // Nullable DTO amounts and counts fall back to 0, so the decimal and int properties
            // always hold a value, which the *Show properties then render as blank.
            TrandBalance = dto.TrandBalance ?? 0;
            TrandInCount = dto.TrandInCount ?? 0;
            TrandInMoney = dto.TrandInMoney ?? 0;
            TrandOutCount = dto.TrandOutCount ?? 0;
            TrandOutMoney = dto.TrandOutMoney ?? 0;
            Bankcardtype = dto.Bankcardtype;
            BankcardTagType = dto.BankCardTagType;
            // Assigned without a fallback, unlike the neighbouring amounts.
            MaxTrandMoney = dto.MaxTrandMoney;
            TrandMoney = dto.TrandMoney ?? 0;
            ThisNo = dto.ThisNo;
            IsHaveImportFileRecord = dto.IsHaveImportFileRecord;
        }

        /// <summary>
        /// Same as MapToModel except that a null dto returns null instead of an empty model, so use
        /// it when callers need to detect a missing record.
        /// </summary>
        public static BankCardStaticModel BindToModel(BankCardStaticDto dto)
        {
            if (dto == null)
            {
                return null;
            }
            BankCardStaticModel model = new BankCardStaticModel();
            model.ToModel(dto);
            return model;
        }
    }
}
