/*
 * Defines the cache key strings as constants: slash-separated paths grouped under a "system" or
 * "bill" prefix, used as keys or region names for the cache classes.
 */
namespace Miverio.IA.Client.Cache
{
    public class CacheKeysSetting
    {
        public const string DictionaryKey = "system/dictionary";
        public const string DictionaryTypeKey = "system/dictionarytype";
        //数据字典关系
        public const string DictionaryRelationKey = "system/dictionary/relation";
        /// <summary>
        /// 用户信息缓存
        /// </summary>
        public const string UserInfoKey = "system/userinfo";
        public const string UnitKey = "system/unit";
        public const string UnitTypeKey = "system/unittype";


        
        public const string DicBillTemplateType = "bill/billtemplatetype";

    }
}
