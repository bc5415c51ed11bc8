using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	/// <summary>
	///	点表
    ///</summary>
	[Table("t_rs_phonedetails")]
	public class t_rs_phonedetails : BaseInfo
	{
		/// <summary>
		///	任务id
		///</summary>
		public string Taskid {get; set;}
		/// <summary>
		///	列表名称
		///</summary>
		public string Listname {get; set;}
		/// <summary>
		///	被调号码
		///</summary>
		public string Phoneno {get; set;}
		/// <summary>
		///	被调号码归属地
		///</summary>
		public string Phonenolocation {get; set;}
		/// <summary>
		///	对方号码
		///</summary>
		public string Otherphoneno {get; set;}
		/// <summary>
		///	对方号码归属地
		///</summary>
		public string Otherphonenolocation {get; set;}
		/// <summary>
		///	呼叫方向:呼叫/被呼
		///</summary>
		public string Calldirection {get; set;}
		/// <summary>
		///	呼叫时间
		///</summary>
		public DateTime Calldate {get; set;}
		/// <summary>
		///	通话持续时间
		///</summary>
		public int Talktime {get; set;}
		/// <summary>
		///	通话地点
		///</summary>
		public string Calllocation {get; set;}
		/// <summary>
		///	通话类型
		///</summary>
		public string Position {get; set;}
		/// <summary>
		///	lac
		///</summary>
		public string Lac {get; set;}
		/// <summary>
		///	基站cid
		///</summary>
		public string Cid {get; set;}
		/// <summary>
		///	运营商
		///</summary>
		public string Operators {get; set;}
		/// <summary>
		///	IMEI
		///</summary>
		public string Imei {get; set;}
		/// <summary>
		///	imsi
		///</summary>
		public string Imsi {get; set;}
		/// <summary>
		///	信息类型
		///</summary>
		public string Informationtype {get; set;}
		/// <summary>
		///	经度
		///</summary>
		public string Lng {get; set;}
		/// <summary>
		///	纬度
		///</summary>
		public string Lat {get; set;}
		/// <summary>
		///	异常标志
		///</summary>
		public string Flag {get; set;}
		/// <summary>
		///	备注
		///</summary>
		public string Remark {get; set;}
		/// <summary>
		///	等标比较HASH
		///</summary>
		public long Equalhash {get; set;}
		/// <summary>
		///	等标比较非时间部分HASH
		///</summary>
		public long Notimeequalhash {get; set;}
		/// <summary>
		///	导入文件批次号
		///</summary>
		public string Importno {get; set;}
		/// <summary>
		///	是否重复(0未知，1重复，2不重复)
		///</summary>
		public byte Isrepeat {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend1 {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend2 {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend3 {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend4 {get; set;}
		/// <summary>
		///	预留字段
		///</summary>
		public string Extend5 {get; set;}
		/// <summary>
		///	创建时间
		///</summary>
		public DateTime Createtime {get; set;}
		/// <summary>
		///	创建人
		///</summary>
		public string Creator {get; set;}
		/// <summary>
		///	修改时间
		///</summary>
		public DateTime Modifytime {get; set;}
		/// <summary>
		///	修改人
		///</summary>
		public string Modifier {get; set;}
	}
}
