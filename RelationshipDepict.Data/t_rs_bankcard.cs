using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	/// <summary>
	///	银行账户
    ///</summary>
	[Table("t_rs_bankcard")]
	public class t_rs_bankcard : BaseInfo
	{
		/// <summary>
		/// Every property becomes a column in inserts and bulk loads, so the table needs a column
		/// for each.
		/// </summary>
		public string Taskid {get; set;}
		public string Icon {get; set;}
		/// <summary>
		///	登记的账号
		///</summary>
		public string Accountnumber {get; set;}
		/// <summary>
		///	是否人员关注(1-是，0-否)
		///</summary>
		public byte Isfollow {get; set;}
		/// <summary>
		/// MySQL column names ignore case, so the upper-case name still maps to its column.
		/// </summary>
		public byte ISMASTER {get; set;}
		/// <summary>
		///	是否手动添加(1-是，0-否)
		///</summary>
		public byte Ismanual {get; set;}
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
