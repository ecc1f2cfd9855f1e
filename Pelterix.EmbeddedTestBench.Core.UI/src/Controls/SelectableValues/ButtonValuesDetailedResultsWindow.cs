/*
 * Shows detailed results for a button-style selectable-value step: a title, a description, an
 * image and a read-only snapshot of the values. The caller supplies all of these through the
 * public constructor. That constructor sets Owner and the texts before InitializeComponent loads
 * the markup. DetailsValue is a dependency property that carries the step type. It is marked with
 * the ResultDetailsValueDependencyProperty attribute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Windows;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Image = System.Drawing.Image;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.SelectableValues;

/// <summary>
/// Interaction logic for ButtonValuesDetailedResultsWindow.xaml
/// </summary>
internal sealed partial class ButtonValuesDetailedResultsWindow
{
    /// <summary>
    /// Registered with SelectableValueButtonTestStepType, matching the DetailsValue property
    /// below.
    /// </summary>
    [ResultDetailsValueDependencyProperty]
    public static readonly DependencyProperty DetailsValueDependencyProperty =
    DependencyProperty.Register(
        nameof(DetailsValue),
        typeof(SelectableValueButtonTestStepType),
        typeof(ButtonValuesDetailedResultsWindow),
        new PropertyMetadata(null)
    );

    public string WindowTitle { get; }

    public IReadOnlyList<ISelectableValue> SelectableValues { get; }

    public Image SelectedImage { get; private set; }

    public string DescriptionText { get; }

    public SelectableValueButtonTestStepType DetailsValue
    {
        get => (SelectableValueButtonTestStepType)GetValue(DetailsValueDependencyProperty);
        set => SetValue(DetailsValueDependencyProperty, value);
    }

    /// <summary>
    /// The parameterless constructor leaves both texts and the value list empty, and SelectedImage
    /// null.
    /// </summary>
    private ButtonValuesDetailedResultsWindow()
    {
        WindowTitle = string.Empty;
        DescriptionText = string.Empty;
        SelectableValues = Array.Empty<ISelectableValue>();

        InitializeComponent();
    }

    public ButtonValuesDetailedResultsWindow(IEnumerable<ISelectableValue> selectableValuesCollection, string descriptionText, Image image, Window owner, string windowTitle)
    {
        Owner = owner;
        WindowTitle = windowTitle;
        DescriptionText = descriptionText;

        // Copying into a new list means later changes to the caller's sequence do not reach the
        // window, and the read-only wrapper stops consumers from altering it. The ISelectableValue
        // objects themselves are still shared with the caller.
        var valuesList = new List<ISelectableValue>(selectableValuesCollection);
        SelectableValues = valuesList.AsReadOnly();

        SelectedImage = image;

        InitializeComponent();
    }
}
