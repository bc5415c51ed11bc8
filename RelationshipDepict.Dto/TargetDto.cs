using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Diagram target. TargetType uses the numeric codes listed below: 1 person, 2 organisation, 3
    /// number, and so on. PersonId, ElementId, ElementNO and MaybeUser lack DataMember, so they are
    /// never sent over the data contract and are null on the receiving side.
    /// </summary>
    [DataContract]
    ///<summary>TargetDto: </summary>
    public class TargetDto : RelationshipDtoBase
    {
        #region fields

        /// <summary>
        ///  目标类型（1人、2组织机构、3号码、4银行卡、5微信、6微博、7QQ、8MAC、9IMEI、10AP； 11邮箱账户；12Deviceid；13ip地址； 14qq群组；15车辆，16ICCID,17附件）
        ///  TargetTypeSendingMapEnum 
        /// </summary>
        [DataMember]
        public int TargetType { get; set; }

        /// <summary>
        ///  目标名称
        /// </summary>
        [DataMember]
        public string TargetName { get; set; }

        /// <summary>
        ///  姓名
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        ///  称号
        /// </summary>
        [DataMember]
        public string NickName { get; set; }

        /// <summary>
        ///  电话号码
        /// </summary>
        [DataMember]
        public string HM { get; set; }

        /// <summary>
        ///  图标
        /// </summary>
        [DataMember]
        public string Icon { get; set; }

        /// <summary>
        /// 照片
        /// </summary>
        [DataMember]
        public string Photo { get; set; }

        /// <summary>
        /// 人员Id；人员表
        /// </summary>
        public string PersonId { get; set; }

        /// <summary>
        /// 元素Id；元素类型表
        /// </summary>
        public string ElementId { get; set; }

        /// <summary>
        /// 元素内容
        /// </summary>
        public string ElementNO { get; set; }

        /// <summary>
        ///  可能用户
        /// </summary>
        public string MaybeUser { get; set; }
        #endregion
    }
}
