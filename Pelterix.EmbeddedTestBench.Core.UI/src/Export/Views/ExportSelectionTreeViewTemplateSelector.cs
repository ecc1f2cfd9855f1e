/*
 * Chooses a WPF hierarchical data template for each node of the export selection tree. It matches
 * the node's CheckableElement<T> type argument (test step, case, specification, their executions
 * and runs, or hardware) to a fixed resource key looked up from the container.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.UI.Export.ViewModel;

using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Export.Views;

public sealed class ExportSelectionTreeViewTemplateSelector : DataTemplateSelector
{
    public override DataTemplate? SelectTemplate(object? item, DependencyObject container)
    {
        // Both checks must pass; any other item, or a container that is not a FrameworkElement,
        // falls through to the trace warning and a null template.
        if (container is FrameworkElement element && item is CheckableElementBase)
        {
            switch (item)
            {
                case CheckableElement<ITestStep>:
                    // FindResource searches upward from the container; the as cast yields null if
                    // the key maps to something other than a DataTemplate.
                    return element.FindResource("hierarchicalDataTemplateTestStep") as DataTemplate;

                case CheckableElement<ITestStepExecution>:
                    return element.FindResource("hierarchicalDataTemplateTestStepExecution") as DataTemplate;

                case CheckableElement<ITestCase>:
                    return element.FindResource("hierarchicalDataTemplateTestCase") as DataTemplate;

                case CheckableElement<ITestCaseExecution>:
                    return element.FindResource("hierarchicalDataTemplateTestCaseExecution") as DataTemplate;

                case CheckableElement<ITestCaseExecutionRun>:
                    return element.FindResource("hierarchicalDataTemplateTestCaseExecutionRun") as DataTemplate;

                case CheckableElement<ITestSpecification>:
                    return element.FindResource("hierarchicalDataTemplateTestSpecification") as DataTemplate;

                case CheckableElement<ITestSpecificationExecution>:
                    return element.FindResource("hierarchicalDataTemplateTestSpecificationExecution") as DataTemplate;

                case CheckableElement<ITestSpecificationExecutionRun>:
                    return element.FindResource("hierarchicalDataTemplateTestSpecificationExecutionRun") as DataTemplate;

                case CheckableElement<IHardware>:
                    return element.FindResource("hierarchicalDataTemplateHardware") as DataTemplate;

                // A CheckableElementBase whose type argument is not listed here throws, so each
                // new node type needs both a case and a matching resource.
                default:
                    throw new NotImplementedException();
            }
        }

        System.Diagnostics.Trace.TraceWarning($"No template for the item of type {item?.GetType().Name}.");

        return null;
    }
}
