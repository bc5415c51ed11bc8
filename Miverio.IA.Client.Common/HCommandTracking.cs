namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 埋点记录: what the user did (module, event, operation), published on MessageTokens.ByryingPoint.
    /// </summary>
    public class HCommandTracking
    {
        public string ModuleType { get; set; }

        public string EventOpera { get; set; }

        public string OperaType { get; set; }
    }
}
