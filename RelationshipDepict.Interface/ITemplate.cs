/*
 * Declares the template calls the service facade joins. Templates are added, updated, read,
 * deleted and listed per template type. Downloads are recorded and can be marked as succeeded or
 * failed, and uploads are recorded too.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the template jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface ITemplate
    {
        void AddTemplate(Dto.DataTemplateDto templateDto);
        void UpdateTemplate(Dto.DataTemplateDto templateDto);
        Dto.DataTemplateDto GetTemplate(string id);
        /// <summary>
        /// Private, public and all templates are listed per TemplateTypes value.
        /// </summary>
        List<Dto.DataTemplateDto> GetPrivateTemplates(Dto.Enum.TemplateTypes templateType);
        List<Dto.DataTemplateDto> GetPublicTemplates(Dto.Enum.TemplateTypes templateType);
        List<Dto.DataTemplateDto> GetAllTemplates(Dto.Enum.TemplateTypes templateType);
        void DeleteTemplates(List<string> ids);
        /// <summary>
        /// Default maps and their backup come back as strings; the update takes the text as xml.
        /// </summary>
        string GetDefaultMaps(Dto.Enum.TemplateTypes templateType);
        string GetDefaultBackupMaps(Dto.Enum.TemplateTypes templateType);
        void UpdateDefaultMaps(Dto.Enum.TemplateTypes templateType, string xml);
        bool ExistsTemplate(Dto.DataTemplateDto templateDto);
        Dto.RequestTemplateDto GetTemplateRequestData(int templateType);
        /// <summary>
        /// Download records are kept per int template type and read back by an int download status.
        /// </summary>
        void UpdateOrInsertTemplateDownloadUrl(List<Dto.TemplateDownloadDto> downloadDtos);
        List<Dto.TemplateDownloadDto> GetTemplateDownloadRecord(int templateType, int downloadStatue);
        bool InitTemplateDownloadRecord(List<Dto.TemplateDownloadDto> downloadDtos, int templateType);
        bool TemplateDownloadSuccess(List<Dto.TemplateDownloadDto> downloadDtos);
        bool TemplateDownloadDefeated(List<Dto.TemplateDownloadDto> downloadDtos);
        List<Dto.TemplateDownloadDto> GetDefeatedDatas(int templateType);
        /// <summary>
        /// The direct download calls repeat the calls above without a template type.
        /// </summary>
        void UpdateOrInsertDirectTemplateDownloadUrl(List<Dto.TemplateDownloadDto> downloadDtos);
        List<Dto.TemplateDownloadDto> GetDirectTemplateDownloadRecord(int downloadStatue);
        bool InitDirectTemplateDownloadRecord(List<Dto.TemplateDownloadDto> downloadDtos);
        bool DirectTemplateDownloadSuccess(List<Dto.TemplateDownloadDto> downloadDtos);
        bool DirectTemplateDownloadDefeated(List<Dto.TemplateDownloadDto> downloadDtos);
        List<Dto.TemplateDownloadDto> HandleDirectionData();
        /// <summary>
        /// An upload record is inserted or fetched from the given info, then marked finished.
        /// </summary>
        Dto.TemplateUploadDto InsertOrGetTemplateUpload(Dto.TemplateUploadDto uploadInfo);
        bool TemplateUploadFinish(Dto.TemplateUploadDto uploadInfo);
        List<Dto.DirectionAlertDto> GetUploadTime(List<string> ids);
    }
}
