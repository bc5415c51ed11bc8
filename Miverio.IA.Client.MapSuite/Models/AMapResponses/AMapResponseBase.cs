namespace Miverio.IA.Client.MapSuite.Models.AMapResponses
{
    /// <summary>
    /// 高德服务应答的公共部分：status 为 "1" 表示成功，infocode 见 <see cref="AMapInfoCode"/>
    /// </summary>
    public class AMapResponseBase
    {
        public string status { get; set; }

        public string info { get; set; }

        public string infocode { get; set; }
    }
}
