// Stand-in for SharpVectors' SvgViewbox (not served here): a Viewbox that takes the SVG's Source,
// sizes itself by the width and height the SVG file gives and takes mouse events, but draws no SVG.
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        private Uri _source;

        public Uri Source
        {
            get => _source;
            set
            {
                _source = value;
                Child = value == null ? null : Box(value);
            }
        }

        // pack://siteoforigin:,,,/ is the folder the exe runs from.
        private static Border Box(Uri source)
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                Uri.UnescapeDataString(source.AbsolutePath).TrimStart('/'));
            var svg = XDocument.Load(file).Root;
            return new Border
            {
                Width = double.Parse((string)svg.Attribute("width"), CultureInfo.InvariantCulture),
                Height = double.Parse((string)svg.Attribute("height"), CultureInfo.InvariantCulture),
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Gray,
                BorderThickness = new System.Windows.Thickness(1),
            };
        }
    }
}
