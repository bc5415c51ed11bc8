/*
 * Maps a t_rs_followsort row that gives an object id and integer object type a sort position
 * within a task.
 */
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
	[Table("t_rs_followsort")]
	public class t_rs_followsort : BaseInfo
	{
		public int Sort {get; set;}
		public string Taskid {get; set;}
		public string Objectid {get; set;}
		public int Objecttype {get; set;}
	}
}
