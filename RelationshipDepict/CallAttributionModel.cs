/*
 * Holds one phone-segment attribution record as a change-notifying model derived from
 * BaseManageModel, and converts it to and from CallAttributionDto. Each property setter stores the
 * value and then raises a change notification under the property's own name, so bound views
 * refresh. MapToModel and MapToDto copy the same seven values, Id included, field for field in
 * opposite directions. ToString joins the six text values with commas in a fixed order.
 */
using System;
using RelationshipDepict.Dto;

namespace RelationshipDepict
{
    public class CallAttributionModel : BaseManageModel
    {
        #region Notify Properties

        private String _phoneSegment;

        public String PhoneSegment
        {
            get { return _phoneSegment; }
            set { _phoneSegment = value; OnPropertyChanged("PhoneSegment"); }
        }


        private String _callAttribution;

        public String CallAttribution
        {
            get { return _callAttribution; }
            set { _callAttribution = value; OnPropertyChanged("CallAttribution"); }
        }

        private String _province;

        public String Province
        {
            get { return _province; }
            set { _province = value; OnPropertyChanged("Province"); }
        }

        private String _city;

        public String City
        {
            get { return _city; }
            set { _city = value; OnPropertyChanged("City"); }
        }

        private String _areaCode;

        public String AreaCode
        {
            get { return _areaCode; }
            set { _areaCode = value; OnPropertyChanged("AreaCode"); }
        }

        private String _postalCode;

        public String PostalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; OnPropertyChanged("PostalCode"); }
        }

        #endregion

        #region method
        /// <summary>
        /// Null values concatenate as empty text, so a model with only PhoneSegment "1380000" set
        /// yields "1380000,,,,,".
        /// </summary>
        public override string ToString()
        {
            return this.PhoneSegment + "," + this.CallAttribution + "," + this.Province + "," + this.City + "," + this.AreaCode + "," + this.PostalCode;
        }



        /// <summary>
        /// Returns null for a null dto instead of an empty model, so callers must check the result.
        /// The dto fields are paired with the model properties exactly as written below.
        /// </summary>
        public static CallAttributionModel MapToModel(CallAttributionDto dto)
        {
            if (dto == null)
                return null;
            return new CallAttributionModel()
            {
                Id = dto.Id,
                PhoneSegment = dto.ZT,
                CallAttribution = dto.SM,
                Province = dto.SF,
                City = dto.CS,
                AreaCode = dto.QH,
                PostalCode = dto.YZBM
            };
        }

        /// <summary>
        /// Builds a new dto from the current values using the inverse of the pairing in MapToModel,
        /// so a round trip keeps all seven values.
        /// </summary>
        public CallAttributionDto MapToDto()
        {
            return new CallAttributionDto()
            {
                Id = Id,
                ZT = PhoneSegment,
                SM = CallAttribution,
                SF = Province,
                CS = City,
                QH = AreaCode,
                YZBM = PostalCode
            };
        }

        #endregion
    }
}
