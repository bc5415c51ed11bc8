using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 样式规则管理: reads a style's content and gives topics the default style of their level.
    /// </summary>
    public class StyleRuleManager
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        public static StyleRuleManager Instance { get; } = new StyleRuleManager();

        /// <summary>
        /// The style content stored in the dto (JSON, style objects with their type names); null
        /// when the dto or its content is missing.
        /// </summary>
        public StyleContentModel GetStyleData(ThinkingMapStyleDto dto)
        {
            if (string.IsNullOrEmpty(dto?.StyleContent))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<StyleContentModel>(dto.StyleContent, settings);
        }

        public string SerializeStyleData(StyleContentModel content)
        {
            return JsonConvert.SerializeObject(content, settings);
        }

        /// <summary>
        /// A new custom style of the node's kind (a text topic gives a theme style, any other
        /// content a person style) from the styles of each level, keyed by level number.
        /// </summary>
        public ThinkingMapStyleDto CreateStyleData(Dictionary<int, ObjectStyleModel> levelStyles, OrgTeamViewModel node)
        {
            var type = node?.Content is TextInfoModel ? DataEnum.主题 : DataEnum.人员;
            return CreateStyleDto(levelStyles, null, type);
        }

        /// <summary>
        /// A new custom style of the given kind from the styles of each level and the diagram
        /// settings stored under "DiagramStyles".
        /// </summary>
        public ThinkingMapStyleDto CreateDefaultStyleData(Dictionary<int, ObjectStyleModel> levelStyles, Dictionary<string, object> diagram, DataEnum type)
        {
            StyleDiagramModel diagramStyle = null;
            if (diagram != null && diagram.TryGetValue("DiagramStyles", out object value))
            {
                diagramStyle = value as StyleDiagramModel;
            }
            return CreateStyleDto(levelStyles, diagramStyle, type);
        }

        private ThinkingMapStyleDto CreateStyleDto(Dictionary<int, ObjectStyleModel> levelStyles, StyleDiagramModel diagramStyle, DataEnum type)
        {
            var content = new StyleContentModel { StyleDiagram = diagramStyle };
            foreach (var level in levelStyles.OrderBy(T => T.Key))
            {
                content.StyleNodes.Add(new StyleNodeModel
                {
                    Level = level.Value.levelEnum,
                    NodeStyles = level.Value.nodeStyles.ToDictionary(T => T.Key, T => (T.Value as ICopyModel)?.GetDeepCopyData() ?? T.Value),
                    LinkStyles = level.Value.lineStyles.ToDictionary(T => T.Key, T => (T.Value as ICopyModel)?.GetDeepCopyData() ?? T.Value)
                });
            }
            var now = DateTime.Now;
            return new ThinkingMapStyleDto
            {
                Name = "自定义风格" + (ThinkingMapStyleCache.Instance.GetCustomCount(type, false) + 1),
                StyleType = (byte)type,
                StyleContent = SerializeStyleData(content),
                IsSystemPreinstall = false,
                CreateTime = now,
                ModifyTime = now,
                ApplyTime = now
            };
        }

        /// <summary>
        /// Makes the style the diagram's default for its kind.
        /// </summary>
        public void SetDefualtStyleData(string diagramId, string styleId)
        {
            ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(diagramId, styleId);
        }

        /// <summary>
        /// Copies the node styles of the topic's level from the diagram's default theme onto the topic.
        /// </summary>
        public void SetDefaultNodeStyle(OrgTeamViewModel node, string diagramId)
        {
            var content = GetStyleData(ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(diagramId, DataEnum.主题));
            var level = node.Level == NodeLevelEnum.Root || node.Level == NodeLevelEnum.First ? node.Level : NodeLevelEnum.Normal;
            var styleNode = content?.StyleNodes.FirstOrDefault(T => T.Level == level);
            if (styleNode == null)
            {
                return;
            }
            foreach (var style in styleNode.NodeStyles)
            {
                node.Styles[style.Key] = (style.Value as ICopyModel)?.GetDeepCopyData() ?? style.Value;
            }
        }
    }
}
