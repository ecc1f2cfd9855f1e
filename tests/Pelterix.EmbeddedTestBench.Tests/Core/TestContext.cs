/*
 * Acts as both the execution context and the signal awaiter for test plan runs, and answers every
 * operator prompt without waiting. Selection prompts tick exactly the values whose display text is
 * in Pick and clear the rest. Value requests are ignored, every repeat question gets false, and
 * each shown file content is appended to Shown. GetAwaiter returns the same object and Wait
 * completes at once, so callers pass one instance for both roles.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

namespace Pelterix.EmbeddedTestBench.Tests.Core;

/// <summary>
/// An operator that confirms at once, ticks the values named in <see cref="Pick"/> and never repeats.
/// </summary>
internal sealed class TestContext : ITestExecutionContext, ISignalAwaiter
{
    public List<string> Pick { get; } = new();
    public List<string> Shown { get; } = new();

    public string ProjectFolder => Path.GetTempPath();
    public IReadOnlyList<IPluginSettings> Settings => Array.Empty<IPluginSettings>();
    public ISignalAwaiter GetAwaiter() => this;
    public Task Wait(CancellationToken cancellationToken) => Task.CompletedTask;

    private void Select(ObservableCollection<ISelectableValue> values)
    {
        // Sets IsSelected on every value, so a value already ticked is cleared unless its
        // DisplayText is in Pick. The match is exact and case-sensitive, and an empty Pick clears
        // all values.
        foreach (var value in values) value.IsSelected = Pick.Contains(value.DisplayText);
    }

    public void RequestValues(string title, IEnumerable<IRequestableValue> valuesToRequest, CancellationToken cancellationToken) { }
    public void SelectCheckboxValues(string title, string descriptionText, Bitmap? image, ObservableCollection<ISelectableValue> selectableValues, CancellationToken cancellationToken) => Select(selectableValues);
    public void SelectRadioButtonValues(string title, string stepDescription, Bitmap? selectedImage, ObservableCollection<ISelectableValue> radioButtonValues, CancellationToken cancellationToken) => Select(radioButtonValues);
    public void SelectButtonValues(string name, string stepDescription, Bitmap? selectedImage, ObservableCollection<ISelectableValue> buttonValues, CancellationToken cancellationToken) => Select(buttonValues);
    public bool RepeatTestSpecificationOnDemand(string specName) => false;
    public bool RepeatTestCaseOnDemand(string caseName) => false;
    public bool RepeatTestCaseWithoutDemand(string caseName, bool stopRepeating) => false;
    public bool RepeatTeastCaseNumbered(string caseName, int selectedRepeats, int currentRepeat) => false;
    public bool RepeatTestSpecificationWithoutDemand(string specificationName, bool stopRepeating) => false;
    public bool RepeatTeastSpecificationNumbered(string caseName, int selectedRepeats, int currentRepeat) => false;
    /// <summary>
    /// Only the content is kept, not the title or info text, in the order of the calls.
    /// </summary>
    public void ShowFileContend(string title, string infoText, string fileContent, Bitmap? selectedImage, CancellationToken cancellationToken) => Shown.Add(fileContent);
}
