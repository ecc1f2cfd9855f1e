/*
 * Runs the interactive parts of a test plan on the console: it prints prompts for requested
 * values, button, radio-button and checkbox choices, file contents and repeat questions, and reads
 * the answers line by line. Every read goes through ReadLine, which turns end of input into
 * OperationCanceledException, so a run fed from an exhausted stream stops instead of prompting
 * forever. Choices are typed as 1-based numbers and applied by setting IsSelected on the chosen
 * ISelectableValue, which is how the answers reach the caller. The context also hands out the
 * signal awaiter and plugin settings it was built with, and a project folder derived from the test
 * plan path.
 */
using System.CommandLine;
using System.CommandLine.IO;

using Pelterix.EmbeddedTestBench.CLI.Resources;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Resources;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Pelterix.EmbeddedTestBench.CLI.Helper;

#pragma warning disable S2934 // Property 'CancellationToken' is never read

internal sealed class ConsoleTestExecutionContext : ITestExecutionContext
{
    /// <summary>
    /// Returned unchanged by GetAwaiter; the engine passes itself here, so manual steps wait
    /// through the engine's Wait.
    /// </summary>
    private readonly ISignalAwaiter signalAwaiter;
    /// <summary>
    /// Target of all prompt and error text, while input is read from System.Console in ReadLine.
    /// </summary>
    private readonly IConsole console;

    public string ProjectFolder { get; }

    /// <summary>
    /// Fetched once from the plugin loader in the constructor.
    /// </summary>
    public IReadOnlyList<IPluginSettings> Settings { get; }

    public ConsoleTestExecutionContext(
        IInternalPluginLoader internalPluginLoader,
        FileInfo testPlanFile,
        ISignalAwaiter signalAwaiter,
        IConsole console)
    {
        // The loader and plan file are only needed to compute the two properties below, so they
        // are checked but not stored.
        _ = internalPluginLoader ?? throw new System.ArgumentNullException(nameof(internalPluginLoader));
        _ = testPlanFile ?? throw new System.ArgumentNullException(nameof(testPlanFile));

        this.signalAwaiter = signalAwaiter ?? throw new System.ArgumentNullException(nameof(signalAwaiter));
        this.console = console ?? throw new System.ArgumentNullException(nameof(console));

        // Path.Combine does not resolve the "..": for a plan at <dir>/plans/a.plan the result is
        // <dir>/plans/.., which the file system treats as <dir>.
        ProjectFolder = Path.Combine(testPlanFile.DirectoryName!, "..");
        Settings = internalPluginLoader.GetPluginSettings();
    }

    /// <summary>
    /// End of input can answer no prompt, so the run is cancelled instead of asking forever.
    /// </summary>
    private string ReadLine()
    {
        // A null result means the input stream has ended; an empty line comes back as an empty
        // string and is passed on.
        string? userInput = System.Console.ReadLine();
        if (userInput is null)
        {
            console.Error.WriteLine(Texts.InputEnded);
            throw new System.OperationCanceledException();
        }

        return userInput;
    }

    /// <summary>
    /// Keeps asking until Validate returns null or empty, which counts as acceptance, and only then
    /// stores the input with SetValue; any other text is the error message shown with the value's
    /// name before the next read. If cancellation is requested the loop ends without setting a
    /// value, and RequestValues checks the token afterwards.
    /// </summary>
    private void RequestSingleValue(IRequestableValue requestableValue, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            // At end of input ReadLine cancels the run.
            string? userInput = ReadLine();
            string validationResult = requestableValue.Validate(userInput);

            if (string.IsNullOrEmpty(validationResult))
            {
                requestableValue.SetValue(userInput);
                break;
            }
            else
            {
                // not valid, step repeats
                string consoleOutputText = string.Format(Thread.CurrentThread.CurrentCulture,
                    Texts.RequestedValueVariableValidationFailedFormat,
                    requestableValue.DisplayName,
                    validationResult);

                console.Out.WriteLine(consoleOutputText);
            }
        }
    }

    #region ISignalAwaiter

    /// <summary>
    /// Hands out the awaiter given to the constructor.
    /// </summary>
    public ISignalAwaiter GetAwaiter()
    {
        return signalAwaiter;
    }

    #endregion ISignalAwaiter

    #region ITestExecutionContext

    /// <summary>
    /// Prompts for each value in order, introducing it with a line whose format depends on which of
    /// Description and DefaultValueDescriptionText are present, then reading until that value
    /// validates. Cancellation is checked before the first prompt and after each value, so a
    /// cancelled run throws OperationCanceledException rather than moving on with the previous
    /// value left unset.
    /// </summary>
    public void RequestValues(string title, IEnumerable<IRequestableValue> valuesToRequest, CancellationToken cancellationToken)
    {
        _ = valuesToRequest ?? throw new System.ArgumentNullException(nameof(valuesToRequest));

        cancellationToken.ThrowIfCancellationRequested();

        console.Out.WriteLine(Texts.RequestValueIntroductionText);

        // Sounds once per call, before the first value, not once per value.
        System.Console.Beep();
        foreach (IRequestableValue requestableValue in valuesToRequest)
        {
            // now output
            string? description = requestableValue.Description;
            string? defaultValueDescription = requestableValue.DefaultValueDescriptionText;

            string consoleOutputText;

            // Both texts empty: only name and data type are shown.
            if (string.IsNullOrEmpty(description) && string.IsNullOrEmpty(defaultValueDescription))
            {
                // fallback in case nothing comes with it
                consoleOutputText = string.Format(Thread.CurrentThread.CurrentCulture, Texts.RequestValueVariableIntroductionTextWithoutDescriptionFormat,
                    requestableValue.DisplayName, requestableValue.DataType
                    );
            }
            else if (string.IsNullOrEmpty(description))
            {
                // When exactly one of the two texts is present, the same three-slot format is used
                // with whichever one exists; a value with only a default description shows name,
                // type and that default text.
                consoleOutputText = string.Format(Thread.CurrentThread.CurrentCulture, Texts.RequestValueVariableIntroductionTextWithDescriptionOrDefaultValueFormat,
                    requestableValue.DisplayName, requestableValue.DataType, defaultValueDescription
                    );
            }
            else if (string.IsNullOrEmpty(defaultValueDescription))
            {
                consoleOutputText = string.Format(Thread.CurrentThread.CurrentCulture, Texts.RequestValueVariableIntroductionTextWithDescriptionOrDefaultValueFormat,
                    requestableValue.DisplayName, requestableValue.DataType, description
                    );
            }
            else
            {
                // Both present: the four-slot format takes the description before the default
                // text.
                consoleOutputText = string.Format(Thread.CurrentThread.CurrentCulture, Texts.RequestValueVariableIntroductionTextWithDescriptionAndDefaultValueFormat,
                    requestableValue.DisplayName, requestableValue.DataType, description, defaultValueDescription);
            }

            console.Out.WriteLine(consoleOutputText);
            RequestSingleValue(requestableValue, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();
        }
    }

    /// <summary>
    /// Lists the buttons numbered from 1 and waits for one number, which marks that entry as
    /// selected and returns; entries not chosen keep their IsSelected state. If the token is
    /// already cancelled nothing is printed; after that the token is not read, so the loop ends on
    /// a valid number or when end of input throws.
    /// </summary>
    public void SelectButtonValues(string title, string stepDescription, Bitmap selectedImage, ObservableCollection<ISelectableValue> buttonValues, CancellationToken cancellationToken) // do not show buttons
    {
        System.ArgumentNullException.ThrowIfNull(buttonValues, nameof(buttonValues));

        if (cancellationToken.IsCancellationRequested)
        {
            return;
        }

        console.Out.WriteLine(title);
        console.Out.WriteLine(stepDescription);

        // Display numbers start at 1; the typed number is shifted back by one before indexing.
        int valueIndexDisplay = 1;

        foreach (ISelectableValue selectable in buttonValues)
        {
            string outputText = Texts.ButtonValuesTemplate;

            console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, outputText,
                valueIndexDisplay++,
                selectable.DisplayText));
        }

        console.Out.WriteLine(
            string.Format(CultureInfo.InvariantCulture,
                Texts.SelectButtonValueInstruction, buttonValues.Count));

        bool selectableFound = false;
        while (!selectableFound)
        {
            string? userInput = ReadLine();

            if (int.TryParse(userInput, out int number))
            {
                // With three buttons, "3" becomes index 2 and selects the last one; "0" becomes -1
                // and "4" becomes 3, both reported as out of range.
                number--;

                // make instantly a select
                if (number < buttonValues.Count && number >= 0)
                {
                    ISelectableValue selectable = buttonValues.ElementAt(number);
                    // Set, not toggled: choosing an entry leaves it selected whatever its earlier
                    // state.
                    selectable.IsSelected = true;
                    selectableFound = true;
                }
                else
                {
                    console.Out.WriteLine(
                        string.
                            Format(CultureInfo.InvariantCulture,
                                Texts.SelectableValueOutOfRange,
                                buttonValues.Count));
                }
            }
            else
            {
                // Anything that is not an integer, an empty line included, gets the invalid-input
                // message and another read.
                console.Out.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, Texts.SelectableValueInvalid,
                        buttonValues.Count));
            }
        }
    }

    /// <summary>
    /// Reprints the list with each entry's current and expected selection before every read, and
    /// finishes after the first valid number. The chosen entry's IsSelected is flipped and the
    /// others are left as they are, so picking an already selected entry deselects it. The token is
    /// checked on each pass, so cancellation ends the loop without a selection.
    /// </summary>
    public void SelectRadioButtonValues(string title, string stepDescription, Bitmap selectedImage, ObservableCollection<ISelectableValue> radioButtonValues, CancellationToken cancellationToken)
    {
        System.ArgumentNullException.ThrowIfNull(radioButtonValues, nameof(radioButtonValues));

        console.Out.WriteLine();
        console.Out.WriteLine(title);

        bool allRadioOptionsSelected = false;

        while (!cancellationToken.IsCancellationRequested && !allRadioOptionsSelected)
        {
            console.Out.WriteLine(stepDescription);

            int valueIndexDisplay = 1;

            foreach (ISelectableValue selectable in radioButtonValues)
            {
                // Same four values as in the checkbox list, since both share the template.
                string selectableOutput = selectable.ExpectedSelection switch
                {
                    true => Texts.ExpectedSelectionTrue,
                    false => Texts.ExpectedSelectionFalse,
                    _ => Texts.ExpectedSelectionDontCare
                };

                string outputText = Texts.SelectableValueConsoleOutTemplate;

                // Columns are the 1-based number, the current selection, the expected selection
                // and the display text.
                console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, outputText,
                    valueIndexDisplay++,
                    selectable.IsSelected ? Texts.ExpectedSelectionTrue : Texts.ExpectedSelectionFalse,
                    selectableOutput,
                    selectable.DisplayText));
            }

            console.Out.WriteLine();

            console.Out.WriteLine(
                string.Format(CultureInfo.InvariantCulture,
                    Texts.SelectRadioButtonValueInstruction, radioButtonValues.Count));

            string? userInput = ReadLine();

            if (int.TryParse(userInput, out int number))
            {
                // With two entries, "1" toggles the first one and ends the loop; "5" prints the
                // range message and asks again.
                number--;

                // make instantly a select
                if (number < radioButtonValues.Count && number >= 0)
                {
                    ISelectableValue selectable = radioButtonValues.ElementAt(number);
                    selectable.IsSelected = !selectable.IsSelected;

                    allRadioOptionsSelected = true;
                }
                else
                {
                    console.Out.WriteLine(
                        string.
                            Format(CultureInfo.InvariantCulture,
                                Texts.SelectableValueOutOfRange,
                                radioButtonValues.Count));
                }
            }
            else
            {
                console.Out.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, Texts.SelectableValueInvalid, radioButtonValues.Count)
                    );
            }
        }
    }

    /// <summary>
    /// Lets the user toggle any number of entries by number and ends after two empty lines in a
    /// row. The first empty line is not an integer, so it prints the invalid-input message, then
    /// the finish prompt, and sets finishQuestion, which also stops the list from being reprinted;
    /// a second empty line breaks out, while any other input clears finishQuestion and the list is
    /// shown again on the next pass. Inputs "2", "", "" toggle the second entry, show the finish
    /// prompt, then return.
    /// </summary>
    public void SelectCheckboxValues(string title, string descriptionText, Bitmap? image, ObservableCollection<ISelectableValue> selectableValues, CancellationToken cancellationToken)
    {
        console.Out.WriteLine();
        bool finishQuestion = false;

        console.Out.WriteLine(title);

        while (!cancellationToken.IsCancellationRequested)
        {
            if (!finishQuestion)
            {
                // instead of each time we print the whole list again, we only do that when one of the options is selected

                console.Out.WriteLine(descriptionText);

                int valueIndexDisplay = 1;

                foreach (ISelectableValue selectable in selectableValues)
                {
                    string selectableOutput = string.Empty;

                    selectableOutput = selectable.ExpectedSelection switch
                    {
                        true => Texts.ExpectedSelectionTrue,
                        false => Texts.ExpectedSelectionFalse,
                        _ => Texts.ExpectedSelectionDontCare
                    };

                    string outputTemplate = Texts.SelectableValueConsoleOutTemplate;

                    // remark: format via local variable, because resharper can't detect StringSyntax.CompositeFormat
                    console.Out.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        outputTemplate,
                        valueIndexDisplay++,
                        selectable.IsSelected ? Texts.ExpectedSelectionTrue : Texts.ExpectedSelectionFalse,
                        selectableOutput,
                        selectable.DisplayText
                        ));
                }

                console.Out.WriteLine();

                console.Out.WriteLine(
                    string.Format(CultureInfo.InvariantCulture,
                        Texts.SelectableValueInstruction, selectableValues.Count));
                console.Out.WriteLine();
                console.Out.WriteLine("#########################################");
                console.Out.WriteLine();
            }

            string? userInput = ReadLine();

            if (int.TryParse(userInput, out int number))
            {
                finishQuestion = false;

                number--;

                // make instantly a select
                if (number < selectableValues.Count && number >= 0)
                {
                    ISelectableValue selectable = selectableValues.ElementAt(number);
                    // Toggled, so typing the same number twice restores the earlier state.
                    selectable.IsSelected = !selectable.IsSelected;
                }
                else
                {
                    console.Out.WriteLine(
                        string.
                            Format(CultureInfo.InvariantCulture,
                                Texts.SelectableValueOutOfRange,
                                selectableValues.Count));
                }
            }
            else
            {
                console.Out.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, Texts.SelectableValueInvalid, selectableValues.Count)
                    );
            }

            // IsNullOrWhiteSpace treats a line of only spaces as empty too, so it counts toward
            // finishing.
            if (string.IsNullOrWhiteSpace(userInput) && !finishQuestion)
            {
                finishQuestion = true;

                console.Out.WriteLine(Texts.SeletableValueFinish);
            }
            else if (string.IsNullOrWhiteSpace(userInput))
            {
                break;
            }
            else
            {
                finishQuestion = false;
            }
        }
    }

    /// <summary>
    /// Prints the info text and the file content between marker lines, each labelled with the
    /// step's property display name, then blocks until the Ok key is typed; other input is read and
    /// ignored.
    /// </summary>
    public void ShowFileContend(string title, string infoText, string fileContent, Bitmap? selectedImage, CancellationToken cancellationToken) // do not show image
    {
        console.Out.WriteLine();
        console.Out.WriteLine("######");
        console.Out.WriteLine(StringLUT.Step_ShowFileContent_Property_InfoText_DisplayName);

        console.Out.WriteLine(infoText);

        console.Out.WriteLine("******");
        console.Out.WriteLine(StringLUT.Step_ShowFileContent_Property_FileContent_DisplayName);

        console.Out.WriteLine(fileContent);

        console.Out.WriteLine("------");
        console.Out.WriteLine(StringLUT.EnterOkToContinue);

        // Only input that equals the Ok key after upper-casing continues, e.g. "ok" matches when
        // the key is "OK". At end of input ReadLine cancels the run.
        while (!cancellationToken.IsCancellationRequested)
        {
            string? userInput = ReadLine();
            if (StringLUT.Ok == userInput?.ToUpper(CultureInfo.InvariantCulture))
            {
                break;
            }
        }
    }

    // Ask for repeat

    private bool AskForRepeat(string name, string askText /* requires one format argument */)
    {
        // The question is built once and printed again before every read.
        string repeatOnDemandQuestionFilled = string.Format(CultureInfo.InvariantCulture, askText, name);

        // important: convert keys to english or neutral language
        string? response;
        // Loops until the answer equals Texts.Key_Yes, giving true, or Texts.Key_No, giving false;
        // anything else, an empty line included, asks again.
        do
        {
            console.Out.WriteLine(repeatOnDemandQuestionFilled);
            // Trimmed and upper-cased invariantly so that " y " matches an upper-case key no
            // matter which culture is set. At end of input ReadLine cancels the run.
            response = ReadLine()?.Trim()?.ToUpperInvariant();
            if (response == Texts.Key_Yes)
            {
                return true;
            }
            if (response == Texts.Key_No)
            {
                return false;
            }
        }
        while (true);
    }

    /// <summary>
    /// True means the user wants the specification run again.
    /// </summary>
    public bool RepeatTestSpecificationOnDemand(string specName)
    {
        return AskForRepeat(specName, Texts.AskRepeat_Spec);
    }

    /// <summary>
    /// True means the user wants the test case run again.
    /// </summary>
    public bool RepeatTestCaseOnDemand(string caseName)
    {
        return AskForRepeat(caseName, Texts.AskRepeat_Case);
    }

#pragma warning disable CA1801 // Nutzung nicht verwendeter Parameter

    /// <summary>
    /// Prints a fixed notice, then falls back to the yes/no question of RepeatTestCaseOnDemand, so
    /// the answer comes from the user.
    /// </summary>
    public bool RepeatTestCaseWithoutDemand(string caseName, bool stopRepeating)
    {
        this.console.Out.WriteLine($"TODO - Wiederholen von Testfällen ohne Rückfrage wird aktuell von der CLI nicht unterstützt, stattdessen wird die Funktion \"Rückfragen\" verwendet.");

        return RepeatTestCaseOnDemand(caseName);
    }

    /// <summary>
    /// Returns true while currentRepeat has not passed selectedRepeats, printing a progress line;
    /// after that it prints the done line and returns false. With selectedRepeats 3, currentRepeat
    /// 3 prints the repeating text with 3 of 3 and returns true; currentRepeat 4 prints the done
    /// text with 3 and returns false.
    /// </summary>
    public bool RepeatTeastCaseNumbered(string caseName, int selectedRepeats, int currentRepeat)
    {
        string outputText;
        if (selectedRepeats >= currentRepeat)
        {
            outputText = string.Format(CultureInfo.InvariantCulture,
                Texts.TestCaseRepeating, caseName, currentRepeat, selectedRepeats);
        }
        else
        {
            outputText = string.Format(CultureInfo.InvariantCulture,
                Texts.TestCaseRepeatingDone, caseName, selectedRepeats);
        }

        console.Out.WriteLine(outputText);

        return selectedRepeats >= currentRepeat;
    }

    /// <summary>
    /// Prints a fixed notice, then asks the yes/no question of RepeatTestSpecificationOnDemand.
    /// </summary>
    public bool RepeatTestSpecificationWithoutDemand(string specificationName, bool stopRepeating)
    {
        this.console.Out.WriteLine($"TODO - Wiederholen von Spezifikationen ohne Rückfrage wird aktuell von der CLI nicht unterstützt, stattdessen wird die Funktion \"Rückfragen\" verwendet.");

        return RepeatTestSpecificationOnDemand(specificationName);
    }

    /// <summary>
    /// Same rule as RepeatTeastCaseNumbered with the specification texts; caseName carries the
    /// specification name.
    /// </summary>
    public bool RepeatTeastSpecificationNumbered(string caseName, int selectedRepeats, int currentRepeat)
    {
        string outputText;
        if (selectedRepeats >= currentRepeat)
        {
            outputText = string.Format(CultureInfo.InvariantCulture,
                Texts.TestSpecificationRepeating, caseName, currentRepeat, selectedRepeats);
        }
        else
        {
            outputText = string.Format(CultureInfo.InvariantCulture,
                Texts.TestSpecificationRepeatingDone, caseName, selectedRepeats);
        }

        console.Out.WriteLine(outputText);

        return selectedRepeats >= currentRepeat;
    }

#pragma warning restore CA1801 // Nutzung nicht verwendeter Parameter

    #endregion ITestExecutionContext
}
