/*
 * Renders a test step's description as wrapped text and replaces each <!Name!> placeholder with
 * the display value of the step property of that name. Setting TestStep moves the PropertyChanged
 * subscription from the old step to the new one and rebuilds the content. Later StepTypeObject
 * changes rebuild it again. Dispose detaches from the current step once. PropertyEditorProvider
 * and IsReadOnly are only stored here as dependency properties.
 */
using System;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Text.RegularExpressions;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.UI.Helper;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls;

/// <summary>
/// Interaction logic for TestStepDescriptionControl.xaml
/// </summary>
public sealed partial class TestStepDescriptionControl : UserControl, IDisposable
{
    /// <summary>
    /// Guards Dispose so the unsubscribe runs at most once.
    /// </summary>
    private bool disposed; // To detect redundant calls

    /// <summary>
    /// The name "TestStep" matches the CLR property. OnTestStepChanged runs each time the value
    /// changes.
    /// </summary>
    public static readonly DependencyProperty TestStepDependencyProperty = DependencyProperty.Register("TestStep", typeof(ITestStep), typeof(TestStepDescriptionControl), new PropertyMetadata(default(ITestStep), OnTestStepChanged));

    public static readonly DependencyProperty PropertyEditorProviderDependencyProperty = DependencyProperty.Register(nameof(PropertyEditorProvider), typeof(IPropertyEditorProvider), typeof(TestStepDescriptionControl), new PropertyMetadata(default(IPropertyEditorProvider)));

    public static readonly DependencyProperty IsReadOnlyDependencyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TestStepDescriptionControl), new PropertyMetadata(false));

    public IPropertyEditorProvider PropertyEditorProvider
    {
        get => (IPropertyEditorProvider)GetValue(PropertyEditorProviderDependencyProperty);
        set => SetValue(PropertyEditorProviderDependencyProperty, value);
    }

    public ITestStep TestStep
    {
        get => (ITestStep)GetValue(TestStepDependencyProperty);
        set => SetValue(TestStepDependencyProperty, value);
    }

    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyDependencyProperty);
        set => SetValue(IsReadOnlyDependencyProperty, value);
    }

    public TestStepDescriptionControl()
    {
        InitializeComponent();
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(true);
    }

    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // Free any other managed objects here.
                if (TestStep is not null)
                {
                    // Detaching stops the step's event from holding a reference to this control
                    // and from triggering rebuilds after disposal.
                    TestStep.PropertyChanged -= OnStepTypeChanged;
                }
            }

            disposed = true;
        }
    }

    private void CreateContentForStep(ITestStep testStep)
    {
        // Cleared first so a null step or a blank description leaves the panel empty instead of
        // showing old text.
        wrapContent.Children.Clear();

        if (testStep is null || string.IsNullOrWhiteSpace(testStep.Description))
        {
            return;
        }

        var description = testStep.Description;

        // Group 1 is the whole placeholder and group 2 the name, which may be empty because \w*
        // allows zero characters, so "<!!>" gives an empty name.
        var regex = new Regex(@"(<!(\w*)!>)");
        var matches = regex.Matches(description);

        var start = 0;
        var block = new TextBlock()
        {
            TextWrapping = TextWrapping.Wrap
        };

        // Matches arrive in order and never overlap, so start never passes match.Index.
        foreach (var match in matches.Cast<Match>())
        {
            if (match.Success)
            {
                var tagName = match.Groups[2].Value;

                // Example: for "Set <!Voltage!> now" the match is at index 4 with length 11, so
                // "Set " is added, start becomes 15, and " now" is left for the final append.
                var text = description[start..match.Index];
                start = match.Index + match.Length;
                block.Inlines.Add(text);

                // SingleOrDefault returns null when no property has this name and throws when two
                // do.
                var testStepPropertyMetadata = testStep.GetTestStepTypeMetadata().Properties.SingleOrDefault(x => x.Name == tagName);
                if (testStepPropertyMetadata is not null)
                {
                    // The display value goes into the line as its own TextBlock element.
                    var textBlock = new TextBlock { Text = testStep.StepTypeObject.GetPropertyDisplayValue(testStepPropertyMetadata) };
                    block.Inlines.Add(textBlock);
                }
                else
                {
                    // A name that matches no property is shown in red without its <! !> markers.
                    block.Inlines.Add(new Run(tagName) { Foreground = Brushes.Red });
                }
            }
        }
        // Adds the text after the last placeholder, or the whole description when there is none.
        block.Inlines.Add(description[start..]);

        wrapContent.Children.Add(block);
    }

    private static void OnTestStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TestStepDescriptionControl control)
        {
            if (e.OldValue is ITestStep oldValue)
            {
                oldValue.PropertyChanged -= control.OnStepTypeChanged;
            }

            if (e.NewValue is ITestStep newValue)
            {
                // Subscribing here means later StepTypeObject changes on the new step rebuild the
                // content.
                newValue.PropertyChanged += control.OnStepTypeChanged;

                // Only a non-null new step triggers a rebuild, so setting TestStep to null leaves
                // the previous content shown.
                control.CreateContentForStep(newValue);
            }
        }
    }

    private void OnStepTypeChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only StepTypeObject changes rebuild the content; other names, including null or empty,
        // are ignored.
        if (e.PropertyName == nameof(TestStep.StepTypeObject))
        {
            CreateContentForStep(TestStep);
        }
    }
}
