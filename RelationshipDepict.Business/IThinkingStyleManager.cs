using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System.Collections.Generic;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Contract for diagram style presets. AddStyle, ModifyStyleName and ApplyStyle return the
    /// resulting style object, so callers can refresh their view without a second lookup.
    /// GetDiagramDefaultStyle returns the style as a string for one diagram and one byte-sized
    /// style type, while SetDiagramDefaultStyle stores the link by style id alone, with no style
    /// type.
    /// </summary>
    public interface IThinkingStyleManager
    {
        /// <summary>
        /// 添加一个新的样式
        /// </summary>
        /// <param name="styleDto"></param>
        /// <returns></returns>
        ThinkingMapStyleDto AddStyle(ThinkingMapStyleDto styleDto);
        /// <summary>
        /// 删除样式
        /// </summary>
        /// <param name="styleId"></param>
        void DeleteStyle(string styleId);
        /// <summary>
        /// 修改样式名称
        /// </summary>
        /// <param name="styleId"></param>
        /// <param name="styleName"></param>
        /// <returns></returns>
        ThinkingMapStyleDto ModifyStyleName(string styleId, string styleName);
        /// <summary>
        /// 应用样式
        /// </summary>
        /// <param name="styleId"></param>
        /// <returns></returns>
        ThinkingMapStyleDto ApplyStyle(string styleId);
        /// <summary>
        /// 获取所有样式
        /// </summary>
        /// <returns></returns>
        List<ThinkingMapStyleDto> GetAllStyleData();
        /// <summary>
        /// 根据图表Id，样式类型获取样式信息
        /// </summary>
        /// <param name="diagramId">图表Id</param>
        /// <param name="styleType">样式类型</param>
        /// <returns></returns>
        string GetDiagramDefaultStyle(string diagramId, byte styleType);
        /// <summary>
        /// 更新样式
        /// </summary>
        /// <param name="diagramId"></param>
        /// <param name="styleId"></param>
        void SetDiagramDefaultStyle(string diagramId, string styleId);
    }
}
