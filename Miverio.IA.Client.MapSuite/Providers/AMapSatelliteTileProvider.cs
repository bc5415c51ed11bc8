/*
 * Provides the satellite imagery layer. The inherited constructor calls InitTileSource, which adds
 * one AMapSatelliteTileSource to MapSources. That source answers each tile request with an image
 * URL built from the host number, x, y and zoom. Clone returns a new provider that carries over
 * the current source and the parameters.
 */
using System;
using Telerik.Windows.Controls.Map;


namespace Miverio.IA.Client.MapSuite.Providers
{
    /// <summary>
    /// 卫星图层Provider
    /// </summary>
    public class AMapSatelliteTileProvider : AMapTileProviderBase
	{
		public AMapSatelliteTileProvider()
			: base()
		{
		}

		public override object Clone()
		{
			AMapSatelliteTileProvider provider = new AMapSatelliteTileProvider();
			this.InheritCurrentSource(provider);
			this.InheritParameters(provider);

			return provider;
		}

		public override void InitTileSource()
		{
			AMapSatelliteTileSource tileSource = new AMapSatelliteTileSource();
			this.MapSources.Add(tileSource.UniqueId, tileSource);
		}
	}

	/// <summary>
	/// 卫星图层源
	/// </summary>
	public class AMapSatelliteTileSource : TiledMapSource
	{
		/// <summary>
		/// 卫星图层
		/// http://webst0{s}.is.autonavi.com/appmaptile?style=6&x={x}&y={y}&z={z}
		/// </summary>
		private static readonly string UrlFormat = "http://webst0{0}.is.autonavi.com/appmaptile?style=6&x={1}&y={2}&z={3}";

		public AMapSatelliteTileSource()
			: base(3,18,256, 256)
		{
		}

		public override void Initialize()
		{
			this.RaiseInitializeCompleted();
		}

		protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
		{
            int nCurLevel = ConvertTileToZoomLevel(tileLevel);
            // The host number is 1 + (x + y) % 4; for example, x=0 and y=0 give host 1.
            int nurl = 1 + (tilePositionX + tilePositionY) % 4;

			return new Uri(string.Format(UrlFormat, nurl,
				tilePositionX, tilePositionY, nCurLevel));
        }
    }
}
