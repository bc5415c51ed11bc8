// Stand-in for SharpVectors.Converters.SvgViewbox of the outside library SharpVectors (SVG drawn
// in WPF): a plain Viewbox that keeps the Source the program sets and draws nothing.
using System;
using System.Windows.Controls;

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        public Uri Source { get; set; }
    }
}
