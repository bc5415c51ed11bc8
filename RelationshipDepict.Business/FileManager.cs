/*
 * Keeps uploaded file contents on the server's disk and their metadata in the t_rs_file table, and
 * manages the attachment rows in t_rs_system_attach that link files to owners. A file is first
 * registered with CreateFile, which reuses an existing row when the Md5 matches. Its bytes are
 * then written once with UploadFileTrunk to a path built from the row Id, and read back through
 * DownloadFile or GetFileContent. Contents on disk are AES-encrypted with the row's Md5 as the
 * key, so that value must stay the same between upload and download.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IFileManager),  ComponentType = IocComponentType.ClassInterfaces)]
    public class FileManager:IFileManager
    {
        private const string Extension = ".hrstfile";
        /// <summary>
        /// Shared by every instance; the constructor creates the folder if it is missing, so the
        /// read and write methods can assume it exists.
        /// </summary>
        static readonly string appDataDir = Path.Combine(Environment.
        GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ThinkTool", "Files");
        private IMysqlDb DBContext;
        /// <summary>
        /// Private and set only by its initializer, so the encrypting and decrypting branches are
        /// the ones taken.
        /// </summary>
        private bool IsEncrypt { get; set; } = true;
        public FileManager(IMysqlDb dbContext)
        {
            if (!Directory.Exists(appDataDir))
            {
                Directory.CreateDirectory(appDataDir);
            }

            DBContext = dbContext;
        }

        public Guid CreateFile(FileInfoDTO fileinfo, out bool exist)
        {
            exist = false;
            //更新为先查询相同Md5值的是否存在
            //如果存在，则不写入服务器，直接返回ID值，不存在，则写入服务器后再返回相同的ID值。
            var existdata = DBContext.SqlDapper.GetModel<t_rs_file>("select * from t_rs_file t where t.Md5=@Md5", new { Md5 = fileinfo.Md5 });
            // A row with the same Md5 means the content is already registered: no new row is
            // added, and exist tells the caller so.
            if (existdata != null)
            {
                exist = true;
                return Guid.Parse(existdata.Id);
            }
            // The stored Filepath is always the server folder, whatever the caller sent.
            fileinfo.Filepath = appDataDir;//强制更新为服务器本地当前目录
            var file = AutoMapperHelper.MapTo<t_rs_file>(fileinfo);
            DBContext.Add<t_rs_file>(file);
            // Only the metadata row is written here; the bytes go to disk through UploadFileTrunk
            // with this id. Guid.Parse throws FormatException if Id is not GUID text.
            return Guid.Parse(file.Id);
        }

        public Stream DownloadFile(Guid guid)
        {
            var idStr = guid.ToString();
            var fr = DBContext.FindByID<t_rs_file>(idStr);
            if (fr == null)
                throw new Exception("不存在文件数据。");
            // The same "<folder>/<Id>.hrstfile" path that UploadFileTrunk writes, so the two must
            // stay in step.
            var filePath = appDataDir + "/" + fr.Id + Extension;
            MemoryStream ms = new MemoryStream();
            //此处不进行文件流转换为.net客户端和服务器已经进行编码了，不能进行转码否则文件数据会出错。
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The whole file is loaded into one array, so memory use grows with the file's
                // size.
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);//此种读取方式更快
                fs.Close();
                fs.Dispose();
                //此处不进行编码是由于文件的Byte流无法UTF8.GetString，此处转义，后面.net客户端直接.net byte读取非编码格式流
                if (IsEncrypt)
                {
                    // The key is the row's Md5, the same value UploadFileTrunk encrypted with.
                    ms = new MemoryStream(AESHelper.Decrypt(fr.Md5, buffer));
                }
                else
                {
                    ms = new MemoryStream(buffer);
                }
            }
            return ms;
        }

        /// <summary>
        /// The whole stored content of the file, decrypted as DownloadFile gives it.
        /// </summary>
        public byte[] GetFileContent(Guid guid)
        {
            // The cast holds because DownloadFile only returns a MemoryStream; ToArray gives the
            // full buffer whatever the stream position is.
            using (var ms = (MemoryStream)DownloadFile(guid))
            {
                return ms.ToArray();
            }
        }

        public FileInfoDTO GetFileInfo(Guid guid)
        {
            return AutoMapperHelper.MapTo<FileInfoDTO>(DBContext.FindByID<t_rs_file>(guid.ToString()));
        }


        public FileInfoWithoutMD5Dto GetFileInfoWithoutMD5(Guid guid)
        {
            var fr = GetFileInfo(guid);
            // Returns null whenever no row exists for the id, instead of mapping a null.
            if (fr == null) return null;
            return AutoMapperHelper.MapTo<FileInfoWithoutMD5Dto>(fr);
        }

        public bool UploadFileTrunk(Guid guid, byte[] content, long position = 0, int contentLength = 0)
        {
            var idStr = guid.ToString();
            var fr = DBContext.FindByID<t_rs_file>(idStr);
            if (fr == null)
                throw new Exception("不存在文件数据。");
            var filePath = appDataDir + "/" + fr.Id + Extension;
            // FileMode.CreateNew throws IOException if the file already exists, so each id's
            // content can be written once and a second call fails instead of overwriting.
            using (var fs = new FileStream(filePath, FileMode.CreateNew))
            {
                if (IsEncrypt)
                {
                    var content2 = AESHelper.Encrypt(fr.Md5, content);
                    fs.writeAll(content2);
                }
                else
                {
                    fs.writeAll(content);
                }
                fs.Close();
                fs.Dispose();
            }
            // True whenever no exception was thrown.
            return true;
        }

        /// <summary>
        /// 按编号取文件信息
        /// </summary>
        public List<FileInfoDTO> GetFilesByIds(List<string> ids)
        {
            // Dapper expands the list into one parameter per element for the IN clause.
            return AutoMapperHelper.MapToList<FileInfoDTO>(DBContext.SqlDapper.GetModelList<t_rs_file>("select * from t_rs_file where id in @Ids", new { Ids = ids }));
        }

        /// <summary>
        /// 取任务下人员的图片及图表(0关系图，其他组织架构图)节点上附加的文件
        /// </summary>
        public List<FileInfoDTO> GetFilesByTaskId(string taskId, int chartType)
        {
            // 0 selects the relationship chart table and any other value the organization chart
            // table; the name only ever comes from these two literals.
            var chartTable = chartType == 0 ? "t_rs_relationshipchart" : "t_rs_organizationchart";
            // A file qualifies if its attachment's OWNER or OWNER2 is a chart of the task, or its
            // OWNER is a person of the task; distinct keeps a file attached to several such owners
            // to one row.
            var sql = @"select distinct f.* from t_rs_file f
                        inner join t_rs_system_attach a on a.FILE_ID=f.id
                        left join " + chartTable + @" c on (a.`OWNER`=c.id or a.OWNER2=c.id)
                        left join t_rs_person p on a.`OWNER`=p.id
                        where c.taskid=@TaskId or p.taskid=@TaskId";
            return AutoMapperHelper.MapToList<FileInfoDTO>(DBContext.SqlDapper.GetModelList<t_rs_file>(sql, new { TaskId = taskId }));
        }

        public List<AttachDto> GetAttachs(List<string> owner)
        {
            // The aliases match the AttachDto property names so Dapper can fill them.
            var sql = @"  SELECT t.id,t.FILE_ID as FileID,t.FILE_NAME as FileName,t.EXTENSION, t.FILE_SIZE as FileSize,
                                    t.`OWNER`,t.OWNER_TYPE as OwnerType 
                                    from t_rs_system_attach t where t.OWNER in @OWNER";
            return DBContext.SqlDapper.GetModelList<AttachDto>(sql, new { OWNER = owner }, true);
        }

        public void UpdateAttachs(string owner, string ownerType, List<AttachDto> newDatas)
        {
            // Replaces rather than merges: all rows of this owner and type go first, so an empty
            // list clears them, and a null list throws in the loop after the delete has run.
            DBContext.SqlDapper.ExecuteCommand("DELETE t from t_rs_system_attach t where t.`OWNER`=@OWNER and t.OWNER_TYPE=@OWNER_TYPE", new { OWNER_TYPE = ownerType, OWNER = owner });
            foreach (var item in newDatas)
            {
                // Each row gets a new id and the current time; only the file fields come from the
                // item.
                var dataModel = new t_rs_system_attach()
                {
                    Id = Guid.NewGuid().ToString(),
                    Create_time = DateTime.Now,
                    Owner = owner,
                    File_id = item.FileID,
                    File_name = item.FileName,
                    File_size = item.FileSize,
                    Extension = item.Extension,
                    Owner_type = ownerType
                };
                DBContext.Add<t_rs_system_attach>(dataModel);
            }
        }
    }
}
