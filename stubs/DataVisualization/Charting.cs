// Stand-in for the WPF Toolkit's charting controls (assembly
// System.Windows.Controls.DataVisualization.Toolkit). It holds only the types and members that
// DBStressVisualizer uses, as plain properties, and draws nothing. The real assembly of that
// name replaces it.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        X,
        Y
    }

    [ContentProperty("Series")]
    public class Chart : Control
    {
        public object Title { get; set; }
        public Style LegendStyle { get; set; }
        public Collection<LinearAxis> Axes { get; } = new Collection<LinearAxis>();
        public Collection<DataPointSeries> Series { get; } = new Collection<DataPointSeries>();
    }

    public class LinearAxis : Control
    {
        public AxisOrientation Orientation { get; set; }
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public object Title { get; set; }
    }

    public class DataPointSeries : Control
    {
        public IEnumerable ItemsSource { get; set; }
        public string IndependentValuePath { get; set; }
        public string DependentValuePath { get; set; }
    }

    public class ColumnSeries : DataPointSeries
    {
    }

    public class LineSeries : DataPointSeries
    {
    }

    public class PieSeries : DataPointSeries
    {
    }
}
