/*
 * Keeps an in-process cache of map styles fetched through ThinkingMapServiceProxy, split into a
 * person list and a text list, plus a map of default style Ids for each diagram. Both lists load
 * lazily on first property access: Init fetches every style and passes them to SortList. Later
 * edits go to the service first, then patch the cached lists and re-sort them so preinstalled
 * styles stay ahead of custom ones. Default relations are read from the service for each diagram
 * and fall back to the first preinstalled style. Changes publish StyleListFreshEvent and/or
 * StyleDefaultFreshEvent on MessageEventBus.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;


using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using RelationshipDepict.Interface;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 思维导图样式缓存
    /// </summary>
    public class ThinkingMapStyleCache
    {
        #region 属性

        /// <summary>
        /// One lock object guards three things: creating the singleton, the lazy loading of both
        /// lists, and writes to diagtamDefaultDic in SetDiagramDefaultStyleRelation.
        /// </summary>
        static object obj = new object();

        private static ThinkingMapStyleCache _Instance = null;

        /// <summary>
        /// 实例
        /// </summary>
        public static ThinkingMapStyleCache Instance
        {
            // Double-checked locking. The outer null test skips the lock once the instance exists.
            // The inner test stops two threads that both saw null from each creating an instance.
            get
            {
                //双重锁定
                if (_Instance == null)
                {
                    lock (obj)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new ThinkingMapStyleCache();
                        }
                    }
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 人员样式列表
        /// </summary>
        private List<ThinkingMapStyleDto> _personStyleDtoList;
        /// <summary>
        /// The getter calls Init when its backing field is null. The setter is used by Clear to
        /// assign null, so the next read reloads from the service.
        /// </summary>
        private List<ThinkingMapStyleDto> personStyleDtoList
        {
            get
            {
                if (_personStyleDtoList == null)
                {
                    lock (obj)
                    {
                        if (_personStyleDtoList == null)
                        {
                            // Init assigns both _personStyleDtoList and _textStyleDtoList, so
                            // loading through either property fills both lists at once.
                            Init();
                        }
                    }
                }
                return _personStyleDtoList;
            }
            set
            {
                _personStyleDtoList = value;
            }
        }

        /// <summary>
        /// 文本样式列表
        /// </summary>
        private List<ThinkingMapStyleDto> _textStyleDtoList;
        private List<ThinkingMapStyleDto> textStyleDtoList
        {
            get
            {
                if (_textStyleDtoList == null)
                {
                    lock (obj)
                    {
                        if (_textStyleDtoList == null)
                        {
                            Init();
                        }
                    }
                }
                return _textStyleDtoList;
            }
            set
            {
                _textStyleDtoList = value;
            }
        }

        /// <summary>
        /// Keyed by diagram Id; each value holds that diagram's default person and text style Ids.
        /// SetDiagramDefaultStyleRelation fills it, and ResetDefaultStyle and Delete modify the
        /// stored objects in place.
        /// </summary>
        Dictionary<string, DiagramDefaultStyleRelationModel> diagtamDefaultDic = new Dictionary<string, DiagramDefaultStyleRelationModel>();

        #endregion

        public ThinkingMapStyleCache()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Writes go to the backing fields, not the properties, so Init does not re-enter the
            // lazy getters that call it while they hold the lock.
            var list = ((IMapStyle)(ThinkingMapServiceProxy.Instance)).GetAllStyleData();
            if (list != null)
            {
                SortList(list);
            }
            else
            {
                // When the service returns null, the lists are set to empty rather than left null.
                // The getters then see non-null lists and do not call Init again until Clear
                // resets them.
                _personStyleDtoList = new List<ThinkingMapStyleDto>();
                _textStyleDtoList = new List<ThinkingMapStyleDto>();
            }
        }

        /// <summary>
        /// 樣式排序，系统预制在前，自定义在后
        /// </summary>
        /// <param name="list"></param>
        private void SortList(List<ThinkingMapStyleDto> list = null)
        {
            // Has two modes. Given a list, it rebuilds both caches from it. Without one, it
            // re-sorts the entries already cached. In each list, preinstalled styles come first by
            // ascending Sort, followed by custom styles with the newest CreateTime first.
            List<ThinkingMapStyleDto> styleList;
            //全新加载
            if (list != null)
            {
                _personStyleDtoList = new List<ThinkingMapStyleDto>();
                _textStyleDtoList = new List<ThinkingMapStyleDto>();

                // The preinstalled subset is ordered once, then split by StyleType, so each list
                // keeps Sort order; for example, Sort values 3, 1, 2 end up as 1, 2, 3. In this
                // mode, styles whose StyleType matches neither DataEnum value are not kept.
                styleList = list.Where(t => t.IsSystemPreinstall).OrderBy(t => t.Sort).ToList();
                //人员
                _personStyleDtoList.AddRange(styleList.Where(t => t.StyleType == (byte)DataEnum.人员));
                //文本
                _textStyleDtoList.AddRange(styleList.Where(t => t.StyleType == (byte)DataEnum.主题));
                //自定义
                _personStyleDtoList.AddRange(list.Where(t => !t.IsSystemPreinstall && t.StyleType == (byte)DataEnum.人员).OrderByDescending(t => t.CreateTime));
                // Custom styles go after the preinstalled ones, newest first: styles created at
                // times 10 and 20 are stored as 20, then 10.
                _textStyleDtoList.AddRange(list.Where(t => !t.IsSystemPreinstall && t.StyleType == (byte)DataEnum.主题).OrderByDescending(t => t.CreateTime));
            }
            //局部排序
            else
            {
                // This mode reads the backing fields directly and does not trigger the lazy load.
                List<ThinkingMapStyleDto> persy = _personStyleDtoList.Where(t => t.IsSystemPreinstall).OrderBy(t => t.Sort).ToList();
                List<ThinkingMapStyleDto> texty = _textStyleDtoList.Where(t => t.IsSystemPreinstall).OrderBy(t => t.Sort).ToList();
                //自定义样式
                List<ThinkingMapStyleDto> persyt = _personStyleDtoList.Where(t => !t.IsSystemPreinstall).OrderByDescending(t => t.CreateTime).ToList();
                List<ThinkingMapStyleDto> textyt = _textStyleDtoList.Where(t => !t.IsSystemPreinstall).OrderByDescending(t => t.CreateTime).ToList();

                // The sorted subsets are copied with ToList before the fields are replaced, so
                // building the new lists does not read from the lists being replaced.
                _personStyleDtoList = new List<ThinkingMapStyleDto>();
                _textStyleDtoList = new List<ThinkingMapStyleDto>();

                _personStyleDtoList.AddRange(persy);
                _personStyleDtoList.AddRange(persyt);
                _textStyleDtoList.AddRange(texty);
                _textStyleDtoList.AddRange(textyt);
            }
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public void Clear()
        {
            // Reading the properties here loads the lists first if they are null, then empties
            // them and assigns null through the setters. The next access after Clear fetches
            // everything from the service again.
            personStyleDtoList.Clear();
            personStyleDtoList = null;
            textStyleDtoList.Clear();
            textStyleDtoList = null;
            // Default relations are dropped too, so each diagram's defaults are read from the
            // service again on the next GetDiagramDefaultStyleRelation.
            diagtamDefaultDic.Clear();
        }

        /// <summary>
        /// 樣式名稱修改
        /// </summary>
        /// <param name="styleId">StyleId</param>
        /// <param name="styleName">新样式名称</param>
        /// <returns></returns>
        public ThinkingMapStyleDto ModifyStyleName(string styleId, string styleName)
        {
            // The service is updated first, and the cache is patched only when the service returns
            // a dto. Its Name and ModifyTime are copied onto the cached object rather than
            // replacing it, so anyone holding that object sees the change.
            var dto = ((IMapStyle)(ThinkingMapServiceProxy.Instance)).ModifyStyleName(styleId, styleName);
            //正常修改
            if (dto != null)
            {
                //缓存修改
                ThinkingMapStyleDto mstyle = personStyleDtoList.FirstOrDefault(t => t.Id == dto.Id);
                if (mstyle != null)
                {
                    mstyle.Name = dto.Name;
                    mstyle.ModifyTime = dto.ModifyTime;
                }
                // Both lists are searched because the method is not told which kind the style is.
                mstyle = textStyleDtoList.FirstOrDefault(t => t.Id == dto.Id);
                if (mstyle != null)
                {
                    mstyle.Name = dto.Name;
                    mstyle.ModifyTime = dto.ModifyTime;
                }
            }
            return dto;
        }


        #region 默认样式

        /// <summary>
        /// 重置默认样式(重置默认样式的Id)
        /// </summary>
        /// <param name="diagramId">导图项目</param>
        /// <param name="dataEnum">人员或文本</param>
        public void ResetDefaultStyle(string diagramId, DataEnum dataEnum)
        {
            //缓存
            if (diagtamDefaultDic.TryGetValue(diagramId, out DiagramDefaultStyleRelationModel styleModel))
            {
                // For a diagram already cached, the relation object is updated in place to the
                // first preinstalled style of the given kind, which is the lowest Sort after
                // SortList. It becomes null if no preinstalled style of that kind exists. Any
                // other DataEnum value leaves it unchanged.
                switch (dataEnum)
                {
                    case DataEnum.主题:
                        var tdto = textStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);
                        styleModel.DefaultTextId = tdto?.Id;
                        break;
                    case DataEnum.人员:
                        var pdto = personStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);
                        styleModel.DefaultPersonId = pdto?.Id;
                        break;
                }
            }
            else
            {
                //用户态
                DiagramDefaultStyleRelationModel model = new DiagramDefaultStyleRelationModel { DiagramId = diagramId };
                switch (dataEnum)
                {
                    case DataEnum.主题:
                        var tdto = textStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);
                        model.DefaultTextId = tdto?.Id;
                        break;
                    case DataEnum.人员:
                        var pdto = personStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);
                        model.DefaultPersonId = pdto?.Id;
                        break;
                }
            }
            //消息
            MessageEventBus.Instance.Publish(MessageTokens.StyleDefaultFreshEvent, null);
            MessageEventBus.Instance.Publish(MessageTokens.StyleListFreshEvent, null);
        }

        /// <summary>
        /// 删除样式
        /// </summary>
        /// <param name="styleId"></param>
        public void Delete(string styleId)
        {
            ((IMapStyle)(ThinkingMapServiceProxy.Instance)).DeleteStyle(styleId);
            // The style is removed from both lists after the service call, since its kind is not
            // known here.
            personStyleDtoList.RemoveAll(t => t.Id == styleId);
            textStyleDtoList.RemoveAll(t => t.Id == styleId);

            //删除用户默认样式
            foreach (var kvp in diagtamDefaultDic)
            {
                // Any cached diagram whose default pointed at the deleted Id falls back to the
                // first preinstalled style of that kind. This runs after removal, so the deleted
                // style cannot be picked again. Only the values are modified inside the foreach,
                // not the dictionary's keys.
                if (kvp.Value.DefaultPersonId == styleId)
                {
                    var pdto = personStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);
                    kvp.Value.DefaultPersonId = pdto?.Id;
                }
                if (kvp.Value.DefaultTextId == styleId)
                {
                    var tdto = textStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);
                    kvp.Value.DefaultTextId = tdto?.Id;
                }
            }
            //消息
            MessageEventBus.Instance.Publish(MessageTokens.StyleDefaultFreshEvent, null);
            MessageEventBus.Instance.Publish(MessageTokens.StyleListFreshEvent, null);
        }

        #endregion

        #region 样式列表

        /// <summary>
        /// 保存样式
        /// </summary>
        /// <param name="dto">样式Dto，Id为空表示新増，不为空表示修改</param>
        /// <returns></returns>
        public ThinkingMapStyleDto AddStyle(ThinkingMapStyleDto dto)
        {
            // The returned dto is cached rather than the argument, so the cache holds what the
            // service reports, including its Id. The new style is appended, and SortList then
            // moves it to its place. A new custom style with the latest CreateTime lands right
            // after the preinstalled ones.
            var returndto = ((IMapStyle)(ThinkingMapServiceProxy.Instance)).AddStyle(dto);
            //缓存
            if (returndto != null)
            {
                switch (returndto.StyleType)
                {
                    case (byte)DataEnum.主题:
                        textStyleDtoList.Add(returndto);
                        break;
                    case (byte)DataEnum.人员:
                        personStyleDtoList.Add(returndto);
                        break;
                }
            }
            //完成缓存  发布消息
            SortList();
            MessageEventBus.Instance.Publish(MessageTokens.StyleListFreshEvent, null);

            return returndto;
        }

        /// <summary>
        /// 应用样式
        /// </summary>
        /// <param name="styleId">styleId</param>
        /// <returns></returns>
        public ThinkingMapStyleDto ApplyStyle(string styleId)
        {
            // A null or empty Id returns null without contacting the service.
            if (!string.IsNullOrEmpty(styleId))
            {
                var dto = ((IMapStyle)(ThinkingMapServiceProxy.Instance)).ApplyStyle(styleId);//上传应用记录

                ThinkingMapStyleDto styleDto = null;//缓存的样式
                // The StyleType of the dto the service returns decides which cached list is
                // searched.
                switch (dto.StyleType)
                {
                    case (byte)DataEnum.主题:
                        styleDto = textStyleDtoList.FirstOrDefault(t => t.Id == styleId);
                        break;
                    case (byte)DataEnum.人员:
                        styleDto = personStyleDtoList.FirstOrDefault(t => t.Id == styleId);
                        break;
                }
                if (styleDto != null)
                {
                    // Only ApplyTime changes. SortList orders by Sort and CreateTime, not
                    // ApplyTime, so positions stay as they were, though the list objects are
                    // rebuilt. The event fires only when the style is in the cache.
                    styleDto.ApplyTime = dto.ApplyTime;
                    SortList();
                    //消息
                    MessageEventBus.Instance.Publish(MessageTokens.StyleListFreshEvent, null);
                }
                // Returns the cached object, not the service's dto, or null when the Id is not
                // cached.
                return styleDto;
            }
            return null;
        }

        

        /// <summary>
        /// 根据ID查询对应样式
        /// </summary>
        /// <param name="styleId"></param>
        /// <returns></returns>
        public ThinkingMapStyleDto GetStyleById(string styleId)
        {
            // Searches the person list first, then the text list. Returns null for an empty Id or
            // when neither list has a match.
            ThinkingMapStyleDto dto = null;
            if (string.IsNullOrEmpty(styleId))
            {
                return dto;
            }

            dto = personStyleDtoList.FirstOrDefault(t => t.Id == styleId);

            if (dto == null)
            {
                dto = textStyleDtoList.FirstOrDefault(t => t.Id == styleId);
            }

            return dto;
        }

        /// <summary>
        /// 获取系统默认样式
        /// </summary>
        /// <returns></returns>
        public ThinkingMapStyleDto GetSystemStyle(DataEnum dataEnum)
        {
            // The first preinstalled entry, which is the lowest Sort after SortList. Any other
            // DataEnum value gives null.
            switch (dataEnum)
            {
                case DataEnum.主题:
                    return textStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);

                case DataEnum.人员:
                    return personStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);

                default:
                    return null;
            }
        }

        #endregion

        #region 样式关系

        /// <summary>
        /// 设置导图样式关系
        /// </summary>
        /// <param name="diagramId"></param>
        /// <returns></returns>
        public DiagramDefaultStyleRelationModel SetDiagramDefaultStyleRelation(string diagramId)
        {
            // Two service calls read the stored defaults for text and person. An empty or null
            // answer falls back to the first preinstalled style of that kind, which itself is null
            // if none exists.
            var textStyleId = ((IMapStyle)(ThinkingMapServiceProxy.Instance)).GetDiagramDefaultStyle(diagramId, (byte)DataEnum.主题);
            var personStyleId = ((IMapStyle)(ThinkingMapServiceProxy.Instance)).GetDiagramDefaultStyle(diagramId, (byte)DataEnum.人员);

            if (string.IsNullOrEmpty(textStyleId))
            {
                //没有用户的取系统的
                var dto = textStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);

                textStyleId = dto?.Id;
            }
            if (string.IsNullOrEmpty(personStyleId))
            {
                var dto = personStyleDtoList.FirstOrDefault(t => t.IsSystemPreinstall);

                personStyleId = dto?.Id;
            }

            // A new relation object is built and stored each time. Objects returned earlier for
            // this diagram are no longer the ones ResetDefaultStyle and Delete update.
            lock (obj)
            {
                if (!diagtamDefaultDic.ContainsKey(diagramId))
                {
                    diagtamDefaultDic.Add(diagramId, new DiagramDefaultStyleRelationModel { DiagramId = diagramId, DefaultPersonId = personStyleId, DefaultTextId = textStyleId });
                }
                else
                {
                    diagtamDefaultDic[diagramId] = new DiagramDefaultStyleRelationModel { DiagramId = diagramId, DefaultPersonId = personStyleId, DefaultTextId = textStyleId };
                }
            }

            return diagtamDefaultDic[diagramId];
        }

        /// <summary>
        /// 获取导图样式关系
        /// </summary>
        /// <param name="diagramId"></param>
        /// <returns></returns>
        public DiagramDefaultStyleRelationModel GetDiagramDefaultStyleRelation(string diagramId)
        {
            // An empty Id returns null. A cached relation is returned as is; otherwise it is
            // loaded from the service and cached through SetDiagramDefaultStyleRelation.
            if (string.IsNullOrEmpty(diagramId))
            {
                return null;
            }

            if (diagtamDefaultDic.TryGetValue(diagramId, out DiagramDefaultStyleRelationModel model))
            {
                return model;
            }

            return SetDiagramDefaultStyleRelation(diagramId);
        }

        /// <summary>
        /// 获取导图默认样式
        /// </summary>
        /// <param name="diagramId"></param>
        /// <returns></returns>
        public ThinkingMapStyleDto GetDiagramDefaultStyle(string diagramId, DataEnum dataEnum)
        {
            // Resolves the relation's stored Id to the cached style object. Returns null when that
            // Id is not in the list or the kind is neither DataEnum.主题 nor DataEnum.人员.
            var defaultStyleModel = GetDiagramDefaultStyleRelation(diagramId);

            switch (dataEnum)
            {
                case DataEnum.主题:
                    var dto = textStyleDtoList.FirstOrDefault(t => t.Id == defaultStyleModel.DefaultTextId);
                    if (dto != null)
                    {
                        return dto;
                    }
                    break;

                case DataEnum.人员:
                    var dto2 = personStyleDtoList.FirstOrDefault(t => t.Id == defaultStyleModel.DefaultPersonId);
                    if (dto2 != null)
                    {
                        return dto2;
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// 设置导图默认样式
        /// </summary>
        /// <param name="diagramId"></param>
        /// <returns></returns>
        public void SetDiagramDefaultStyle(string diagramId, string styleId)
        {
            ((IMapStyle)(ThinkingMapServiceProxy.Instance)).SetDiagramDefaultStyle(diagramId, styleId);
            // After the service stores the choice, the relation is read back from the service
            // rather than set locally, so the cache holds what the service reports, with the
            // preinstalled fallback.
            SetDiagramDefaultStyleRelation(diagramId);
        }

        #endregion

        /// <summary>
        /// 根据栏位获取样式
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="dataEnum"></param>
        /// <returns></returns>
        public List<ThinkingMapStyleDto> GetStyleByIndex(int startIndex, int endIndex, DataEnum dataEnum)
        {    
            // Returns an inclusive index range over custom styles only, in cached order (newest
            // first). With 5 custom text styles, startIndex 3 and endIndex 10 give the items at
            // indexes 3 and 4. A startIndex of 5 fails the Count - 1 check (4 < 5) and gives an
            // empty list.
            if (startIndex < 0 || endIndex < 0)
            {
                return new List<ThinkingMapStyleDto>();
            }
            if (startIndex > endIndex)
            {
                return new List<ThinkingMapStyleDto>();
            }

            switch (dataEnum)
            {
                case DataEnum.主题:
                    var temp = textStyleDtoList.Where(t => !t.IsSystemPreinstall).ToList();
                    if (temp.Count - 1 < startIndex)
                    {
                        return new List<ThinkingMapStyleDto>();
                    }
                    return temp.Where((t, index) => startIndex <= index && index <= endIndex).ToList();

                case DataEnum.人员:
                    var temp2 = personStyleDtoList.Where(t => !t.IsSystemPreinstall).ToList();
                    if (temp2.Count - 1 < startIndex)
                    {
                        return new List<ThinkingMapStyleDto>();
                    }
                    return temp2.Where((t, index) => startIndex <= index && index <= endIndex).ToList();

                default:
                    return new List<ThinkingMapStyleDto>();
            }
        }

        /// <summary>
        /// 获取样式列表
        /// </summary>
        /// <param name="dataEnum"></param>
        /// <returns></returns>
        public List<ThinkingMapStyleDto> GetDefaultStyles(DataEnum dataEnum)
        {
            switch (dataEnum)
            {
                case DataEnum.主题:
                    // Returns a new list of the preinstalled styles in Sort order. Changing the
                    // list does not change the cache, but the items are the cached objects
                    // themselves.
                    return textStyleDtoList.Where(t => t.IsSystemPreinstall).ToList();

                case DataEnum.人员:
                    return personStyleDtoList.Where(t => t.IsSystemPreinstall).ToList();

                default:
                    return new List<ThinkingMapStyleDto>();
            }
        }

        /// <summary>
        /// 获取样式数量
        /// </summary>
        /// <param name="dataEnum"></param>
        /// <param name="IsSystemPreinstall">true系统,false自定义</param>
        /// <returns></returns>
        public int GetCustomCount(DataEnum dataEnum, bool IsSystemPreinstall)
        {
            // Counts preinstalled styles when the flag is true and custom styles when it is false.
            // Any other DataEnum value gives 0. The count of custom styles is the size of the
            // range GetStyleByIndex pages through.
            switch (dataEnum)
            {
                case DataEnum.主题:
                    return textStyleDtoList.Count(t => t.IsSystemPreinstall == IsSystemPreinstall);
                case DataEnum.人员:
                    return personStyleDtoList.Count(t => t.IsSystemPreinstall == IsSystemPreinstall);

                default:
                    return 0;
            }
        }
    }
}
