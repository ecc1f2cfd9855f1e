using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.SelectableValues;

/// <summary>
/// This class represents a value, which can be selected by the user either via a radiobutton or via
/// a checkbox.
/// NOTE DATA: The changes between <see cref="Version"/> 1.3.0 and 1.6.0 can be:
/// <list type="bullet">
///     <item>Addition of {DataMember(EmitDefaultValue = false)} to the property IsSelected.</item>
/// </list>
/// </summary>
[DataContract(IsReference = true)]
public sealed class SelectableValue : ModelBase, ISelectableValue, IXmlExportable
{
    #region Fields

    private string displayText;
    private bool isSelected;
    /// <summary>
    /// Gets the expected selection state of the value.
    /// </summary>
    /// <value>
    /// <see langword="null"/>: Not relevant, <see langword="true"/>: <see cref="IsSelected"/> should be <see langword="true"/>, or <see langword="false"/>: <see cref="IsSelected"/> should be <see langword="false"/>
    /// </value>
    private bool? expectedSelection;

    #endregion

    #region Properties

    /// <see cref="ISelectableValue.DisplayText"/>
    [DataMember]
    public string DisplayText
    {
        get => displayText;
        set
        {
            // Null and whitespace-only text are rejected before assignment, so DisplayText always
            // holds visible text.
            if (value == null) throw new ArgumentNullException(nameof(value));
            if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(value));

            displayText = value;
            // Unlike the other setters, this marks dirty and raises PropertyChanged even when the
            // value is unchanged.
            SetDirty();
            InvokePropertyChanged(nameof(DisplayText));
        }
    }

    /// <see cref="ISelectableValue.IsSelected"/>
    [DataMember(EmitDefaultValue = false)]
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // Only a real change marks the object dirty and notifies listeners.
            if (!Equals(isSelected, value))
            {
                isSelected = value;
                SetDirty();
                InvokePropertyChanged(nameof(IsSelected));
            }
        }
    }

    /// <see cref="ISelectableValue.ExpectedSelection"/>
    [DataMember]
    public bool? ExpectedSelection
    {
        get => expectedSelection;
        set
        {
            // Equals on the boxed nullable treats null to null as unchanged, so clearing twice
            // raises no event.
            if (!Equals(expectedSelection, value))
            {
                expectedSelection = value;
                SetDirty();
                InvokePropertyChanged(nameof(ExpectedSelection));
            }
        }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of the <see cref="SelectableValue"/> class.
    /// </summary>
    public SelectableValue() : this(StringLUT.DefaultDisplayText)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="SelectableValue"/> class.
    /// </summary>
    private SelectableValue(string displayText)
    {
        if (displayText == null) throw new ArgumentNullException(nameof(displayText));
        // The same text rule as the DisplayText setter, enforced here because the field is
        // assigned directly.
        if (string.IsNullOrWhiteSpace(displayText)) throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayText));

        this.displayText = displayText;
        SetDirty();
        // Assigned through the property, but since the field already holds null no change or
        // notification is raised.
        ExpectedSelection = default;
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    private SelectableValue(SelectableValue selectableValue)
    {
        // Copies the fields directly so the copy triggers no dirty flag or change notification.
        displayText = selectableValue.displayText;
        isSelected = selectableValue.IsSelected;
        expectedSelection = selectableValue.ExpectedSelection;
    }

    #endregion

    #region Methods

    /// <see cref="ISelectableValue.CreateDeepCopy"/>
    public ISelectableValue CreateDeepCopy()
    {
        return new SelectableValue(this);
    }

    #region IXmlExportable

    /// <see cref="IXmlExportable.WriteToXml"/>
    public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(decider);
        ArgumentNullException.ThrowIfNull(exporter);
        // Checked once up front; the formatting below runs without further cancellation checks.
        cancellationToken.ThrowIfCancellationRequested();

        var sb = new StringBuilder();
        // Each entry becomes one "caption: value" line, e.g. "Text: Start" followed by a newline.
        var keyValuePairString = "{0}: {1}" + Environment.NewLine;

        // Maps the three states of ExpectedSelection to Yes, No or NotRelevant.
        var expectedSelectionString = ExpectedSelection.HasValue ? (ExpectedSelection.Value ? Resources.StringLUT.Yes : Resources.StringLUT.No) : Resources.StringLUT.NotRelevant;
            
        sb.AppendFormat(CultureInfo.InvariantCulture, keyValuePairString, Resources.StringLUT.ExportCaption_DisplayedText, DisplayText);
        sb.AppendFormat(CultureInfo.InvariantCulture, keyValuePairString, Resources.StringLUT.ExportCaption_ExpectedSelection, expectedSelectionString);
        
        // The actual selection is written only for test plan exports; other export types list only
        // the text and the expectation.
        if (decider.CurrentExportType == Enums.Enums.ExportType.TestPlan)
            sb.AppendFormat(CultureInfo.InvariantCulture, keyValuePairString, Resources.StringLUT.ExportCaption_Selection, IsSelected ? Resources.StringLUT.Yes : Resources.StringLUT.No);

        exporter.CreateStepPropertyKeyValueCaptionEntries("SelectableValue", Resources.StringLUT.ExportCaption_SelectableValue, sb.ToString(), cancellationToken);
    }

    #endregion

    #endregion
}
