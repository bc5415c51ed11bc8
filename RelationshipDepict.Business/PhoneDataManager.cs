/*
 * Reads and writes the reference tables for area codes (t_rs_ctqh), base-station codes (t_rs_jzm),
 * call attributions (t_rs_sjzt), special-service numbers (t_rs_tfh) and phone user records
 * (t_rs_phoneuserinfo), and runs task-scoped phone lookups on t_rs_phone. Every database call goes
 * through the injected IMysqlDb, either its entity helpers (FindByID, Add, Update, Delete) or SQL
 * run through SqlDapper with parameters bound from anonymous objects. The paged list methods share
 * one pattern: a non-positive page size yields an empty result, the keyword becomes a %key% LIKE
 * pattern, and rows are ordered and cut with LIMIT offset,count. Most Save methods choose insert
 * or update by whether the dto carries an Id, each rejects a duplicate of its table's key column,
 * and each returns the row's Id. Every write to t_rs_phoneuserinfo ends by refreshing
 * CachePhoneUserInfo, and the phone lookups attach owner lists built from that same table.
 */
using Miverio.IA.Client.Cache;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IPhoneDataManager))]
    public class PhoneDataManager : IPhoneDataManager
    {
        /// <summary>
        /// Database gateway for every method here: the entity helpers work by primary key, and
        /// SqlDapper runs SQL text with bound parameters.
        /// </summary>
        private IMysqlDb DBContext;
        /// <summary>
        /// Update is called on this cache after each write to t_rs_phoneuserinfo in this class;
        /// SavePhoneUserInfo also calls UpdatePhoneQCellCoreHandle on inserts.
        /// </summary>
        private CachePhoneUserInfo CachePhoneUserInfo;
        /// <summary>
        /// Both dependencies are handed in from outside and kept for the object's lifetime; nothing
        /// in this class creates or disposes them.
        /// </summary>
        public PhoneDataManager(IMysqlDb DBContext, CachePhoneUserInfo CachePhoneUserInfo)
        {
            this.DBContext = DBContext;
            this.CachePhoneUserInfo = CachePhoneUserInfo;
        }

        #region 增删查改
        #region 区号

        /// <summary>
        /// 删除区号信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool DeleteAreaCodeInfo(string Id)
        {
            // The result is true whenever Delete returns; a failure reaches the caller only as an
            // exception, and the other single-row Delete methods here behave the same way.
            DBContext.Delete<t_rs_ctqh>(Id);
            return true;
        }

        /// <summary>
        /// 获取区号信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public AreaCodeDto GetAreaCodeInfo(string Id)
        {
            // A missing Id gives null here, which AreaCodeInfoMapToDto turns into an AreaCodeDto
            // with default values rather than null.
            var info = DBContext.FindByID<t_rs_ctqh>(Id);

            return AreaCodeInfoMapToDto(info);
        }

        /// <summary>
        /// 获取区号列表
        /// </summary>
        public List<AreaCodeDto> GetAreaCodeInfoList(string key, int pageIndex, int pageSize, int codeType)
        {
            // Returned empty, not null, when pageSize is zero or negative, so callers can iterate
            // the result without a null check.
            List<AreaCodeDto> dtoList = new List<AreaCodeDto>();
            if (pageSize <= 0)
                return dtoList;
            // The keyword is wrapped for a contains match: key "12" becomes "%12%" and matches
            // "0123". A null key gives "%%", but the keyword filter below is only added when the
            // key is non-empty.
            var tempKey = "%" + key + "%";
            var searchKey = new
            {
                Key = tempKey
            };
            int Count = 0;
            if (string.IsNullOrEmpty(key))
            {
                Count = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_ctqh ", null);
            }
            else
            {
                Count = DBContext.SqlDapper.GetValue<int>($"SELECT count(1) from t_rs_ctqh s where s.Ctqhtype = {codeType} and ( s.Qh like @Key or s.Aux like @Key ) ", searchKey);

            }
            // The keyword filter is appended only for a non-empty key, while the CTQHTYPE filter
            // always applies, so an empty key lists every row of that code type.
            var andSql = string.Empty;
            if (!string.IsNullOrEmpty(key))
                andSql = @" and (QH like @Key or
                            AUX like @Key or SM like @Key) ";
            // Paging is zero-based: pageIndex 2 with pageSize 20 gives LIMIT 40,20, which returns
            // rows 41 to 60 in CREATETIME order.
            var QuerySql = $@"select * from t_rs_ctqh where  CTQHTYPE={codeType} {andSql} order by CREATETIME limit {pageIndex * pageSize},{pageSize}";

            // A null result and an empty list both leave dtoList empty.
            var list = DBContext.SqlDapper.GetModelList<t_rs_ctqh>(QuerySql, searchKey);
            if (list != null && list.Count > 0)
            {


                // ConvertAll keeps the database order, so the page stays sorted by CREATETIME.
                dtoList.AddRange(list.ConvertAll(t => AreaCodeInfoMapToDto(t)));
            }
            return dtoList;
        }
        #endregion 区号




        #region 基站码
        /// <summary>
        /// 删除基站码
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool DeleteBaseStationCode(string Id)
        {
            DBContext.Delete<t_rs_jzm>(Id);
            return true;
        }


        /// <summary>
        /// 获取基站码信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public JZMDto GetBaseStationCode(string Id)
        {
            // As with area codes, an unknown Id yields a JZMDto with default values from
            // BaseStationCodeInfoMapToDto.
            var info = DBContext.FindByID<t_rs_jzm>(Id);
            return BaseStationCodeInfoMapToDto(info);
        }


        /// <summary>
        /// 获取基站码列表
        /// </summary>
        public List<JZMDto> GetBaseStationCodeInfoList(string key, int pageIndex, int pageSize, int codeType)
        {
            List<JZMDto> dtoList = new List<JZMDto>();
            if (pageSize <= 0)
                return dtoList;
            var tempKey = "%" + key + "%";
            var searchKey = new
            {
                Key = tempKey
            };
            int Count = 0;

            if (string.IsNullOrEmpty(key))
            {
                Count = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_jzm ", null);
            }
            else
            {
                Count = DBContext.SqlDapper.GetValue<int>($"SELECT count(1) from t_rs_jzm s where  (s.Jzm= @Key or s.Dm= @Key or s.Xqmc = @Key )", searchKey);

            }

            // With a key, a row matches when JZM, XQMC or DM contains it; the 1=1 base condition
            // lets this optional " and (...)" clause be appended as it stands.
            var andSql = string.Empty;
            if (!string.IsNullOrEmpty(key))
                andSql = @" and (JZM like @Key or XQMC like @Key or
                            DM like @Key) ";
            // Same zero-based paging as the area code list: pageIndex 0 with pageSize 10 gives
            // LIMIT 0,10.
            var QuerySql = $@"select * from t_rs_jzm where 1=1 {andSql} order by CREATETIME limit {pageIndex * pageSize},{pageSize}";

            var list = DBContext.SqlDapper.GetModelList<t_rs_jzm>(QuerySql, searchKey);
            if (list != null && list.Count > 0)
            {

                dtoList.AddRange(list.ConvertAll(t => BaseStationCodeInfoMapToDto(t)));
            }
            return dtoList;
        }

        /// <summary>
        /// Same filter and page as GetBaseStationCodeInfoList, but wrapped in ManageJzmDto together
        /// with TotalCount, the number of rows matching the keyword across all pages, so a caller
        /// can size its pager.
        /// </summary>
        public ManageJzmDto GetJzmList(string key, int pageIndex, int pageSize, int codeType)
        {
            ManageJzmDto listDto = new ManageJzmDto();
            // A non-positive pageSize returns before TotalCount and JZMListDto are set here, so
            // both keep whatever the new dto starts with.
            if (pageSize <= 0)
                return listDto;
            int managerJzmCount = 0;
            var tempKey = "%" + key + "%";
            var searchKey = new
            {
                Key = tempKey
            };
            if (string.IsNullOrEmpty(key))
            {
                managerJzmCount = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_jzm ", null);
            }
            else
            {
                // The count uses the same three LIKE conditions as the page query below, so
                // TotalCount covers exactly the rows the pages are drawn from.
                managerJzmCount = DBContext.SqlDapper.GetValue<int>($"SELECT count(1) from t_rs_jzm s where  (s.Jzm like @Key or s.Dm like @Key or s.Xqmc like @Key )", searchKey);

            }
            listDto.TotalCount = managerJzmCount;
            // Created before the query so the result carries a list, empty when the page has no
            // rows.
            listDto.JZMListDto = new List<JZMDto>();
            var andSql = string.Empty;
            if (!string.IsNullOrEmpty(key))
                andSql = @" and (JZM like @Key or XQMC like @Key or
                            DM like @Key) ";
            var QuerySql = $@"select * from t_rs_jzm where 1=1 {andSql} order by CREATETIME limit {pageIndex * pageSize},{pageSize}";

            var list = DBContext.SqlDapper.GetModelList<t_rs_jzm>(QuerySql, searchKey);
            if (list != null && list.Count > 0)
            {
                listDto.JZMListDto.AddRange(list.ConvertAll(t => BaseStationCodeInfoMapToDto(t)));
            }
            return listDto;
        }

        #endregion 基站码

        /// <summary>
        /// 删除号段归属地
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteCallAttribution(string id)
        {
            // t_rs_sjzt is the table behind both call attribution list methods and
            // GetCallAttrListByPhone.
            DBContext.Delete<t_rs_sjzt>(id);
            return true;
        }

        /// <summary>
        /// 通过接口获取话单归属地
        /// </summary>
        /// <returns></returns>
        public CallAttributionDto GetCallAttributionById(string id)
        {

            var info = DBContext.FindByID<t_rs_sjzt>(id);

            // MapTo is the generic mapping extension; the other tables in this class use the
            // hand-written mappers near the end instead.
            return info.MapTo<CallAttributionDto>();

        }

        /// <summary>
        /// 获取号段归属地列表
        /// </summary>
        public List<CallAttributionDto> GetCallAttributionList(string key, int pageIndex, int pageSize)
        {
            List<CallAttributionDto> dtoList = new List<CallAttributionDto>();
            if (pageSize <= 0)
                return dtoList;
            var tempKey = "%" + key + "%";
            var searchKey = new
            {
                Key = tempKey
            };
            int Count = 0;


            if (string.IsNullOrEmpty(key))
            {
                Count = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_sjzt ", null);
            }
            else
            {
                Count = DBContext.SqlDapper.GetValue<int>($"SELECT count(1) from t_rs_sjzt s where s.Zt like @Key or s.Sm like @Key", searchKey);

            }
            // With a key, a row matches when ZT or SM contains it.
            var andSql = string.Empty;
            if (!string.IsNullOrEmpty(key))
                andSql = @" and (ZT like @Key or
                            SM like @Key) ";
            var QuerySql = $@"select * from t_rs_sjzt where 1=1 {andSql} order by CREATETIME limit {pageIndex * pageSize},{pageSize}";

            var list = DBContext.SqlDapper.GetModelList<t_rs_sjzt>(QuerySql, searchKey);
            if (list != null && list.Count > 0)
            {

                dtoList.AddRange(list.Select(t => t.MapTo<CallAttributionDto>()));
            }
            return dtoList;
        }


        /// <summary>
        /// 获取话单归属地列表
        /// </summary>
        public CallAttrDto GetCallAttrList(string key, int pageIndex, int pageSize)
        {
            // Like GetCallAttributionList, but returns TotalCount together with the page, in the
            // same way GetJzmList does.
            CallAttrDto listDto = new CallAttrDto();
            if (pageSize <= 0)
                return listDto;
            var tempKey = "%" + key + "%";
            var searchKey = new
            {
                Key = tempKey
            };
            int managerJzmCount = 0;

            if (string.IsNullOrEmpty(key))
            {
                managerJzmCount = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_sjzt ", null);
            }
            else
            {
                // TotalCount counts rows whose ZT or SM contains the key, the same set the page
                // query below draws from.
                managerJzmCount = DBContext.SqlDapper.GetValue<int>($"SELECT count(1) from t_rs_sjzt s where s.Zt like @Key or s.Sm like @Key ", searchKey);

            }
            listDto.TotalCount = managerJzmCount;
            listDto.callAttrListDto = new List<CallAttributionDto>();
            var andSql = string.Empty;
            if (!string.IsNullOrEmpty(key))
                andSql = @" and (ZT like @Key or
                            SM like @Key) ";
            var QuerySql = $@"select * from t_rs_sjzt where 1=1 {andSql} order by CREATETIME limit {pageIndex * pageSize},{pageSize}";
            var list = DBContext.SqlDapper.GetModelList<t_rs_sjzt>(QuerySql, searchKey);
            if (list != null && list.Count > 0)
            {
                listDto.callAttrListDto.AddRange(list.Select(t => t.MapTo<CallAttributionDto>()));
            }
            return listDto;
        }

        /// <summary>
        /// 获取线路报表归属地
        /// </summary>
        public CallAttrDto GetCallAttrListByPhone(string phone)
        {
            // Looks up attribution rows for one number by its leading seven characters compared
            // exactly with ZT, and returns every match ordered by CREATETIME with no paging.
            CallAttrDto listDto = new CallAttrDto();
            // "13812345678" becomes "1381234"; a number of seven characters or fewer is used
            // whole. phone must not be null, because its Length is read first.
            string ph = phone.Length > 7 ? phone.Substring(0, 7) : phone;
            var searchKey = new
            {
                Key = ph
            };

            // Created up front so the result always has a list, empty when nothing matches.
            listDto.callAttrListDto = new List<CallAttributionDto>();
            var andSql = string.Empty;

            // An empty phone leaves the filter out, so every t_rs_sjzt row is returned.
            if (!string.IsNullOrEmpty(ph))
                andSql = @" and (ZT = @Key ) ";
            var QuerySql = $@"select * from t_rs_sjzt where 1=1 {andSql} order by CREATETIME ";

            var list = DBContext.SqlDapper.GetModelList<t_rs_sjzt>(QuerySql, searchKey);
            if (list != null && list.Count > 0)
            {
                listDto.callAttrListDto.AddRange(list.Select(t => t.MapTo<CallAttributionDto>()));
            }
            return listDto;
        }
        #region 手机厂商信息



        /// <summary>
        /// 删除联系人信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool DeletePhoneUserInfo(string Id)
        {
            DBContext.Delete<t_rs_phoneuserinfo>(Id);
            // Called after the delete, so the refresh runs once the row is already gone.
            CachePhoneUserInfo.Update();
            return true;
        }
        /// <summary>
        /// 删除联系人信息
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool DeletePhoneUserInfos(List<string> ids)
        {

            // The delete runs inside SqlDapper's transaction helper, with the ids array bound to
            // "in @ids" as a list of values.
            DBContext.SqlDapper.BeginTransaction(cnt =>
            {
                string deleteSql = @"delete from t_rs_phoneuserinfo                         
                            where id in @ids";
                DBContext.SqlDapper.ExecuteCommand(deleteSql, new { ids = ids.ToArray() });
                return true;
            });
            // The cache refresh follows the transaction call, after all listed rows have been
            // deleted.
            CachePhoneUserInfo.Update();
            return true;
        }

        /// <summary>
        /// 获取联系人
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public PhoneUserInfoDto GetPhoneUserInfo(string Id)
        {
            // An unknown Id gives a PhoneUserInfoDto with default values rather than null.
            var phoneUserInfo = DBContext.FindByID<t_rs_phoneuserinfo>(Id);
            return PhoneUserMapToDto(phoneUserInfo);
        }

        /// <summary>
        /// 获取联系人列表
        /// </summary>
        public List<PhoneUserInfoDto> GetPhoneUserInfoList(string keyword, int pageIndex, int pageSize)
        {
            List<PhoneUserInfoDto> dtoList = new List<PhoneUserInfoDto>();
            if (pageSize <= 0)
                return dtoList;
            var tempKey = "%" + keyword + "%";
            var searchKey = new
            {
                Key = tempKey
            };

            int Count = 0;
            if (string.IsNullOrEmpty(keyword))
            {
                Count = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_phoneuserinfo ", null);
            }
            else
            {
                Count = DBContext.SqlDapper.GetValue<int>($"SELECT count(1) from t_rs_phoneuserinfo s where s.Phone like @Key or s.Name like @Key or s.Lxdh like @Key or s.Lxr like @Key or s.Lxrdz like @Key", searchKey);


            }
            var andSql = string.Empty;
            // A row matches when any of PHONE, NAME, Cardno, LXDH, LXR or LXRDZ contains the
            // keyword.
            if (!string.IsNullOrEmpty(keyword))
                andSql = $@" and (PHONE like @Key  or 
                             NAME like @Key  or 
                             Cardno like @Key  or 
                             LXDH like @Key  or 
                             LXR like @Key  or 
                             LXRDZ like @Key  or 
                             PHONE like @Key 
                             )  ";
            // name<>'' applies with or without a keyword and leaves out rows with an empty name,
            // which SavePhoneUserInfo lets a new save replace; in MySQL a NULL name also fails
            // this test.
            var QuerySql = $@"select * from t_rs_phoneuserinfo 
                            where 1=1  and name<>'' {andSql}
                            order by CREATETIME limit {pageIndex * pageSize},{pageSize}";

            var list = DBContext.SqlDapper.GetModelList<t_rs_phoneuserinfo>(QuerySql, searchKey);
            if (list != null && list.Count > 0)
            {
                list.ForEach(s => { dtoList.Add(PhoneUserMapToDto(s)); });
            }
            return dtoList;
        }


        /// <summary>
        /// 获取特服号信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public TeFuHaoInfoDto GetTeFuHaoInfo(string Id)
        {
            // An unknown Id gives a TeFuHaoInfoDto with default values rather than null.
            var info = DBContext.FindByID<t_rs_tfh>(Id);
            return TeFuHaoInfoMapToDto(info);

        }


        /// <summary>
        /// 删除特服号
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool DeleteTeFuHaoInfo(string Id)
        {

            DBContext.Delete<t_rs_tfh>(Id);
            return true;
        }

        /// <summary>
        /// 获取特服号列表
        /// </summary>
        public List<TeFuHaoInfoDto> GetTeFuHaoInfoList(string key, int pageIndex, int pageSize, int codeType)
        {
            List<TeFuHaoInfoDto> dtoList = new List<TeFuHaoInfoDto>();
            if (pageSize <= 0)
                return dtoList;
            var tempKey = "%" + key + "%";
            var searchKey = new
            {
                Key = tempKey
            };
            int Count = 0;

            if (string.IsNullOrEmpty(key))
            {
                Count = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_tfh ", null);
            }
            else
            {
                Count = DBContext.SqlDapper.GetValue<int>($"SELECT count(1) from t_rs_tfh  s where (s.Tfh like @Key or s.Sm like @Key ) ", searchKey);

            }


            var andSql = string.Empty;
            // With a key, a row matches when TFH or SM contains it.
            if (!string.IsNullOrEmpty(key))
                andSql = @" and (TFH like @Key or
                            SM like @Key) ";
            // TFH*1 makes MySQL compare the numbers as numbers: "95" sorts before "110", where
            // text order would put "110" first. Values with no leading digits count as 0, and
            // CREATETIME breaks ties.
            var QuerySql = $@"select * from t_rs_tfh where 1=1 {andSql} order by  (TFH *1)  , CREATETIME limit {pageIndex * pageSize},{pageSize}";

            var list = DBContext.SqlDapper.GetModelList<t_rs_tfh>(QuerySql, searchKey);
            if (list != null && list.Count > 0)
            {

                dtoList.AddRange(list.ConvertAll(t => TeFuHaoInfoMapToDto(t)));
            }
            return dtoList;
        }



        /// <summary>
        /// 保存特服号信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string SaveTeFuHaoInfo(TeFuHaoInfoDto dto)
        {
            // A null dto writes nothing and returns an empty string instead of an Id.
            if (dto == null)
            {
                return string.Empty;
            }

            var isAdd = false;
            var Id = dto.Id;
            // An empty Id marks a new record; it gets a fresh GUID string, which is also the value
            // this method returns.
            if (String.IsNullOrEmpty(Id))
            {
                Id = Guid.NewGuid().ToString();
                isAdd = true;
            }


            t_rs_tfh info;
            if (isAdd)
                info = new t_rs_tfh()
                {
                    Id = Id,
                };
            // Looks for another row with the same number; excluding this Id lets an edit keep its
            // own number, and a fresh GUID matches no row, so only a real duplicate is found.
            info = DBContext.SqlDapper.GetModel<t_rs_tfh>($"SELECT * from t_rs_tfh s where s.Tfh = @Tfh and s.Id <> @Id ", new
            {
                Tfh = dto.Number,
                Id = Id
            });
            // On both insert and edit a match stops the save with an exception before anything is
            // written.
            if (isAdd)
            {
                if (info != null)
                {
                    throw new Exception("特服号已存在");
                }
            }
            else
            {
                if (info != null)
                {
                    throw new Exception("特服号已存在");
                }
            }

            // An edit fills the stored row from the dto, keeping its creation time, creator and
            // other columns; a new record starts as a fresh entity carrying only the Id.
            if (info == null)
                info = DBContext.FindByID<t_rs_tfh>(Id) ?? new t_rs_tfh()
                {
                    Id = Id,
                };

            // Number, CompanyName, SourceNumber and Type are stored in Tfh, Sm, Extend1 and
            // Extend2, the columns TeFuHaoInfoMapToDto reads them back from.
            info.Tfh = dto.Number;
            info.Sm = dto.CompanyName;
            info.Extend1 = dto.SourceNumber;
            info.Extend2 = dto.Type;
            info.Remark = dto.Remark;
            // One timestamp serves both fields on insert, so a new row starts with Createtime
            // equal to Modifytime.
            var time = DateTime.Now;
            if (isAdd)
            {
                info.Createtime = time;
                info.Modifytime = time;
                // Creator and Modifier are written as empty strings; no user is recorded.
                info.Creator = "";
                info.Modifier = "";
                DBContext.Add<t_rs_tfh>(info);
            }
            else
            {
                // An edit sets only Modifytime and Modifier, so Createtime and Creator stay as
                // loaded from the stored row.
                info.Modifytime = time;
                info.Modifier = "";
                DBContext.Update<t_rs_tfh>(info);
            }

            return info.Id;
        }

        /// <summary>
        /// 保存区号信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string SaveAreaCodeInfo(AreaCodeDto dto)
        {
            if (dto == null)
            {
                return string.Empty;
            }

            var isAdd = false;
            var Id = dto.Id;
            if (String.IsNullOrEmpty(Id))
            {
                Id = Guid.NewGuid().ToString();
                isAdd = true;
            }


            t_rs_ctqh info;
            if (isAdd)
                info = new t_rs_ctqh()
                {
                    Id = Id,
                };
            // A duplicate is the same QH within the same CTQHTYPE on another row, so one code may
            // exist once per code type, e.g. QH "A1" under type 1 and again under type 2.
            info = DBContext.SqlDapper.GetModel<t_rs_ctqh>($"SELECT * from t_rs_ctqh s where s.QH = @Qh and s.Id <> @Id and  s.CTQHTYPE = @ctqhType", new { Qh = dto.AreaCode, Id = Id, ctqhType = dto.CodeType });
            if (info != null)
            {
                throw new Exception("区号已存在");
            }

            // info is always null by this point, because any match has already thrown; the lookup
            // by Id is what gives an edit its stored Createtime and Creator.
            if (info == null)
                info = DBContext.FindByID<t_rs_ctqh>(Id) ?? new t_rs_ctqh()
                {
                    Id = Id,
                };

            info.Qh = dto.AreaCode;
            info.Aux = dto.AreaName;
            info.Sm = dto.Remark;
            // Ctqhtype holds a byte, so CodeType is narrowed; in the default unchecked context
            // values above 255 wrap, e.g. 300 is stored as 44.
            info.Ctqhtype = (byte)dto.CodeType;
            var time = DateTime.Now;
            if (isAdd)
            {
                info.Createtime = time;
                info.Modifytime = time;
                info.Creator = "";
                info.Modifier = "";
                DBContext.Add<t_rs_ctqh>(info);
            }
            else
            {
                info.Modifytime = time;
                info.Modifier = "";
                DBContext.Update<t_rs_ctqh>(info);
            }

            return info.Id;
        }

        /// <summary>
        /// 保存基站码信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string SaveBaseStationCode(JZMDto dto)
        {
            if (dto == null)
            {
                return string.Empty;
            }

            var isAdd = false;
            var Id = dto.Id;
            if (String.IsNullOrEmpty(Id))
            {
                Id = Guid.NewGuid().ToString();
                isAdd = true;
            }


            t_rs_jzm info;
            if (isAdd)
                info = new t_rs_jzm()
                {
                    Id = Id,
                };
            info = DBContext.FindByID<t_rs_jzm>(Id);
            // Rejects the save when a different row already uses this JZM code; excluding the own
            // Id lets an edit keep its code.
            info = DBContext.SqlDapper.GetModel<t_rs_jzm>($"SELECT * from t_rs_jzm s where s.Jzm = @Jzm and s.Id <> @Id", new { Jzm = dto.Code, Id = Id });
            if (info != null)
            {
                throw new Exception("基站码已存在");
            }
            // info is null here; an edit picks up its stored row, and a new code starts from an
            // entity holding only the new GUID.
            if (info == null)
                info = DBContext.FindByID<t_rs_jzm>(Id) ?? new t_rs_jzm()
                {
                    Id = Id,
                };

            // Each dto field goes to the column that BaseStationCodeInfoMapToDto maps back to that
            // same dto field, all thirteen of them.
            info.Dir = dto.AntennaDirection;
            info.Dm = dto.Name;
            info.Dqqh = dto.AreaCode;
            info.Higher = dto.AntennaHeight;
            info.Jzlx = dto.BaseType;
            info.Jzm = dto.Code;
            info.Lat = dto.Latitude;
            info.Lon = dto.Longitude;
            info.Lx = dto.Type;
            info.Power = dto.Power;
            info.Sj = dto.EffectTime;
            info.Sm = dto.Site;
            info.Xqmc = dto.AreaName;
            var time = DateTime.Now;
            if (isAdd)
            {
                info.Createtime = time;
                info.Modifytime = time;
                info.Creator = "";
                info.Modifier = "";
                DBContext.Add<t_rs_jzm>(info);
            }
            else
            {
                info.Modifytime = time;
                info.Modifier = "";
                DBContext.Update<t_rs_jzm>(info);
            }

            return info.Id;
        }

        /// <summary>
        /// 保存号段信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string SaveCallAttribution(CallAttributionDto dto)
        {
            if (dto == null)
                return string.Empty;

            // A dto without an Id gets a fresh GUID, which is used only if no row holds the dto's
            // ZT.
            var id = dto.Id;
            if (string.IsNullOrEmpty(id))
                id = Guid.NewGuid().ToString();

            // Loads whichever row already holds this ZT value; together with whether the dto came
            // with an Id, it decides between insert, update and rejection.
            var zt = DBContext.SqlDapper.GetModel<t_rs_sjzt>($"SELECT * from t_rs_sjzt s where s.zt = @zt ", new { zt = dto.ZT });
            // isAdd ends true for an edit and false for an insert: the branch below inserts only
            // when it is false.
            bool isAdd = true;

            if (zt == null)
            {
                // A dto with an id edits its own row, even when its ZT changed.
                isAdd = !string.IsNullOrEmpty(dto.Id);
                // Writing the Id back to the dto lets the MapTo below carry it into the entity,
                // the new GUID for an insert or the dto's own Id for an edit.
                dto.Id = id;
            }

            // Cases: no Id and an unused ZT inserts under the new GUID; Id "X" with ZT held by row
            // X updates X; Id "X" with an unused ZT updates X; a ZT held by any other row throws,
            // which also covers a dto without an Id whose ZT is taken.
            if (zt != null && zt.Id != dto.Id)
                throw new Exception("号段已存在");

            // zt is replaced by an entity mapped from the dto; the row loaded for the ZT check is
            // not reused.
            zt = dto.MapTo<t_rs_sjzt>();
            if (!isAdd)
            {
                // Insert: creation and modification share one timestamp, and Creator and Modifier
                // are empty strings.
                zt.Createtime = zt.Modifytime = DateTime.Now;
                zt.Creator = zt.Modifier = "";
                DBContext.Add<t_rs_sjzt>(zt);
            }
            else
            {
                // The stored row supplies Createtime and Creator so an update keeps its creation
                // details; when the Id is not stored, zt itself is the fallback and keeps what the
                // mapping gave it.
                var stored = DBContext.FindByID<t_rs_sjzt>(zt.Id) ?? zt;
                zt.Createtime = stored.Createtime;
                zt.Creator = stored.Creator;
                zt.Modifytime = DateTime.Now;
                zt.Modifier = "";
                DBContext.Update<t_rs_sjzt>(zt);
            }

            return zt.Id;
        }


        /// <summary>
        /// 保存联系人信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string SavePhoneUserInfo(PhoneUserInfoDto dto)
        {
            if (dto == null)
            {
                return string.Empty;
            }

            // The Id is settled first and written back to the dto, so the duplicate check below
            // compares against a non-empty Id.
            var Id = dto.Id;
            if (String.IsNullOrEmpty(Id))
            {
                Id = Guid.NewGuid().ToString();
                dto.Id = Id;
            }

            t_rs_phoneuserinfo info;
            bool isAdd = true;
            // The row already holding this phone number, if any, drives both the duplicate check
            // and which insert branch runs below.
            info = DBContext.SqlDapper.GetModel<t_rs_phoneuserinfo>(@"SELECT * from t_rs_phoneuserinfo s where s.Phone = @phone   ", new { phone = dto.Phone });


            if (info != null)
            {
                // A stored row conflicts only when StringHelper reports its Name as not blank and
                // its Id differs from the dto's; any other matching row is replaced below.
                if (!StringHelper.IsNullOrEmptyOrWhiteSpace(info.Name))
                {
                    if (dto.Id != info.Id)
                    {
                        throw new Exception("号码已存在");
                    }
                }
            }
            // The record is written by delete then insert: every row with this phone or this Id is
            // removed first, so the Add below leaves a single row for the number, and an edit that
            // changes the number drops its old row.
            DBContext.SqlDapper.ExecuteCommand(@" delete from t_rs_phoneuserinfo " +
               " where Phone = @phone or id=@Id ", new { phone = dto.Phone, Id = Id });

            // When no row held the number, even an edit is inserted afresh under the dto's Id with
            // new creation fields; isAdd is false in that case and stays true when a row was
            // found.
            if (info == null)
            {
                info = new t_rs_phoneuserinfo()
                {
                    Id = Id,
                };
                isAdd = false;
            }
            info.Imei = dto.IMEI;
            info.Imsi = dto.IMSI;
            info.Lx = dto.OperatorsType;
            info.Lxdh = dto.ContactsPhone;
            info.Lxr = dto.Contacts;
            info.Lxrdz = dto.ContactsAddress;
            info.Name = dto.Name;
            info.Phone = dto.Phone;
            info.Phonetype = dto.PhoneType;
            // Blank Province or City are stored as empty strings, never null.
            info.Province = string.IsNullOrWhiteSpace(dto.Province) ? string.Empty : dto.Province;
            info.City = string.IsNullOrWhiteSpace(dto.City) ? string.Empty : dto.City;
            info.Sj = dto.Sj;
            info.Cardno = dto.CardNo;
            // A blank Attribution keeps the found row's value; a new entity keeps whatever its
            // default is.
            info.Attribution = !String.IsNullOrWhiteSpace(dto.Attribution) ? dto.Attribution : info.Attribution;
            // No prior row for the number: the entity is inserted with fresh creation fields, and
            // only this branch calls UpdatePhoneQCellCoreHandle.
            if (!isAdd)
            {
                info.Createtime = DateTime.Now;
                info.Modifytime = DateTime.Now;
                info.Creator = "";
                info.Modifier = "";
                DBContext.Add<t_rs_phoneuserinfo>(info);
                CachePhoneUserInfo.UpdatePhoneQCellCoreHandle();

            }
            else
            {
                // A row was found by phone: it was deleted above and is inserted again from the
                // loaded entity, keeping that row's Id, Createtime and Creator, even when the
                // found row had a blank name and an Id different from the dto's.
                info.Modifytime = DateTime.Now;
                info.Modifier = "";
                DBContext.Add<t_rs_phoneuserinfo>(info);
            }
            // The cache is refreshed after every completed save, on either branch.
            CachePhoneUserInfo.Update();
            // The returned Id is the found row's Id when the number already existed, which can
            // differ from the Id the dto carried.
            return info.Id;
        }


        #endregion 手机厂商信息
        #endregion 增删查改

        #region 数据实体转换

        /// <summary>
        /// 区号信息实体转换
        /// </summary>
        /// <param name="areaCodeInfo"></param>
        /// <returns></returns>
        public AreaCodeDto AreaCodeInfoMapToDto(t_rs_ctqh areaCodeInfo)
        {
            // A null row yields a dto with default values, which is how the Get...Info methods
            // report a missing Id.
            var dto = new AreaCodeDto();
            if (areaCodeInfo != null)
            {
                dto.Id = areaCodeInfo.Id;
                dto.AreaCode = areaCodeInfo.Qh;
                dto.AreaName = areaCodeInfo.Aux;
                dto.Remark = areaCodeInfo.Sm;
                dto.CreateTime = areaCodeInfo.Createtime;
                dto.Creator = areaCodeInfo.Creator;
                dto.ModifyTime = areaCodeInfo.Modifytime;
                dto.Modifier = areaCodeInfo.Modifier;
            }
            return dto;
        }

        /// <summary>
        /// 基站码信息实体转换
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public JZMDto BaseStationCodeInfoMapToDto(t_rs_jzm info)
        {
            // Same null handling as AreaCodeInfoMapToDto, and the inverse of the field assignments
            // in SaveBaseStationCode.
            var dto = new JZMDto();
            if (info != null)
            {
                dto.Id = info.Id;
                dto.AntennaDirection = info.Dir;
                dto.Name = info.Dm;
                dto.AreaCode = info.Dqqh;
                dto.AntennaHeight = info.Higher;
                dto.BaseType = info.Jzlx;
                dto.Code = info.Jzm;
                dto.Latitude = info.Lat;
                dto.Longitude = info.Lon;
                dto.Type = info.Lx;
                dto.Power = info.Power;
                dto.EffectTime = info.Sj;
                dto.Site = info.Sm;
                dto.AreaName = info.Xqmc;
            }
            return dto;
        }



        /// <summary>
        /// 联系人信息实体转换
        /// </summary>
        /// <param name="phoneUserInfo"></param>
        /// <returns></returns>
        public PhoneUserInfoDto PhoneUserMapToDto(t_rs_phoneuserinfo phoneUserInfo)
        {
            var dto = new PhoneUserInfoDto();
            if (phoneUserInfo != null)
            {
                dto.Id = phoneUserInfo.Id;
                dto.IMEI = phoneUserInfo.Imei;
                dto.IMSI = phoneUserInfo.Imsi;
                dto.OperatorsType = phoneUserInfo.Lx;
                dto.ContactsPhone = phoneUserInfo.Lxdh;
                dto.Contacts = phoneUserInfo.Lxr;
                dto.ContactsAddress = phoneUserInfo.Lxrdz;
                dto.Name = phoneUserInfo.Name;
                dto.Phone = phoneUserInfo.Phone;
                dto.PhoneType = phoneUserInfo.Phonetype;
                dto.Sj = phoneUserInfo.Sj;
                dto.CardNo = phoneUserInfo.Cardno;
                dto.Attribution = phoneUserInfo.Attribution;
            }
            return dto;
        }

        /// <summary>
        /// 特服号信息实体转换
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public TeFuHaoInfoDto TeFuHaoInfoMapToDto(t_rs_tfh info)
        {
            // Inverse of the field assignments in SaveTeFuHaoInfo, plus the creation and
            // modification fields.
            var dto = new TeFuHaoInfoDto();
            if (info != null)
            {
                dto.Id = info.Id;
                dto.Number = info.Tfh;
                dto.CompanyName = info.Sm;
                dto.SourceNumber = info.Extend1;
                dto.Type = info.Extend2;
                dto.Remark = info.Remark;
                dto.CreateTime = info.Createtime;
                dto.Creator = info.Creator;
                dto.ModifyTime = info.Modifytime;
                dto.Modifier = info.Modifier;
            }
            return dto;
        }

        #endregion

        /// <summary>
        /// 获取号码
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public PhoneDto GetPhone(string taskId, string id)
        {
            // id must name an existing t_rs_phone row, since its HM is read right away. The lookup
            // then goes by number within taskId, so the result is the first row GetPhoneByNO finds
            // for that number, not necessarily the row with this id.
            var t_rs_phone = DBContext.FindByID<t_rs_phone>(id);
            return GetPhoneByNO(taskId, t_rs_phone.Hm);
        }



        /// <summary>
        /// Loads the task's phone entry for a number together with its linked persons and owner
        /// list, or returns null when the task has no such number.
        /// </summary>
        public PhoneDto GetPhoneByNO(string taskId, string phone)
        {
            PhoneDto phoneDto = null;
            // PersonID and PhoneUser are comma-separated GROUP_CONCAT lists of the ids and pkeys
            // of persons linked, through t_rs_person_element entries of type PHONE, to any phone
            // row with this number in the task; OwnershipPlace is the ATTRIBUTION of a phone user
            // row with the same number.
            var list = this.DBContext.SqlDapper.GetModelList<PhoneDto>(@"select 
                                    t.Id,
                                    t.TaskId,
                                    t.ISFOLLOW,
                                    (select  GROUP_CONCAT(p.id )  from t_rs_phone t
                                    left join t_rs_person_element b on b.elementtype='PHONE' and t.id=b.elementid 
                                    left join t_rs_person p on b.personid=p.id
                                    where t.HM=@phone and t.taskid=@taskId) PersonID, 
                                    t.IsManual,
                                    t.Remark,
                                    t.HM as PhoneNO,
                                    -- ifnull(t2.Name,t2.nickname) as PhoneUser,
                                (select  GROUP_CONCAT(p.pkey )  from t_rs_phone t
                                left join t_rs_person_element b on b.elementtype='PHONE' and t.id=b.elementid 
                                left join t_rs_person p on b.personid=p.id
                                where t.HM=@phone and t.taskid=@taskId) PhoneUser,
                                        p.ATTRIBUTION as OwnershipPlace,t.Icon
                                        from t_rs_phone t left join t_rs_phoneuserinfo p
                                        on t.hm=p.PHONE
                                        where t.taskid=@taskId and t.HM=@phone",
                                        new
                                        {
                                            phone = phone,
                                            taskId = taskId
                                        });
            // Several rows come back when more than one t_rs_phone row or phone user row shares
            // the number, and only the first is kept; no rows leaves the result null.
            if (list != null && list.Count() > 0)
            {
                phoneDto = list.First();
                // Owners are looked up by number in t_rs_phoneuserinfo through GetPhoneOwners.
                phoneDto.PhoneOwnerList = GetPhoneOwners(phone);//手机号码,号码使用者
            }
            return phoneDto;
        }
        /// <summary>
        /// Loads the task's phone rows whose Id is in list; PersonID and PhoneUser cover only the
        /// persons linked to each row itself, and OwnershipPlace is computed in the database by
        /// GETOWNERSHIPPLACE.
        /// </summary>
        public List<PhoneDto> GetPhoneList(string taskId, List<string> list)
        {
            var personList = this.DBContext.SqlDapper.GetModelList<PhoneDto>(@"select 
                                    t.Id,
                                    t.TaskId,
                                    t.ISFOLLOW,
                                    (select  GROUP_CONCAT(p.id )  from t_rs_phone t2
                                    left join t_rs_person_element b on b.elementtype='PHONE' and t2.id=b.elementid 
                                    left join t_rs_person p on b.personid=p.id
                                    where t2.id=t.id and t2.taskid=@taskid) PersonID,
                                    t.IsManual,
                                    t.Remark,
                                    t.HM as PhoneNO,
                                    GETOWNERSHIPPLACE(t.HM) as OwnershipPlace,
                                    -- ifnull(t2.Name,t2.nickname) as PhoneUser,
                                (select  GROUP_CONCAT(p.pkey )  from t_rs_phone t2
                                left join t_rs_person_element b on b.elementtype='PHONE' and t2.id=b.elementid 
                                left join t_rs_person p on b.personid=p.id
                                where t2.id=t.id and t2.taskid=@taskid) PhoneUser,
                                        t.Icon
                                        from t_rs_phone t
                                        where t.taskid=@taskid and t.id IN @ids",
                                        new
                                        {
                                            ids = list.ToArray(),
                                            taskid = taskId
                                        });
            // All owners are fetched in one query for every number in the result and then matched
            // to rows by number in memory, instead of one query per phone.
            var phoneOwners = GetPhoneOwners(personList.Select(T => T.PhoneNo).ToArray());
            foreach (var item in personList)
            {
                // A number with no phone user rows gets an empty list, not null.
                item.PhoneOwnerList = phoneOwners.Where(T => T.Phone == item.PhoneNo).ToList();
            }
            return personList.ToList();
        }


        /// <summary>
        /// Same shape as GetPhoneList but selected by number, with person lists gathered across all
        /// rows sharing the number in the task; OwnershipPlace is not selected and PhoneOwnerList
        /// is not filled.
        /// </summary>
        public List<PhoneDto> GetPhoneListByPhons(string taskId, List<string> phoneHM)
        {
            return this.DBContext.SqlDapper.GetModelList<PhoneDto>(@"select 
                                    t.Id,
                                    t.TaskId,
                                    t.ISFOLLOW,
                                    (select  GROUP_CONCAT(p.id )  from t_rs_phone t2
                                    left join t_rs_person_element b on b.elementtype='PHONE' and t2.id=b.elementid 
                                    left join t_rs_person p on b.personid=p.id
                                    where t2.HM=t.HM and t2.taskid=@taskid) PersonID,
                                    t.IsManual,
                                    t.Remark,
                                    t.HM as PhoneNO,
                                    -- ifnull(t2.Name,t2.nickname) as PhoneUser,
                                (select  GROUP_CONCAT(p.pkey )  from t_rs_phone t2
                                left join t_rs_person_element b on b.elementtype='PHONE' and t2.id=b.elementid 
                                left join t_rs_person p on b.personid=p.id
                                where t2.HM=t.HM and t2.taskid=@taskid) PhoneUser,
                                        t.Icon
                                        from t_rs_phone t
                                        where t.taskid=@taskid and t.HM IN @ids",
                                      new
                                      {
                                          ids = phoneHM.ToArray(),
                                          taskid = taskId
                                      });
        }

        /// <summary>
        /// 获取指定号码持有者列表
        /// </summary>
        /// <param name="phoneNO"></param>
        /// <returns></returns>
        public List<PhoneOwnerDto> GetPhoneOwners(string phoneNO)
        {
            // Single-number form of the params overload below.
            return GetPhoneOwners(new string[] { phoneNO });
        }

        /// <summary>
        /// Turns every t_rs_phoneuserinfo row whose PHONE is among the given numbers into a
        /// PhoneOwnerDto, so a number with several rows yields several owners.
        /// </summary>
        public List<PhoneOwnerDto> GetPhoneOwners(params string[] phoneNO)
        {
            var result = new List<PhoneOwnerDto>();
            // A null array returns an empty list without querying; an empty array still reaches
            // the query.
            if (phoneNO == null)
            {
                return result;
            }

            var lists = DBContext.SqlDapper.GetModelList<t_rs_phoneuserinfo>(@"select * from t_rs_phoneuserinfo where PHONE in @phoneNo",
            new
            {
                phoneNo = phoneNO
            });
            if (lists != null)
            {
                lists.ForEach(o =>
                {
                    // Source is the name of the 手机用户资料 member of PhoneSourceEnum, the same text
                    // for every owner taken from this table.
                    result.Add(new PhoneOwnerDto()
                    {
                        Phone = o.Phone,
                        Name = o.Name,
                        Id = o.Id,
                        IDCard = o.Cardno,
                        Source = Enum.GetName(typeof(PhoneSourceEnum), Convert.ToInt32(PhoneSourceEnum.手机用户资料))
                    });
                });
            }
            return result;
        }

        /// <summary>
        /// Lists every phone of a task with person data from the v_t_rs_phonepersonid view joined
        /// on number and task; a number without a view row still appears with null PersonID and
        /// PhoneUser, and one with several view rows appears once per row.
        /// </summary>
        public List<PhoneDto> GetTaskPhoneList(string taskId)
        {
            var phoneList = DBContext.SqlDapper.GetModelList<PhoneDto>($@"
                                    select 
                                    t.Id,
                                    t.TaskId,
                                    t.ISFOLLOW,
                                    v.`personid` AS  PersonID,
                                    t.IsManual,
                                    t.Remark,
                                    t.HM as PhoneNO,
                                    -- ifnull(t2.Name,t2.nickname) as PhoneUser,
                                    v.`name` AS  PhoneUser,
                                    t.Icon
                                        from t_rs_phone t 
                                LEFT JOIN v_t_rs_phonepersonid v ON t.HM = v.`elementvalue` AND t.`TASKID` = v.`taskid`
                                        where t.TaskId = @TaskId ", new { TaskId = taskId });

            // Numbers are de-duplicated so each appears once in the IN list of the owner query.
            var phoneNos = phoneList.Select(t => t.PhoneNo).Distinct();
            var phoneOwners = GetPhoneOwners(phoneNos.ToArray());

            phoneList.ForEach(t =>
            {
                // Rows with an empty number are skipped and keep the PhoneOwnerList they were
                // loaded with; every other row gets all owners with a matching number, possibly
                // none.
                if (!string.IsNullOrEmpty(t.PhoneNo))
                {
                    var po = phoneOwners.Where(p => t.PhoneNo == p.Phone);
                    if (po != null)
                        t.PhoneOwnerList = new List<PhoneOwnerDto>(po);
                }
            });

            return phoneList;
        }
    }
}
