/*
 * Holds optional range filters for phone records and for bank card transactions: date ranges,
 * counts, and bounds on total, incoming and outgoing money, plus bank code and phone lists and two
 * switches. Each range bound is a nullable value backed by a private field. The properties pass
 * values straight through without checks, so a start after its end or a negative bound is accepted
 * as given. A null bound leaves that side of the range open.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class FilterModelDto
    {
        /// <summary>
        /// Every backing field starts null, meaning no filter; the explicit = null is the same as
        /// the default. The serializer reads and writes the DataMember properties, not these
        /// fields.
        /// </summary>
        private DateTime? _PhoneDateBeging = null;
        private DateTime? _PhoneDateEnd = null;

        private int? _PhoneCountStart = null;
        private int? _PhoneCountEnd = null;

        private DateTime? _BillDateBeging = null;
        private DateTime? _BillDateEnd = null;

        /// <summary>
        /// Total, incoming and outgoing money each have their own pair of bounds, so a caller can
        /// limit one direction without the others.
        /// </summary>
        private decimal? _BillMoneyStart = null;
        private decimal? _BillMoneyEnd = null;

        private decimal? _BillMoneyInStart = null;
        private decimal? _BillMoneyInEnd = null;

        private decimal? _BillMoneyOutStart = null;
        private decimal? _BillMoneyOutEnd = null;

        /// <summary>
        /// Count bounds are whole numbers; null leaves the count unlimited on that side.
        /// </summary>
        private int? _BillCountStart = null;
        private int? _BillCountEnd = null;
        /// <summary>
        /// 电话
        /// </summary>
        [DataMember]
        public DateTime? PhoneDateBeging
        {
            get { return _PhoneDateBeging; }
            set { _PhoneDateBeging = value; }
        }

        [DataMember]
        public DateTime? PhoneDateEnd
        {
            get { return _PhoneDateEnd; }
            set { _PhoneDateEnd = value; }
        }

        [DataMember]
        public int? PhoneCountStart
        {
            get { return _PhoneCountStart; }
            set { _PhoneCountStart = value; }
        }

        [DataMember]
        public int? PhoneCountEnd
        {
            get { return _PhoneCountEnd; }
            set { _PhoneCountEnd = value; }
        }

        /// <summary>
        /// 账卡交易记录
        /// </summary>
        [DataMember]
        public DateTime? BillDateBeging
        {
            get { return _BillDateBeging; }
            set { _BillDateBeging = value; }
        }

        [DataMember]
        public DateTime? BillDateEnd
        {
            get { return _BillDateEnd; }
            set { _BillDateEnd = value; }
        }

        [DataMember]
        public decimal? BillMoneyStart
        {
            get { return _BillMoneyStart; }
            set { _BillMoneyStart = value; }
        }

        [DataMember]
        public decimal? BillMoneyEnd
        {
            get { return _BillMoneyEnd; }
            set { _BillMoneyEnd = value; }
        }

        [DataMember]
        public decimal? BillMoneyInStart
        {
            get { return _BillMoneyInStart; }
            set { _BillMoneyInStart = value; }
        }

        [DataMember]
        public decimal? BillMoneyInEnd
        {
            get { return _BillMoneyInEnd; }
            set { _BillMoneyInEnd = value; }
        }

        [DataMember]
        public decimal? BillMoneyOutStart
        {
            get { return _BillMoneyOutStart; }
            set { _BillMoneyOutStart = value; }
        }

        [DataMember]
        public decimal? BillMoneyOutEnd
        {
            get { return _BillMoneyOutEnd; }
            set { _BillMoneyOutEnd = value; }
        }

        [DataMember]
        public int? BillCountStart
        {
            get { return _BillCountStart; }
            set { _BillCountStart = value; }
        }

        [DataMember]
        public int? BillCountEnd
        {
            get { return _BillCountEnd; }
            set { _BillCountEnd = value; }
        }

        /// <summary>
        /// These plain bool switches default to false when the sender leaves them out.
        /// </summary>
        [DataMember]
        public bool IsCommmentRelationShip { get; set; }

        [DataMember]
        public bool IsAnalysisSameObject { get; set; }
        /// <summary>
        /// Both lists stay null until assigned, so code that iterates them has to check for null
        /// first.
        /// </summary>
        [DataMember]
        public List<string> BankCodeList { get; set; }

        [DataMember]
        public List<string> PhoneList { get; set; }
    }
}
