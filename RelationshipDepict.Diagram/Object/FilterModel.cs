/*
 * Holds the filter settings for call records and transactions as nullable start/end pairs for
 * dates, counts and amounts, plus two relationship flags and lists of bank card numbers and phone
 * numbers. Every range setter raises PropertyChanged on each assignment, so bound controls follow
 * edits. ToModel and ToDto copy the same eighteen fields between the model and FilterModelDto, and
 * GetData hands out the DTO form. Cleaer returns the ranges to null but leaves the flags, the
 * lists and Id alone.
 */
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 过滤配置模型
    /// </summary>
    public class FilterModel : ViewModelBase, IModelSerialize
    {


        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }


        /// <summary>
        /// Start of the call record date range; null is the state Cleaer restores. Setters store
        /// any value, so a start later than its end is not rejected here.
        /// </summary>
        private DateTime? _PhoneDateBeging;
        /// <summary>
        /// 历单日期范围(开始)
        /// </summary>
        public DateTime? PhoneDateBeging
        {
            get { return _PhoneDateBeging; }
            set
            {
                _PhoneDateBeging = value;
                OnPropertyChanged("PhoneDateBeging");
            }
        }


        private DateTime? _PhoneDateEnd;
        /// <summary>
        /// 历单日期范围(结束)
        /// </summary>
        public DateTime? PhoneDateEnd
        {
            get { return _PhoneDateEnd; }
            set
            {
                _PhoneDateEnd = value;
                OnPropertyChanged("PhoneDateEnd");
            }
        }


        /// <summary>
        /// The explicit null equals the field default; both call count bounds start unset.
        /// </summary>
        private int? _PhoneCountStart = null;
        /// <summary>
        /// 历单次数范围(开始)
        /// </summary>
        public int? PhoneCountStart
        {
            get { return _PhoneCountStart; }
            set
            {
                _PhoneCountStart = value;
                OnPropertyChanged("PhoneCountStart");
            }
        }

        private int? _PhoneCountEnd = null;
        /// <summary>
        /// 历单次数范围(结束)
        /// </summary>
        public int? PhoneCountEnd
        {
            get { return _PhoneCountEnd; }
            set
            {
                _PhoneCountEnd = value;
                OnPropertyChanged("PhoneCountEnd");
            }
        }


        /// <summary>
        /// Transaction date bounds, kept apart from the call record dates above; the two date
        /// ranges are set independently.
        /// </summary>
        private DateTime? _BillDateBeging;
        /// <summary>
        /// 交易日期范围(开始)
        /// </summary>
        public DateTime? BillDateBeging
        {
            get
            {
                return _BillDateBeging;
            }
            set
            {
                _BillDateBeging = value;
                OnPropertyChanged("BillDateBeging");
            }
        }


        private DateTime? _BillDateEnd;
        /// <summary>
        /// 交易日期范围(结束)
        /// </summary>
        public DateTime? BillDateEnd
        {
            get { return _BillDateEnd; }
            set
            {
                _BillDateEnd = value;
                OnPropertyChanged("BillDateEnd");
            }
        }


        /// <summary>
        /// Amount bounds use decimal? so money values are held in base ten without binary rounding;
        /// the income and expense pairs below follow the same pattern.
        /// </summary>
        private decimal? _BillMoneyStart;
        /// <summary>
        /// 交易总额范围(开始)
        /// </summary>
        public decimal? BillMoneyStart
        {
            get { return _BillMoneyStart; }
            set
            {
                _BillMoneyStart = value;
                OnPropertyChanged("BillMoneyStart");
            }
        }


        private decimal? _BillMoneyEnd;
        /// <summary>
        /// 交易总额范围(结束)
        /// </summary>
        public decimal? BillMoneyEnd
        {
            get { return _BillMoneyEnd; }
            set
            {
                _BillMoneyEnd = value;
                OnPropertyChanged("BillMoneyEnd");
            }
        }



        /// <summary>
        /// Income amount bounds; separate from the overall total pair and the expense pair, each of
        /// the three pairs being mapped and cleared on its own.
        /// </summary>
        private decimal? _BillMoneyInStart;
        /// <summary>
        /// 交易总收范围(开始)
        /// </summary>
        public decimal? BillMoneyInStart
        {
            get { return _BillMoneyInStart; }
            set
            {
                _BillMoneyInStart = value;
                OnPropertyChanged("BillMoneyInStart");
            }
        }


        private decimal? _BillMoneyInEnd;
        /// <summary>
        /// 交易总收范围(结束)
        /// </summary>
        public decimal? BillMoneyInEnd
        {
            get { return _BillMoneyInEnd; }
            set
            {
                _BillMoneyInEnd = value;
                OnPropertyChanged("BillMoneyInEnd");
            }
        }



        private decimal? _BillMoneyOutStart;
        /// <summary>
        /// 交易总支出范围(开始)
        /// </summary>
        public decimal? BillMoneyOutStart
        {
            get { return _BillMoneyOutStart; }
            set
            {
                _BillMoneyOutStart = value;
                OnPropertyChanged("BillMoneyOutStart");
            }
        }


        private decimal? _BillMoneyOutEnd;
        /// <summary>
        /// 交易总支出范围(结束)
        /// </summary>
        public decimal? BillMoneyOutEnd
        {
            get { return _BillMoneyOutEnd; }
            set
            {
                _BillMoneyOutEnd = value;
                OnPropertyChanged("BillMoneyOutEnd");
            }
        }


        /// <summary>
        /// Transaction count bounds as int?; like every range field, null is both the initial and
        /// the cleared value.
        /// </summary>
        private int? _BillCountStart;
        /// <summary>
        /// 交易次数范围(开始)
        /// </summary>
        public int? BillCountStart
        {
            get { return _BillCountStart; }
            set
            {
                _BillCountStart = value;
                OnPropertyChanged("BillCountStart");
            }
        }

        private int? _BillCountEnd;
        /// <summary>
        /// 交易次数范围(结束)
        /// </summary>
        public int? BillCountEnd
        {
            get { return _BillCountEnd; }
            set
            {
                _BillCountEnd = value;
                OnPropertyChanged("BillCountEnd");
            }
        }

        /// <summary>
        /// 关系标识
        /// </summary>
        public bool IsCommmentRelationShip { get; set; }

        /// <summary>
        /// 标识是否显示其他事件中相关联的关系标识
        /// </summary>
        public bool IsAnalysisSameObject { get; set; }

        /// <summary>
        /// 银行卡号
        /// </summary>
        public List<string> BankCodeList { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        public List<string> PhoneList { get; set; }

        /// <summary>
        /// Returns the DTO built by ToDto, which is the full mapping. ignoreOperationType
        /// has no effect here.
        /// </summary>
        public object GetData(bool ignoreOperationType)
        {
            // Because this instance is never null, ToDto's null branch cannot be taken here, so
            // callers always get a FilterModelDto.
            return ToDto(this);
        }

        /// <summary>
        /// Returns null for a null dto. Id is not mapped, so the result's Id stays null. PhoneList
        /// and BankCodeList are assigned by reference, so the model and the DTO share the same list
        /// objects.
        /// </summary>
        public static FilterModel ToModel(FilterModelDto dto)
        {
            if (dto == null)
            {
                return null;
            }
            // Each property is set through its setter, so every value, nulls included, is stored
            // exactly as the DTO holds it.
            return new FilterModel
            {
                PhoneDateBeging = dto.PhoneDateBeging,
                PhoneDateEnd = dto.PhoneDateEnd,
                PhoneCountStart = dto.PhoneCountStart,
                PhoneCountEnd = dto.PhoneCountEnd,
                BillDateBeging = dto.BillDateBeging,
                BillDateEnd = dto.BillDateEnd,
                BillMoneyStart = dto.BillMoneyStart,
                BillMoneyEnd = dto.BillMoneyEnd,
                BillMoneyInStart = dto.BillMoneyInStart,
                BillMoneyInEnd = dto.BillMoneyInEnd,
                BillMoneyOutStart = dto.BillMoneyOutStart,
                BillMoneyOutEnd = dto.BillMoneyOutEnd,
                BillCountStart = dto.BillCountStart,
                BillCountEnd = dto.BillCountEnd,
                IsCommmentRelationShip = dto.IsCommmentRelationShip,
                IsAnalysisSameObject = dto.IsAnalysisSameObject,
                PhoneList = dto.PhoneList,
                BankCodeList = dto.BankCodeList
            };
        }

        /// <summary>
        /// Mirror of ToModel: null in gives null out, the same eighteen fields are copied, Id is
        /// not, and the two lists are shared rather than copied. Example: adding a number to
        /// model.PhoneList after ToDto also adds it to the DTO's PhoneList.
        /// </summary>
        public static FilterModelDto ToDto(FilterModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new FilterModelDto
            {
                PhoneDateBeging = model.PhoneDateBeging,
                PhoneDateEnd = model.PhoneDateEnd,
                PhoneCountStart = model.PhoneCountStart,
                PhoneCountEnd = model.PhoneCountEnd,
                BillDateBeging = model.BillDateBeging,
                BillDateEnd = model.BillDateEnd,
                BillMoneyStart = model.BillMoneyStart,
                BillMoneyEnd = model.BillMoneyEnd,
                BillMoneyInStart = model.BillMoneyInStart,
                BillMoneyInEnd = model.BillMoneyInEnd,
                BillMoneyOutStart = model.BillMoneyOutStart,
                BillMoneyOutEnd = model.BillMoneyOutEnd,
                BillCountStart = model.BillCountStart,
                BillCountEnd = model.BillCountEnd,
                IsCommmentRelationShip = model.IsCommmentRelationShip,
                IsAnalysisSameObject = model.IsAnalysisSameObject,
                PhoneList = model.PhoneList,
                BankCodeList = model.BankCodeList
            };
        }

        /// <summary>
        /// Resets all fourteen range bounds to null, each through its setter so every change
        /// notifies bindings. IsCommmentRelationShip, IsAnalysisSameObject, Id and both lists keep
        /// their values.
        /// </summary>
        public void Cleaer()
        {
            PhoneDateBeging = null;
            PhoneDateEnd = null;
            PhoneCountStart = null;
            PhoneCountEnd = null;
            BillDateBeging = null;
            BillDateEnd = null;
            BillMoneyStart = null;
            BillMoneyEnd = null;
            BillMoneyInStart = null;
            BillMoneyInEnd = null;
            BillMoneyOutStart = null;
            BillMoneyOutEnd = null;
            BillCountStart = null;
            BillCountEnd = null;
        }
    }
}
