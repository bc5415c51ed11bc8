/*
 * Provides the road network tile layer. The base constructor calls InitTileSource, which registers
 * a single AMapRoadTileSource under its UniqueId, and the map control requests tile addresses from
 * that source. Clone copies the current source selection and the parameters onto a newly built
 * provider.
 */
using System;
using Telerik.Windows.Controls.Map;


namespace Miverio.IA.Client.MapSuite.Providers
{
    /// <summary>
    /// 离线路网Provider
    /// </summary>
    public class AMapRoadTileProvider : AMapTileProviderBase
	{
		public AMapRoadTileProvider()
			: base()
		{
		}

		public override object Clone()
		{
			AMapRoadTileProvider provider = new AMapRoadTileProvider();
			this.InheritCurrentSource(provider);
			this.InheritParameters(provider);

			return provider;
		}

		public override void InitTileSource()
		{
			AMapRoadTileSource tileSource = new AMapRoadTileSource();
			this.MapSources.Add(tileSource.UniqueId, tileSource);
		}
	}

	/// <summary>
	/// 离线路网图层源
	/// </summary>
	public class AMapRoadTileSource : TiledMapSource
	{
		/// <summary>
		/// 离线路网图层
		/// http://wprd0{s}.is.autonavi.com/appmaptile?x={x}&y={y}&z={z}&lang=zh_cn&size=1&scl=1&style=8&ltype=11
		/// </summary>
		private static readonly string UrlFormat = "http://wprd0{0}.is.autonavi.com/appmaptile?x={1}&y={2}&z={3}&lang=zh_cn&size=1&scl=1&style=8&ltype=11";

		public AMapRoadTileSource()
			: base(3,18,256, 256)
		{
		}

		public override void Initialize()
		{
			this.RaiseInitializeCompleted();
		}

		protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
		{
			// ConvertTileToZoomLevel maps the control's tile level to the z value that goes into
			// the URL.
			int nCurLevel = ConvertTileToZoomLevel(tileLevel);
			// Rotates over four hosts by x+y, so neighbouring tiles go to different hosts; for
			// example, x=3 and y=3 give 1 + 6 % 4 = 3.
			int nurl = 1 + (tilePositionX + tilePositionY) % 4;

			return new Uri(string.Format(UrlFormat,
				nurl, tilePositionX, tilePositionY, nCurLevel));

		}
	}
}
