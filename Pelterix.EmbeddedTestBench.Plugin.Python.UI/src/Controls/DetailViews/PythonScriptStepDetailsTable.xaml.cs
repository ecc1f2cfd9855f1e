using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls.DetailViews
{
    /// <summary>
    /// Interaction logic for PythonScriptStepDetailsTable.xaml
    /// </summary>
    public partial class PythonScriptStepDetailsTable
    {
        public ObservableCollection<string[]> DataRows { get; }

        public PythonScriptStepDetailsTable( PythonDetailResult result ) : base( result )
        {
            DataRows = new ObservableCollection<string[]>();
            InitializeComponent();
            FillTable( result );
            // DataRows is created before InitializeComponent so the ItemsSource binding finds a
            // collection once DataContext is set.
            DataContext = this; // this is needed for correct binding 
        }

        private void AddColumns( IReadOnlyList<ColumnHeader> columnHeaders )
        {
            for ( int i = 0; i < columnHeaders.Count; i++ )
            {
                ColumnHeader columnHeader = columnHeaders[i];
                // Create a DataGridTextColumn and add it to the DataGrid
                wpfDataGrid.Columns.Add(
                    new System.Windows.Controls.DataGridTextColumn
                    {
                        Header = columnHeader.Header,
                        Binding = new System.Windows.Data.Binding( $"[{i}]" )
                    } );
            }
        }

        /// <summary>
        /// Adds header to the table and fills it with the data stored in the PythonDetailResult
        /// </summary>
        /// <param name="result">Data which should be stored in the table</param>
        private void FillTable( PythonDetailResult result )
        {
            AddColumns( result.Headers );
            foreach ( string[] row in result.AllCurrentLineValues() )
                DataRows.Add( row );
        }

        protected override void OnLineAdded( object sender, LineAddedEventArgs e )
        {
            if ( e is null || e.Line.IsNullOrWhiteSpace )
                return;
            // Lines can arrive off the UI thread, and the bound ObservableCollection may only be
            // changed on the dispatcher thread.
            Dispatcher.Invoke( () => DataRows.Add( e.Line.IndividualLineValues() ) );
        }

        protected override void OnHeaderReceived( object sender, HeaderReceivedEventArgs e )
        {
            if ( e == null )
                return;
            IReadOnlyList<ColumnHeader> headers = e.Headers;
            // New columns are added after the existing ones without clearing them first; only a
            // reset removes columns.
            Dispatcher.Invoke( () => AddColumns( headers ) );
        }

        protected override void OnReset( object sender, EventArgs eventArgs )
        {
            Dispatcher.Invoke( () =>
            {
                // Rows and columns are cleared together so no row is left bound to indexes of
                // columns that are gone.
                DataRows.Clear();
                wpfDataGrid.Columns.Clear();
            } ); // gets the UI-thread to the correct context
        }
    }
}
