/*
 * Maps a t_rs_repeatbill_timediff row linking a source and target id with a seconds offset and an
 * update date.
 */
using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	[Table("t_rs_repeatbill_timediff")]
	public class t_rs_repeatbill_timediff : BaseInfo
	{
		public string Taskid {get; set;}
		public string SourceId {get; set;}
		public string TargetId {get; set;}
		public DateTime UpdateDate {get; set;}
		public double TimeSecondOffset {get; set;}
	}
}
