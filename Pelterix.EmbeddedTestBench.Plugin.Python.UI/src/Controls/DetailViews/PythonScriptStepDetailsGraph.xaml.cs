using System;
using System.Collections.Generic;
using System.Globalization;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;
using OxyPlot;
using OxyPlot.Legends;
using OxyPlot.Series;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls.DetailViews
{
    /// <summary>
    /// Interaction logic for PythonScriptStepDetailsGraph.xaml
    /// </summary>
    public partial class PythonScriptStepDetailsGraph
    {
        [CLSCompliant( false )]
        public PlotModel GraphPlotModel { get; private set; }

        /// <summary>
        /// Builds the graph from the headers and lines already held by the result; later lines,
        /// headers and resets come in through the overrides.
        /// </summary>
        public PythonScriptStepDetailsGraph( PythonDetailResult result ) : base( result )
        {
            InitializeComponent();
            // The model is created before DataContext is set: the binding of Model to GraphPlotModel
            // is read when DataContext is set (GraphPlotModel raises no change), so it must exist then.
            GraphPlotModel = new PlotModel { Title = "Graph" };
            DataContext    = this; // this is needed for correct binding
            FillGraph( result );
        }

        private void CreateGraphLegend()
        {
            GraphPlotModel.Legends.Add( new Legend() { LegendTitle = "Legend", LegendPosition = LegendPosition.RightBottom, LegendBackground = OxyColors.LightGray } );
            GraphPlotModel.IsLegendVisible = true;
        }

        private void CreateLineSeries( IReadOnlyList<ColumnHeader> columnHeaders )
        {
            foreach ( ColumnHeader columnHeader in columnHeaders )
            {
                LineSeries lineSeries = new LineSeries
                {
                    Title = columnHeader.Header,
                    Color = OxyColor.FromArgb( columnHeader.GraphColor.A, columnHeader.GraphColor.R, columnHeader.GraphColor.G, columnHeader.GraphColor.B )
                };
                GraphPlotModel.Series.Add( lineSeries );
            }
        }

        private void AddLineSeriesData( IReadOnlyList<SinglePythonDataLine> pythonDataLines )
        {
            ElementCollection<Series> series = GraphPlotModel.Series;
            for ( int j = 0; j < pythonDataLines.Count; j++ )
            {
                // Blank lines, lines with fewer values than series and lines with a value that is
                // no number are left out, as on the live path, without shifting the X positions.
                if ( !pythonDataLines[j].HasGraphValues( series.Count ) )
                    continue;
                string[] valuesPerRow = pythonDataLines[j].IndividualLineValues();
                for ( int i = 0; i < GraphPlotModel.Series.Count; i++ )
                {
                    if ( series[i] is LineSeries lineSeries )
                    {
                        // Parsed with the invariant culture, so the script must write a dot as
                        // decimal separator.
                        double y = Convert.ToDouble( valuesPerRow[i], CultureInfo.InvariantCulture );
                        lineSeries.Points.Add( new DataPoint( lineSeries.Points.Count, y ) );
                    }
                }
            }
        }

        private void FillGraphData( IReadOnlyList<ColumnHeader> columnHeaders, IReadOnlyList<SinglePythonDataLine> pythonDataLines )
        {
            CreateLineSeries( columnHeaders );
            AddLineSeriesData( pythonDataLines );
        }

        private void FillGraph( PythonDetailResult result )
        {
            FillGraphData( result.Headers, result.Data );
            CreateGraphLegend();
        }

        protected override void OnLineAdded( object sender, LineAddedEventArgs e )
        {
            SinglePythonDataLine value = e?.Line;
            // Blank lines, lines with fewer values than series and lines with a value that is no
            // number are skipped so they neither throw on parsing nor shift the X positions.
            if ( value is null || value.IsNullOrWhiteSpace || !value.HasGraphValues( GraphPlotModel.Series.Count ) )
                return;
            string[]        values = value.IndividualLineValues();
            var elementCollection = GraphPlotModel.Series;
            for ( int i = 0; i < elementCollection.Count; i++ )
            {
                if ( elementCollection[i] is LineSeries lineSeries )
                {
                    double y = Convert.ToDouble( values[i], CultureInfo.InvariantCulture );
                    // X continues from the point count of each series, so live lines follow on
                    // after the lines loaded in the constructor.
                    lineSeries.Points.Add( new DataPoint( lineSeries.Points.Count, y ) );
                }
            }
            // Changes to series points are only drawn after the model is invalidated with data
            // update set to true.
            GraphPlotModel.InvalidatePlot( true ); // necessary to update graph 
        }

        protected override void OnHeaderReceived( object sender, HeaderReceivedEventArgs e )
        {
            ArgumentNullException.ThrowIfNull( e, nameof( e ) );
            // Legend and series are dropped together before rebuilding, so no old column keeps a
            // line or a second legend is added.
            GraphPlotModel.Legends.Clear();
            GraphPlotModel.Series.Clear();

            CreateLineSeries( e.Headers );
            CreateGraphLegend();

            GraphPlotModel.InvalidatePlot( true ); // necessary to update graph 
        }

        protected override void OnReset( object sender, EventArgs eventArgs )
        {
            GraphPlotModel.Legends.Clear();
            GraphPlotModel.Series.Clear();

            GraphPlotModel.InvalidatePlot( true ); // necessary to update graph 
        }
    }
}
