/*
 * Reads dictionary entries, dictionary types and key-based system settings through the database
 * context given to the constructor, and saves settings. Dictionary rows become DTOs with integer
 * flags turned into booleans. A setting is saved as an insert or an update depending on whether a
 * row with its Key already exists.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(ISettingManager), LifeStyle.Singleton, ComponentType = IocComponentType.DefaultComponent)]
    public class SettingsManager : ISettingManager
    {
        IMysqlDb DBContext;
        public SettingsManager(IMysqlDb dbContext)
        {
            this.DBContext = dbContext;
        }

        /// <summary>
        /// 获取字典表信息
        /// </summary>
        /// <returns></returns>
        public List<DictionaryInfoDto> GetAllDictionary()
        {
            List<t_sys_dictionary> list = DBContext.FindAll<t_sys_dictionary>();
            List<DictionaryInfoDto> result = new List<DictionaryInfoDto>();
            list.ForEach(t =>
            {
                result.Add(new DictionaryInfoDto()
                {
                    Id = t.Id,
                    Sort = t.Sort,
                    IsEnabled = t.Isenabled == 0 ? false : true,
                    IsUse = t.Isuse == 0 ? false : true,
                    Name = t.Name,
                    Remark = t.Remark,
                    TypeID = t.Type_id,
                    TypeName = "",
                });
            });
            return result;
        }

        /// <summary>
        /// 获取所有字典类型信息
        /// </summary>
        /// <returns></returns>
        public List<DictionaryTypeDto> GetAllDictionaryType()
        {
            List<t_sys_dictionary_type> list = DBContext.FindAll<t_sys_dictionary_type>();
            return AutoMapperHelper.MapToList<DictionaryTypeDto>(list);
        }

        public SystemSettingDto GetSetting(string key)
        {
            // Loads every setting and keeps the first whose Key matches exactly; with no match,
            // FirstOrDefault gives null, and that null is what MapTo receives.
            return DBContext.FindAll<t_sys_setting>().Where(T => T.Key == key).FirstOrDefault().MapTo<SystemSettingDto>();
        }

        public bool SaveSetting(SystemSettingDto dto)
        {
            if (dto == null)
                throw new Exception("数据不能为空");
            if (string.IsNullOrEmpty(dto.Key))
                throw new Exception("待存数据关键字不能为空");
            // A blank Id gets a fresh GUID before either lookup, so FindByID always receives an
            // Id.
            if (string.IsNullOrEmpty(dto.Id))
                dto.Id = Guid.NewGuid().ToString();
            t_sys_setting sModel = DBContext.FindByID<t_sys_setting>(dto.Id);
            t_sys_setting tModel = DBContext.SqlDapper.GetModel<t_sys_setting>("SELECT * FROM t_sys_setting t where t.`KEY`=@Key", new { Key = dto.Key });
            // The Key decides insert or update. When no row has this key but the Id already
            // belongs to another row, a new GUID keeps the insert from reusing that Id.
            if (tModel == null)
            {
                if (sModel != null)
                    dto.Id = Guid.NewGuid().ToString();
                DBContext.Add(dto.MapTo<t_sys_setting>());
            }
            else
            {
                // The existing row's Id replaces the caller's, and the DTO is changed in place.
                // For example, a DTO with Id "a" whose key sits on row "b" updates row "b".
                if (tModel.Id != dto.Id)
                {
                    dto.Id = tModel.Id;
                }

                DBContext.Update(dto.MapTo<t_sys_setting>());
            }

            // Reaching this line means no exception was thrown, so success is reported as true.
            return true;
        }
    }
}
