/*
 * Common base for the tile providers. Its constructor calls the virtual InitTileSource, so a
 * subclass override runs before that subclass's own constructor body. Every provider reports a
 * Mercator projection, created anew on each read.
 */
using System;
using Telerik.Windows.Controls.Map;


namespace Miverio.IA.Client.MapSuite.Providers
{
    public class AMapTileProviderBase : TiledProvider, ICloneable
	{

        /// <summary>
        /// 应用Id
        /// </summary>
        string _applicationId = "YOUR_APPLICATION_ID";

        public AMapTileProviderBase()
			: base()
		{
            this.InitTileSource();
        }

		public string ApplicationId
		{
			get
			{
				return this._applicationId;
			}
			set
			{
				this._applicationId = value;
			}
		}


		public override ISpatialReference SpatialReference
		{
			get
			{
				return new MercatorProjection();
			}
		}


		public virtual object Clone()
		{
			return null;
		}

		public virtual void InitTileSource()
		{

		}
	}
}
