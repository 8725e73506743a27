// Stand-in for the DynamicDataDisplay package (Microsoft.Research.DynamicDataDisplay): the package
// registry here does not serve it. Only the types and members the power-supply windows use; the
// chart is drawn plainly (a frame, one polyline per graph and a legend, no axes).
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay.DataSources;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A chart that draws the line graphs among its Children, scaled to the bounds of all their
    /// points, and redraws when their data changes. Other children (XAML content) are kept but
    /// not drawn.
    /// </summary>
    [ContentProperty("Children")]
    public class ChartPlotter : Control
    {
        #region Fields

        private readonly ObservableCollection<object> _children = new ObservableCollection<object>();
        private readonly Viewport2D _viewport;

        #endregion Fields

        public ChartPlotter()
        {
            Background = Brushes.White;
            _viewport = new Viewport2D(this);
            _children.CollectionChanged += Children_CollectionChanged;
        }

        #region Public

        public ObservableCollection<object> Children
        {
            get { return _children; }
        }

        public Viewport2D Viewport
        {
            get { return _viewport; }
        }

        /// <summary>
        /// Adds a graph of the source's points drawn in the given color and thickness.
        /// </summary>
        public LineGraph AddLineGraph(IPointDataSource pointSource, Color lineColor, double lineThickness, string description)
        {
            var brush = new SolidColorBrush(lineColor);
            brush.Freeze();
            var graph = new LineGraph
            {
                DataSource = pointSource,
                Stroke = brush,
                StrokeThickness = lineThickness,
                Description = description
            };
            _children.Add(graph);
            return graph;
        }

        /// <summary>
        /// Writes the chart as it is shown to a PNG file.
        /// </summary>
        public void SaveScreenshot(string filePath)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(CreateScreenshot()));
            using (FileStream stream = File.Create(filePath))
            {
                encoder.Save(stream);
            }
        }

        public void CopyScreenshotToClipboard()
        {
            Clipboard.SetImage(CreateScreenshot());
        }

        #endregion Public

        #region Private

        /// <summary>
        /// The bounds of all points of the graphs; empty when there are none.
        /// </summary>
        private Rect GetDataBounds()
        {
            Rect bounds = Rect.Empty;
            foreach (LineGraph graph in _children.OfType<LineGraph>())
            {
                if (graph.DataSource == null)
                {
                    continue;
                }
                foreach (Point p in graph.DataSource.GetPoints())
                {
                    bounds.Union(p);
                }
            }
            return bounds;
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (LineGraph graph in e.OldItems.OfType<LineGraph>().Where(g => g.DataSource != null))
                {
                    graph.DataSource.DataChanged -= DataSource_DataChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (LineGraph graph in e.NewItems.OfType<LineGraph>().Where(g => g.DataSource != null))
                {
                    graph.DataSource.DataChanged += DataSource_DataChanged;
                }
            }
            InvalidateVisual();
        }

        private void DataSource_DataChanged(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Draws the graphs scaled from the bounds of their data to the control's size.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            var area = new Rect(RenderSize);
            dc.DrawRectangle(Background, new Pen(Brushes.Gray, 1), area);
            dc.PushClip(new RectangleGeometry(area));

            Rect data = GetDataBounds();
            if (!data.IsEmpty)
            {
                // A single value or a flat line still gets a unit range, centred on it.
                if (data.Width == 0)
                {
                    data = new Rect(data.X - 0.5, data.Y, 1, data.Height);
                }
                if (data.Height == 0)
                {
                    data = new Rect(data.X, data.Y - 0.5, data.Width, 1);
                }
                foreach (LineGraph graph in _children.OfType<LineGraph>().Where(g => g.DataSource != null))
                {
                    Point[] points = graph.DataSource.GetPoints()
                        .Select(p => new Point((p.X - data.X) / data.Width * area.Width,
                                               area.Height - (p.Y - data.Y) / data.Height * area.Height))
                        .ToArray();
                    if (points.Length < 2)
                    {
                        continue;
                    }
                    var geometry = new StreamGeometry();
                    using (StreamGeometryContext ctx = geometry.Open())
                    {
                        ctx.BeginFigure(points[0], false, false);
                        ctx.PolyLineTo(points.Skip(1).ToList(), true, true);
                    }
                    geometry.Freeze();
                    dc.DrawGeometry(null, new Pen(graph.Stroke, graph.StrokeThickness), geometry);
                }
            }

            double y = 4;
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            foreach (LineGraph graph in _children.OfType<LineGraph>())
            {
                var text = new FormattedText(graph.Description ?? string.Empty, CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, graph.Stroke ?? Brushes.Black, pixelsPerDip);
                dc.DrawText(text, new Point(area.Width - text.Width - 8, y));
                y += text.Height;
            }
            dc.Pop();
        }

        /// <summary>
        /// Renders the control through a brush, so its margin and position are not in the image.
        /// </summary>
        private BitmapSource CreateScreenshot()
        {
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(new VisualBrush(this), null, new Rect(0, 0, ActualWidth, ActualHeight));
            }
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(ActualWidth), (int)Math.Ceiling(ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        #endregion Private
    }
}
