// Stand-in for the DynamicDataDisplay package (Microsoft.Research.DynamicDataDisplay): the package
// registry here does not serve it. Only the types and members the power-supply windows use.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// A source of chart points that tells when its points change.
    /// </summary>
    public interface IPointDataSource
    {
        /// <summary>
        /// Raised on the UI thread after points were added.
        /// </summary>
        event EventHandler DataChanged;

        /// <summary>
        /// The points in the order they were added.
        /// </summary>
        IEnumerable<Point> GetPoints();
    }
}
