// Stand-in for SharpVectors.Converters.SvgCanvas of the outside library SharpVectors (SVG drawn
// in WPF): a plain Canvas that the program finds in icon templates and places in a Viewbox; it
// draws nothing.
using System.Windows.Controls;

namespace SharpVectors.Converters
{
    public class SvgCanvas : Canvas
    {
    }
}
