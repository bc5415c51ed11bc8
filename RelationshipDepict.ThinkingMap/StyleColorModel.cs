using System.Windows.Media;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 样式颜色: a colour kept for styles, serialised as its ARGB parts.
    /// </summary>
    public class StyleColorModel
    {
        public StyleColorModel()
        {
        }

        public StyleColorModel(Color color)
        {
            A = color.A;
            R = color.R;
            G = color.G;
            B = color.B;
        }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public Color GetColor()
        {
            return Color.FromArgb(A, R, G, B);
        }
    }
}
