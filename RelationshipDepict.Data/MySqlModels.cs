using System;
using System.Data.SqlTypes;
using Dapper;
using Miverio.IA.Infrastructure.Core;
using Dapper.Contrib.Extensions;

namespace RelationshipDepict.Data
{
    /// <summary>
    /// 模板上传任务类
    /// </summary>
	[Table("t_rs_importdatatemplate")]
	public class t_rs_importdatatemplate : BaseInfo
	{
        /// <summary>
        /// 模板类型：1.手机话单模板 2基础数据模板 3轨迹模板 4其他数据
        /// </summary>
		public byte Templatetype { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 是否共享
        /// </summary>
        public byte Isshare { get; set; }
        /// <summary>
        /// 创建人账号
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Createtime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 模板内容
        /// </summary>
        public byte[] Content { get; set; }
        /// <summary>
        /// 来源：1本地 2云端
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 模板对应的云端版本时间
        /// </summary>
        public DateTime? Cloudversiontime { get; set; }
        /// <summary>
        /// 模板对应的云端主键号
        /// </summary>
        public string Cloudtemplateid { get; set; }
        /// <summary>
        /// 模板来源：本地或者云端
        /// </summary>
        public string Origin { get; set; }

        /// <summary>
        /// No doc comment of its own; t_rs_template_download and t_rs_template_direction_download
        /// describe a same-named string Area as the template region classification, alongside the
        /// same Templatetype, Content and Origin fields. Keep name and type aligned across these
        /// three records if values are copied between them. Dapper.Contrib maps each public
        /// property to a column by name, so renaming this property means renaming the column too.
        /// </summary>
        public string Area { get; set; }
       
	}

    /// <summary>
    /// 节主名
    /// </summary>
	[Table("t_rs_jzm")]
	public class t_rs_jzm : BaseInfo
	{
		/// <summary>
		/// 节主名(基站的节主名)
		/// </summary>
		public string Jzm { get; set; }
		/// <summary>
		/// 代码(基站的识别号)
		/// </summary>
		public string Dm { get; set; }
		/// <summary>
		/// 小区名称(基站的小区)
		/// </summary>
		public string Xqmc { get; set; }
		/// <summary>
		/// 时间(基站的记录时间)
		/// </summary>
		public DateTime? Sj { get; set; }
		/// <summary>
		/// 类型(基站内基站的运营商)
		/// </summary>
		public string Lx { get; set; }
		/// <summary>
		/// 经度
		/// </summary>
		public string Lon { get; set; }
		/// <summary>
		/// 纬度
		/// </summary>
		public string Lat { get; set; }
		/// <summary>
		/// 功率(基站的发射功率)
		/// </summary>
		public string Power { get; set; }
		/// <summary>
		/// 天线高度(基站的天线挂高)
		/// </summary>
		public string Higher { get; set; }
		/// <summary>
		/// 方向(基站的天线方向)
		/// </summary>
		public string Dir { get; set; }
		/// <summary>
		/// 说明
		/// </summary>
		public string Sm { get; set; }
		/// <summary>
		/// 基站类型
		/// </summary>
		public string Jzlx { get; set; }
		/// <summary>
		/// 地区区号
		/// </summary>
		public string Dqqh { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 扩展字段1
		/// </summary>
		public string Extend1 { get; set; }
		/// <summary>
		/// 扩展字段2
		/// </summary>
		public string Extend2 { get; set; }
		/// <summary>
		/// 扩展字段3
		/// </summary>
		public string Extend3 { get; set; }
		/// <summary>
		/// 扩展字段4
		/// </summary>
		public string Extend4 { get; set; }
		/// <summary>
		/// 扩展字段5
		/// </summary>
		public string Extend5 { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 手动关联关系表
    /// </summary>
	[Table("t_rs_manualrelationship")]
	public class t_rs_manualrelationship : BaseInfo
	{
		/// <summary>
		/// 任务id
		/// </summary>
		public string Taskid { get; set; }
		/// <summary>
		/// 关联对象类型:  P人员-P人员；P人员-N号码；N号码-N号码；N号码-P人员；R亲缘-P人员；R亲缘-N号码
		/// </summary>
		public string Type { get; set; }
		/// <summary>
		/// 关系对象1
		/// </summary>
		public string Objectone { get; set; }
		/// <summary>
		/// 关系对象2
		/// </summary>
		public string Objecttwo { get; set; }
		/// <summary>
		/// 具体关系
		/// </summary>
		public string Value { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 组织架构图
    /// </summary>
	[Table("t_rs_organizationchart")]
	public class t_rs_organizationchart : BaseInfo
	{
		/// <summary>
		/// 任务id
		/// </summary>
		public string Taskid { get; set; }
		/// <summary>
		/// 架构图数据
		/// </summary>
		public string Diagramdata { get; set; }
		/// <summary>
		/// 排序
		/// </summary>
		public string Sort { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creatorid { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifyerid { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }

	}


    /// <summary>
    /// 人员表
    /// </summary>
    [Table("t_rs_person")]
	public class t_rs_person : BaseInfo
	{
		/// <summary>
		/// 任务id
		/// </summary>
		public string Taskid { get; set; }
		/// <summary>
		/// 图标
		/// </summary>
		public string Icon { get; set; }
		/// <summary>
		/// 主键
		/// </summary>
		public string Pkey { get; set; }
		/// <summary>
		/// 关联人员
		/// </summary>
		public byte Isinvolved { get; set; }
		/// <summary>
		/// 关注度
		/// </summary>
		public decimal Isfollow { get; set; }
		/// <summary>
		/// 关注度排序
		/// </summary>
		public byte Followsort { get; set; }
		/// <summary>
		/// 关注时间
		/// </summary>
		public DateTime Followtime { get; set; }
		/// <summary>
		/// 关系人类型
		/// </summary>
		public string Persontype { get; set; }
		/// <summary>
		/// 性别
		/// </summary>
		public decimal Gender { get; set; }
		/// <summary>
		/// 姓名
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 国籍
		/// </summary>
		public string Nationality { get; set; }
		/// <summary>
		/// 照片
		/// </summary>
		public string Photo { get; set; }
		/// <summary>
		/// 昵称
		/// </summary>
		public string Nickname { get; set; }
		/// <summary>
		/// 证件号码
		/// </summary>
		public string Idcard { get; set; }
		/// <summary>
		/// 护照号码
		/// </summary>
		public string Passport { get; set; }
		/// <summary>
		/// 职业
		/// </summary>
		public string Occupation { get; set; }
		/// <summary>
		/// 身份证号
		/// </summary>
		public string Carno { get; set; }
		/// <summary>
		/// 职位
		/// </summary>
		public string Position { get; set; }
		/// <summary>
		/// 地址
		/// </summary>
		public string Address { get; set; }
		/// <summary>
		/// 照片路径
		/// </summary>
		public string Photopath { get; set; }
		/// <summary>
		/// 状态
		/// </summary>
		public decimal State { get; set; }
		/// <summary>
		/// 来源
		/// </summary>
		public decimal Source { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 扩展字段1
		/// </summary>
		public string Extend1 { get; set; }
		/// <summary>
		/// 扩展字段2
		/// </summary>
		public string Extend2 { get; set; }
		/// <summary>
		/// 扩展字段3
		/// </summary>
		public string Extend3 { get; set; }
		/// <summary>
		/// 扩展字段4
		/// </summary>
		public string Extend4 { get; set; }
		/// <summary>
		/// 扩展字段5
		/// </summary>
		public string Extend5 { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 人员元素表
    /// </summary>
    [Table("t_rs_person_element")]
	public class t_rs_person_element : BaseInfo
	{
		/// <summary>
		/// 任务id
		/// </summary>
		public string Taskid { get; set; }
		/// <summary>
		/// 人员id
		/// </summary>
		public string Personid { get; set; }
		/// <summary>
		/// 元素类型
		/// </summary>
		public string Elementtype { get; set; }
		/// <summary>
		/// 是否自建档案
		/// </summary>
		public int Isarchives { get; set; }
		/// <summary>
		/// 元素类型主键
		/// </summary>
		public string Elementtypeid { get; set; }
		/// <summary>
		/// 元素主键
		/// </summary>
		public string Elementid { get; set; }
		/// <summary>
		/// 元素内容
		/// </summary>
		public string Elementvalue { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 人员元素类型表
    /// </summary>
    [Table("t_rs_person_elementtype")]
	public class t_rs_person_elementtype : BaseInfo
	{
		/// <summary>
		/// 父级主键
		/// </summary>
		public string Paretn_id { get; set; }
		/// <summary>
		/// 层次
		/// </summary>
		public byte Depth { get; set; }
		/// <summary>
		/// 名称
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 类型含义
		/// </summary>
		public string Meaning { get; set; }
		/// <summary>
		/// 是否存档
		/// </summary>
		public byte Isarchives { get; set; }
		/// <summary>
		/// 图标文件名称
		/// </summary>
		public string Icon_file_name { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 号码
    /// </summary>
	[Table("t_rs_phone")]
	public class t_rs_phone : BaseInfo
	{
		/// <summary>
		/// 任务id
		/// </summary>
		public string Taskid { get; set; }
		/// <summary>
		/// 号码图标
		/// </summary>
		public string Icon { get; set; }
		/// <summary>
		/// 号码
		/// </summary>
		public string Hm { get; set; }
		/// <summary>
		/// 关注度
		/// </summary>
		public byte Isfollow { get; set; }
		/// <summary>
		/// 号码类型
		/// </summary>
		public decimal Hmtype { get; set; }
		/// <summary>
		/// 手动添加
		/// </summary>
		public decimal Ismanual { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 扩展字段1
		/// </summary>
		public string Extend1 { get; set; }
		/// <summary>
		/// 扩展字段2
		/// </summary>
		public string Extend2 { get; set; }
		/// <summary>
		/// 扩展字段3
		/// </summary>
		public string Extend3 { get; set; }
		/// <summary>
		/// 扩展字段4
		/// </summary>
		public string Extend4 { get; set; }
		/// <summary>
		/// 扩展字段5
		/// </summary>
		public string Extend5 { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 话单详单表
    /// </summary>
	[Table("t_rs_phonedetails_temp")]
	public class t_rs_phonedetails_temp : BaseInfo
	{
		/// <summary>
		/// 任务id
		/// </summary>
		public string Taskid { get; set; }
		/// <summary>
		/// 话单名称
		/// </summary>
		public string Listname { get; set; }
		/// <summary>
		/// 本机号码
		/// </summary>
		public string Phoneno { get; set; }
		/// <summary>
		/// 本机号码归属地
		/// </summary>
		public string Phonenolocation { get; set; }
		/// <summary>
		/// 对方号码
		/// </summary>
		public string Otherphoneno { get; set; }
		/// <summary>
		/// 对方号码归属地
		/// </summary>
		public string Otherphonenolocation { get; set; }
		/// <summary>
		/// 方向
		/// </summary>
		public string Calldirection { get; set; }
		/// <summary>
		/// 通联时间
		/// </summary>
		public DateTime Calldate { get; set; }
		/// <summary>
		/// 通话时长(秒)
		/// </summary>
		public int Talktime { get; set; }
		/// <summary>
		/// 通话地点
		/// </summary>
		public string Calllocation { get; set; }
		/// <summary>
		/// 定位地点
		/// </summary>
		public string Position { get; set; }
		/// <summary>
		/// 区域码
		/// </summary>
		public string Lac { get; set; }
		/// <summary>
		/// 小区码
		/// </summary>
		public string Cid { get; set; }
		/// <summary>
		/// 运营商
		/// </summary>
		public string Operators { get; set; }
		/// <summary>
		/// IMEI码
		/// </summary>
		public string Imei { get; set; }
		/// <summary>
		/// IMSI码
		/// </summary>
		public string Imsi { get; set; }
		/// <summary>
		/// 业务类型
		/// </summary>
		public string Informationtype { get; set; }
		/// <summary>
		/// 经度
		/// </summary>
		public string Lng { get; set; }
		/// <summary>
		/// 纬度
		/// </summary>
		public string Lat { get; set; }
		/// <summary>
		/// 定位标记
		/// </summary>
		public string Flag { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 联系人相同简单哈希值
		/// </summary>
		public long Equalhash { get; set; }
		/// <summary>
		/// 联系人相同无时间简单哈希值
		/// </summary>
		public long Notimeequalhash { get; set; }
		/// <summary>
		/// 数据录入批次序列号
		/// </summary>
		public string Importno { get; set; }
		/// <summary>
		/// 是否复合话单
		/// </summary>
		public byte Isrepeat { get; set; }
		/// <summary>
		/// 扩展字段1
		/// </summary>
		public string Extend1 { get; set; }
		/// <summary>
		/// 扩展字段2
		/// </summary>
		public string Extend2 { get; set; }
		/// <summary>
		/// 扩展字段3
		/// </summary>
		public string Extend3 { get; set; }
		/// <summary>
		/// 扩展字段4
		/// </summary>
		public string Extend4 { get; set; }
		/// <summary>
		/// 扩展字段5
		/// </summary>
		public string Extend5 { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 手机号码用户信息
    /// </summary>
    [Table("t_rs_phoneuserinfo")]
	public class t_rs_phoneuserinfo : BaseInfo
	{
		/// <summary>
		/// 号码类型(模糊码，正常...)
		/// </summary>
		public int? Phonetype { get; set; }
		/// <summary>
		/// 号码
		/// </summary>
		public string Phone { get; set; }
		/// <summary>
		/// 姓名
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 归属地
		/// </summary>
		public string Attribution { get; set; }
		/// <summary>
		/// 身份证省份
		/// </summary>
		public string Province { get; set; }
		/// <summary>
		/// 身份证城市
		/// </summary>
		public string City { get; set; }
		/// <summary>
		/// 证件类型
		/// </summary>
		public string Cardtype { get; set; }
		/// <summary>
		/// 证件编号
		/// </summary>
		public string Cardno { get; set; }
		/// <summary>
		/// 联系电话
		/// </summary>
		public string Lxdh { get; set; }
		/// <summary>
		/// 联系人姓名
		/// </summary>
		public string Lxr { get; set; }
		/// <summary>
		/// 联系人地址
		/// </summary>
		public string Lxrdz { get; set; }
		/// <summary>
		/// 座机日期
		/// </summary>
		public DateTime Zjrq { get; set; }
		/// <summary>
		/// 号码状态
		/// </summary>
		public string Lx { get; set; }
		/// <summary>
		/// IMEI
		/// </summary>
		public string Imei { get; set; }
		/// <summary>
		/// IMSI
		/// </summary>
		public string Imsi { get; set; }
		/// <summary>
		/// 时间
		/// </summary>
		public DateTime? Sj { get; set; }
		/// <summary>
		/// 来源
		/// </summary>
		public int Source { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 扩展字段1
		/// </summary>
		public string Extend1 { get; set; }
		/// <summary>
		/// 扩展字段2
		/// </summary>
		public string Extend2 { get; set; }
		/// <summary>
		/// 扩展字段3
		/// </summary>
		public string Extend3 { get; set; }
		/// <summary>
		/// 扩展字段4
		/// </summary>
		public string Extend4 { get; set; }
		/// <summary>
		/// 扩展字段5
		/// </summary>
		public string Extend5 { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}
    /// <summary>
    /// 关系图表
    /// </summary>
	[Table("t_rs_relationshipchart")]
	public class t_rs_relationshipchart : BaseInfo
	{
		/// <summary>
		/// 任务id
		/// </summary>
		public string Taskid { get; set; }
		/// <summary>
		/// 图名称
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 关系图数据
		/// </summary>
		public string Diagramdata { get; set; }
		/// <summary>
		/// 排序
		/// </summary>
		public int Sort { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creatorid { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifyerid { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }

	}


    /// <summary>
    /// 搜索公司信息匹配表
    /// </summary>
	[Table("t_rs_search_company")]
	public class t_rs_search_company : BaseInfo
	{
		/// <summary>
		/// 公司信息ID
		/// </summary>
		public long CompanyID { get; set; }
		/// <summary>
		/// 公司名字
		/// </summary>
		public string CompanyName { get; set; }
		/// <summary>
		/// 公司信息
		/// </summary>
		public string CompanyContent { get; set; }
		/// <summary>
		/// 更新时间
		/// </summary>
		public DateTime UpdateTime { get; set; }

	}


    /// <summary>
    /// 搜索历史表
    /// </summary>
	[Table("t_rs_search_history")]
	public class t_rs_search_history : BaseInfo
	{
		/// <summary>
		/// 搜索表ID
		/// </summary>
		public long Searchid { get; set; }
		/// <summary>
		/// 搜索关键词
		/// </summary>
		public string Searchkey { get; set; }
		/// <summary>
		/// 添加时间
		/// </summary>
		public DateTime Addtime { get; set; }
		/// <summary>
		/// 搜索关键词类型
		/// </summary>
		public short Searchtype { get; set; }
		/// <summary>
		/// 是否有效
		/// </summary>
		public byte Isenabled { get; set; }
		/// <summary>
		/// 删除时间
		/// </summary>
		public DateTime Deltime { get; set; }

	}


    /// <summary>
    /// 搜索组织架构表
    /// </summary>
	[Table("t_rs_search_organize")]
	public class t_rs_search_organize : BaseInfo
	{
		/// <summary>
		/// 组织架构搜索ID
		/// </summary>
		public long Organizeid { get; set; }
		/// <summary>
		/// 人物ID
		/// </summary>
		public string Personid { get; set; }
		/// <summary>
		/// 社会对象ID
		/// </summary>
		public string Subjectid { get; set; }
		/// <summary>
		/// 人像IDCARD
		/// </summary>
		public string Personidcard { get; set; }
		/// <summary>
		/// 最近更新时间
		/// </summary>
		public DateTime Updtime { get; set; }

	}


    /// <summary>
    /// 搜索电话匹配表
    /// </summary>
	[Table("t_rs_search_phone")]
	public class t_rs_search_phone : BaseInfo
	{
		/// <summary>
		/// 电话号码
		/// </summary>
		public string Phoneno { get; set; }
		/// <summary>
		/// 号码信息
		/// </summary>
		public string Phonecontent { get; set; }
		/// <summary>
		/// 更新时间
		/// </summary>
		public DateTime Updatetime { get; set; }

	}


    /// <summary>
    /// 搜索社会人像匹配表
    /// </summary>
	[Table("t_rs_search_subject")]
	public class t_rs_search_subject : BaseInfo
	{
		/// <summary>
		/// 社会对象ID
		/// </summary>
		public string Subjectid { get; set; }
		/// <summary>
		/// 证件号码
		/// </summary>
		public string Idcard { get; set; }
		/// <summary>
		/// 导图ID
		/// </summary>
		public string Personid { get; set; }
		/// <summary>
		/// 源数据
		/// </summary>
		public string Content { get; set; }
		/// <summary>
		/// 最近更新时间
		/// </summary>
		public DateTime Updtime { get; set; }

	}


    /// <summary>
    /// 手机所属基本归属地
    /// </summary>
	[Table("t_rs_sjzt")]
	public class t_rs_sjzt : BaseInfo
	{
		/// <summary>
		/// 手机号段(移动号段)
		/// </summary>
		public string Zt { get; set; }
		/// <summary>
		/// 省份
		/// </summary>
		public string Sf { get; set; }
		/// <summary>
		/// 城市
		/// </summary>
		public string Cs { get; set; }
		/// <summary>
		/// 说明
		/// </summary>
		public string Sm { get; set; }
		/// <summary>
		/// 地区区号
		/// </summary>
		public string Qh { get; set; }
		/// <summary>
		/// 邮政编码
		/// </summary>
		public string Yzbm { get; set; }
		/// <summary>
		/// 时间
		/// </summary>
		public DateTime? Sj { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 扩展字段1
		/// </summary>
		public string Extend1 { get; set; }
		/// <summary>
		/// 扩展字段2
		/// </summary>
		public string Extend2 { get; set; }
		/// <summary>
		/// 扩展字段3
		/// </summary>
		public string Extend3 { get; set; }
		/// <summary>
		/// 扩展字段4
		/// </summary>
		public string Extend4 { get; set; }
		/// <summary>
		/// 扩展字段5
		/// </summary>
		public string Extend5 { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 归档信息表
    /// </summary>
	[Table("t_rs_surveyarchive")]
	public class t_rs_surveyarchive : BaseInfo
	{
		/// <summary>
		/// 归档名称
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 归档编号
		/// </summary>
		public string Code { get; set; }
		/// <summary>
		/// 访问密码
		/// </summary>
		public string Password { get; set; }
		/// <summary>
		/// 是否置顶
		/// </summary>
		public int Istop { get; set; }
		/// <summary>
		/// 缩略图
		/// </summary>
		public byte[] Thumbnail { get; set; }
		/// <summary>
		/// 存档时间
		/// </summary>
		public DateTime Opentime { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}


    /// <summary>
    /// 附件表
    /// </summary>
	[Table("t_rs_system_attach")]
	public class t_rs_system_attach : BaseInfo
	{
		/// <summary>
		/// 拥有者类型
		/// </summary>
		public string Owner_type { get; set; }
		/// <summary>
		/// 拥有者ID
		/// </summary>
		public string Owner { get; set; }
		/// <summary>
		/// 拥有者ID2、ID3：DiagramNode 时为图Id与节点Id
		/// </summary>
		public string OWNER2 { get; set; }
		public string OWNER3 { get; set; }
		/// <summary>
		/// 文件路径
		/// </summary>
		public string File_id { get; set; }
		/// <summary>
		/// 文件名
		/// </summary>
		public string File_name { get; set; }
		/// <summary>
		/// 扩展名
		/// </summary>
		public string Extension { get; set; }
		/// <summary>
		/// 文件大小
		/// </summary>
		public long File_size { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator_id { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Create_time { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier_id { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modify_time { get; set; }

	}


    /// <summary>
    /// 标记申请表
    /// </summary>
	[Table("t_rs_tag_aply")]
	public class t_rs_tag_aply : BaseInfo
	{
		/// <summary>
		/// 标题ID
		/// </summary>
		public string Titleid { get; set; }
		/// <summary>
		/// 标记类型 
		/// 0-标记，1-导图ID，2-IDCARD
		/// </summary>
		public int Objecttype { get; set; }
		/// <summary>
		/// 申请值
		/// </summary>
		public string Taskid { get; set; }
		/// <summary>
		/// 标记值
		/// </summary>
		public string Tagvalue { get; set; }
		/// <summary>
		/// 创建人账号
		/// </summary>
		public string Creater { get; set; }

	}


    /// <summary>
    /// 标记定义表
    /// </summary>
	[Table("t_rs_tag_tile")]
	public class t_rs_tag_tile : BaseInfo
	{
		/// <summary>
		/// 标记名称
		/// </summary>
		public string Title { get; set; }
		/// <summary>
		/// 标记分类
		///  5-人员标记
		/// </summary>
		public int Titletype { get; set; }
		/// <summary>
		/// 创建人账号
		/// </summary>
		public string Creater { get; set; }
		/// <summary>
		/// 标记顺序(序号)
		/// </summary>
		public int Sequence { get; set; }
		/// <summary>
		/// 颜色代码
		/// </summary>
		public string Color { get; set; }
		/// <summary>
		/// 拼音缩写
		/// </summary>
		public string Sortkey { get; set; }
		/// <summary>
		/// 更新时间
		/// </summary>
		public DateTime Updatetime { get; set; }
		/// <summary>
		/// 标记含义类型
		/// 0-包含关系 1-提示关系
		/// </summary>
		public int Bustype { get; set; }

	}


    /// <summary>
    /// 导图模板下载任务类
    /// </summary>
	[Table("t_rs_template_direction_download")]
	public class t_rs_template_direction_download : BaseInfo
	{
        /// <summary>
        /// 模板类型：1.手机话单模板 2基础数据模板 3轨迹模板 4其他数据
        /// </summary>
		public byte Templatetype { get; set; }
		/// <summary>
		/// 下载地址
		/// </summary>
		public string Url { get; set; }
		/// <summary>
		/// 获取URL的时间
		/// </summary>
		public DateTime Url_time { get; set; }
		/// <summary>
		/// 下载URL超时时间
		/// </summary>
		public DateTime Url_timeout { get; set; }
		/// <summary>
		/// 云端版本时间
		/// </summary>
		public DateTime Cloud_version_time { get; set; }
		/// <summary>
		/// 本地创建ID
		/// </summary>
		public string Client_sample_id { get; set; }
		/// <summary>
		/// 下载状态
		/// </summary>
		public byte Download_statue { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string Templatename { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
        /// <summary>
        /// 模板内容
        /// </summary>
        public byte[] Content { get; set; }
		/// <summary>
		/// 上传唯一ID
		/// </summary>
		public string Uploadid { get; set; }
        /// <summary>
        /// 创建人账户
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Createtime { get; set; }
        /// <summary>
        /// 模板来源
        /// </summary>
        public string Origin { get; set; }
        /// <summary>
        /// 模板区域分类
        /// </summary>
        public string Area { get; set; }

	}


    /// <summary>
    /// 模板下载任务类
    /// </summary>
	[Table("t_rs_template_download")]
	public class t_rs_template_download : BaseInfo
	{
        /// <summary>
        /// 模板类型：1.手机话单模板 2基础数据模板 3轨迹模板 4其他数据
        /// </summary>
		public byte Templatetype { get; set; }
		/// <summary>
		/// 下载地址
		/// </summary>
		public string Url { get; set; }
		/// <summary>
		/// 获取URL的时间
		/// </summary>
		public DateTime Url_time { get; set; }
		/// <summary>
		/// 下载URL超时时间
		/// </summary>
		public DateTime Url_timeout { get; set; }
		/// <summary>
		/// 云端版本时间
		/// </summary>
		public DateTime Cloud_version_time { get; set; }
		/// <summary>
		/// 下载状态
		/// </summary>
		public byte Download_statue { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string Templatename { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
        /// <summary>
        /// 模板内容
        /// </summary>
        public byte[] Content { get; set; }
        /// <summary>
        /// 创建人账户
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Createtime { get; set; }
        /// <summary>
        /// 模板来源
        /// </summary>
        public string Origin { get; set; }
        /// <summary>
        /// 模板区域分类
        /// </summary>
        public string Area { get; set; }

	}


    /// <summary>
    /// 模板上传表
    /// </summary>
	[Table("t_rs_template_upload")]
	public class t_rs_template_upload : BaseInfo
	{
		/// <summary>
		/// 上传文件名
		/// </summary>
		public string Filename { get; set; }
		/// <summary>
		/// 文件大小(单位BYTE)
		/// </summary>
		public int Filesize { get; set; }
		/// <summary>
		/// 上传文件的MD5
		/// </summary>
		public string Md5 { get; set; }
		/// <summary>
		/// Sheet索引
		/// </summary>
		public int Sheet { get; set; }
		/// <summary>
		/// 上传时间
		/// </summary>
		public DateTime? Uploadtime { get; set; }
		/// <summary>
		/// 是否进行
		/// </summary>
		public byte Ishandle { get; set; }
		/// <summary>
		/// 上传人账户
		/// </summary>
		public string Uploader { get; set; }

	}


    /// <summary>
    /// 卡号表
    /// </summary>
    [Table("t_rs_tfh")]
	public class t_rs_tfh : BaseInfo
	{
		/// <summary>
		/// 卡号
		/// </summary>
		public string Tfh { get; set; }
		/// <summary>
		/// 说明
		/// </summary>
		public string Sm { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 扩展字段1
		/// </summary>
		public string Extend1 { get; set; }
		/// <summary>
		/// 扩展字段2
		/// </summary>
		public string Extend2 { get; set; }
		/// <summary>
		/// 扩展字段3
		/// </summary>
		public string Extend3 { get; set; }
		/// <summary>
		/// 扩展字段4
		/// </summary>
		public string Extend4 { get; set; }
		/// <summary>
		/// 扩展字段5
		/// </summary>
		public string Extend5 { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }

	}



    /// <summary>
    /// 字典类型
    /// </summary>
    [Table("t_sys_dictionary")]
	public class t_sys_dictionary : BaseInfo
	{
		/// <summary>
		/// 排序
		/// </summary>
		public byte Sort { get; set; }
		/// <summary>
		/// 字典名称
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 类型id
		/// </summary>
		public string Type_id { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 创建人id
		/// </summary>
		public string Creator_id { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Create_time { get; set; }
		/// <summary>
		/// 修改人id
		/// </summary>
		public string Modifier_id { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modify_time { get; set; }
		/// <summary>
		/// 是否有效
		/// </summary>
		public byte Isenabled { get; set; }
		/// <summary>
		/// 是否使用
		/// </summary>
		public byte Isuse { get; set; }
		/// <summary>
		/// 是否使用级联关系
		/// </summary>
		public int Cascade_type { get; set; }
		/// <summary>
		/// 父级ID
		/// </summary>
		public string Cascade_id { get; set; }

	}


    /// <summary>
    /// 字典类型
    /// </summary>
    [Table("t_sys_dictionary_type")]
	public class t_sys_dictionary_type : BaseInfo
	{
		/// <summary>
		/// 父类型ID
		/// </summary>
		public string Parent_id { get; set; }
		/// <summary>
		/// 类型名称
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 节点层次
		/// </summary>
		public byte Deep { get; set; }
		/// <summary>
		/// 是否仅用于分类(不可添加字典)
		/// </summary>
		public byte Canshow { get; set; }
		/// <summary>
		/// 是否作为父分类
		/// </summary>
		public byte Can_children_type { get; set; }
		/// <summary>
		/// 是否字典(具体字典)
		/// </summary>
		public byte Can_children { get; set; }
		/// <summary>
		/// 是否使用
		/// </summary>
		public byte Isuse { get; set; }
		/// <summary>
		/// 创建人id
		/// </summary>
		public string Creator_id { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Create_time { get; set; }
		/// <summary>
		/// 修改人id
		/// </summary>
		public string Modifier_id { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modify_time { get; set; }
		/// <summary>
		/// 是否有效
		/// </summary>
		public byte Isenabled { get; set; }

	}


    /// <summary>
    /// 系统配置表
    /// </summary>
	[Table("t_sys_setting")]
	public class t_sys_setting : BaseInfo
	{
		/// <summary>
		/// 配置key
		/// </summary>
		public string Key { get; set; }
		/// <summary>
		/// 配置value
		/// </summary>
		public string Value { get; set; }
		/// <summary>
		/// 是否有效
		/// </summary>
		public byte Isenabled { get; set; }
		/// <summary>
		/// 描述
		/// </summary>
		public string Descript { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 是否固定
		/// </summary>
		public byte Isfixed { get; set; }

	}


    /// <summary>
    /// 用户配置表
    /// </summary>
	[Table("t_sys_usersetting")]
	public class t_sys_usersetting : BaseInfo
	{
		/// <summary>
		/// 用户id
		/// </summary>
		public string Userid { get; set; }
		/// <summary>
		/// 配置key
		/// </summary>
		public string Key { get; set; }
		/// <summary>
		/// 配置value
		/// </summary>
		public string Value { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime Createtime { get; set; }
		/// <summary>
		/// 创建人账户
		/// </summary>
		public string Creator { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public DateTime Modifytime { get; set; }
		/// <summary>
		/// 修改人账户
		/// </summary>
		public string Modifier { get; set; }
		/// <summary>
		/// 是否有效
		/// </summary>
		public byte Isenabled { get; set; }

	}

}
