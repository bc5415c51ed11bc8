/*
 * Describes one connector point as a mutable record of a name, an offset point, canvas left and
 * top coordinates and a visibility; the constructor sets every value and each property can be
 * changed later.
 */
using System.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 控制点描述
    /// </summary>
    public class ConnectorDescription
    {
  
        /// <summary>
        /// Arguments are stored as given without any checks, so a null name is kept.
        /// </summary>
        public ConnectorDescription( string name,  Point offset, double canvasLeft, double canvasTop, Visibility visibility)
        {
            this.Name = name;
            this.Offset = offset;
            this.CanvasLeft = canvasLeft;
            this.CanvasTop = canvasTop;
            this.Visibility = visibility;
        }
        public string Name
        {
            get;set;
        }

        public Point Offset
        {
            get; set;
        }

        public double CanvasLeft
        {
            get; set;
        }

        public double CanvasTop
        {
            get; set;
        }
        public Visibility Visibility
        {
            get; set;
        }
    }


}
