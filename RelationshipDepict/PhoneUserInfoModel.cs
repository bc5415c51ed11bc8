/*
 * Represents the details recorded for one phone number as a change-notifying model derived from
 * BaseManageModel, and converts it to and from PhoneUserInfoDto. PhoneType raises its notification
 * by name string while the other setters use the lambda form of OnPropertyChanged. The two mapping
 * methods copy the same thirteen values in opposite directions, some under different names:
 * Address travels as Attribution, IDCard as CardNo and EffectiveDate as Sj. EffectiveDate2 is
 * copied by neither mapping, so it does not survive a round trip through the dto.
 */
using RelationshipDepict.Dto;
using System;

namespace RelationshipDepict
{
    public class PhoneUserInfoModel : BaseManageModel
    {
        #region Notify Properties

        /// <summary>
        /// Nullable, so a record with no type stays null rather than taking any of the numbered
        /// values.
        /// </summary>
        private int? _PhoneType;

        // 0为未知，1为个人号码，2为固定电话
        public int? PhoneType
        {
            get { return _PhoneType; }
            set { _PhoneType = value; OnPropertyChanged("PhoneType"); }
        }


        private string _Phone;

        public string Phone
        {
            get { return _Phone; }
            set { _Phone = value; OnPropertyChanged(() => Phone); }
        }


        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged(() => Name); }
        }


        private string _Address;

        public string Address
        {
            get { return _Address; }
            set { _Address = value; OnPropertyChanged(() => Address); }
        }

        private string _IDCard;

        public string IDCard
        {
            get { return _IDCard; }
            set { _IDCard = value; OnPropertyChanged(() => IDCard); }
        }


        private string _ContactsPhone;

        public string ContactsPhone
        {
            get { return _ContactsPhone; }
            set { _ContactsPhone = value; OnPropertyChanged(() => ContactsPhone); }
        }


        private string _Contacts;

        public string Contacts
        {
            get { return _Contacts; }
            set { _Contacts = value; OnPropertyChanged(() => Contacts); }
        }


        private string _ContactsAddress;

        public string ContactsAddress
        {
            get { return _ContactsAddress; }
            set { _ContactsAddress = value; OnPropertyChanged(() => ContactsAddress); }
        }



        private string _OperatorsType;

        public string OperatorsType
        {
            get { return _OperatorsType; }
            set { _OperatorsType = value; OnPropertyChanged(() => OperatorsType); }
        }


        private string _IMEI;

        public string IMEI
        {
            get { return _IMEI; }
            set { _IMEI = value; OnPropertyChanged(() => IMEI); }
        }


        private string _IMSI;

        public string IMSI
        {
            get { return _IMSI; }
            set { _IMSI = value; OnPropertyChanged(() => IMSI); }
        }


        private DateTime? _EffectiveDate;

        public DateTime? EffectiveDate
        {
            get { return _EffectiveDate; }
            set { _EffectiveDate = value; OnPropertyChanged(() => EffectiveDate); }
        }


        private string _EffectiveDate2;

        public string EffectiveDate2
        {
            get { return _EffectiveDate2; }
            set { _EffectiveDate2 = value; OnPropertyChanged(() => EffectiveDate2); }
        }

        #endregion


        /// <summary>
        /// Emits eleven comma-separated values in an order that differs from the declarations
        /// (PhoneType comes eighth), leaving out OperatorsType and EffectiveDate2. Nulls format as
        /// empty text, so a model with only Phone "13800000000" set gives that number followed by
        /// ten commas; EffectiveDate, when set, is written as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
                this.Phone,
                this.Name,
                this.Address,
                this.IDCard,
                this.ContactsPhone,
                this.Contacts,
                this.ContactsAddress,
                this.PhoneType,
                this.IMEI,
                this.IMSI,
                this.EffectiveDate.HasValue ? this.EffectiveDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : null);
        }

        /// <summary>
        /// Returns null for a null dto. OperatorsType, IMEI, IMSI and the contact fields keep their
        /// names on both sides.
        /// </summary>
        public static PhoneUserInfoModel MapToModel(PhoneUserInfoDto dto)
        {
            if (dto == null)
                return null;
            return new PhoneUserInfoModel()
            {
                Id = dto.Id,
                Address = dto.Attribution,
                IDCard = dto.CardNo,
                IMEI = dto.IMEI,
                IMSI = dto.IMSI,
                OperatorsType = dto.OperatorsType,
                ContactsPhone = dto.ContactsPhone,
                Contacts = dto.Contacts,
                ContactsAddress = dto.ContactsAddress,
                Name = dto.Name,
                Phone = dto.Phone,
                PhoneType = dto.PhoneType,
                EffectiveDate = dto.Sj,
            };
        }

        /// <summary>
        /// Builds a fresh dto on each call, using the inverse of the pairing in MapToModel.
        /// </summary>
        public PhoneUserInfoDto MapToDto()
        {
            return new PhoneUserInfoDto()
            {
                Id = Id,
                Attribution = Address,
                CardNo = IDCard,
                IMEI = IMEI,
                IMSI = IMSI,
                OperatorsType = OperatorsType,
                ContactsPhone = ContactsPhone,
                Contacts = Contacts,
                ContactsAddress = ContactsAddress,
                Name = Name,
                Phone = Phone,
                PhoneType = PhoneType,
                Sj = EffectiveDate,
            };
        }
    }
}
