/*
 * Maps a t_rs_bankcardattribution row holding bank name, card type, province, region and
 * attribution, with create and modify times.
 */
using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	[Table("t_rs_bankcardattribution")]
	public class t_rs_bankcardattribution : BaseInfo
	{
		public string BankName {get; set;}
		public string BankCardType {get; set;}
		public string Province {get; set;}
		public string Region {get; set;}
		public string Attribution {get; set;}
		public DateTime CreateTime {get; set;}
		public DateTime ModifyTime {get; set;}
	}
}
