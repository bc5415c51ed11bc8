/*
 * Maps a t_rs_group row holding a name and sort key under a task and chart id.
 */
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
	[Table("t_rs_group")]
	public class t_rs_group : BaseInfo
	{
		public string Taskid {get; set;}
		public string Chartid {get; set;}
		public string Name {get; set;}
		public string Sortkey {get; set;}
	}
}
