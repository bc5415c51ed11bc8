/*
 * Declares the thinking-map message tokens as static read-only fields of MessageTokens. Each field
 * is built once, when the type is initialized, from a fixed Guid literal. Every reference to a
 * field in the process therefore gets the same instance, and the value is the same on every run.
 */
using Miverio.IA.Client.Navigation;
using System;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 导图消息定义: the thinking-map tokens of MessageTokens (the class stands in Miverio.IA.Client.Windows; this part needs it partial).
    /// </summary>
    public partial class MessageTokens
    {
        /// <summary>
        /// Guid.Parse runs during type initialization, so a malformed literal in any field would
        /// make the first use of any MessageTokens member throw.
        /// </summary>
        public static readonly MessageToken AddAttachFileEvent = new MessageToken(Guid.Parse("64f0d6a8-7646-4665-8447-809d96bee40d"));
        public static readonly MessageToken AddQuoteComplete = new MessageToken(Guid.Parse("689c987f-78b0-4bdc-b06f-46c14ab9a38e"));
        public static readonly MessageToken AddSynergyRoleComplete = new MessageToken(Guid.Parse("8035008a-da14-44b4-922b-4202295a7e48"));
        public static readonly MessageToken CloseTabItem = new MessageToken(Guid.Parse("0778a053-b8d8-45e6-9025-a17798bb3bce"));
        public static readonly MessageToken DeleteAttachFileEvent = new MessageToken(Guid.Parse("9c5fb05d-4e86-4255-ad16-1ca6b2f18044"));
        public static readonly MessageToken DeleteDiagramComplete = new MessageToken(Guid.Parse("67d00d5f-f78a-4561-8754-9c40e29e6d97"));
        public static readonly MessageToken DeleteFailFileEvent = new MessageToken(Guid.Parse("e7f04b6b-3405-4a2b-a784-b6c6cbd09456"));
        public static readonly MessageToken DeleteSnycUser = new MessageToken(Guid.Parse("6267635d-897b-4b53-89a8-554e8ee2b8c1"));
        public static readonly MessageToken DynamicSelectedEvent = new MessageToken(Guid.Parse("ffa726db-dae0-436d-8639-3697738838c5"));
        public static readonly MessageToken LightMessageEvent = new MessageToken(Guid.Parse("59491439-38bd-4127-b7a2-9ed0b7aa26fe"));
        public static readonly MessageToken LocalScheduleChanged = new MessageToken(Guid.Parse("7d0b0e27-af4d-4966-a3bd-2d0a1f2831ed"));
        public static readonly MessageToken NewTabItem = new MessageToken(Guid.Parse("5bfc0d25-f45f-4d52-a272-1d6a3f780dcd"));
        public static readonly MessageToken PublishComplete = new MessageToken(Guid.Parse("1931ff2d-a046-49d8-a0e4-ae139078a0b8"));
        public static readonly MessageToken ReLoadSnergyPanelData = new MessageToken(Guid.Parse("ed408c34-3cb1-4e37-947f-6c2e715b5b5c"));
        public static readonly MessageToken ReNameCopyChar = new MessageToken(Guid.Parse("3eddad90-08af-4348-bd45-00d91acf58df"));
        public static readonly MessageToken RefreshSnerypData = new MessageToken(Guid.Parse("16a6b0d5-91c3-4e2a-ad61-f24e7c7292a6"));
        public static readonly MessageToken RefreshTemplateListEvent = new MessageToken(Guid.Parse("99d4ba95-7101-4ee4-b946-30b7c8deb205"));
        public static readonly MessageToken ReleaseComplete = new MessageToken(Guid.Parse("784a1e81-9b69-4ba0-8d90-efedcf33757d"));
        public static readonly MessageToken SaveDiagramComplete = new MessageToken(Guid.Parse("eb8da660-ead7-4f24-aea7-ca994c74ed27"));
        public static readonly MessageToken SearchSchedule = new MessageToken(Guid.Parse("7453180d-8f2b-4a6a-a490-b5c77492eb81"));
        public static readonly MessageToken ShowMask = new MessageToken(Guid.Parse("c0b6271a-7838-41f9-8dd6-109a448cb70b"));
        public static readonly MessageToken StyleDefaultFreshEvent = new MessageToken(Guid.Parse("2703bebe-b5ae-4e4b-be9f-7d9cb1b131d1"));
        /// <summary>
        /// Fields are kept in ordinal name order, and each holds a distinct Guid literal; a new
        /// token added with an unused literal keeps every message identifier distinct.
        /// </summary>
        public static readonly MessageToken StyleListFreshEvent = new MessageToken(Guid.Parse("d1b48a6b-1392-4f98-82b0-63043f4b4aa2"));
    }
}
