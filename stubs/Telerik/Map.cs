// Stands in for the map types of Telerik UI for WPF (Telerik.Windows.Controls.Map: Location, ISpatialReference,
// MercatorProjection, TiledProvider, TiledMapSource): plain stand-ins with only the members the program uses.
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>A geographic point in degrees.</summary>
    public struct Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    /// <summary>The projection a map provider draws its tiles in.</summary>
    public interface ISpatialReference
    {
    }

    /// <summary>The spherical Mercator projection of web map tiles.</summary>
    public class MercatorProjection : ISpatialReference
    {
    }

    /// <summary>A source of map tiles, one image per level and tile position.</summary>
    public abstract class TiledMapSource
    {
        private readonly int tileWidth;

        protected TiledMapSource(int minZoomLevel, int maxZoomLevel, int tileWidth, int tileHeight)
        {
            this.tileWidth = tileWidth;
        }

        public string UniqueId { get; } = Guid.NewGuid().ToString();

        public event EventHandler InitializeCompleted;

        public abstract void Initialize();

        protected void RaiseInitializeCompleted()
        {
            InitializeCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The tile level counts the tile's own size: level = zoom + log2(tile width).</summary>
        protected int ConvertTileToZoomLevel(int tileLevel)
        {
            return tileLevel - (int)Math.Round(Math.Log(tileWidth, 2));
        }

        protected abstract Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY);
    }

    /// <summary>A map provider that draws from one of its tile sources.</summary>
    public abstract class TiledProvider
    {
        private string currentSourceId;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        protected TiledProvider()
        {
        }

        protected Dictionary<string, TiledMapSource> MapSources { get; } = new Dictionary<string, TiledMapSource>();

        public abstract ISpatialReference SpatialReference { get; }

        /// <summary>Gives the other provider the source this one draws from (the first one added unless chosen).</summary>
        protected void InheritCurrentSource(TiledProvider provider)
        {
            var id = currentSourceId;
            if (id == null)
            {
                foreach (var key in MapSources.Keys)
                {
                    id = key;
                    break;
                }
            }
            if (id != null && MapSources.TryGetValue(id, out var source))
            {
                provider.MapSources[id] = source;
                provider.currentSourceId = id;
            }
        }

        protected void InheritParameters(TiledProvider provider)
        {
            foreach (var pair in parameters)
            {
                provider.parameters[pair.Key] = pair.Value;
            }
        }
    }
}
