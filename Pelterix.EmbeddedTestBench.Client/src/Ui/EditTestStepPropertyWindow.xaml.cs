/*
 * Shows a window for editing one property of a test step. The constructor picks the editor content
 * once, using the property metadata and an editor that the provider's cache returns for the
 * metadata's editor GUID. A deferred-value property gets a DeferredControl. Otherwise a cached
 * editor is created bound to the step's StepTypeObject by property name, and a NullControl is
 * shown when no editor is cached.
 */
using Pelterix.EmbeddedTestBench.Core.UI.Controls;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using System;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Client.Ui;

public partial class EditTestStepPropertyWindow : Window
{
    public EditTestStepPropertyWindow(ITestStep testStep, ITestStepPropertyMetadata testStepPropertyMetadata, IPropertyEditorProvider propertyEditorProvider)
    {
        TestStepPropertyMetadata = testStepPropertyMetadata ?? throw new ArgumentNullException(nameof(testStepPropertyMetadata));
        ArgumentNullException.ThrowIfNull(testStep);
        ArgumentNullException.ThrowIfNull(propertyEditorProvider);

        InitializeComponent();
        // The window is its own binding source, so the XAML can reach TestStepPropertyMetadata.
        DataContext = this;

        IPropertyEditorMetadata? editorMetadata = propertyEditorProvider.GetFromCache(TestStepPropertyMetadata.EditorGuid);

        // The deferred check comes first, so a deferred property never gets an editor even when
        // one is cached.
        if (testStepPropertyMetadata.HasDeferredValue)
        {
            contentEditor.Content = new DeferredControl();
        }
        else if (editorMetadata is not null)
        {
            var editor = editorMetadata.CreatePropertyEditorWithBinding(testStep.StepTypeObject, TestStepPropertyMetadata.Name);
            contentEditor.Content = editor;
        }
        else
        {
            contentEditor.Content = new NullControl();
        }
    }

    public ITestStepPropertyMetadata TestStepPropertyMetadata { get; }

    private void Window_ContentRendered(object sender, EventArgs e) => InvalidateVisual();

    private void ButtonClose_Click(object sender, RoutedEventArgs e) => Close();
}
