using RelationshipDepict.Dto.Enum;
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 数据模板管理类管理接口
    /// </summary>
    public interface ITemplateManager
    {
        /// <summary>
        /// 新增数据模板
        /// </summary>
        /// <param name="templateDto"></param>
        void AddTemplate(DataTemplateDto templateDto);

        /// <summary>
        /// 修改数据模板
        /// </summary>
        /// <param name="templateDto"></param>
        void UpdateTemplate(DataTemplateDto templateDto);

        /// <summary>
        /// 获取指定数据模板
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        DataTemplateDto GetTemplate(string id);

        /// <summary>
        /// 获取私有模板
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        List<DataTemplateDto> GetPrivateTemplates(TemplateTypes templateType);

        /// <summary>
        /// 获取公开模板
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        List<DataTemplateDto> GetPublicTemplates(TemplateTypes templateType);

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        List<DataTemplateDto> GetAllTemplates(TemplateTypes templateType);

        /// <summary>
        /// 删除数据模板
        /// </summary>
        /// <param name="ids"></param>
        void DeleteTemplates(List<string> ids);

        /// <summary>
        /// 获取默认映射文件
        /// </summary>
        /// <returns></returns>
        string GetDefaultMaps(TemplateTypes templateType);

        /// <summary>
        /// 备份原始银行映射文件
        /// </summary>
        /// <returns></returns>
        string GetDefaultBackupMaps(TemplateTypes templateType);

        /// <summary>
        /// 上传默认映射文件
        /// </summary>
        /// <param name="xml"></param>
        void UpdateDefaultMaps(TemplateTypes templateType, string xml);

        /// <summary>
        /// 检查当前模板名称是否已存在
        /// </summary>
        /// <param name="templateDto"></param>
        /// <returns></returns>
        bool ExistsTemplate(DataTemplateDto templateDto);



        /// <summary>
        /// 获取模板请求数据信息
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        RequestTemplateDto GetTemplateRequestData(int templateType);


        /// <summary>
        /// 更新或者新增模板下载响应对象列表
        /// </summary>
        /// <param name="downloadInfos"></param>
        void UpdateOrInsertTemplateDownloadUrl(List<TemplateDownloadDto> downloadInfos);

        /// <summary>
        /// 获取模板下载信息
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        List<TemplateDownloadDto> GetTemplateDownloadRecord(int templateType, int downloadStatue);

        /// <summary>
        /// 初始化模板下载记录（设置的下载状态为：进行中）
        /// </summary>
        /// <param name="downloadDtos"></param>
        /// <returns></returns>
        bool InitTemplateDownloadRecord(List<TemplateDownloadDto> downloadDtos, int templateType);
        /// <summary>
        /// Marks the given download records as succeeded.
        /// </summary>
        bool TemplateDownloadSuccess(List<TemplateDownloadDto> downloadDtos);
        /// <summary>
        /// Marks the given download records as failed.
        /// </summary>
        bool TemplateDownloadDefeated(List<TemplateDownloadDto> downloadDtos);

        /// <summary>
        /// 查询失败数据
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        List<TemplateDownloadDto> GetDefeatedDatas(int templateType);

        /// <summary>
        /// The Direct methods below repeat the download record flow for another set of downloads,
        /// without a template type.
        /// </summary>
        void UpdateOrInsertDirectTemplateDownloadUrl(List<TemplateDownloadDto> downloadInfos);
        /// <summary>
        /// Lists the records that have the given download status.
        /// </summary>
        List<TemplateDownloadDto> GetDirectTemplateDownloadRecord(int downloadStatue);
        /// <summary>
        /// Sets up the download records before the downloads begin.
        /// </summary>
        bool InitDirectTemplateDownloadRecord(List<TemplateDownloadDto> downloadDtos);
        /// <summary>
        /// Marks the given records as succeeded.
        /// </summary>
        bool DirectTemplateDownloadSuccess(List<TemplateDownloadDto> downloadDtos);
        /// <summary>
        /// Marks the given records as failed.
        /// </summary>
        bool DirectTemplateDownloadDefeated(List<TemplateDownloadDto> downloadDtos);

        /// <summary>
        /// Returns a list of download records.
        /// </summary>
        List<TemplateDownloadDto> HandleDirectionData();
        /// <summary>
        /// Returns the existing upload record if there is one, or inserts a new one.
        /// </summary>
        TemplateUploadDto InsertOrGetTemplateUpload(TemplateUploadDto uploadDto);
        /// <summary>
        /// Marks the upload as finished.
        /// </summary>
        bool TemplateUploadFinish(TemplateUploadDto uploadDto);
        /// <summary>
        /// Returns upload time details for the given ids.
        /// </summary>
        List<DirectionAlertDto> GetUploadTime(List<string> ids);
    }
}
