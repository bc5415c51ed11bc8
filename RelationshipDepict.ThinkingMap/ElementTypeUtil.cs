/*
 * Lazily fetches the person element type list from ThinkingMapServiceProxy on first request, maps
 * each item with PersonElementTypeModel.MapToModel, and caches the result in a static list that
 * every later caller receives as the same instance.
 */
using System.Collections.Generic;
using PersonElementTypeModel = RelationshipDepict.Diagram.PersonElementTypeModel;

namespace RelationshipDepict.ThinkingMap
{
    public class ElementTypeUtil
    {
        private static readonly object obj = new object();
        private static List<PersonElementTypeModel> personElementTypes;

        /// <summary>
        /// 获取人物关系类型
        /// </summary>
        public static List<PersonElementTypeModel> GetPersonElementTypeList()
        {
            //防止多线程操作的重复读取调取，使用lock同步锁
            if (personElementTypes == null)
            {
                lock (obj)
                {
                    // Checked again inside the lock so a thread that waited while another thread
                    // loaded the list does not call the service a second time.
                    if (personElementTypes == null)
                    {
                        var dataReuslt = ThinkingMapServiceProxy.Instance.GetPersonElementTypeList();
                        var list = new List<PersonElementTypeModel>();
                        foreach (var item in dataReuslt)
                        {
                            list.Add(PersonElementTypeModel.MapToModel(item));
                        }
                        personElementTypes = list;
                    }
                }
            }
            return personElementTypes;
        }
    }
}
