/*
 * Deserializes a diagram JSON string into DiagramInfo with a fixed converter list, clears the
 * Files of text node content that has no schedule, and serializes the result back with the same
 * list. Callers reach it through the static Instance, which is created once when the class is
 * first used.
 */
using Miverio.IA.Client.Common;
using Newtonsoft.Json;
using RelationshipDepict.Interface;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 用于DiagramInfo的Json序列化与反序列化
    /// </summary>
    public class DiagramInfoJsonHelper
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static DiagramInfoJsonHelper Instance
        {
            get
            {
                return _Instance;
            }
        }

        private static DiagramInfoJsonHelper _Instance = new DiagramInfoJsonHelper();

        private JsonConverter TextInfoModelConverter = new ContentJsonConverter<TextInfoModel>();
        private JsonConverter OutlineModelConverter = new ContentJsonConverter<OutlineNodeInfoModel>();
        private JsonConverter ManualRelationLinkConverter = new ContentJsonConverter<ManualRelationLink>();

        private ObjectJsonConverter jsonConverter = new ObjectJsonConverter();

        /// <summary>
        /// Json序列化和反序列化转换器
        /// </summary>
        private List<JsonConverter> JsonConverters = new List<JsonConverter>();



        /// <summary>
        /// 构造函数
        /// </summary>
        public DiagramInfoJsonHelper()
        {
            // Both directions of GetRemovedCommonNodeFilesXml use this list, so content written
            // back is handled by the same converters that read it.
            JsonConverters.Add(jsonConverter);
            JsonConverters.Add(TextInfoModelConverter);
            JsonConverters.Add(ManualRelationLinkConverter);
            JsonConverters.Add(OutlineModelConverter);
        }

        /// <summary>
        /// 获取反序列化后文件为通用库中未保存模板文件的xml数据
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public string GetRemovedCommonNodeFilesXml(string json)
        {
            var tempJsonConvert = JsonConverters.ToList();
            var diagramInfo = JsonConvert.DeserializeObject<DiagramInfo>(json, tempJsonConvert.ToArray());
            // Only nodes whose Content is a TextInfoModel with HasSchedule false are selected; if
            // Nodes is null the null-conditional chain skips the clearing and the diagram is
            // serialized back unchanged.
            var tempNode = diagramInfo.Nodes?.Where(p => p.Content is TextInfoModel tmpTextInfo && !tmpTextInfo.HasSchedule);
            tempNode?.ToList()?.ForEach(a => { (a.Content as TextInfoModel).Files = null; });
            var serJson = JsonConvert.SerializeObject(diagramInfo, JsonConverters.ToArray());
            return serJson;
        }
    }
}
