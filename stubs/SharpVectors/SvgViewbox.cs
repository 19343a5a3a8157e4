// Stand-in for SharpVectors' SvgViewbox (not served here): a Viewbox that takes the SVG's Source
// and draws nothing.
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        public Uri Source { get; set; }
    }
}
