/*
 * Holds the stroke settings of a diagram line and merges several selected lines into one common
 * style.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RelationshipDepict.Diagram.Object
{
    public class LineStyles
    {
        /// <summary>
        /// These defaults are also what CreateCommon leaves in place when the inputs disagree.
        /// </summary>
        public Color Stroke { get; set; } = (Color)ColorConverter.ConvertFromString("#56a4e5");
        public double StrokeThickness { get; set; } = 1;
        public string CapType { get; set; } = CapDirection.None.ToString();
        public int StrokeDashArray
        {
            get;
            set;
        }
        public bool HadCap { get; set; } 
        public IList<Point> ConnectionPoints { get; set; }
        /// <summary>
        /// Returns null for an empty sequence. Each of Stroke, StrokeThickness, StrokeDashArray,
        /// CapType and HadCap is copied only when every input shares it; otherwise the default
        /// stays. Example: thicknesses 1 and 2 give 1, the default, not a blend. ConnectionPoints
        /// is never copied and stays null.
        /// </summary>
        public static LineStyles CreateCommon(IEnumerable<LineStyles> lineStyles)
        {
            LineStyles lineStylesP = new LineStyles();
            if (lineStyles.Count() == 0)
            {
                return null;
            }
            if (lineStyles.Select(T => T.Stroke).Distinct().Count() == 1)
            {
                lineStylesP.Stroke = lineStyles.First().Stroke;
            }
            if (lineStyles.Select(T => T.StrokeThickness).Distinct().Count() == 1)
            {
                lineStylesP.StrokeThickness = lineStyles.First().StrokeThickness;
            }
            if (lineStyles.Select(T => T.StrokeDashArray).Distinct().Count() == 1)
            {
                lineStylesP.StrokeDashArray = lineStyles.First().StrokeDashArray;
            }
            if (lineStyles.Select(T => T.CapType).Distinct().Count() == 1)
            {
                lineStylesP.CapType = lineStyles.First().CapType;
            }
            if (lineStyles.Select(T => T.HadCap).Distinct().Count() == 1)
            {
                lineStylesP.HadCap = lineStyles.First().HadCap;
            }
            return lineStylesP;
        }
    }
}
