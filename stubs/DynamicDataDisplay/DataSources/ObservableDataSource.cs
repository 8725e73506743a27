// Stand-in for the DynamicDataDisplay package (Microsoft.Research.DynamicDataDisplay): the package
// registry here does not serve it. Only the types and members the power-supply windows use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// Keeps every item appended to it. Items that are Points are the chart points; no mapping
    /// for other item types is set by the callers, so other items are kept but not plotted.
    /// </summary>
    public class ObservableDataSource<T> : IPointDataSource
    {
        private readonly ObservableCollection<T> _collection = new ObservableCollection<T>();

        public event EventHandler DataChanged;

        /// <summary>
        /// Queues the item on the dispatcher, so the collection is only changed on its thread.
        /// </summary>
        public void AppendAsync(Dispatcher dispatcher, T item)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                _collection.Add(item);
                EventHandler handler = DataChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }));
        }

        public IEnumerable<Point> GetPoints()
        {
            foreach (T item in _collection)
            {
                if (item is Point)
                {
                    yield return (Point)(object)item;
                }
            }
        }
    }
}
