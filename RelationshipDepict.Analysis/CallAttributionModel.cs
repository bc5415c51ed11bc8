/*
 * Holds the location data for one phone-number segment in an editable grid and converts it to and
 * from CallAttributionDto, whose short field names pair one-to-one with the model's named
 * properties. MapToModel and MapToDto copy the same seven fields, so a round trip keeps all of
 * them. ToString flattens the six text fields into one comma-separated line.
 */
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// Phone-number location record; every field raises change notification for grid editing.
    /// </summary>
    public class CallAttributionModel : ViewModelBase
    {
        /// <summary>
        /// Id is a plain auto property and, unlike the other properties, raises no change
        /// notification.
        /// </summary>
        public string Id { get; set; }

        private string _phoneSegment;
        public string PhoneSegment
        {
            get { return _phoneSegment; }
            set
            {
                // Each setter stores the value and then notifies with a literal name, which must
                // match the property for bindings to update.
                _phoneSegment = value;
                OnPropertyChanged("PhoneSegment");
            }
        }

        private string _callAttribution;
        public string CallAttribution
        {
            get { return _callAttribution; }
            set
            {
                _callAttribution = value;
                OnPropertyChanged("CallAttribution");
            }
        }

        private string _province;
        public string Province
        {
            get { return _province; }
            set
            {
                _province = value;
                OnPropertyChanged("Province");
            }
        }

        private string _city;
        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                OnPropertyChanged("City");
            }
        }

        private string _areaCode;
        public string AreaCode
        {
            get { return _areaCode; }
            set
            {
                _areaCode = value;
                OnPropertyChanged("AreaCode");
            }
        }

        private string _postalCode;
        public string PostalCode
        {
            get { return _postalCode; }
            set
            {
                _postalCode = value;
                OnPropertyChanged("PostalCode");
            }
        }


        /// <summary>
        /// Comma-joined in the order segment, attribution, province, city, area code, postal code.
        /// Null parts become empty, and a comma inside a value would shift columns.
        /// </summary>
        public override string ToString()
        {
            // With only PhoneSegment set to "130", the result is "130,,,,,"; there are always five
            // commas, whichever parts are null.
            return PhoneSegment + "," + CallAttribution + "," + Province + "," + City + "," + AreaCode +
                   "," + PostalCode;
        }

        /// <summary>
        /// 转化成实体类
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static CallAttributionModel MapToModel(CallAttributionDto dto)
        {
            // Null in, null out; a non-null DTO always yields a new model.
            if (dto == null)
            {
                return null;
            }
            // The initializer assignments run through the notifying setters, so each raises an
            // event, though nothing can be bound to the new object yet.
            return new CallAttributionModel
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
        /// 转化成接口类
        /// </summary>
        /// <returns></returns>
        public CallAttributionDto MapToDto()
        {
            // Reads the current property values, so edits made through the setters are included,
            // and Id is copied back unchanged.
            return new CallAttributionDto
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
    }
}
