/*
 * Maps a t_rs_importfilerecord row describing one imported file: name, sheet, path, integer type,
 * import number and date, under a task.
 */
using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	[Table("t_rs_importfilerecord")]
	public class t_rs_importfilerecord : BaseInfo
	{
		public string Taskid {get; set;}
		public string Targetnumber {get; set;}
		public string Filename {get; set;}
		public string Sheetname {get; set;}
		public string Filepath {get; set;}
		public int Filetype {get; set;}
		public string Importno {get; set;}
		public DateTime Importdate {get; set;}
	}
}
