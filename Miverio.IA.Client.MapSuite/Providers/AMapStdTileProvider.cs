/*
 * Provides the standard street map layer. When the provider is built, the base constructor invokes
 * InitTileSource, so MapSources holds one AMapStdTileSource keyed by its UniqueId. The control
 * fetches each tile through that source's GetTile. Clone creates another provider and copies the
 * current source and the parameters into it.
 */
using System;
using Telerik.Windows.Controls.Map;


namespace Miverio.IA.Client.MapSuite.Providers
{
    /// <summary>
    /// 标准地图图层Provider
    /// </summary>
    public class AMapStdTileProvider : AMapTileProviderBase
	{
		public AMapStdTileProvider()
			: base()
		{
		}

		public override object Clone()
		{
			AMapStdTileProvider provider = new AMapStdTileProvider();
			this.InheritCurrentSource(provider);
			this.InheritParameters(provider);

			return provider;
		}

		public override void InitTileSource()
		{
			AMapStdTileSource tileSource = new AMapStdTileSource();
			this.MapSources.Add(tileSource.UniqueId, tileSource);
		}
	}

	/// <summary>
	/// 标准地图图层源
	/// </summary>
	public class AMapStdTileSource : TiledMapSource
	{
		/// <summary>
		/// 标准地图图层
		/// http://webrd0{s}.is.autonavi.com/appmaptile?lang=zh_cn&size=1&scale=1&style=8&x={x}&y={y}&z={z}
		/// </summary>
		private static readonly string UrlFormat = "http://webrd0{0}.is.autonavi.com/appmaptile?lang=zh_cn&size=1&scale=1&style=8&x={1}&y={2}&z={3}";

		public AMapStdTileSource()
			: base(3,18,256, 256)
		{
		}

		public override void Initialize()
		{
			// Nothing needs loading, so the source reports itself ready at once.
			this.RaiseInitializeCompleted();
		}

		protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
		{
            int nCurLevel = ConvertTileToZoomLevel(tileLevel);
            // For example, x=2 and y=5 select host 1 + 7 % 4 = 4.
            int nurl = 1 + (tilePositionX + tilePositionY) % 4;

            return new Uri(string.Format(UrlFormat, nurl,
                tilePositionX, tilePositionY, nCurLevel));

        }
    }
}
