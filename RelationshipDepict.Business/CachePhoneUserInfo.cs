/*
 * Keeps an in-memory lookup of phone user records keyed by phone number, loaded from
 * t_rs_phoneuserinfo when the container starts this singleton and reloaded after each write.
 * PhoneUserInfoExtrationHandle turns phone detail rows into new records only for numbers found
 * neither earlier in the batch nor in the lookup. It bulk inserts them in pages, then runs the
 * location fill-in SQL, which itself reloads the lookup. The lookup is a static field, so every
 * instance reads the same dictionary, and each reload replaces it whole instead of editing it.
 */
using Castle.Core;
using Dapper;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IStartable), IocComponentType.Singletion, Miverio.IA.Infrastructure.Core.Ioc.LifeStyle.Singleton)]
    public class CachePhoneUserInfo : IStartable
    {
        private IMysqlDb _dbContext;
        private const int PAGESIZE = 50000;
        public CachePhoneUserInfo(IMysqlDb mysqlDb)
        {
            _dbContext = mysqlDb;
        }

        /// <summary>
        /// Fills the lookup once at container start, so GetPhoneUserInfoDto has data before any
        /// extraction runs.
        /// </summary>
        public void Start()
        {
            Update();
        }

        public void Stop()
        {
            phoneDic.Clear();
        }

        public static Dictionary<string, PhoneUserInfoDto> phoneDic = new Dictionary<string, PhoneUserInfoDto>();
        public void Update()
        {
            List<PhoneUserInfoDto> dicValue = new List<PhoneUserInfoDto>();
            string sql = $@"select  *  from  t_rs_phoneuserinfo ";
            List<PhoneUserInfoDto> sysValue = _dbContext.SqlDapper.GetModelList<PhoneUserInfoDto>(sql, null);
            dicValue.AddRange(sysValue);

            // Rows with an empty phone are dropped, and for duplicate phones only the first row
            // the query returned is kept, so ToDictionary never sees a repeated key.
            phoneDic = dicValue.Where(T => !string.IsNullOrEmpty(T.Phone)).GroupBy(T => T.Phone).ToDictionary(T => T.Key, V => V.FirstOrDefault());
        }


        public PhoneUserInfoDto GetPhoneUserInfoDto(string phone)
        {
            // Returns null both for an empty phone and for a phone with no cached record.
            if (string.IsNullOrEmpty(phone)) { return null; }
            PhoneUserInfoDto userInfoDto = null;
            if (phoneDic.TryGetValue(phone, out userInfoDto))
            {
                return userInfoDto;
            }

            return null;
        }



        public void UpdatePhoneQCellCoreHandle()
        {
            // The join fills attribution, province and city by matching a phone's first seven
            // characters to b.ZT, only where province is empty; the two function-based updates run
            // afterwards and so touch only rows the join left empty.
            _dbContext.SqlDapper.ExecuteCommand($@"update t_rs_phoneuserinfo a ,t_rs_sjzt b  
                                                    set a.ATTRIBUTION = b.SM, a.PROVINCE = b.sf, a.CITY = b.CS
                                                    where left(a.PHONE, 7) = b.ZT and a.PROVINCE = '';
                                                    UPDATE t_rs_phoneuserinfo set PROVINCE =PHONESF(phone) where PROVINCE ='';
                                                     update t_rs_phoneuserinfo set ATTRIBUTION = GETOWNERSHIPPLACE(phone) where ATTRIBUTION='';");
            // Reloads the lookup so it reflects both the rows just inserted and the filled-in
            // location columns.
            Update();
        }

        public void PhoneUserInfoExtrationHandle(string taskId, List<string> insertIds, List<PhoneDetailsDto> dtos)
        {
            Dictionary<string, PhoneUserInfoDto> phoneUserInfoDic = new Dictionary<string, PhoneUserInfoDto>();
            List<PhoneUserInfoDto> UpdateUserInfoList = new List<PhoneUserInfoDto>();

            // Own numbers are processed before counterpart numbers, so a number that appears in
            // both columns is created once, from its first own-number row.
            foreach (var item in
                    dtos.Where(t => !t.PhoneNO.IsNullOrEmptyOrWhiteSpace()).GroupBy(t => t.PhoneNO).ToDictionary(T => T.Key, V => V)
                )
            {
                PhoneDetailsDto detailsDto = item.Value.FirstOrDefault();
                if (detailsDto == null) continue;
                PhoneUserInfoDto dto = ConvertModel(detailsDto, 1);
                CreateModels(phoneUserInfoDic, UpdateUserInfoList, item.Key, dto);

            }
            foreach (var item in
                    dtos.Where(t => !t.OtherPhoneNO.IsNullOrEmptyOrWhiteSpace()).GroupBy(t => t.OtherPhoneNO).ToDictionary(T => T.Key, V => V)
                )
            {
                PhoneDetailsDto detailsDto = item.Value.FirstOrDefault();
                if (detailsDto == null) continue;
                PhoneUserInfoDto dto = ConvertModel(detailsDto, 2);

                CreateModels(phoneUserInfoDic, UpdateUserInfoList, item.Key, dto);

            }


            #region 执行新增
            // With 120,001 new records this gives Ceiling(2.40002) = 3 pages of 50,000, 50,000 and
            // 1; with none it gives 0, so nothing is inserted but the location update still runs.
            var countPage = (int)Math.Ceiling(phoneUserInfoDic.Count / (double)PAGESIZE);

            //批量插入数据
            var tableName = _dbContext.GetTableName<t_rs_phoneuserinfo>();

            for (int i = 0; i < countPage; i++)
            {
                //修改成可分批次提交的数据
                var onePageModels = phoneUserInfoDic.Values.Skip(i * PAGESIZE).Take(PAGESIZE).ToList().MapToList<t_rs_phoneuserinfo>();
                _dbContext.BulkInsert<t_rs_phoneuserinfo>(onePageModels, tableName);

            }
            UpdatePhoneQCellCoreHandle();
            #endregion
        }

        /// <summary>
        /// Adds the model under key only when the batch dictionary has no entry for key and the
        /// shared lookup has no record for the model's phone, which equals key; an entry already in
        /// the batch always has a non-empty GUID Id, so it blocks a duplicate Add.
        /// </summary>
        private void CreateModels(Dictionary<string, PhoneUserInfoDto> phoneUserInfoDic, List<PhoneUserInfoDto> UpdateUserInfoList, string key, PhoneUserInfoDto model)
        {
            PhoneUserInfoDto cacheModel = null;
            phoneUserInfoDic.TryGetValue(key, out cacheModel);
            var personId = cacheModel?.Id;
            if (string.IsNullOrWhiteSpace(personId))
            {
                cacheModel = GetPhoneUserInfoDto(model.Phone);
                personId = cacheModel?.Id;
            }

            if (!string.IsNullOrWhiteSpace(key) && string.IsNullOrWhiteSpace(personId)) { phoneUserInfoDic.Add(key, model); }
        }


        /// <summary>
        /// Type 1 takes PhoneNO and any other value takes OtherPhoneNO; each call gets a fresh GUID
        /// Id, fixed PhoneType 1 and Source 2, and MinValue dates.
        /// </summary>
        private PhoneUserInfoDto ConvertModel(PhoneDetailsDto model, int type)
        {
            PhoneUserInfoDto dto = new PhoneUserInfoDto()
            {
                Id = System.Guid.NewGuid().ToString(),

                PhoneType = 1,
                Phone = type == 1 ? model.PhoneNO : model.OtherPhoneNO,
                Source = 2,
                Sj = System.DateTime.MinValue,
                ZJRQ = System.DateTime.MinValue,
                CreateTime = System.DateTime.Now,
                ModifyTime = System.DateTime.Now
            };
            return dto;
        }
    }
}
