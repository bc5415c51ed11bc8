/*
 * Declares shared MessageToken instances, each built from a Guid, so senders and receivers that
 * use the same static field refer to the same channel. Tokens built with Guid.NewGuid() get a new
 * value on every run and can only be matched within one process. Those parsed from fixed Guid
 * strings keep the same value across runs.
 */
using Miverio.IA.Client.Navigation;
using System;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 各种消息传递消息定义。
    /// </summary>
    public partial class MessageTokens
    {
        //数据导入--更新数据模板
        public static readonly MessageToken UpdateDataTemplate = new MessageToken(Guid.NewGuid());
        //数据导入--预览中添加列映射
        public static readonly MessageToken AddMapHeader = new MessageToken(Guid.NewGuid());
        //公民个人信息刷新
        public static readonly MessageToken RefreshurFromImportData = new MessageToken(Guid.Parse("369c4e8e-9ab4-45d8-b73d-b3cdb3e2ec04"));

        public static readonly MessageToken CustomImportData = new MessageToken(Guid.Parse("2aafe227-0aae-402b-a95c-f8325b2b7a4b"));

        /// <summary>
        /// CustomTemplateData and StartAnalysis use Guid strings that differ only in their last
        /// digit; they are still two distinct values.
        /// </summary>
        public static readonly MessageToken CustomTemplateData = new MessageToken(Guid.Parse("4627e88c-bf8f-11eb-afa9-f44d30b44070"));

        /// <summary>
        /// 导入—归档，
        /// </summary>
        public static readonly MessageToken RefreshurveyArchiveManage = new MessageToken(Guid.Parse("e25f0afa-0c7e-4cee-9e4a-897b5103dc12"));

        /// <summary>
        /// 布控预警
        /// </summary>
        public static readonly MessageToken RefreshurappearanceData = new MessageToken(Guid.Parse("58240205-bc83-4a6b-bc89-1ee7aaab82f3"));

        /// <summary>
        ///  AddTargetEvent
        /// </summary>
        public static readonly MessageToken AddTargetEvent = new MessageToken(Guid.Parse("fa7dd97a-1c98-4857-b7b0-4d6d4e899562"));

        /// <summary>
        /// 开始研判
        /// </summary>
        public static readonly MessageToken StartAnalysis = new MessageToken(Guid.Parse("4627e88c-bf8f-11eb-afa9-f44d30b44071"));

        /// <summary>
        /// 删除人员信息
        /// </summary>
        public static readonly MessageToken DeletePersonObjectEvent = new MessageToken(Guid.Parse("63e0aa8b-1f8a-4588-bfc0-8d864e5c3ad8"));

        /// <summary>
        /// 操作埋点（使用记录）
        /// </summary>
        public static readonly MessageToken ByryingPoint = new MessageToken(Guid.NewGuid());

        //地图数据
        public static readonly MessageToken DataToMap = new MessageToken(Guid.NewGuid());
        //社区关系图导出PDF开始、结束
        public static readonly MessageToken CommunityDiagramPDFExportStart = new MessageToken(Guid.NewGuid());
        /// <summary>
        /// Start and finish are separate tokens, so a listener can subscribe to either phase alone.
        /// </summary>
        public static readonly MessageToken CommunityDiagramPDFExportFinish = new MessageToken(Guid.NewGuid());
        //数据模型变更
        public static readonly MessageToken ModelDataChangeEvent = new MessageToken(Guid.NewGuid());
        //数据变更刷新
        public static readonly MessageToken RefreshurFromDataChanged = new MessageToken(Guid.NewGuid());
        //标签变更、标签筛选变更、标签撤销重做
        public static readonly MessageToken TagChangeEvent = new MessageToken(Guid.NewGuid());
        public static readonly MessageToken TagFilterChangeEvent = new MessageToken(Guid.NewGuid());
        public static readonly MessageToken TagRedoUndoEvent = new MessageToken(Guid.NewGuid());
    }
}
