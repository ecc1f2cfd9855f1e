using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

/// <summary>
/// The link from a running test to the user and the project.
/// </summary>
public interface ITestExecutionContext
{
    /// <summary>
    /// Folder of the project that is running.
    /// </summary>
    string ProjectFolder { get; }
    /// <summary>
    /// The settings of all plugins.
    /// </summary>
    IReadOnlyList<IPluginSettings> Settings { get; }
    /// <summary>
    /// Returns the awaiter steps use to wait for a signal.
    /// </summary>
    ISignalAwaiter GetAwaiter();

    /// <summary>
    /// Asks for the values in one dialog; each value validates and stores its own input.
    /// </summary>
    void RequestValues(string title, IEnumerable<IRequestableValue> valuesToRequest, CancellationToken cancellationToken);

    /// <summary>
    /// Many values can be picked; IsSelected on each element holds the result, so the collection is
    /// changed in place.
    /// </summary>
    void SelectCheckboxValues(string title, string descriptionText, Bitmap? image, ObservableCollection<ISelectableValue> selectableValues,
        CancellationToken cancellationToken);

    /// <summary>
    /// A single choice; the result is stored on the elements in the same way.
    /// </summary>
    void SelectRadioButtonValues(string title, string stepDescription, Bitmap? selectedImage, ObservableCollection<ISelectableValue> radioButtonValues, CancellationToken cancellationToken);

    /// <summary>
    /// One button press picks the value.
    /// </summary>
    void SelectButtonValues(string name, string stepDescription, Bitmap? selectedImage, ObservableCollection<ISelectableValue> buttonValues, CancellationToken cancellationToken);
    /// <summary>
    /// On-demand repetition: the user decides whether the specification runs again.
    /// </summary>
    bool RepeatTestSpecificationOnDemand(string specName);
    /// <summary>
    /// The same decision for a test case.
    /// </summary>
    bool RepeatTestCaseOnDemand(string caseName);
    /// <summary>
    /// Asks if the current test case should get repeated an toggles the active state, if the <see cref="stopRepeating"/> parameter is <strong>true</strong>.
    /// To execute the relevant test case multiple times, change the <see cref="ITestCase.Repeat"/> property and (optionally) <see cref="ITestCase.StopRepeating"/> to <strong>true</strong> while configuring your test execution.
    /// </summary>
    /// <remarks>
    /// This method must be executed after every test case execution, when the Repeat property is set to <see langword="true"/>,
    /// otherwise undefined behaviour occurs.
    ///
    /// </remarks>
    /// <param name="caseName">
    /// The name of the corresponding test case to be repeated.<br />
    /// Only used for displaying purposes as text, no validation if the correct name is provided.
    /// </param>
    /// <param name="stopRepeating">
    /// Set <see cref="ITestCase.StopRepeating"/> to true to activate repeating mode.<br />
    /// </param>
    /// <returns>True, if the current test case should get repeated, false otherwise.
    /// </returns>
    bool RepeatTestCaseWithoutDemand(string caseName, bool stopRepeating);
    /// <summary>
    /// to be used when the repetition process of test cases needs to be stopped by choosing a specific selection value of the Amount of test repetitions.
    /// </summary>
    /// <param name="caseName">
    /// The name of the corresponding test case to be repeated.<br />
    /// Only used for displaying purposes as text, no validation if the correct name is provided.
    /// </param>
    /// <param name="selectedRepeats">
    /// !!Please refer to the Configuration mode section in the User Manual!!<br />
    /// Number of how many times the test case should be repeated.<br />
    /// !Set <see cref="ITestCase.StopRepeating"/> to true to activate repeating mode in the test case or its sub tree.<br />
    /// !Set <see cref="ITestCase.SelectedRepetitions"/> to a specific selection value from the Amount of test repetitions field.<br />
    /// </param>
    /// <param name="currentRepeat">
    /// Current execution count of the corresponding test case.<br />
    /// </param>
    /// <returns>True, if the current test case should get repeated, false otherwise.
    /// </returns>
    /// <seealso cref="ITestCase.SelectedRepetitions"/>
    /// <seealso cref="ITestCase.StopRepeating"/>
    bool RepeatTeastCaseNumbered(string caseName, int selectedRepeats, int currentRepeat);

    /// <summary>
    /// Asks if the current test specification should get repeated and toggles the active state, if the <see cref="stopRepeating"/> parameter is <strong>true</strong>.<br />
    /// To execute the relevant test specification multiple times, change the <see cref="ITestSpecification.Repeat"/> property and (optionally) <see cref="ITestSpecification.StopRepeating"/> to <strong>true</strong> while configuring your test execution.
    /// </summary>
    /// <remarks>
    /// This method must be executed after test specification execution, when the Repeat property is set to <see langword="true"/>,
    /// otherwise undefined behaviour occurs.
    ///
    /// </remarks>
    /// <param name="specificationName">
    /// The name of the corresponding test spec to be repeated.<br />
    /// Only used for displaying purposes as text, no validation if the correct name is provided.
    /// </param>
    /// <param name="stopRepeating">
    /// Set <see cref="ITestSpecification.StopRepeating"/> to true to activate repeating mode.<br />
    /// </param>
    /// <returns>True, if the current test specification should get repeated, false otherwise.</returns>
    bool RepeatTestSpecificationWithoutDemand(string specificationName, bool stopRepeating);

    /// <summary>
    /// to be used when the repetition process of test specification needs to be stopped by choosing a specific selection value of the Amount of test repetitions.
    /// </summary>
    /// <param name="caseName">
    /// The name of the corresponding test spec to be repeated.<br />
    /// Only used for displaying purposes as text, no validation if the correct name is provided.
    /// </param>
    /// <param name="selectedRepeats">
    /// !!Please refer to the Configuration mode section in the User Manual!!<br />
    /// Number of how many times the test case should be repeated.<br />
    /// !Set <see cref="ITestSpecification.StopRepeating"/> to true to activate repeating mode in the test spec or its sub tree.<br />
    /// !Set <see cref="ITestSpecification.SelectedRepetitions"/> to a specific selection value from the Amount of test repetitions field.<br />
    /// </param>
    /// <param name="currentRepeat">
    /// Current execution count of the corresponding test spec.<br />
    /// </param>
    /// <returns>True, if the current test specification should get repeated, false otherwise.</returns>
    bool RepeatTeastSpecificationNumbered(string caseName, int selectedRepeats, int currentRepeat);

    /// <summary>
    /// Shows file content in a dialog along with an info text and an optional image.
    /// </summary>
    void ShowFileContend(string title, string infoText, string fileContent, Bitmap? selectedImage,
        CancellationToken cancellationToken);
}
