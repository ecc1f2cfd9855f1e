/*
 * Turns the step assigned to DetailsValue into the content of the results window. Each change of
 * the dependency property runs the change callback, which rebuilds Content from the step's
 * DetailResult and DetailResultViewType. Every rebuild creates new table, graph or plain-text
 * controls from the same result object, and nothing is kept from the previous step. A step without
 * a detail result, or one with a view type not handled here, leaves the control empty.
 */
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Plugin.Python.Enums;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls.DetailViews
{
    /// <summary>
    /// Content of the results window of a Python script step: shows the step's detail result as
    /// table, graph, both side by side or plain text, as its DetailResultViewType says.
    /// </summary>
    public sealed class PythonScriptStepDetailParent : UserControl
    {
        /// <summary>
        /// The executed <see cref="PythonScriptStep" /> whose detail result is shown.
        /// </summary>
        public static readonly DependencyProperty DetailsValueDependencyProperty = DependencyProperty.Register(
            nameof(DetailsValue), typeof(PythonScriptStep), typeof(PythonScriptStepDetailParent),
            new PropertyMetadata(null, OnDetailsValueChanged));

        public PythonScriptStep? DetailsValue
        {
            get => (PythonScriptStep?)GetValue(DetailsValueDependencyProperty);
            set => SetValue(DetailsValueDependencyProperty, value);
        }

        /// <summary>
        /// WPF raises this callback whenever the value changes, including a change to null, so
        /// resetting the binding also rebuilds the view.
        /// </summary>
        private static void OnDetailsValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((PythonScriptStepDetailParent)d).ShowDetails();

        private void ShowDetails()
        {
            // A null step and a step whose DetailResult is null both clear Content, so a view
            // built for an earlier step is removed.
            if (DetailsValue?.DetailResult is not { } result)
            {
                Content = null;
                return;
            }

            switch (DetailsValue.DetailResultViewType)
            {
                case DetailViewType.TableOnly:
                    Content = new PythonScriptStepDetailsTable(result);
                    break;
                case DetailViewType.GraphOnly:
                    Content = new PythonScriptStepDetailsGraph(result);
                    break;
                case DetailViewType.TableAndGraph:
                    // Two columns with default star width split the space evenly. The table stays
                    // in column 0 by default, and only the graph has to be moved to column 1.
                    var grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                    var graph = new PythonScriptStepDetailsGraph(result);
                    Grid.SetColumn(graph, 1);
                    grid.Children.Add(new PythonScriptStepDetailsTable(result));
                    grid.Children.Add(graph);
                    Content = grid;
                    break;
                case DetailViewType.PlainText:
                    Content = new PythonScriptStepDetailsPlainText(result);
                    break;
                // A view type not listed above shows nothing rather than throwing.
                default:
                    Content = null;
                    break;
            }
        }
    }
}
