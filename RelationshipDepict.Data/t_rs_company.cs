using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	/// <summary>
	///	企业信息
    ///</summary>
	[Table("t_rs_company")]
	public class t_rs_company : BaseInfo
	{
		/// <summary>
		/// Rows are scoped by Taskid.
		/// </summary>
		public string Taskid {get; set;}
		public string Icon {get; set;}
		/// <summary>
		/// Pkey is an ordinary column. Dapper.Contrib keys this class on the inherited Id only.
		/// </summary>
		public string Pkey {get; set;}
		/// <summary>
		///	17.暂未确定
		///</summary>
		public string Type {get; set;}
		/// <summary>
		///	是否关注
		///</summary>
		public byte Isfollow {get; set;}
		/// <summary>
		///	企业名称
		///</summary>
		public string Name {get; set;}
		/// <summary>
		///	英文名称
		///</summary>
		public string Englishname {get; set;}
		/// <summary>
		///	企业状态(是否有效)
		///</summary>
		public byte State {get; set;}
		/// <summary>
		///	联系方式
		///</summary>
		public string Contact {get; set;}
		/// <summary>
		///	企业地址
		///</summary>
		public string Address {get; set;}
		/// <summary>
		///	坐标
		///</summary>
		public string Position {get; set;}
		/// <summary>
		///	备注
		///</summary>
		public string Remark {get; set;}
		/// <summary>
		///	预留变量1
		///</summary>
		public string Extend1 {get; set;}
		/// <summary>
		///	预留变量2
		///</summary>
		public string Extend2 {get; set;}
		/// <summary>
		///	预留变量3
		///</summary>
		public string Extend3 {get; set;}
		/// <summary>
		///	预留变量4
		///</summary>
		public string Extend4 {get; set;}
		/// <summary>
		///	预留变量5
		///</summary>
		public string Extend5 {get; set;}
		/// <summary>
		/// Not filled in by the shown data layer. An unset value is stored as DateTime.MinValue.
		/// </summary>
		public DateTime Createtime {get; set;}
		public string Creator {get; set;}
		public DateTime Modifytime {get; set;}
		public string Modifier {get; set;}
	}
}
