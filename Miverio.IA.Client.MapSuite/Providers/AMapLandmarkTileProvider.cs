/*
 * Adds an annotation tile layer to the map control. Building the provider runs InitTileSource
 * through the base constructor, which stores one AMapLandmarkTileSource in MapSources, keyed by
 * its UniqueId. The control then asks that source for each tile address. Clone makes a new
 * provider, which already has its own source, and copies the current source and the parameters
 * across.
 */
using System;
using Telerik.Windows.Controls.Map;


namespace Miverio.IA.Client.MapSuite.Providers
{
    /// <summary>
    /// 高德矢量路网注记图层
    /// </summary>
    public class AMapLandmarkTileProvider : AMapTileProviderBase
	{
		public AMapLandmarkTileProvider()
			: base()
		{
		}

		public override object Clone()
		{
			AMapLandmarkTileProvider provider = new AMapLandmarkTileProvider();
			this.InheritCurrentSource(provider);
			this.InheritParameters(provider);

			return provider;
		}

		public override void InitTileSource()
		{
			AMapLandmarkTileSource tileSource = new AMapLandmarkTileSource();
			this.MapSources.Add(tileSource.UniqueId, tileSource);
		}
	}

	/// <summary>
	/// 高德矢量路网注记图层源
	/// </summary>
	public class AMapLandmarkTileSource : TiledMapSource
	{
        /// <summary>
        /// 矢量路网注记图层
        /// 
        /// 图层访问地址：
        /// http://wprd0{s}.is.autonavi.com/appmaptile?lang=zh_cn&size=1&style=8&x={x}&y={y}&z={z}&scl=1&ltype=4
        /// </summary>
        private static readonly string UrlFormat = "https://wprd0{0}.is.autonavi.com/appmaptile?lang=zh_cn&size=1&style=8&x={1}&y={2}&z={3}&scl=1&ltype=4";

		public AMapLandmarkTileSource()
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
            // Picks a subdomain from 1 to 4 from the tile position; for example, x=5 and y=2 give
            // 1 + 7 % 4 = 4.
            int nurl = 1 + (tilePositionX + tilePositionY) % 4;

            return new Uri(string.Format(UrlFormat,
                nurl, tilePositionX, tilePositionY, nCurLevel));

        }
    }
}
