// Stand-in for the DynamicDataDisplay package (Microsoft.Research.DynamicDataDisplay): the package
// registry here does not serve it. Only the types and members the power-supply windows use.
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A line through the points of a data source, drawn by the ChartPlotter that holds it.
    /// </summary>
    public class LineGraph
    {
        public IPointDataSource DataSource { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }

        /// <summary>
        /// The name shown in the legend.
        /// </summary>
        public string Description { get; set; }
    }
}
