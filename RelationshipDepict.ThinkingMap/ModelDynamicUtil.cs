/*
 * Lazily builds one shared list that describes dynamic model properties, using double-checked
 * locking on a private lock object. Its single entry maps the key TextSubjectText to the
 * SubjectText property of TextInfoModel. Every caller receives the same list instance, so any
 * change to it is seen by all callers.
 */
using System.Collections.Generic;

namespace RelationshipDepict.ThinkingMap
{
    public static class ModelDynamicUtil
    {
        public static List<ModelDynanmic> GetModelDynanmicList()
        {
            if (modelDynanmicList == null)
            {
                lock (obj)
                {
                    if (modelDynanmicList == null)
                    {
                        modelDynanmicList = new List<ModelDynanmic>() {
                         new ModelDynanmic(){ModelPropertyKey ="TextSubjectText",GetModelProperty="SubjectText",SetModelProperty="SubjectText",IsMultiple=false,IsMust=false,ModelType=typeof(TextInfoModel)},
                        };
                    }
                }

            }
            return modelDynanmicList;
        }

        private static List<ModelDynanmic> modelDynanmicList;
        private static object obj = new object();
    }
}
