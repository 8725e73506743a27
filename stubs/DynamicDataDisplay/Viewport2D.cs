// Stand-in for the DynamicDataDisplay package (Microsoft.Research.DynamicDataDisplay): the package
// registry here does not serve it. Only the types and members the power-supply windows use.
namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// The visible part of a ChartPlotter. The stand-in has no panning or zooming, so the plotter
    /// always shows all of its data.
    /// </summary>
    public class Viewport2D
    {
        private readonly ChartPlotter _plotter;

        public Viewport2D(ChartPlotter plotter)
        {
            _plotter = plotter;
        }

        /// <summary>
        /// Redraws the plotter scaled to the bounds of all its data.
        /// </summary>
        public void FitToView()
        {
            _plotter.InvalidateVisual();
        }
    }
}
