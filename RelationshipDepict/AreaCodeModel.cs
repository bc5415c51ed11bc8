/*
 * Bindable area-code record for the manage screens that converts to and from AreaCodeDto. Each
 * setter stores its value and raises a change notification named by a lambda, and the inherited Id
 * travels through both mappings.
 */
using RelationshipDepict.Dto;

namespace RelationshipDepict
{
    public class AreaCodeModel : BaseManageModel
    {
        private string _AreaCode;

        private string _AreaName;

        private int _CodeType;

        private string _Remark;

        /// <summary>
        /// 区域代码
        /// </summary>
        public string AreaCode
        {
            get { return _AreaCode; }
            set
            {
                _AreaCode = value;
                OnPropertyChanged(() => AreaCode);
            }
        }

        /// <summary>
        /// 区域名称
        /// </summary>
        public string AreaName
        {
            get { return _AreaName; }
            set
            {
                _AreaName = value;
                OnPropertyChanged(() => AreaName);
            }
        }

        /// <summary>
        /// 编码类型 1区号 2邮政编码
        /// </summary>
        public int CodeType
        {
            get { return _CodeType; }
            set
            {
                _CodeType = value;
                OnPropertyChanged(() => CodeType);
            }
        }

        public string Remark
        {
            get { return _Remark; }
            set
            {
                _Remark = value;
                OnPropertyChanged(() => Remark);
            }
        }

        /// <summary>
        /// A null DTO yields null instead of a model, so callers must handle a null result.
        /// </summary>
        public static AreaCodeModel MapToModel(AreaCodeDto dto)
        {
            if (dto == null)
                return null;
            return new AreaCodeModel
            {
                Id = dto.Id,
                CodeType = dto.CodeType,
                AreaCode = dto.AreaCode,
                AreaName = dto.AreaName,
                Remark = dto.Remark
            };
        }

        /// <summary>
        /// Copies the same five values back, Id included, so a model-to-DTO round trip keeps the
        /// record's identity.
        /// </summary>
        public AreaCodeDto MapToDto()
        {
            return new AreaCodeDto
            {
                Id = this.Id,
                CodeType = this.CodeType,
                AreaCode = this.AreaCode,
                AreaName = this.AreaName,
                Remark = this.Remark
            };
        }

        public override string ToString()
        {
            // Null parts become empty text: AreaCode "A1", AreaName "North" and Remark null give
            // "A1,North,". Id and CodeType are not part of the output.
            return string.Join(",", AreaCode, AreaName, Remark);
        }
    }
}
