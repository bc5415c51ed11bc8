/*
 * Maps a t_rs_object_relation row pairing two object ids under a task with an integer relation
 * type.
 */
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
	[Table("t_rs_object_relation")]
	public class t_rs_object_relation : BaseInfo
	{
		public string Taskid {get; set;}
		public int Relationtype {get; set;}
		public string Objectone {get; set;}
		public string Objecttwo {get; set;}
	}
}
