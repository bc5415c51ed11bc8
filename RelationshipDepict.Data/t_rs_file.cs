using Dapper.Contrib.Extensions;
using System;
namespace RelationshipDepict.Data
{
	/// <summary>
	///	文件表
    ///</summary>
	[Table("t_rs_file")]
	public class t_rs_file : BaseInfo
	{
		public string Filepath {get; set;}
		/// <summary>
		/// Kept as a string; nothing here computes or checks it.
		/// </summary>
		public string Md5 {get; set;}
		/// <summary>
		///	文件大小 字节数
		///</summary>
		public int Filesize {get; set;}
		/// <summary>
		///	文件名
		///</summary>
		public string Name {get; set;}
		/// <summary>
		/// Property names map one to one to columns of this table.
		/// </summary>
		public string Extension {get; set;}
		/// <summary>
		///	上传时间
		///</summary>
		public DateTime Uploadtime {get; set;}
		/// <summary>
		///	创建时间、创建人
		///</summary>
		public DateTime CreateTime {get; set;}
		public string CreateUserId {get; set;}
	}
}
