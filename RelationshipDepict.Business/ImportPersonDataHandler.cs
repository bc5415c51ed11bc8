/*
 * Collects person rows for an import batch in a shared cache keyed by import number, and on commit
 * turns them into person records that are matched against known people and given contact elements.
 * Import casts incoming rows and appends them to the batch through SetData; Commit later reads the
 * batch back with GetData and loads the task's stored persons and elements from MySQL through
 * Dapper. Each resulting person is written into the static MergePersons dictionary by name, so
 * later rows and later commits with the same name match it. Matched rows take the existing Id, are
 * marked Update and counted as repeats, and the batch is removed from the cache once Commit
 * finishes.
 */
using System.Collections.Generic;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Linq;
using RelationshipDepict.Dto.Enum;
using System.Collections.Concurrent;
using Dapper;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 人信息导入
    /// </summary>
    [IocRegister(typeof(IImportPersonDataHandler))]
    public class ImportPersonDataHandler : IImportPersonDataHandler
    {
        /// <summary>
        /// Static, so every instance shares it for the life of the process; keyed by person name,
        /// with the newest record for a name replacing the older one.
        /// </summary>
        private static Dictionary<string, PersonDto> mergePersons = new Dictionary<string, PersonDto>();
        public static Dictionary<string, PersonDto> MergePersons { 
            get { return ImportPersonDataHandler.mergePersons; } 
            private set { ImportPersonDataHandler.mergePersons = value; }
        }

        const string CHECK_REPEAT_KEY = "T_RS_PERSONCHECKREPEAT";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="DBContext"></param>
        public ImportPersonDataHandler(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }

        /// <summary>
        /// 导入编码
        /// </summary>
        public string ImportNo { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 导入数据
        /// </summary>
        public List<PersonDataDto> Data { get; set; }

        /// <summary>
        /// 数据库访问接口
        /// </summary>
        public IMysqlDb DBContext { get; set; }

        /// <summary>
        /// 提交导入
        /// </summary>
        /// <returns></returns>
        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            ImportState state = new ImportState();
            List<PersonDto> insertList = new List<PersonDto>();
            // Reads the rows that Import and SetData stored under ImportNo.
            var data = GetData(dataCache, ImportNo);

            List<PersonDataDto> repeatList = new List<PersonDataDto>();
            // Mapping runs under the shared import lock, as does the matching loop below that
            // reads and writes MergePersons.
            lock (ImportProcessFactory.LockObj)
            {
                foreach (var t in data)
                {
                    // Every row starts as an Add and may be switched to Update during matching;
                    // Pkey copies Name and Occupation copies Duty. Photo is the FileID of the
                    // first display icon, or an empty string when the list is null or empty, so
                    // icons A then B give A's FileID.
                    var childInsert = new PersonDto
                    {
                        TaskId = this.TaskId,
                        Name = t.Name,
                        IDCard = t.IDCard,
                        Address = t.Address,
                        CarNO = t.CarNO,
                        Duty = t.Duty,
                        Gender = t.Gender,
                        Id = t.Id,
                        Nationality = t.Nationality,
                        Nickname = t.Nickname,
                        Position = t.Position,
                        Passport = t.Passport,
                        PersonType = t.PersonType,
                        Remark = t.Remark,
                        State = t.State,
                        Extend1 = t.Extend1,
                        Extend2 = t.Extend2,
                        Extend3 = t.Extend3,
                        Extend4 = t.Extend4,
                        Extend5 = t.Extend5,
                        IsFollow = t.IsFollow,
                        FollowTime = t.FollowTime,
                        Pkey = t.Name,
                        Occupation = t.Duty,
                        ElementList = new List<ElementDto>(),
                        OperationType = (int)OperationType.Add,
                        DisplayIconList = t.DisplayIconList,
                        Photo = t.DisplayIconList != null && t.DisplayIconList.Count > 0 ? t.DisplayIconList.First().FileID : "",
                    };
                    insertList.Add(childInsert);
                }
            }
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("@TaskId", this.TaskId);

            // The task's persons and elements are loaded once before the loop, so all matching
            // below is done in memory.
            List<PersonDto> persons = DBContext.SqlDapper.GetModelList<PersonDto>("select * from t_rs_person where TaskId=@TaskId", parameter);
            // The aliases map the element columns onto ElementDto properties, and the join
            // supplies the type name as EName.
            List<ElementDto> elements = DBContext.SqlDapper.GetModelList<ElementDto>(@"select t.id,t.taskid,t.PERSONID,t.ELEMENTTYPEID as ETypeID,
                                            t.ELEMENTVALUE as evalue,t.ELEMENTTYPE as etype,t.ISARCHIVES, tp.`NAME` as EName
                                             from t_rs_person_element t 
                                            join t_rs_person_elementtype tp on t.ELEMENTTYPEID=tp.ID where TaskId=@TaskId", parameter);
            List<string> ids = new List<string>() { };
            char[] charArray = new char[] { ',', ';', '，', '；', '\t', '\n', ' ', '/', '\\' };
            PersonDto personDto = null;
            lock (ImportProcessFactory.LockObj)
            foreach (var item in insertList)
            {
                //new逻辑去重：根据名称判断
                personDto = null;
                // A name already merged, from this batch or an earlier commit, wins; stored
                // persons are searched only when it is absent, and there a Nickname equal to the
                // row's Name also counts as a match.
                if (MergePersons.ContainsKey(item.Name))
                {
                    personDto = MergePersons[item.Name];
                }
                else if (persons != null && persons.Count > 0)
                {
                    personDto = persons.Where(t => t.Name == item.Name || t.Nickname == item.Name).FirstOrDefault();
                }
                //新逻辑去重：数据导入走这里
                if (personDto != null)
                {
                    // Looks up the original row by its own Id, which must happen before the next
                    // line replaces that Id with the matched person's Id.
                    repeatList.Add(data.Where(t => t.Id == item.Id).FirstOrDefault());
                    item.Id = personDto.Id;
                    item.IsFollow = personDto.IsFollow;
                    ids.Add(personDto.Id);
                    item.OperationType = (int)OperationType.Update;
                }
                //添加其他信息
                item.ElementList.AddRange(elements.Where(t => t.PersonID == item.Id));
                // A passport element is added only for a non-empty passport not already in the
                // list with the same value.
                if (item.ElementList.FirstOrDefault(t => t.EType == ElementTypeEnum.PASSPORT.ToString() && t.EValue == item.Passport) == null && !string.IsNullOrEmpty(item.Passport))
                {
                    var element = new ElementDto { IsArchives = 0, Id = Guid.NewGuid().ToString(), EName = "护照号", EType = ElementTypeEnum.PASSPORT.ToString(), ETypeID = "85449cfb-30a7-11eb-bb11-309c236fc0be", EValue = item.Passport };
                    item.ElementList.Add(element);
                }
                // The list is checked again after each add, so repeats inside the field are
                // dropped too: "a;a" yields one email element.
                foreach (var mail in item.Extend1.Split(charArray))//邮箱
                {
                    if (item.ElementList.FirstOrDefault(t => t.EType == ElementTypeEnum.EMAIL.ToString() && t.EValue == mail) == null && !string.IsNullOrEmpty(mail))
                    {
                        var element = new ElementDto { IsArchives = 0, Id = Guid.NewGuid().ToString(), EName = "邮箱号", EType = ElementTypeEnum.EMAIL.ToString(), ETypeID = "827e8a98-30a7-11eb-bb11-309c236fc0be", EValue = mail };
                        item.ElementList.Add(element);
                    }
                }
                foreach (var account in item.Extend2.Split(charArray))//银行
                {
                    if (item.ElementList.FirstOrDefault(t => t.EType == ElementTypeEnum.ACCOUNT.ToString() && t.EValue == account) == null && !string.IsNullOrEmpty(account))
                    {
                        // Bank account and phone elements are created with IsArchives 1, while
                        // passport and email use 0.
                        var element = new ElementDto { Id = Guid.NewGuid().ToString(), EType = ElementTypeEnum.ACCOUNT.ToString(), IsArchives = 1, EName = "银行账户", ETypeID = "7e1a06c3-30a7-11eb-bb11-309c236fc0be", EValue = account };
                        item.ElementList.Add(element);
                    }
                }
                foreach (var phone in item.Extend3.Split(charArray))//手机
                {
                    if (item.ElementList.FirstOrDefault(t => t.EType == ElementTypeEnum.PHONE.ToString() && t.EValue == phone) == null && !string.IsNullOrEmpty(phone))
                    {
                        var element = new ElementDto { Id = Guid.NewGuid().ToString(), EType = ElementTypeEnum.PHONE.ToString(), IsArchives = 1, EName = "手机号码", ETypeID = "795e40e0-30a7-11eb-bb11-309c236fc0be", EValue = phone };
                        item.ElementList.Add(element);
                    }
                }
                // Storing the finished item lets a later row with the same name match it: with two
                // rows named X and none stored, the first stays Add with its own Id, and the
                // second takes that Id, becomes Update and is counted as a repeat.
                if (MergePersons.ContainsKey(item.Name))
                {
                    MergePersons[item.Name] = item;
                }
                else
                {
                    MergePersons.Add(item.Name, item);
                }
            }
            // RepeatCount counts matched rows, while InsertCount counts distinct names, so names
            // A, A, B give InsertCount 2.
            state.RepeatCount = repeatList.Count;
            state.RepeatList = repeatList.Select(T => (ImportBase)T).ToList();
            state.ListName = insertList.Select(T => T.Name).Distinct().ToList();
            state.InsertCount = state.ListName.Count();
            // Removing the batch and clearing its list stops the same rows from being committed a
            // second time.
            dataCache.TryRemove(ImportNo, out var removed);
            removed?.Clear();
            return state;
        }


        /// <summary>
        /// 缓存当前批次的导入数据
        /// </summary>
        /// <param name="dataCache">数据缓存</param>
        /// <param name="data">数据</param>
        /// <returns></returns>
        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            // Every row must be a PersonDataDto, or Cast throws InvalidCastException when ToList
            // enumerates it.
            Data = data.Cast<PersonDataDto>().ToList();
            this.SetData(dataCache, ImportNo);
        }

        private List<PersonDataDto> ValidData(List<PersonDataDto> invalidData, List<PersonDataDto> data)
        {
            // Returns the given rows unchanged and does not touch invalidData.
            return data;
        }

        /// <summary>
        /// 获取当前批次的数据
        /// </summary>
        /// <param name="dataCache"></param>
        /// <param name="importNo"></param>
        /// <returns></returns>
        public List<PersonDataDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            // Gives null when no batch has been stored under importNo.
            dataCache.TryGetValue(importNo, out var data);
            if (data == null)
            {
                return null;
            }

            var obj = data.Cast<PersonDataDto>();
            if (obj == null)
            {
                return null;
            }

            // Builds a new list holding the same row objects; a row that is not a PersonDataDto
            // throws here during enumeration.
            return obj.ToList();
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="dataCache"></param>
        /// <param name="importNo"></param>
        /// <returns></returns>
        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            // The first call for an import number stores a new list, and later calls append to it,
            // so one batch can arrive through several Import calls.
            if (!dataCache.TryGetValue(importNo, out var data))
            {
                data = Data.Cast<ImportBase>().ToList();
                dataCache.TryAdd(importNo, data);
            }
            else
            {
                data.AddRange(Data.Cast<ImportBase>());
            }
        }


        /// <summary>
        /// 导入到表里面
        /// </summary>
        /// <param name="data">数据</param>
        public void InsertToTable(List<ImportBase> data)
        {

        }

        /// <summary>
        /// 导入完成之后，处理后续工作
        /// </summary>
        /// <param name="importNos"></param>
        /// <returns></returns>
        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            // Returns a state with default values only; the importNos are not read.
            return new ImportState();
        }
    }
}
