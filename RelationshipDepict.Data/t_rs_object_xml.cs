/*
 * Maps a t_rs_object_xml row storing an XML string for an object within a task.
 */
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
	[Table("t_rs_object_xml")]
	public class t_rs_object_xml : BaseInfo
	{
		public string Taskid {get; set;}
		public string Objectid {get; set;}
		public string Xml {get; set;}
	}
}
