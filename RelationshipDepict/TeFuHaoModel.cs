/*
 * Holds one TeFuHao record's number, company name, remark, source number and type as a
 * change-notifying model derived from BaseManageModel. It maps to and from TeFuHaoInfoDto with the
 * same property names on both sides: MapToModel returns null for a null dto, and MapToDto builds a
 * new dto on each call.
 */
using RelationshipDepict.Dto;
using System;

namespace RelationshipDepict
{
    public class TeFuHaoModel : BaseManageModel
    {
        #region Notify Properties

        private string _Number;

        public string Number
        {
            get { return _Number; }
            set { _Number = value; OnPropertyChanged(() => Number); }
        }


        private string _CompanyName;

        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; OnPropertyChanged(() => CompanyName); }
        }


        private string _Remark;

        public string Remark
        {
            get { return _Remark; }
            set { _Remark = value; OnPropertyChanged(() => Remark); }
        }

        private string _SourceNumber;

        public string SourceNumber
        {
            get { return _SourceNumber; }
            set { _SourceNumber = value; OnPropertyChanged(() => SourceNumber); }
        }


        private string _Type;

        public string Type
        {
            get { return _Type; }
            set { _Type = value; OnPropertyChanged(() => Type); }
        }

        #endregion

        #region static

        public static TeFuHaoModel MapToModel(TeFuHaoInfoDto dto)
        {
            if (dto == null)
                return null;
            return new TeFuHaoModel()
            {
                Id = dto.Id,
                Number = dto.Number,
                CompanyName = dto.CompanyName,
                Remark = dto.Remark,
                SourceNumber = dto.SourceNumber,
                Type = dto.Type,
            };
        }
        #endregion

        public TeFuHaoInfoDto MapToDto()
        {
            return new TeFuHaoInfoDto()
            {
                Id = Id,
                Number = Number,
                CompanyName = CompanyName,
                Remark = Remark,
                SourceNumber = SourceNumber,
                Type = Type
            };
        }

        #region mothod
        /// <summary>
        /// Writes only four values, in the order Number, CompanyName, Type, SourceNumber, leaving
        /// out Id and Remark; nulls become empty text, so a model with only Number "A1" set gives
        /// "A1,,,".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", Number, CompanyName, Type, SourceNumber);
        }
        #endregion
    }
}
