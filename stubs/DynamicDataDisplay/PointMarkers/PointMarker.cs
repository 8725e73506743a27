// Stand-in for the DynamicDataDisplay package (Microsoft.Research.DynamicDataDisplay): the package
// registry here does not serve it. PowerApp names this namespace in a using directive without
// using a marker, so only the base type is here to make the namespace exist.
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    /// <summary>
    /// Draws a mark at a point of a graph.
    /// </summary>
    public abstract class PointMarker
    {
        public abstract void Render(DrawingContext dc, Point screenPoint);
    }
}
