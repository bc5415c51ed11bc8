using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	/// <summary>
	///	xml配置
    ///</summary>
	[Table("t_rs_ctqh")]
	public class t_rs_ctqh : BaseInfo
	{
		/// <summary>
		/// No Taskid, so these rows are shared across tasks.
		/// </summary>
		public string Qh {get; set;}
		public string Sm {get; set;}
		public string Aux {get; set;}
		/// <summary>
		/// Byte, so values range 0 to 255.
		/// </summary>
		public byte Ctqhtype {get; set;}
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
