/*
 * Bindable base-station record shown in the manage grid and converted to and from JZMDto. Each
 * setter stores its value and raises a change notification named by a lambda. MapToModel and
 * MapToDto copy Id and all thirteen station fields one to one, so the two conversions mirror each
 * other. ToString yields a thirteen-column comma-separated row for copying.
 */
using RelationshipDepict.Dto;
using System;

namespace RelationshipDepict
{
    public class BaseStationCodeModel : BaseManageModel
    {
        private string _Code;

        private string _Name;

        private string _BaseType;

        private string _AreaName;

        /// <summary>
        /// Nullable so an unknown effective time stays blank in the copied row instead of printing
        /// a default date.
        /// </summary>
        private DateTime? _EffectTime;

        /// <summary>
        /// Separate from BaseType above despite the same description; each is mapped and printed on
        /// its own.
        /// </summary>
        private string _Type;

        /// <summary>
        /// Coordinates, power and antenna values are kept as text; nothing here parses or checks
        /// them as numbers.
        /// </summary>
        private string _Longitude;

        private string _Latitude;

        private string _Power;

        private string _AntennaHeight;

        private string _AntennaDirection;

        private string _Site;

        private string _AreaCode;

        /// <summary>
        /// 代码 ECI
        /// </summary>
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                // The lambda form takes the name from the property itself, so renaming the
                // property keeps the notification in step.
                OnPropertyChanged(() => Code);
            }
        }

        /// <summary>
        /// 基站名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// 基站类型
        /// </summary>
        public string BaseType
        {
            get { return _BaseType; }
            set
            {
                _BaseType = value;
                OnPropertyChanged(() => BaseType);
            }
        }

        /// <summary>
        /// 基站区域名称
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
        /// 生效时间
        /// </summary>
        public DateTime? EffectTime
        {
            get { return _EffectTime; }
            set
            {
                _EffectTime = value;
                OnPropertyChanged(() => EffectTime);
            }
        }

        /// <summary>
        /// 基站类型
        /// </summary>
        public string Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
                OnPropertyChanged(() => Type);
            }
        }

        /// <summary>
        /// x坐标
        /// </summary>
        public string Longitude
        {
            get { return _Longitude; }
            set
            {
                _Longitude = value;
                OnPropertyChanged(() => Longitude);
            }
        }

        /// <summary>
        /// y坐标
        /// </summary>
        public string Latitude
        {
            get { return _Latitude; }
            set
            {
                _Latitude = value;
                OnPropertyChanged(() => Latitude);
            }
        }

        /// <summary>
        /// 发射功率
        /// </summary>
        public string Power
        {
            get { return _Power; }
            set
            {
                _Power = value;
                OnPropertyChanged(() => Power);
            }
        }

        /// <summary>
        /// 安装高度
        /// </summary>
        public string AntennaHeight
        {
            get { return _AntennaHeight; }
            set
            {
                _AntennaHeight = value;
                OnPropertyChanged(() => AntennaHeight);
            }
        }

        /// <summary>
        /// 天线朝向
        /// </summary>
        public string AntennaDirection
        {
            get { return _AntennaDirection; }
            set
            {
                _AntennaDirection = value;
                OnPropertyChanged(() => AntennaDirection);
            }
        }

        /// <summary>
        /// 座落
        /// </summary>
        public string Site
        {
            get { return _Site; }
            set
            {
                _Site = value;
                OnPropertyChanged(() => Site);
            }
        }

        /// <summary>
        /// 基站区域编码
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
        /// 转换为model对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static BaseStationCodeModel MapToModel(JZMDto dto)
        {
            // A null DTO gives null, not an empty model.
            if (dto == null)
                return null;
            // Copies Id and all thirteen fields as they are. EffectTime is nullable on both sides,
            // so no sentinel conversion is applied, unlike in the bank-account model.
            return new BaseStationCodeModel()
            {
                Id = dto.Id,
                AntennaDirection = dto.AntennaDirection,
                AntennaHeight = dto.AntennaHeight,
                AreaCode = dto.AreaCode,
                AreaName = dto.AreaName,
                BaseType = dto.BaseType,
                Code = dto.Code,
                EffectTime = dto.EffectTime,
                Latitude = dto.Latitude,
                Longitude = dto.Longitude,
                Name = dto.Name,
                Power = dto.Power,
                Site = dto.Site,
                Type = dto.Type
            };
        }


        public JZMDto MapToDto()
        {
            // Mirrors MapToModel field for field, so a round trip returns the same values,
            // including a null EffectTime.
            var dto = new JZMDto();
            dto.Id = this.Id;
            dto.AntennaDirection = this.AntennaDirection;
            dto.AntennaHeight = this.AntennaHeight;
            dto.AreaCode = this.AreaCode;
            dto.AreaName = this.AreaName;
            dto.BaseType = this.BaseType;
            dto.Code = this.Code;
            dto.EffectTime = this.EffectTime;
            dto.Latitude = this.Latitude;
            dto.Longitude = this.Longitude;
            dto.Name = this.Name;
            dto.Power = this.Power;
            dto.Site = this.Site;
            dto.Type = this.Type;
            return dto;
        }

        /// <summary>
        /// 输出
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Columns follow the property order: code, name, base type, area name, effective time,
            // type, longitude, latitude, power, antenna height, antenna direction, site, area
            // code. EffectTime uses a 24-hour year-month-day hour:minute:second pattern, or is
            // empty when null. Other null values also give empty columns, so a record with only
            // Code "C1" yields "C1" followed by twelve commas.
            return string.Join(",", Code, Name, BaseType, AreaName, EffectTime.HasValue ? EffectTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "",
            Type, Longitude, Latitude, Power, AntennaHeight, AntennaDirection, Site, AreaCode);
        }
    }
}
