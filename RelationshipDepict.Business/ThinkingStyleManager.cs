/*
 * Manages mind-map styles and which style each diagram uses by default, reading and writing
 * through the one injected IMysqlDb context that every method shares. Styles are stored in
 * t_rs_thinkingmapstyle. The link between a diagram, a style type and its chosen style is stored
 * in t_rs_thinkingmapstyledefault. Styles marked IsSystemPreinstall are guarded, so deleting or
 * renaming one raises a WarnningException. Setting a default replaces any earlier link for the
 * same diagram and style type, and deleting a style also removes its default links.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Exceptions;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 导图风格Manager
    /// </summary>
    [IocRegister(typeof(IThinkingStyleManager))]
    public class ThinkingStyleManager : IThinkingStyleManager
    {
        /// <summary>
        /// 数据访问Context
        /// </summary>
        IMysqlDb DBContext;

        /// <summary>
        /// The context arrives through the constructor, matching the IocRegister attribute above.
        /// No method keeps query results between calls, so each call goes back to the database.
        /// </summary>
        public ThinkingStyleManager(IMysqlDb dbContext)
        {
            DBContext = dbContext;
        }

        /// <summary>
        /// 新增导图风格
        /// </summary>
        /// <param name="styleDto">导图风格对象</param>
        public ThinkingMapStyleDto AddStyle(ThinkingMapStyleDto styleDto)
        {
            if (styleDto == null)
            {
                throw new ParameterException("风格数据丢失");
            }
            // Sort is the current row count plus one, not a maximum plus one. With 3 styles
            // stored, the new style gets Sort 4. The caller's Id, Sort and both times are
            // overwritten, so the DTO returned is the one whose values were stored.
            var sql = "select count(1) from t_rs_thinkingmapstyle";
            var maxSort = DBContext.SqlDapper.GetValue<int>(sql);
            styleDto.Sort = maxSort + 1;
            styleDto.Id = Guid.NewGuid().ToString();
            styleDto.CreateTime = DateTime.Now;
            styleDto.ModifyTime = DateTime.Now;
            // The DTO is mapped to the table entity only after its fields are filled, so the
            // inserted row carries the generated Id and times.
            var styleInfo = styleDto.MapTo<t_rs_thinkingmapstyle>();
            DBContext.Add<t_rs_thinkingmapstyle>(styleInfo);

            return styleDto;
        }

        /// <summary>
        /// 应用导图风格
        /// </summary>
        /// <param name="styleId">导图风格ID</param>
        public ThinkingMapStyleDto ApplyStyle(string styleId)
        {
            if (string.IsNullOrEmpty(styleId))
            {
                throw new ParameterException("风格数据丢失");
            }
            // ApplyTime is set on the entity and mapped into the returned DTO before the update is
            // written, so the caller sees the same time that is stored.
            var style = DBContext.FindByID<t_rs_thinkingmapstyle>(styleId);
            style.ApplyTime = DateTime.Now;
            var styleDto = style.MapTo<ThinkingMapStyleDto>();
            DBContext.Update<t_rs_thinkingmapstyle>(style);
            return styleDto;
        }

        /// <summary>
        /// 删除导图风格
        /// </summary>
        /// <param name="styleId">导图风格ID</param>
        public void DeleteStyle(string styleId)
        {
            if (string.IsNullOrEmpty(styleId))
            {
                throw new ParameterException("风格数据丢失");
            }
            // When no style has this Id, no exception is raised. Only the default links that name
            // this StyleId are removed.
            var style = DBContext.SqlDapper.GetModel<t_rs_thinkingmapstyle>("select * from t_rs_thinkingmapstyle " +
                " where Id = @Id", new { Id = styleId });
            if (style != null && style.IsSystemPreinstall)
            {
                throw new WarnningException("系统预设风格不可删除");
            }
            // Default links are deleted before the style itself, so no
            // t_rs_thinkingmapstyledefault row is left naming the removed style.
            DBContext.SqlDapper.ExecuteCommand("DELETE from t_rs_thinkingmapstyledefault WHERE StyleId=@StyleId", new { StyleId = styleId });
            if (style != null)
            {
                DBContext.Delete<t_rs_thinkingmapstyle>(styleId);
            }
        }

        /// <summary>
        /// 获取所有风格集合
        /// </summary>
        /// <returns></returns>
        public List<ThinkingMapStyleDto> GetAllStyleData()
        {
            var styleDatas = DBContext.FindAll<t_rs_thinkingmapstyle>();
            return styleDatas.MapToList<ThinkingMapStyleDto>();
        }

        /// <summary>
        /// 获取指定导图风格
        /// </summary>
        /// <param name="diagramId">画布ID</param>
        /// <param name="styleType">风格类型</param>
        /// <returns></returns>
        public string GetDiagramDefaultStyle(string diagramId, byte styleType)
        {
            if (string.IsNullOrEmpty(diagramId))
            {
                throw new ParameterException("画布数据丢失");
            }
            // Several rows can match one diagram and type, and the first one returned is used.
            // When nothing matches, the method returns an empty string instead of null.
            var styles = DBContext.SqlDapper.GetModelList<t_rs_thinkingmapstyledefault>("select * from t_rs_thinkingmapstyledefault " +
                " where DiagramId = @DiagramId and StyleType= @StyleType", new { DiagramId = diagramId, StyleType = styleType });
            if (styles != null && styles.Count > 0)
            {
                return styles.First().StyleId;
            }
            return "";
        }

        /// <summary>
        /// 修改导图风格名称
        /// </summary>
        /// <param name="styleId">导图风格ID</param>
        /// <param name="styleName">导图风格名称</param>
        public ThinkingMapStyleDto ModifyStyleName(string styleId, string styleName)
        {
            if (string.IsNullOrEmpty(styleId))
            {
                throw new ParameterException("风格数据丢失");
            }
            if (string.IsNullOrEmpty(styleName))
            {
                throw new ParameterException("风格名称不能为空");
            }
            // Unlike DeleteStyle, a missing style here ends in DataNotExistException. The
            // preinstall check runs first and applies only to a row that was found.
            var style = DBContext.SqlDapper.GetModel<t_rs_thinkingmapstyle>("select * from t_rs_thinkingmapstyle " +
                " where Id = @Id", new { Id = styleId });
            if (style != null && style.IsSystemPreinstall)
            {
                throw new WarnningException("系统预设风格不可修改");
            }
            if (style != null)
            {
                style.Name = styleName;
                style.ModifyTime = DateTime.Now;
                DBContext.Update<t_rs_thinkingmapstyle>(style);
                return style.MapTo<ThinkingMapStyleDto>();
            }
            else
            {
                throw new DataNotExistException("风格数据不存在");
            }
        }

        /// <summary>
        /// 设置指定导图风格为默认
        /// </summary>
        /// <param name="diagramId">画布ID</param>
        /// <param name="styleId">导图风格ID</param>
        public void SetDiagramDefaultStyle(string diagramId, string styleId)
        {
            if (string.IsNullOrEmpty(styleId))
            {
                throw new ParameterException("风格数据丢失");
            }
            if (string.IsNullOrEmpty(diagramId))
            {
                throw new ParameterException("画布数据丢失");
            }
            var style = DBContext.SqlDapper.GetModel<t_rs_thinkingmapstyle>("select * from t_rs_thinkingmapstyle " +
                " where Id = @Id", new { Id = styleId });
            if (style == null)
            {
                throw new DataNotExistException("风格数据不存在");
            }
            // The style type is taken from the stored style, not from the caller, so a diagram
            // keeps one link per type. For example, setting a style of type 2 first removes every
            // type 2 link for that diagram, whatever style it named, and then adds the new link.
            var hasDefaultstyles = DBContext.SqlDapper.GetModelList<t_rs_thinkingmapstyledefault>("select * from t_rs_thinkingmapstyledefault " +
                " where DiagramId = @DiagramId and StyleType=@StyleType", new { DiagramId = diagramId, StyleType = style.StyleType });

            if (hasDefaultstyles != null)
            {
                foreach (var defaultStyle in hasDefaultstyles)
                {
                    DBContext.Delete<t_rs_thinkingmapstyledefault>(defaultStyle.Id);
                }
            }
            // Each link gets a fresh Guid, so repeating the call with the same style deletes the
            // row and creates a new one rather than keeping the old Id.
            var defaultStylePair = new t_rs_thinkingmapstyledefault()
            {
                Id = Guid.NewGuid().ToString(),
                StyleId = styleId,
                StyleType = style.StyleType,
                DiagramId = diagramId
            };
            DBContext.Add<t_rs_thinkingmapstyledefault>(defaultStylePair);
        }
    }
}
