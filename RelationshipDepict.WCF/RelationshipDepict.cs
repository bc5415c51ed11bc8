/*
 * Implements the Interface.IRelationshipDepict service contract as a facade over twenty-one
 * business manager interfaces, all received through the constructor and held in
 * readonly-in-practice fields that no shown method reassigns. Most operations forward their
 * arguments unchanged to one manager and return its result as is, so behaviour, validation and
 * persistence live in the managers. A few members do more: the two file-info getters turn a
 * manager result into a DTO through AutoMapperHelper, and the two person-mapping queries first
 * load persons through GetPerson, collect their phone elements and join them into one string
 * before calling the analysis manager. The only state shared between calls is the set of manager
 * references.
 */
using System;
using Miverio.IA.Infrastructure.Core;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Infrastructure.Core.Ioc;

namespace RelationshipDepict.WCF
{    
    /// <summary>
    /// 此类是默认的WCF包装类入口。新建的WCF包装类，请按此类的模式编写
	/// </summary>
     [IocRegister(typeof(Interface.IRelationshipDepict), IocComponentType.Interface, LifeStyle.Class)]
    public class RelationshipDepict : Interface.IRelationshipDepict
    {
        /// <summary>
        /// Receives every import call: Import, ImportCommit, ImportRollback and
        /// HandleAfterImportCompleted; assigned once in the constructor.
        /// </summary>
        private Business.IImportManager importManager;
        /// <summary>
        /// Backs template CRUD, default and backup maps, template existence checks, and the
        /// template download, direct download and upload record methods, plus GetUploadTime.
        /// </summary>
        private Business.ITemplateManager templateManager;
        /// <summary>
        /// Serves bank account info, bank card lookups by number, account or task, and bank
        /// attribution records; distinct from analysisManager, which handles bank bills and flows.
        /// </summary>
        private Business.IBankDataManager bankDataManager;
        /// <summary>
        /// Serves phone user info, call attribution, area codes, base station codes (JZMDto),
        /// TeFuHao records and phone lookups by task and number.
        /// </summary>
        private Business.IPhoneDataManager phoneDataManager;
        /// <summary>
        /// The most used dependency: relation analysis, bill detail lists, statistics, fast in-out
        /// analysis, bill deletion by number, WX bill and account queries, and both person-mapping
        /// methods end here.
        /// </summary>
        private Business.IAnalysisManager analysisManager;
        /// <summary>
        /// Handles survey archive save, delete, listing, thumbnail, open time, top state, password
        /// checks and community import and export.
        /// </summary>
        private Business.ISurveyArchiveManager surveyArchiveManager;
        /// <summary>
        /// Used only for the dictionary tables and the key-based system settings.
        /// </summary>
        private Business.ISettingManager settingManager;
        /// <summary>
        /// Handles relationship charts (add, delete, rename, list, sort, diagram update, existence
        /// checks) and organization chart diagrams.
        /// </summary>
        private Business.IChartManager chartManager;
        /// <summary>
        /// Answers relation lists by phone, bank card and person, follow-target add, remove and
        /// sort, set-to-target calls, user lists and target statistics, including WX account
        /// variants.
        /// </summary>
        private Business.ITargetManager targetManager;
        /// <summary>
        /// Handles tag titles and tag applications: listing, adding, moving, deleting and cleanup
        /// of relations for a task.
        /// </summary>
        private Business.ICustomTagManager customTagManager;
        /// <summary>
        /// Backs file creation, download, content and info reads, listing by ids or task, and
        /// chunked upload.
        /// </summary>
        private Business.IFileManager fileManager;
        /// <summary>
        /// Used only by GetTaskAllElements and GetPersonElementTypeList.
        /// </summary>
        private Business.IElementManager elementManager;
        /// <summary>
        /// Used by GetBusTagValues, GetBusTagValueByTitle and ImportTitleAplyList, separate from
        /// customTagManager.
        /// </summary>
        private Business.IBusinessTagManager businessTagManager;
        /// <summary>
        /// Handles person queries and saving; also reached indirectly by the person-mapping phone
        /// queries through GetPerson, and by PersonCanDelete.
        /// </summary>
        private Business.IPersonManager personManager;
        /// <summary>
        /// Used by the four import file record methods: add, delete bills by id, list and existence
        /// check.
        /// </summary>
        private Business.IImportFileRecordManager importFileRecordManager;
        /// <summary>
        /// Used only by GetCompany and GetCompanyList.
        /// </summary>
        private Business.ICompanyManager companyManager;
        /// <summary>
        /// Handles thinking-map styles: add, delete, rename, apply, list all, and a diagram's
        /// default style.
        /// </summary>
        private Business.IThinkingStyleManager thinkingStyleManager;
        /// <summary>
        /// Used only by AddSynergyRole and GetSynergyRole, both keyed by a master diagram id on the
        /// read side.
        /// </summary>
        private Business.ISynergyManager synergyManager;
        /// <summary>
        /// Handles attach files: add, delete, deletability check, listing by master diagram or ids,
        /// node state and update.
        /// </summary>
        private Business.IAttachFileManager attachFileManager;
        /// <summary>
        /// Used by AddChart, UpdateChart and GetChartTabName.
        /// </summary>
        private Business.IThinkingChartManager thinkingChartManager;
        /// <summary>
        /// Used by GetMapReleases, DeleteRelease and RemaneReleaseThinkingChart.
        /// </summary>
        private Business.IReleaseManager releaseManager;

        /// <summary>
        /// 构造函数
        /// </summary>
        public RelationshipDepict(
            Business.IImportManager  importManager,
            Business.ITemplateManager templateManager,
            Business.IBankDataManager bankDataManager,
            Business.IPhoneDataManager phoneDataManager,
            Business.IAnalysisManager analysisManager,
            Business.ISurveyArchiveManager surveyArchiveManager,
            Business.ISettingManager settingManager,
            Business.IChartManager chartManager,
            Business.ITargetManager targetManager,
            Business.ICustomTagManager customTagManager,
            Business.IFileManager fileManager,
             Business.IElementManager elementManager,
             Business.IBusinessTagManager businessTagManager,
             Business.IPersonManager personManager,
              Business.IImportFileRecordManager importFileRecordManager,
              Business.ICompanyManager companyManager,
              Business.IThinkingStyleManager thinkingStyleManager,
              Business.ISynergyManager synergyManager,
              Business.IAttachFileManager attachFileManager,
              Business.IThinkingChartManager thinkingChartManager,
              Business.IReleaseManager releaseManager
         )
        {
            // Each argument is stored without a null check, so a null manager only surfaces as a
            // NullReferenceException when a method that uses that field is called.
            this.importManager = importManager;
            this.templateManager = templateManager;
            this.bankDataManager = bankDataManager;
            this.phoneDataManager = phoneDataManager;
            this.analysisManager = analysisManager;
            this.surveyArchiveManager = surveyArchiveManager;
            // targetManager is assigned ahead of settingManager and chartManager, out of parameter
            // order; each assignment is independent, so the order has no effect.
            this.targetManager = targetManager;
            this.settingManager = settingManager;
            this.chartManager = chartManager;
            this.customTagManager = customTagManager;
            this.fileManager = fileManager;
            this.elementManager = elementManager;
            this.businessTagManager = businessTagManager;
            this.personManager = personManager;
            this.importFileRecordManager = importFileRecordManager;
            this.companyManager = companyManager;
            this.thinkingStyleManager = thinkingStyleManager;
            this.synergyManager = synergyManager;
            this.attachFileManager = attachFileManager;
            this.thinkingChartManager = thinkingChartManager;
            this.releaseManager = releaseManager;
        }

        /// <summary>
        /// Passes the import key and the raw bytes straight to importManager and returns its int
        /// unchanged; the bytes are not inspected here.
        /// </summary>
        public int Import(string importNo, byte[] data)
        {
            return importManager.Import(importNo, data);
        }

        /// <summary>
        /// Keyed by the same importNo string Import receives; the returned Dto.ImportState comes
        /// from importManager untouched.
        /// </summary>
        public Dto.ImportState ImportCommit(string importNo)
        {
            return importManager.ImportCommit(importNo);
        }

        /// <summary>
        /// Takes only the importNo, like ImportCommit, and returns nothing, so any failure reaches
        /// the caller only as an exception from the manager.
        /// </summary>
        public void ImportRollback(string importNo)
        {
            importManager.ImportRollback(importNo);
        }

        /// <summary>
        /// Takes a list of import keys at once rather than a single one, returning one
        /// Dto.ImportState for the whole list as produced by importManager.
        /// </summary>
        public Dto.ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            return importManager.HandleAfterImportCompleted(importNos);
        }
        /// <summary>
        /// Template writes return nothing here; AddTemplate and UpdateTemplate hand the same DTO
        /// type to templateManager.
        /// </summary>
        public void AddTemplate(Dto.DataTemplateDto templateDto)
        {
            templateManager.AddTemplate(templateDto);
        }

        public void UpdateTemplate(Dto.DataTemplateDto templateDto)
        {
            templateManager.UpdateTemplate(templateDto);
        }

        /// <summary>
        /// The template id is a string; a missing id yields whatever templateManager.GetTemplate
        /// returns.
        /// </summary>
        public Dto.DataTemplateDto GetTemplate(string id)
        {
            return templateManager.GetTemplate(id);
        }

        /// <summary>
        /// Private, public and all-template queries differ only in the templateManager method
        /// called; each filters by the same TemplateTypes value.
        /// </summary>
        public List<Dto.DataTemplateDto> GetPrivateTemplates(Dto.Enum.TemplateTypes templateType)
        {
            return templateManager.GetPrivateTemplates(templateType);
        }

        public List<Dto.DataTemplateDto> GetPublicTemplates(Dto.Enum.TemplateTypes templateType)
        {
            return templateManager.GetPublicTemplates(templateType);
        }

        public List<Dto.DataTemplateDto> GetAllTemplates(Dto.Enum.TemplateTypes templateType)
        {
            return templateManager.GetAllTemplates(templateType);
        }

        public void DeleteTemplates(List<string> ids)
        {
            templateManager.DeleteTemplates(ids);
        }

        /// <summary>
        /// GetDefaultMaps and GetDefaultBackupMaps return strings; UpdateDefaultMaps takes an xml
        /// string for the same TemplateTypes key.
        /// </summary>
        public string GetDefaultMaps(Dto.Enum.TemplateTypes templateType)
        {
            return templateManager.GetDefaultMaps(templateType);
        }

        public string GetDefaultBackupMaps(Dto.Enum.TemplateTypes templateType)
        {
            return templateManager.GetDefaultBackupMaps(templateType);
        }

        public void UpdateDefaultMaps(Dto.Enum.TemplateTypes templateType, string xml)
        {
            templateManager.UpdateDefaultMaps(templateType,xml);
        }

        /// <summary>
        /// Existence is decided by templateManager from the whole DTO, not just an id.
        /// </summary>
        public bool ExistsTemplate(Dto.DataTemplateDto templateDto)
        {
            return templateManager.ExistsTemplate(templateDto);
        }

        /// <summary>
        /// Routed to analysisManager although the result type is a bank-data DTO; deleteIds is
        /// forwarded with the task id unchanged.
        /// </summary>
        public List<Dto.ModifyBankDataDto> GetMasterAccountByFilter(string taskId, List<string> deleteIds)
        {
           return analysisManager.GetMasterAccountByFilter(taskId, deleteIds);
        }
        /// <summary>
        /// Callers that omit paging get page 1 with 50 rows; both values reach analysisManager as
        /// given, with no range check here.
        /// </summary>
        public Dto.DataPaging<Dto.BankCardDetailsDto> GetBankFlowList(Dto.BillSearchDto billSearch, int page = 1, int pageSize = 50)
        {
            return analysisManager.GetBankFlowList(billSearch, page, pageSize);
        }

        /// <summary>
        /// Same paging defaults as GetBankFlowList; the caller-supplied card dictionary is
        /// forwarded with the task id.
        /// </summary>
        public Dto.DataPaging<Dto.BankCardDetailsDto> GetAllBankData(string taskId, Dictionary<string, Dto.BankCardDto> bankCardDic, int page = 1, int pageSize = 50)
        {
            return analysisManager.GetAllBankData(taskId, bankCardDic, page, pageSize);
        }

        /// <summary>
        /// Account info can be read by record id or by account string; both go to bankDataManager.
        /// </summary>
        public Dto.BankCardUserInfoDto GetBankAccountInfoById(string id)
        {
            return bankDataManager.GetBankAccountInfoById(id);
        }

        public Dto.BankCardUserInfoDto GetBankAccountInfoByAccount(string account)
        {
            return bankDataManager.GetBankAccountInfoByAccount(account);
        }

        /// <summary>
        /// key, field, pageIndex and pageSize are forwarded in order; paging here has no defaults,
        /// unlike GetBankFlowList.
        /// </summary>
        public List<Dto.BankCardUserInfoDto> GetBankAccountInfoList(string key, string field, int pageIndex, int pageSize)
        {
            return bankDataManager.GetBankAccountInfoList(key,field,pageIndex,pageSize);
        }


        /// <summary>
        /// Single and batch deletes both return the manager's bool for the whole request.
        /// </summary>
        public bool DeleteBankAccountInfo(string id)
        {
            return bankDataManager.DeleteBankAccountInfo(id);
        }

        public bool DeleteBankAccountInfos(List<string> ids)
        {
            return bankDataManager.DeleteBankAccountInfos(ids);
        }

        /// <summary>
        /// Returns the string produced by bankDataManager for the saved record.
        /// </summary>
        public string SaveBankAccountInfo(Dto.BankCardUserInfoDto bankCardUserInfoDto)
        {
            return bankDataManager.SaveBankAccountInfo(bankCardUserInfoDto);
        }

        /// <summary>
        /// Card lookups are scoped by task id: one by card number, one by record id.
        /// </summary>
        public Dto.BankCardDto GetBankCardInfoByNO(string taskId, string cardNo)
        {
            return bankDataManager.GetBankCardInfoByNO(taskId, cardNo);
        }

        public Dto.BankCardDto GetBankCardInfo(string taskId, string id)
        {
            return bankDataManager.GetBankCardInfo(taskId,id);
        }

        /// <summary>
        /// Phone user info save returns the manager's string; delete and batch delete return its
        /// bool.
        /// </summary>
        public string SavePhoneUserInfo(Dto.PhoneUserInfoDto phoneUserInfoDto)
        {
            return phoneDataManager.SavePhoneUserInfo(phoneUserInfoDto);
        }

        public bool DeletePhoneUserInfo(string Id)
        {
            return phoneDataManager.DeletePhoneUserInfo(Id);
        }

        public bool DeletePhoneUserInfos(List<string> ids)
        {
            return phoneDataManager.DeletePhoneUserInfos(ids);
        }

        /// <summary>
        /// A keyword search with explicit pageIndex and pageSize, forwarded in that order.
        /// </summary>
        public List<Dto.PhoneUserInfoDto> GetPhoneUserInfoList(string keyword, int pageIndex, int pageSize)
        {
            return phoneDataManager.GetPhoneUserInfoList(keyword,pageIndex,pageSize);
        }

        public Dto.PhoneUserInfoDto GetPhoneUserInfo(string Id)
        {
            return phoneDataManager.GetPhoneUserInfo(Id);
        }

        /// <summary>
        /// Call attribution records follow the same save, delete, list, get-by-id pattern as the
        /// other reference tables.
        /// </summary>
        public string SaveCallAttribution(Dto.CallAttributionDto callAttributionDto)
        {
            return phoneDataManager.SaveCallAttribution(callAttributionDto);
        }

        public bool DeleteCallAttribution(string id)
        {
            return phoneDataManager.DeleteCallAttribution(id);
        }

        public List<Dto.CallAttributionDto> GetCallAttributionList(string key, int pageIndex, int pageSize)
        {
            return phoneDataManager.GetCallAttributionList(key,pageIndex,pageSize);
        }

        public Dto.CallAttributionDto GetCallAttributionById(string id)
        {
            return phoneDataManager.GetCallAttributionById(id);
        }

        /// <summary>
        /// Unlike GetCallAttributionList, this returns a single Dto.CallAttrDto for the page rather
        /// than a list.
        /// </summary>
        public Dto.CallAttrDto GetCallAttrList(string key, int pageIndex, int pageSize)
        {
            return phoneDataManager.GetCallAttrList(key, pageIndex, pageSize);
        }

        /// <summary>
        /// Looks up call attribution data by phone number alone, without a task id.
        /// </summary>
        public Dto.CallAttrDto GetCallAttrListByPhone(string phone)
        {
            return phoneDataManager.GetCallAttrListByPhone(phone);
        }

        /// <summary>
        /// Area code listing adds a codeType integer after the paging values; the same pattern
        /// recurs for base station and TeFuHao lists.
        /// </summary>
        public List<Dto.AreaCodeDto> GetAreaCodeInfoList(string key, int pageIndex, int pageSize, int codeType)
        {
            return phoneDataManager.GetAreaCodeInfoList(key, pageIndex, pageSize, codeType);
        }
        
        public string SaveAreaCodeInfo(Dto.AreaCodeDto dto)
        {
            return phoneDataManager.SaveAreaCodeInfo(dto);
        }

        public bool DeleteAreaCodeInfo(string Id)
        {
            return phoneDataManager.DeleteAreaCodeInfo(Id);
        }

        public Dto.AreaCodeDto GetAreaCodeInfo(string Id)
        {
            return phoneDataManager.GetAreaCodeInfo(Id);
        }

        /// <summary>
        /// Base station codes use Dto.JZMDto; save returns a string, delete a bool.
        /// </summary>
        public string SaveBaseStationCode(Dto.JZMDto dto)
        {
            return phoneDataManager.SaveBaseStationCode(dto);
        }

        public bool DeleteBaseStationCode(string Id)
        {
            return phoneDataManager.DeleteBaseStationCode(Id);
        }
        public Dto.JZMDto GetBaseStationCode(string Id)
        {
            return phoneDataManager.GetBaseStationCode(Id);
        }

        public List<Dto.JZMDto> GetBaseStationCodeInfoList(string key, int pageIndex, int pageSize, int codeType)
        {
            return phoneDataManager.GetBaseStationCodeInfoList(key, pageIndex, pageSize,codeType);
        }

        /// <summary>
        /// Returns one Dto.ManageJzmDto for the query, whereas GetBaseStationCodeInfoList returns a
        /// plain list for the same arguments.
        /// </summary>
        public Dto.ManageJzmDto GetJzmList(string key, int pageIndex, int pageSize, int codeType)
        {
            return phoneDataManager.GetJzmList(key, pageIndex, pageSize, codeType);
        }

        /// <summary>
        /// TeFuHao records follow the same save, delete, get and paged list pattern, with codeType
        /// on the list call.
        /// </summary>
        public string SaveTeFuHaoInfo(Dto.TeFuHaoInfoDto dto)
        {
            return phoneDataManager.SaveTeFuHaoInfo(dto);
        }

        public bool DeleteTeFuHaoInfo(string Id)
        {
            return phoneDataManager.DeleteTeFuHaoInfo(Id);
        }

        public Dto.TeFuHaoInfoDto GetTeFuHaoInfo(string Id)
        {
            return phoneDataManager.GetTeFuHaoInfo(Id);
        }

        public List<Dto.TeFuHaoInfoDto> GetTeFuHaoInfoList(string key, int pageIndex, int pageSize, int codeType)
        {
            return phoneDataManager.GetTeFuHaoInfoList(key, pageIndex, pageSize,codeType);
        }

        /// <summary>
        /// Phone reads are scoped by task id: by record id, by number, by lists of numbers, or all
        /// phones of the task.
        /// </summary>
        public Dto.PhoneDto GetPhone(string taskId, string id)
        {
            return phoneDataManager.GetPhone(taskId,id);
        }

        public Dto.PhoneDto GetPhoneByNO(string taskId, string phone)
        {
            return phoneDataManager.GetPhoneByNO(taskId, phone);
        }

        /// <summary>
        /// GetPhoneListByPhons and GetPhoneList both take a task id and a list of strings and reach
        /// different phoneDataManager methods.
        /// </summary>
        public List<Dto.PhoneDto> GetPhoneListByPhons(string taskId, List<string> hms)
        {
            return phoneDataManager.GetPhoneListByPhons(taskId, hms);
        }

        public List<Dto.PhoneDto> GetPhoneList(string taskId, List<string> phones)
        {
            return phoneDataManager.GetPhoneList(taskId,phones);
        }

        /// <summary>
        /// Owner lookup takes only the phone number, with no task scope.
        /// </summary>
        public List<Dto.PhoneOwnerDto> GetPhoneOwners(string phoneNO)
        {
            return phoneDataManager.GetPhoneOwners(phoneNO);
        }

        public List<Dto.PhoneDto> GetTaskPhoneList(string taskId)
        {
            return phoneDataManager.GetTaskPhoneList(taskId);
        }
        /// <summary>
        /// 获取所有的字典表
        /// </summary>
        /// <returns></returns>
        public List<Dto.DictionaryInfoDto> GetAllDictionary()
        {
            // Served by settingManager, like the dictionary type list and the key-based settings
            // below.
            return settingManager.GetAllDictionary();
        }

        public List<Dto.DictionaryTypeDto> GetAllDictionaryType()
        {
            return settingManager.GetAllDictionaryType();
        }
        
        /// <summary>
        /// Settings are read by a string key and saved from a DTO; SaveSetting returns the
        /// manager's bool.
        /// </summary>
        public Dto.SystemSettingDto GetSetting(string key)
        {
            return settingManager.GetSetting(key);
        }

        public bool SaveSetting(Dto.SystemSettingDto dto)
        {
            return settingManager.SaveSetting(dto);
        }

        /// <summary>
        /// Phone and bank relation analyses each take their own search DTO and return the manager's
        /// list as is.
        /// </summary>
        public List<Dto.PhoneRelationshipDto> GetPhoneBillRelationAnalysis(Dto.PhoneRelationSearchDto searchDto)
        {
            return analysisManager.GetPhoneBillRelationAnalysis(searchDto);
        }

        public List<Dto.BankRelationshipDto> GetBankBillRelationAnalysis(Dto.BankRelationSearchDto searchDto)
        {
            return analysisManager.GetBankBillRelationAnalysis(searchDto);
        }

        /// <summary>
        /// Manual relations are requested by task id only.
        /// </summary>
        public List<Dto.ManualRelationshipDto> GetTaskManualRelationAnalysis(string taskId)
        {
            return analysisManager.GetTaskManualRelationAnalysis(taskId);
        }

        /// <summary>
        /// Phone and bank card date ranges both return Dto.RelationDateTime for a task and a list
        /// of numbers.
        /// </summary>
        public Dto.RelationDateTime GetPhoneMinAndMaxCallDate(string taskId, List<string> phoneList)
        {
            return analysisManager.GetPhoneMinAndMaxCallDate(taskId, phoneList);
        }

        /// <summary>
        /// Per-number statistics for a phone or a card, scoped by task id.
        /// </summary>
        public Dto.PhoneDetailStaticDto GetPhoneDetailStatic(string taskId, string phone)
        {
            return analysisManager.GetPhoneDetailStatic(taskId, phone);
        }

        public Dto.BankCardStaticDto GetBankCardInfoStatic(string taskId, string cardNo)
        {
            return analysisManager.GetBankCardInfoStatic(taskId, cardNo);
        }

        /// <summary>
        /// Archive lookups by phone, account number or WX account are all answered by
        /// analysisManager rather than surveyArchiveManager.
        /// </summary>
        public List<Dto.SurveyArchiveDto> GetSurveyarchiveByPhoneNo(string taskId, string phone)
        {
            return analysisManager.GetSurveyarchiveByPhoneNo(taskId, phone);
        }

        public List<Dto.SurveyArchiveDto> GetSurveyarchiveByAccountNo(string taskId, string accountNumber)
        {
            return analysisManager.GetSurveyarchiveByAccountNo(taskId, accountNumber);
        }

        public Dto.RelationDateTime GetBankCardMinAndMaxCallDate(string taskId, List<string> cardList)
        {
            return analysisManager.GetBankCardMinAndMaxCallDate(taskId, cardList);
        }
        /// <summary>
        /// Detail rows between two phone values with an optional date window; null dates are
        /// forwarded as null.
        /// </summary>
        public List<Dto.PhoneDetailsDto> GetPhoneDetailsListByPhoneMapping(string taskId, string phone_0, string phone_1, DateTime? beginDate, DateTime? endDate)
        {
            return analysisManager.GetPhoneDetailsListByPhoneMapping(taskId, phone_0, phone_1, beginDate, endDate);
        }

        public List<Dto.PhoneDetailsDto> GetPhoneDetailsList(String taskId, List<string> phoneList)
        {
            return analysisManager.GetPhoneDetailsList(taskId, phoneList);
        }

        /// <summary>
        /// Same paging defaults as the bank queries: page 1 and 50 rows when omitted.
        /// </summary>
        public Dto.DataPaging<Dto.PhoneDetailsDto> GetAllPhoneData(string taskId, int page = 1, int pageSize = 50)
        {
            return analysisManager.GetAllPhoneData(taskId, page, pageSize);
        }

        public int GetPhoneDetailsCount(string taskID, string phone)
        {
            return analysisManager.GetPhoneDetailsCount(taskID, phone);
        }

        public List<Dto.BankCardDetailsDto> GetBankCardDetailsList(string taskID, string bankCardNO)
        {
            return analysisManager.GetBankCardDetailsList(taskID, bankCardNO);
        }

        /// <summary>
        /// The only phone-detail query that starts from a person: it resolves the person's phones
        /// here and then reuses the phone-to-phone mapping query.
        /// </summary>
        public List<Dto.PhoneDetailsDto> GetPhoneDetailsListByPersonPhoneMapping(string taskId, string personId, string phone, DateTime? beingDate, DateTime? endDate)
        {
            // Keeps the EValue of each element whose EType equals the PHONE member's name, since
            // Enum.ToString yields the name; element order and duplicates are kept. GetPerson's
            // result and its ElementList are dereferenced directly, so both must be non-null.
            List<string> phones = GetPerson(personId).ElementList.Where(p => p.EType == Dto.Enum.ElementTypeEnum.PHONE.ToString()).Select(p => p.EValue).ToList();
            // Phones 111 and 222 join into 111','222, and a single phone stays as it is; that
            // string fills the phone_0 slot while the requested phone fills phone_1, and beingDate
            // goes in as the begin date.
            return analysisManager.GetPhoneDetailsListByPhoneMapping(taskId, string.Join("','",phones), phone, beingDate, endDate);
        }

        /// <summary>
        /// Both sides are persons, so two GetPerson calls reach personManager before the analysis
        /// call.
        /// </summary>
        public List<Dto.PhoneDetailsDto> GetPhoneDetailsListByPersonMapping(string taskId, string personId_0, string personId_1, DateTime? beingDate, DateTime? endDate)
        {
            // The left list comes from personId_0 and the right from personId_1, each filtered to
            // PHONE elements by the same rule as above.
            List<string> phones_left = GetPerson(personId_0).ElementList.Where(p => p.EType == Dto.Enum.ElementTypeEnum.PHONE.ToString()).Select(p => p.EValue).ToList();
            List<string> phones_right = GetPerson(personId_1).ElementList.Where(p => p.EType == Dto.Enum.ElementTypeEnum.PHONE.ToString()).Select(p => p.EValue).ToList();
            // Each side is joined with quote-comma-quote, so persons with phones 111 and 222
            // versus 333 give 111','222 against 333.
            return analysisManager.GetPhoneDetailsListByPhoneMapping(taskId, string.Join("','", phones_left), string.Join("','", phones_right), beingDate, endDate);
        }
        /// <summary>
        /// Both card lists, the date window and the money range are forwarded untouched; null
        /// bounds stay null.
        /// </summary>
        public List<Dto.BankCardDetailsDto> GetBankCardDetailsListByPersonBankCardRelation(string taskID, List<string> bankCardListOne, List<string> bankCardListTwo, DateTime? beginDate, DateTime? endDate, decimal? startMoney, decimal? endMoney)
        {
            return analysisManager.GetBankCardDetailsListByPersonBankCardRelation(taskID, bankCardListOne, bankCardListTwo, beginDate, endDate, startMoney, endMoney);
        }

        /// <summary>
        /// Save returns the manager's string; the delete and the get by taskId take a task id as
        /// the archive key.
        /// </summary>
        public string SaveSurveyArchive(Dto.SurveyArchiveDto surveyArchiveDto)
        {
            return surveyArchiveManager.SaveSurveyArchive(surveyArchiveDto);
        }

        public bool DeleteSurveyArchive(string taskId)
        {
            return surveyArchiveManager.DeleteSurveyArchive(taskId);
        }

        /// <summary>
        /// Archive listing has only paging arguments and no filter.
        /// </summary>
        public List<Dto.SurveyArchiveDto> GetSurveyArchiveList(int pageIndex, int pageSize)
        {
            return surveyArchiveManager.GetSurveyArchiveList(pageIndex, pageSize);
        }
        
        public Dto.SurveyArchiveDto GetSurveyArchive(string taskId)
        {
            return surveyArchiveManager.GetSurveyArchive(taskId);
        }

        /// <summary>
        /// The thumbnail bytes, open time, top state and password updates each return the manager's
        /// bool.
        /// </summary>
        public bool UpdateThumbnail(string taskId, byte[] imageData)
        {
            return surveyArchiveManager.UpdateThumbnail(taskId, imageData);
        }

        public bool UpdateOpenTime(string taskId)
        {
            return surveyArchiveManager.UpdateOpenTime(taskId);
        }

        public bool UpdateIsTopState(string taskId, bool isTop)
        {
            return surveyArchiveManager.UpdateIsTopState(taskId, isTop);
        }

        /// <summary>
        /// Password checking is done by surveyArchiveManager; this method only relays the result.
        /// </summary>
        public bool CheckPassword(string taskId, string password)
        {
            return surveyArchiveManager.CheckPassword(taskId, password);
        }

        public bool UpdatePassword(string taskId, string password)
        {
            return surveyArchiveManager.UpdatePassword(taskId, password);
        }

        /// <summary>
        /// Export takes a chart id and a path; import takes only a path and returns the manager's
        /// string.
        /// </summary>
        public bool CommunityExportSurveyArchive(string chartId, string path)
        {
            return surveyArchiveManager.CommunityExportSurveyArchive(chartId, path);
        }

        public string CommunityImportSurveyArchive(string path)
        {
            return surveyArchiveManager.CommunityImportSurveyArchive(path);
        }

        /// <summary>
        /// 添加关系图
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string AddRelationshipChart(Dto.RelationshipChartDto info)
        {
            // Returns the string from chartManager for the new chart.
            return chartManager.AddRelationshipChart(info);
        }
        /// <summary>
        /// 删除关系图
        /// </summary>
        /// <param name="chartId"></param>
        /// <returns></returns>
        public bool DeleteRSChart(string chartId)
        {
            return chartManager.DeleteRSChart(chartId);
        }
        /// <summary>
        /// 关系图重命名
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="name"></param>
        public void RSChartRemane(string chartId, string name)
        {
            // Returns nothing, so a failed rename is visible only as an exception from
            // chartManager.
            chartManager.RSChartRemane(chartId, name);
        }
        /// <summary>
        /// 获取关系图信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Dto.RelationshipChartDto GetRSChart(string id)
        {
            return chartManager.GetRSChart(id);
        }
        /// <summary>
        /// 获取关系图列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public List<Dto.RelationshipChartDto> GetRSChartList(string taskId)
        {
            // The one-argument overload calls chartManager's one-argument version; the
            // two-argument one below passes withDiagramData on.
            return chartManager.GetRSChartList(taskId);
        }

        public List<Dto.RelationshipChartDto> GetRSChartList(string taskId, bool withDiagramData)
        {
            return chartManager.GetRSChartList(taskId, withDiagramData);
        }
        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="dtos"></param>
        public void SortChart(List<Dto.RelationshipChartDto> dtos)
        {
            // The whole list of charts is handed over at once for reordering.
            chartManager.SortChart(dtos);
        }

        /// <summary>
        /// Both existence checks are scoped by task and current chart id and return chartManager's
        /// bool.
        /// </summary>
        public  bool ExistArchive(string taskId, string currentchartId, string archiveId)
        {
            return chartManager.ExistArchive(taskId,currentchartId,archiveId);
        }

        public bool ExistRelation(string taskId, string currentchartId, string id)
        {
            return chartManager.ExistRelation(taskId, currentchartId, id);
        }

        /// <summary>
        /// Organization chart diagrams are saved, read and deleted by id through chartManager,
        /// separate from relationship charts.
        /// </summary>
        public void SaveOrgChartDiagram(Dto.OrganizationChartDto info)
        {
            chartManager.SaveOrgChartDiagram(info);
        }

        public Dto.OrganizationChartDto GetOrgChartDiagram(string id)
        {
            return chartManager.GetOrgChartDiagram(id);
        }

        public void DeleteOrgChartDiagram(string id)
        {
            chartManager.DeleteOrgChartDiagram(id);
        }

        /// <summary>
        /// Diagram updates go through a dedicated Dto.UpdateDiagramDto rather than the full chart
        /// DTO.
        /// </summary>
        public void UpdateRSChartDiagram(Dto.UpdateDiagramDto diagramDto)
        {
            chartManager.UpdateRSChartDiagram(diagramDto);
        }

        /// <summary>
        /// 获取公司
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public Dto.CompanyDto GetCompany(string companyId)
        {
            // Company reads are answered by companyManager: one by company id, the list by task
            // id.
            return companyManager.GetCompany(companyId);
        }

        /// <summary>
        /// 获取公司列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public List<Dto.CompanyDto> GetCompanyList(string taskId)
        {
            return companyManager.GetCompanyList(taskId);
        }

        /// <summary>
        /// Element reads come from elementManager; the person element type list takes no arguments.
        /// </summary>
        public List<Dto.ElementDto> GetTaskAllElements(string taskId)
        {
            return elementManager.GetTaskAllElements(taskId);
        }

        public List<Dto.PersonElementTypeDto> GetPersonElementTypeList()
        {
            return elementManager.GetPersonElementTypeList();
        }

        /// <summary>
        /// Merge persons are requested with no task or filter.
        /// </summary>
        public List<Dto.PersonDto> GetMergePerson()
        {
            return personManager.GetMergePerson();
        }

        /// <summary>
        /// 获取人员列表
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public List<Dto.PersonDto> GetPersonList(string taskID)
        {
            return personManager.GetPersonList(taskID);
        }
        /// <summary>
        /// 保存人员
        /// </summary>
        /// <param name="personDto"></param>
        /// <returns></returns>
        public string SavePerson(Dto.PersonDto personDto)
        {
           // Returns the string produced by personManager for the saved person.
           return personManager.SavePerson(personDto);
        }
        /// <summary>
        /// 获取人员
        /// </summary>
        /// <param name="personId"></param>
        /// <returns></returns>
        public Dto.PersonDto GetPerson(string personId)
        {
            // Also called internally by the person-mapping phone queries, so its result shape
            // affects them.
            return personManager.GetPerson(personId);
        }
        /// <summary>
        /// 根据名称查找
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public Dto.PersonDto GetPersonByName(string taskid, string name)
        {
            return personManager.GetPersonByName(taskid, name);
        }

        /// <summary>
        /// Related persons are looked up from one person within a task.
        /// </summary>
        public List<Dto.PersonDto> GetRelationPersonById(string taskId, string personId)
        {
          return personManager.GetRelationPersonById(taskId, personId);
        }

        public bool GetPersoneCanDelete(string taskId, string personId)
        {
            // Note the argument order: taskId then personId, whereas GetPersonExist below takes
            // personId first.
            return personManager.GetPersoneCanDelete(taskId, personId);
        }

        public string GetPersonExist(string personId, string taskId, string pkey, string idCard)
        {
            // Takes personId, taskId, pkey and idCard in that order and returns the manager's
            // string.
            return personManager.GetPersonExist(personId, taskId, pkey, idCard);

        }

        public List<Dto.PersonDto> GetPersonListByDisplaName(string taskId, string name)
        {
            return personManager.GetPersonListByDisplaName(taskId, name);
        }

        /// <summary>
        /// Template request data and the download record methods take templateType as a plain int,
        /// not the TemplateTypes enum.
        /// </summary>
        public Dto.RequestTemplateDto GetTemplateRequestData(int templateType)
        {
            return templateManager.GetTemplateRequestData(templateType);
        }

        public void UpdateOrInsertTemplateDownloadUrl(List<Dto.TemplateDownloadDto> downloadDtos)
        {
            // The download workflow methods below all pass lists of Dto.TemplateDownloadDto
            // through unchanged; success and defeated calls return the manager's bool.
            templateManager.UpdateOrInsertTemplateDownloadUrl(downloadDtos);
        }

        public List<Dto.TemplateDownloadDto> GetTemplateDownloadRecord(int templateType, int downloadStatue)
        {
            return templateManager.GetTemplateDownloadRecord(templateType, downloadStatue);
        }

        public bool InitTemplateDownloadRecord(List<Dto.TemplateDownloadDto> downloadDtos, int templateType)
        {
            return templateManager.InitTemplateDownloadRecord(downloadDtos, templateType);
        }

        public bool TemplateDownloadSuccess(List<Dto.TemplateDownloadDto> downloadDtos)
        {
            return templateManager.TemplateDownloadSuccess(downloadDtos);
        }

        public bool TemplateDownloadDefeated(List<Dto.TemplateDownloadDto> downloadDtos)
        {
            return templateManager.TemplateDownloadDefeated(downloadDtos);
        }

        /// <summary>
        /// Returns the download records templateManager reports as defeated for the given type.
        /// </summary>
        public List<Dto.TemplateDownloadDto> GetDefeatedDatas(int templateType)
        {
            return templateManager.GetDefeatedDatas(templateType);
        }

        /// <summary>
        /// The direct download methods mirror the template download ones but take no template type.
        /// </summary>
        public void UpdateOrInsertDirectTemplateDownloadUrl(List<Dto.TemplateDownloadDto> downloadDtos)
        {
            templateManager.UpdateOrInsertDirectTemplateDownloadUrl(downloadDtos);
        }

        public List<Dto.TemplateDownloadDto> GetDirectTemplateDownloadRecord(int downloadStatue)
        {
            return templateManager.GetDirectTemplateDownloadRecord(downloadStatue);
        }

        public bool InitDirectTemplateDownloadRecord(List<Dto.TemplateDownloadDto> downloadDtos)
        {
            return templateManager.InitDirectTemplateDownloadRecord(downloadDtos);
        }

        public bool DirectTemplateDownloadSuccess(List<Dto.TemplateDownloadDto> downloadDtos)
        {
            return templateManager.DirectTemplateDownloadSuccess(downloadDtos);
        }

        public bool DirectTemplateDownloadDefeated(List<Dto.TemplateDownloadDto> downloadDtos)
        {
            return templateManager.DirectTemplateDownloadDefeated(downloadDtos);
        }

        /// <summary>
        /// Takes no arguments and returns the manager's list of download DTOs.
        /// </summary>
        public List<Dto.TemplateDownloadDto> HandleDirectionData()
        {
            return templateManager.HandleDirectionData();
        }

        /// <summary>
        /// Returns an upload DTO from templateManager for the supplied upload info.
        /// </summary>
        public Dto.TemplateUploadDto InsertOrGetTemplateUpload(Dto.TemplateUploadDto uploadInfo)
        {
            return templateManager.InsertOrGetTemplateUpload(uploadInfo);
        }

        public bool TemplateUploadFinish(Dto.TemplateUploadDto uploadInfo)
        {
            return templateManager.TemplateUploadFinish(uploadInfo);
        }


        /// <summary>
        /// Upload times are fetched for a list of ids and returned as alert DTOs.
        /// </summary>
        public List<Dto.DirectionAlertDto> GetUploadTime(List<string> ids)
        {
            return templateManager.GetUploadTime(ids);
        }

        /// <summary>
        /// Card lookup by account numbers has no task scope, unlike GetBankCardListByCardNos below.
        /// </summary>
        public List<Dto.BankCardDto> GetBankCardByAccountNumber(List<string> accountList)
        {
            return bankDataManager.GetBankCardByAccountNumber(accountList);
        }
        /// <summary>
        /// 获取银行卡列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="cardNos"></param>
        /// <returns></returns>
        public List<Dto.BankCardDto> GetBankCardListByCardNos(string taskId, List<string> cardNos)
        {
            return bankDataManager.GetBankCardListByCardNos(taskId, cardNos);
        }

        /// <summary>
        /// Returns every bank card the manager holds for the task.
        /// </summary>
        public List<Dto.BankCardDto> GetTaskBankCardList(string taskId)
        {
            return bankDataManager.GetTaskBankCardList(taskId);
        }

        /// <summary>
        /// Answers through personManager.GetPersoneCanDelete with taskId and id, so it returns the
        /// same value GetPersoneCanDelete gives for that pair.
        /// </summary>
        public bool PersonCanDelete(string taskId, string id, string exitPersonId)
        {
            return personManager.GetPersoneCanDelete(taskId, id);
        }
        /// <summary>
        /// The import file record methods key by task id and a FileTypes value, except
        /// DeleteBillsById, which takes ids.
        /// </summary>
        public void AddImportFileRecord(string taskId, List<Dto.ImportFileRecordDto> logs)
        {
            importFileRecordManager.AddImportFileRecord(taskId, logs);
        }
        public void DeleteBillsById(Dto.Enum.FileTypes templateTypes, List<string> ids)
        {
            importFileRecordManager.DeleteBillsById(templateTypes, ids);
        }
        public List<Dto.ImportFileRecordDto> GetImportFileRecord(string taskId, Dto.Enum.FileTypes templateTypes, string targetNumber)
        {
            return importFileRecordManager.GetImportFileRecord(taskId, templateTypes, targetNumber);
        }
        /// <summary>
        /// Returns the manager's bool for the task, file type and target number triple;
        /// GetImportFileRecord above returns the records for the same triple.
        /// </summary>
        public bool GetIsImportFileRecord(string taskId, Dto.Enum.FileTypes templateTypes, string targetNumber)
        {
            return importFileRecordManager.GetIsImportFileRecord(taskId, templateTypes, targetNumber);
        }

        /// <summary>
        /// Phone relations start from a phone number within a task; the filtered variant below adds
        /// date, count and optional time bounds.
        /// </summary>
        public  List<Dto.PhoneDto> GetPhoneListByPhoneRelation(string TaskId, string phoneNO)
        {
            return targetManager.GetPhoneListByPhoneRelation(TaskId,phoneNO);
        }



        /// <summary>
        /// beginTime and endTime default to null when omitted; the required beingDate and endDate
        /// and both counts are forwarded as given.
        /// </summary>
        public List<Dto.PhoneDto> GetPhoneListByPhoneRelationWithFilter(string TaskId, string phoneNO, DateTime beingDate, DateTime endDate, int startCount, int endCount, DateTime? beginTime = null, DateTime? endTime = null)
        {
            return targetManager.GetPhoneListByPhoneRelationWithFilter(TaskId, phoneNO, beingDate, endDate, startCount, endCount, beginTime, endTime);
        }

        public List<Dto.AnalyCardUserDto> GetPhoneUsers(string taskId)
        {
            return targetManager.GetPhoneUsers(taskId);
        }

        /// <summary>
        /// Two overloads: one deletes call lists for a single phone, the other for a list of
        /// phones, both through analysisManager.
        /// </summary>
        public void DeletePhoneCallList(string taskId, string phone)
        {
            analysisManager.DeletePhoneCallList( taskId,  phone);
        }

        public void DeletePhoneCallList(string taskId, List<string> phones)
        {
            analysisManager.DeletePhoneCallList(taskId, phones);
        }


        /// <summary>
        /// Follow targets are added or removed by task, followType and id; both calls return
        /// nothing.
        /// </summary>
        public void RemoveFollwTarget(string taskId, int followType, string id)
        {
            targetManager.RemoveFollwTarget(taskId, followType, id);
        }
        public void AddFollwTarget(string taskId, int followType, string id)
        {
            targetManager.AddFollwTarget( taskId,  followType,  id);
        }
		/// <summary>
		/// Returns targetManager's bool for marking the phone as a target.
		/// </summary>
		public bool SetToTargetPhone(string taskId, string phoneNO)
        {
            return targetManager.SetToTargetPhone(taskId,phoneNO);
        }

        public int GetBankCardDetailsCount(string taskID, string bankCardNO)
        {
            return analysisManager.GetBankCardDetailsCount(taskID, bankCardNO);
        }

        /// <summary>
        /// Overloads for one account number or a list, both returning nothing.
        /// </summary>
        public void DeleteBankBillByNumber(string taskId, string accountNumber)
        {
            analysisManager.DeleteBankBillByNumber(taskId,accountNumber);
        }

        public void DeleteBankBillByNumber(string taskId, List<string> accountNumbers)
        {
            analysisManager.DeleteBankBillByNumber(taskId, accountNumbers);
        }


        public List<Dto.AnalyCardUserDto> GetBankCardUsers(string taskId)
        {
            return targetManager.GetBankCardUsers(taskId);
        }

        /// <summary>
        /// Single-card and multi-card relation queries reach different targetManager methods.
        /// </summary>
        public List<Dto.BankCardDto> GetBankCardListByBankCardRelation(string taskId, string bankCardNO)
        {
            return targetManager.GetBankCardListByBankCardRelation(taskId, bankCardNO);
        }

        public List<Dto.BankCardDto> GetBankCardListByBankCardRelations(string taskId, List<string> bankCardNOs)
        {

            return targetManager.GetBankCardListByBankCardRelations(taskId, bankCardNOs);
        }

        /// <summary>
        /// The filter carries a date window, a decimal amount range in startCount and endCount, and
        /// a direction integer.
        /// </summary>
        public List<Dto.BankCardDto> GetBankCardListByBankCardRelationWithFilter(string taskId, string bankCardNO, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction)
        {

            return targetManager.GetBankCardListByBankCardRelationWithFilter(taskId, bankCardNO, beingDate, endDate, startCount, endCount, direction);
        }

        public List<Dto.BankCardDto> GetBankCardListByBankCardRelationsWithFilter(string taskId, List<string> bankCardNOs, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction)
        {

            return targetManager.GetBankCardListByBankCardRelationsWithFilter(taskId,bankCardNOs, beingDate, endDate, startCount, endCount, direction);
        }
		
        /// <summary>
        /// Returns targetManager's bool for marking the card as a target.
        /// </summary>
        public bool SetToTargetBankAccount(string taskId, string bandCardNO)
        {
            return targetManager.SetToTargetBankAccount(taskId, bandCardNO);
        }

        /// <summary>
        /// The target type arrives as an int and is forwarded as is.
        /// </summary>
        public List<Dto.TargetDto> GetTargetList(string taskId, int targetTypeNumber)
        {
            return targetManager.GetTargetList(taskId, targetTypeNumber);
        }

        /// <summary>
        ///  获取对象分析统计
        /// </summary>
        ///<param name="taskid"></param>
        /// <returns></returns>
        public Dto.TargetObjectStatisticsDto GetTargetObject(string taskid)
        {
            return targetManager.GetTargetObject(taskid);
        }

        /// <summary>
        /// The whole list of sort entries is handed to targetManager at once.
        /// </summary>
        public void UpdateFollowSort(List<Dto.FollowSortDto> followSorts)
        {
            targetManager.UpdateFollowSort(followSorts);
        }

        /// <summary>
        /// Tag application reads and clears are keyed by task, objectType and tag value.
        /// </summary>
        public List<Dto.TagTitleAplyDto> GetTitleAplies(string taskid, int objectType, string tagvalue)
        {
            return customTagManager.GetTitleAplies(taskid, objectType, tagvalue);
        }

        public void ClearTagAply(string taskid, int objectType, string tagvalue)
        {
             customTagManager.ClearTagAply(taskid, objectType, tagvalue);
        }

        public void AddTitleAply(Dto.TagTitleAplyDto model)
        {
            customTagManager.AddTitleAply(model);
        }
        /// <summary>
        /// Single and list variants of adding a tag application both return nothing.
        /// </summary>
        public void AddTitleAplyList(List<Dto.TagTitleAplyDto> models)
        {
            customTagManager.AddTitleAplyList(models);
        }

        public void DeleteTagAply(string taskId, List<string> tagAplyIds)
        {
            customTagManager.DeleteTagAply(taskId, tagAplyIds);
        }

        /// <summary>
        /// Deletes every tag application of a task and returns the manager's bool.
        /// </summary>
        public bool DeleteTaskTagAply(string taskId)
        {
            return customTagManager.DeleteTaskTagAply(taskId);
        }

        /// <summary>
        /// One call both adds and updates a tag title; the returned string comes from
        /// customTagManager.
        /// </summary>
        public string AddOrUpdateTagTitle(Dto.TagTitleDto model)
        {
            return customTagManager.AddOrUpdateTagTitle(model);
        }

        public List<Dto.TagTitleDto> GetTagTitleList(int titleType)
        {
            return customTagManager.GetTagTitleList(titleType);
        }

        /// <summary>
        /// Moves title id relative to nextid as customTagManager decides.
        /// </summary>
        public void MoveTitle(string id, string nextid)
        {
            customTagManager.MoveTitle(id, nextid);
        }

        public void DelTagTitle(string id)
        {
            customTagManager.DelTagTitle(id);
        }

        /// <summary>
        /// This overload narrows the titles to the given tag ids; the one-argument overload above
        /// takes only the title type.
        /// </summary>
        public List<Dto.TagTitleDto> GetTagTitleList(int pageType, List<string> tagIds)
        {
            return customTagManager.GetTagTitleList(pageType, tagIds);
        }

        /// <summary>
        /// Cleanup runs per task and returns nothing.
        /// </summary>
        public void ClearUselessRelation(string taskId)
        {
            customTagManager.ClearUselessRelation(taskId);
        }

        /// <summary>
        /// Deletes the tags and returns their applications in one call.
        /// </summary>
        public List<Dto.DeleteTagAndApplyDto> DelTagAndGetApply(List<string> tagIds)
        {
            return customTagManager.DelTagAndGetApply(tagIds);
        }

        public List<Dto.TagApplyDto> GetArchiveTagApply()
        {
            return customTagManager.GetArchiveTagApply();
        }

        /// <summary>
        /// busType is a string here, unlike the int type codes used elsewhere.
        /// </summary>
        public List<Dto.TagApplyDto> GetAllApplyDtosByTaskId(string taskId, string busType)
        {
            return customTagManager.GetAllApplyDtosByTaskId(taskId, busType);
        }

        public List<Dto.TagApplyDto> GetTitleApliesByTagValue(string taskId, List<string> tagValues)
        {
            return customTagManager.GetTitleApliesByTagValue(taskId, tagValues);
        }

        /// <summary>
        /// Business tag values come from businessTagManager, not customTagManager, even though
        /// titles and applications live there.
        /// </summary>
        public List<string> GetBusTagValues(string taskId,int titleType,int objectType)
        {
            return businessTagManager.GetBusTagValues(taskId, titleType, objectType);
        }

        public List<string> GetBusTagValueByTitle(string taskId, string titleId)
        {
            return businessTagManager.GetBusTagValueByTitle(taskId, titleId);
        }

        public void ImportTitleAplyList(List<Dto.TagTitleAplyDto> models)
        {
            // Title applications imported here go to businessTagManager, while AddTitleAplyList
            // sends the same DTO type to customTagManager.
            businessTagManager.ImportTitleAplyList(models);
        }


        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="fileinfo"></param>
        /// <param name="exist">是否已存在文件</param>
        /// <returns></returns>
        public Guid CreateFile(Dto.FileInfoDTO fileinfo, out bool exist)
        {
            // exist is set by fileManager and handed back to the caller together with the new
            // Guid.
            return fileManager.CreateFile(fileinfo, out exist);
        }

        public System.IO.Stream DownloadFile(Guid guid)
        {
            // Returns the manager's stream as is, with no buffering or wrapping here.
            return fileManager.DownloadFile(guid);
        }

        public byte[] GetFileContent(Guid guid)
        {
            return fileManager.GetFileContent(guid);
        }

        public Dto.FileInfoDTO GetFileInfo(Guid guid)
        {
            // Reads the manager's file info for the Guid; the result's type is whatever
            // fileManager.GetFileInfo returns.
            var result = fileManager.GetFileInfo(guid);
            // A null result is returned as null, so AutoMapperHelper.MapTo is never called with
            // null.
            if (result == null)
                return null;
            // A non-null result is converted to Dto.FileInfoDTO through AutoMapperHelper.MapTo.
            return AutoMapperHelper.MapTo<Dto.FileInfoDTO>(result);
        }

        public List<Dto.FileInfoDTO> GetFilesByIds(List<string> ids)
        {
            // Listing by ids or by task id and chartType returns the manager's DTOs directly,
            // without the mapping step used by GetFileInfo.
            return fileManager.GetFilesByIds(ids);
        }

        public List<Dto.FileInfoDTO> GetFilesByTaskId(string taskId, int chartType)
        {
            return fileManager.GetFilesByTaskId(taskId, chartType);
        }

        public Dto.FileInfoWithoutMD5Dto GetFileInfoWithoutMD5(Guid guid)
        {
            // Same manager call and null rule as GetFileInfo; only the target DTO type differs.
            var result = fileManager.GetFileInfo(guid);
            if (result == null)
                return null;
            // Mapped to Dto.FileInfoWithoutMD5Dto, so the fields returned are those that DTO
            // declares.
            return AutoMapperHelper.MapTo<Dto.FileInfoWithoutMD5Dto>(result);
        }

        public bool UploadFileTrunk(Guid guid, byte[] content, long position = 0, int contentLength = 0)
        {
            // Forwards guid and content with 0 for both the position and length arguments, and
            // returns the manager's bool.
            return fileManager.UploadFileTrunk(guid,content,0,0);
        }

        public Dto.DataPaging<Dto.BankCardAttibutionDto> GetAllBankCardAttibutionData(int page = 1, int pageSize = 50)
        {
            // The card attribution list is global, with page 1 and 50 rows as defaults.
            return analysisManager.GetAllBankCardAttibutionData(page, pageSize);
        }

        public Dictionary<int, List<Dto.BankCardDto>> GetBankBillFastInOutAnalysis(string taskId, List<string> cardNos, decimal? inOutblance, int? inOutTimeSpan, decimal? lowFilterMoney)
        {
            // The balance, time span and low-money thresholds are nullable and forwarded
            // unchanged, null included; results come back grouped under int keys.
            return analysisManager.GetBankBillFastInOutAnalysis(taskId, cardNos, inOutblance, inOutTimeSpan, lowFilterMoney);
        }

        /// <summary>
        /// Card and person archives are requested by task id plus a list of cards or names.
        /// </summary>
        public List<Dto.BankCardSimpleDto> GetBankCardArchives(string taskId, List<string> cards)
        {
            return analysisManager.GetBankCardArchives(taskId, cards);
        }

        public List<Dto.PersonSimpleDto> GetPersonArchives(string taskId, List<string> personNames)
        {
            return analysisManager.GetPersonArchives(taskId, personNames);
        }

        public List<Dto.BankCardDetailsDto> GetBankCardDetailsByFilter(Dto.BankCardDetailsSearchDto search)
        {
            return analysisManager.GetBankCardDetailsByFilter(search);
        }

        /// <summary>
        /// Cash in-out flows use the same search DTO as GetBankCardDetailsByFilter but reach a
        /// different analysisManager method.
        /// </summary>
        public List<Dto.BankCardDetailsDto> GetCashInOutBankFlowList(Dto.BankCardDetailsSearchDto search)
        {
            return analysisManager.GetCashInOutBankFlowList(search);
        }

        public List<Dto.PhoneStaticDto> GetPhoneStatistics(Dto.PhoneRelationSearchDto searchDto)
        {
            return analysisManager.GetPhoneStatistics(searchDto);
        }

        public List<Dto.BankCardStaticDto> GetBankCardStatistics(Dto.BankRelationSearchDto searchDto)
        {
            return analysisManager.GetBankCardStatistics(searchDto);
        }

        /// <summary>
        /// The account-based statistics both take Dto.OtherStaticsByAccountSearchDto.
        /// </summary>
        public List<Dto.BankCardStaticDto> GetOtherStaticsByAccount(Dto.OtherStaticsByAccountSearchDto searchDto)
        {
            return analysisManager.GetOtherStaticsByAccount(searchDto);
        }

        public List<Dto.BankCardStaticDto> GetAccountNumberInAndOutStatics(Dto.OtherStaticsByAccountSearchDto searchDto)
        {
            return analysisManager.GetAccountNumberInAndOutStatics(searchDto);
        }

        /// <summary>
        /// Base station analysis takes its own search DTO.
        /// </summary>
        public List<Dto.PhoneJzmAnalysisDto> GetJzAnalysis(Dto.JzAnalysisSearchDto search)
        {
            return analysisManager.GetJzAnalysis(search);
        }

        public List<Dto.PersonStaticDto> GetPersonStatic(string taskId, List<string> personNames)
        {
            return analysisManager.GetPersonStatic(taskId, personNames);
        }

        public List<Dto.BillTrendStaticDto> GetBillTrendStatistics(Dto.BillTrendSearchDto search)
        {
            return analysisManager.GetBillTrendStatistics(search);
        }

        /// <summary>
        /// The tactics variant of fast in-out analysis takes a single search DTO and returns one
        /// tactics DTO.
        /// </summary>
        public Dto.FastInOutTacticsDto GetBankBillFastInOutAnalysisForTactics(Dto.FastInOutSearcherDto search)
        {
            return analysisManager.GetBankBillFastInOutAnalysisForTactics(search);
        }

        /// <summary>
        /// Bank attribution records: save returns a string, delete a bool, and the paged list one
        /// Dto.BankAttriDto.
        /// </summary>
        public string SaveBankAttribution(Dto.BankAttributionDto bankAttributionDto)
        {
            return bankDataManager.SaveBankAttribution(bankAttributionDto);
        }

        public bool DeleteBankAttribution(string id)
        {
            return bankDataManager.DeleteBankAttribution(id);
        }

        public Dto.BankAttriDto GetBankAttributionList(string key, int pageIndex, int pageSize)
        {
            return bankDataManager.GetBankAttributionList(key, pageIndex, pageSize);
        }

        /// <summary>
        /// Despite the parameter name key, the value is passed as the lookup id.
        /// </summary>
        public Dto.BankAttributionDto GetBankAttributionById(string key)
        {
           return bankDataManager.GetBankAttributionById(key);
        }

        /// <summary>
        /// Person relations mirror the phone relation methods but start from a person id.
        /// </summary>
        public List<Dto.PhoneDto> GetPhoneListByPersonRelation(string TaskId, string personId)
        {
            return targetManager.GetPhoneListByPersonRelation(TaskId, personId);
        }

        public List<Dto.PhoneDto> GetPhoneListByPersonRelationWithFilter(string TaskId, string personId, DateTime beingDate, DateTime endDate, int startCount, int endCount, DateTime? beginTime = null, DateTime? endTime = null)
        {
            return targetManager.GetPhoneListByPersonRelationWithFilter(TaskId, personId, beingDate, endDate, startCount, endCount, beginTime, endTime);
        }

        public List<Dto.BankCardDto> GetBankCardListByPersonRelation(string taskId, string personId)
        {
            return targetManager.GetBankCardListByPersonRelation(taskId, personId);
        }

        /// <summary>
        /// This filter has no direction argument; the variant below adds one.
        /// </summary>
        public List<Dto.BankCardDto> GetBankCardListByPersonRelationWithFilter(string taskId, string personId, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount)
        {
            return targetManager.GetBankCardListByPersonRelationWithFilter(taskId, personId, beingDate, endDate, startCount, endCount);
        }

        /// <summary>
        /// Same as the filter above plus a direction integer, forwarded to a separate targetManager
        /// method.
        /// </summary>
        public List<Dto.BankCardDto> GetBankCardListByPersonRelationWithFilter2(string taskId, string personId, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction)
        {
            return targetManager.GetBankCardListByPersonRelationWithFilter2(taskId, personId, beingDate, endDate, startCount, endCount, direction);
        }

        /// <summary>
        /// Basic details and counterpart totals for a phone or account, scoped by task.
        /// </summary>
        public Dto.PhoneDetailsBasicDto GetPhoneDetailsBasic(string taskId, string phone)
        {
            return analysisManager.GetPhoneDetailsBasic(taskId, phone);
        }

        public int GetOtherNoTotalByPhone(string taskId, string phone)
        {
            return analysisManager.GetOtherNoTotalByPhone(taskId, phone);
        }

        public int GetOtherNumberTotalByAccountNumber(string taskId, string accountNumber)
        {
            return analysisManager.GetOtherNumberTotalByAccountNumber(taskId, accountNumber);
        }

        /// <summary>
        /// Returns the style DTO produced by thinkingStyleManager.
        /// </summary>
        public Dto.ThinkingMapStyleDto AddStyle(Dto.ThinkingMapStyleDto styleDto)
        {
            return thinkingStyleManager.AddStyle(styleDto);
        }

        public void DeleteStyle(string styleId)
        {
            thinkingStyleManager.DeleteStyle(styleId);
        }

        /// <summary>
        /// Rename and apply both return the resulting style DTO from the manager.
        /// </summary>
        public Dto.ThinkingMapStyleDto ModifyStyleName(string styleId, string styleName)
        {
            return thinkingStyleManager.ModifyStyleName(styleId, styleName);
        }

        public Dto.ThinkingMapStyleDto ApplyStyle(string styleId)
        {
            return thinkingStyleManager.ApplyStyle(styleId);
        }

        public List<Dto.ThinkingMapStyleDto> GetAllStyleData()
        {
            return thinkingStyleManager.GetAllStyleData();
        }

        /// <summary>
        /// styleType is a byte and the default style is returned as a string.
        /// </summary>
        public string GetDiagramDefaultStyle(string diagramId, byte styleType)
        {
            return thinkingStyleManager.GetDiagramDefaultStyle(diagramId, styleType);
        }

        /// <summary>
        /// Sets the default style of a diagram by style id; returns nothing.
        /// </summary>
        public void SetDiagramDefaultStyle(string diagramId, string styleId)
        {
            thinkingStyleManager.SetDiagramDefaultStyle(diagramId, styleId);
        }

        /// <summary>
        /// Synergy roles are added from a DTO and read back by master diagram id.
        /// </summary>
        public void AddSynergyRole(Dto.SynergyRoleDto dto)
        {
            synergyManager.AddSynergyRole(dto);
        }

        public List<Dto.SynergyRoleDto> GetSynergyRole(string masterDiagramId)
        {
            return synergyManager.GetSynergyRole(masterDiagramId);
        }

        /// <summary>
        /// Returns the manager's string for the added attach file.
        /// </summary>
        public string AddAttachFile(Dto.FileInfoDTO fileinfo)
        {
            return attachFileManager.AddAttachFile(fileinfo);
        }

        public bool DeleteAttachFile(string fileId)
        {
            return attachFileManager.DeleteAttachFile(fileId);
        }

        /// <summary>
        /// Deletability is judged from the whole file DTO by attachFileManager.
        /// </summary>
        public bool GetFileCanDelete(Dto.FileInfoDTO fileInfoDTO)
        {
            return attachFileManager.GetFileCanDelete(fileInfoDTO);
        }

        /// <summary>
        /// includeDeleted is forwarded so the manager decides whether removed files are listed.
        /// </summary>
        public List<Dto.FileInfoDTO> GetAttachFilesByMasterId(string masterDiagramId, bool includeDeleted)
        {
            return attachFileManager.GetAttachFilesByMasterId(masterDiagramId, includeDeleted);
        }

        /// <summary>
        /// isRemoved is passed with the file DTO; the bool result comes from attachFileManager.
        /// </summary>
        public bool UpdateNodeAttachFileState(Dto.FileInfoDTO dto, bool isRemoved)
        {
            return attachFileManager.UpdateNodeAttachFileState(dto, isRemoved);
        }

        public List<Dto.FileInfoDTO> GetAttachFilesByIds(List<string> fileIds)
        {
            return attachFileManager.GetAttachFilesByIds(fileIds);
        }

        public bool UpdateAttachFile(Dto.FileInfoDTO dto)
        {
            return attachFileManager.UpdateAttachFile(dto);
        }

        /// <summary>
        /// Thinking charts are added and updated from the same DTO type; both return nothing.
        /// </summary>
        public void AddChart(Dto.ThinkingChartDto info)
        {
            thinkingChartManager.AddChart(info);
        }

        /// <summary>
        /// Releases are listed by master id; DeleteRelease returns the manager's string.
        /// </summary>
        public List<Dto.ThinkingMapRelease> GetMapReleases(string masterId)
        {
            return releaseManager.GetMapReleases(masterId);
        }

        public string DeleteRelease(string id)
        {
            return releaseManager.DeleteRelease(id);
        }

        /// <summary>
        /// Renames a released thinking chart by diagram id through releaseManager.
        /// </summary>
        public void RemaneReleaseThinkingChart(string diagramId, string name)
        {
            releaseManager.RemaneReleaseThinkingChart(diagramId, name);
        }

        public void UpdateChart(Dto.ThinkingChartDto info)
        {
            thinkingChartManager.UpdateChart(info);
        }

        /// <summary>
        /// Returns the tab name string thinkingChartManager holds for the chart.
        /// </summary>
        public string GetChartTabName(string chartId)
        {
            return thinkingChartManager.GetChartTabName(chartId);
        }

        /// <summary>
        /// WX bills are filtered by a dedicated search DTO.
        /// </summary>
        public List<Dto.WXBillDto> GetWXBillListByFilter(Dto.WXBillSearchDto search)
        {
            return analysisManager.GetWXBillListByFilter(search);
        }

        public Dto.WXAccountDto GetWXAccountByAccount(string taskId, string account)
        {
            return analysisManager.GetWXAccountByAccount(taskId, account);
        }

        /// <summary>
        /// WX account archives take a list of accounts in the parameter named cards.
        /// </summary>
        public List<Dto.WXAccountSimpleDto> GetWXAccountArchives(string taskId, List<string> cards)
        {
            return analysisManager.GetWXAccountArchives(taskId, cards);
        }

        public Dto.WXAccountStaticDto GetWXAccountStatic(string taskId, string account)
        {
            return analysisManager.GetWXAccountStatic(taskId, account);
        }

        /// <summary>
        /// Returns the manager's count of WX bills for one account within a task.
        /// </summary>
        public int GetWXBillsCount(string taskId, string account)
        {
            return analysisManager.GetWXBillsCount(taskId, account);
        }

        public List<Dto.SurveyArchiveDto> GetSurveyarchiveByWXAccount(string taskId, string account)
        {
            return analysisManager.GetSurveyarchiveByWXAccount(taskId, account);
        }

        /// <summary>
        /// WX users and set-to-target go through targetManager, while WX bill reads and deletes go
        /// through analysisManager.
        /// </summary>
        public List<Dto.AnalyCardUserDto> GetWXAccountUsers(string taskId)
        {
            return targetManager.GetWXAccountUsers(taskId);
        }

        /// <summary>
        /// Deletes WX bills for a list of account numbers; there is no single-account overload.
        /// </summary>
        public void DeleteWXBillsByNumber(string taskId, List<string> accountNumbers)
        {
            analysisManager.DeleteWXBillsByNumber(taskId, accountNumbers);
        }

        public bool SetToTargetWXAccount(string taskId, string account)
        {
            // Returns targetManager's bool for marking the WX account as a target.
            return targetManager.SetToTargetWXAccount(taskId, account);
        }
}
}
