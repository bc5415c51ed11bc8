using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	/// <summary>
	///	企业股东信息
    ///</summary>
	[Table("t_rs_company_organize")]
	public class t_rs_company_organize : BaseInfo
	{
		public string Taskid {get; set;}
		/// <summary>
		/// Decimal here, while t_rs_followsort keeps Sort as an int.
		/// </summary>
		public decimal Sort {get; set;}
		/// <summary>
		///	企业id
		///</summary>
		public string Companyid {get; set;}
		/// <summary>
		///	股东personId def q_rs.t_rs_person 
		///</summary>
		public string Personid {get; set;}
		/// <summary>
		///	职务
		///</summary>
		public string Duty {get; set;}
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
