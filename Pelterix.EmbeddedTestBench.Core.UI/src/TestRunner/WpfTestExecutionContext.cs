/*
 * Answers the test engine's requests for tester input with modal WPF dialogs. Each prompt method
 * hands ShowDialog a factory that builds the content and, optionally, a confirm function that
 * validates the entries and writes them back into the passed value objects. ShowDialog runs on the
 * application dispatcher through a blocking Invoke, so the calling thread waits until the dialog
 * closes. Cancellation is checked before and after the dialog, and a token registration closes a
 * dialog that is open when the token fires. Repeat questions use a Yes/No message box in the same
 * way. The "without demand" and numbered repeat methods decide from their arguments alone.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.UI.Controls.SelectableValues;
using Pelterix.EmbeddedTestBench.Core.UI.Resources;

using Image = System.Windows.Controls.Image;

namespace Pelterix.EmbeddedTestBench.Core.UI.TestRunner;

/// <summary>
/// The test execution context of the WPF test runner: steps that need the tester get a dialog,
/// shown on the UI thread while the test runs on another thread. Twin of the command line's
/// ConsoleTestExecutionContext.
/// </summary>
internal sealed class WpfTestExecutionContext : ITestExecutionContext
{
    /// <summary>
    /// Handed out unchanged by GetAwaiter.
    /// </summary>
    private readonly ISignalAwaiter signalAwaiter;

    public string ProjectFolder { get; }

    public IReadOnlyList<IPluginSettings> Settings { get; }

    /// <summary>
    /// ProjectFolder is combined but not normalized: for a plan at C:\bench\plans\main.plan it
    /// becomes C:\bench\plans\..
    /// </summary>
    public WpfTestExecutionContext(IInternalPluginLoader internalPluginLoader, string testPlanFilePath, ISignalAwaiter signalAwaiter)
    {
        ArgumentNullException.ThrowIfNull(internalPluginLoader);
        ArgumentNullException.ThrowIfNull(testPlanFilePath);

        this.signalAwaiter = signalAwaiter ?? throw new ArgumentNullException(nameof(signalAwaiter));

        // As on the command line, the project folder is the parent of the folder with the plan.
        ProjectFolder = Path.Combine(Path.GetDirectoryName(testPlanFilePath)!, "..");
        // Read once here, so settings changed after construction are not seen through this
        // context.
        Settings = internalPluginLoader.GetPluginSettings();
    }

    public ISignalAwaiter GetAwaiter() => signalAwaiter;

    public void RequestValues(string title, IEnumerable<IRequestableValue> valuesToRequest, CancellationToken cancellationToken)
    {
        // Materialized once because the factory and the confirm function both index it, and index
        // i must match the text box at the same position.
        var values = valuesToRequest.ToList();

        ShowDialog(title, null, null, cancellationToken, window =>
        {
            var panel = new StackPanel();
            var textBoxes = new List<TextBox>();
            foreach (var value in values)
            {
                // The label shows the name and data type, and its tooltip the description; the
                // text box's tooltip describes the default value.
                panel.Children.Add(new Label { Content = $"{value.DisplayName} ({value.DataType})", ToolTip = value.Description });
                var textBox = new TextBox { ToolTip = value.DefaultValueDescriptionText };
                textBoxes.Add(textBox);
                panel.Children.Add(textBox);
            }

            // OK only closes the dialog when every entry is valid; the first refusal is shown.
            return (panel, () =>
            {
                // Validation runs over all entries before any value is written. With three values
                // and the second one invalid, the second value's error is shown, false keeps the
                // dialog open, and none of the three values is set.
                for (var i = 0; i < values.Count; i++)
                {
                    var error = values[i].Validate(textBoxes[i].Text);
                    // A null or empty result from Validate means the entry is accepted.
                    if (!string.IsNullOrEmpty(error))
                    {
                        MessageBox.Show(window, $"{values[i].DisplayName}: {error}", EditorText.Error, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }

                for (var i = 0; i < values.Count; i++)
                {
                    values[i].SetValue(textBoxes[i].Text);
                }

                return true;
            });
        });
    }

    public void SelectCheckboxValues(string title, string descriptionText, Bitmap? image, ObservableCollection<ISelectableValue> selectableValues,
        CancellationToken cancellationToken)
    {
        // The confirm function only returns true, so OK just closes the dialog; this method writes
        // nothing back to the values itself.
        ShowDialog(title, descriptionText, image, cancellationToken, _ =>
        {
            var panel = new StackPanel();
            foreach (var selectableValue in selectableValues)
            {
                panel.Children.Add(new CheckableValueEditor(selectableValue));
            }

            return (panel, () => true);
        });
    }

    public void SelectRadioButtonValues(string title, string stepDescription, Bitmap? selectedImage, ObservableCollection<ISelectableValue> radioButtonValues,
        CancellationToken cancellationToken)
    {
        ShowDialog(title, stepDescription, selectedImage, cancellationToken, _ =>
        {
            var panel = new StackPanel();
            // The shared GroupName lets WPF keep just one button checked. The initial check state
            // is copied from each value's IsSelected.
            var radioButtons = radioButtonValues.Select(value => new RadioButton
            {
                Content = value.DisplayText,
                IsChecked = value.IsSelected,
                GroupName = "values",
                Margin = new Thickness(4),
            }).ToList();
            foreach (var radioButton in radioButtons)
            {
                panel.Children.Add(radioButton);
            }

            return (panel, () =>
            {
                // Written back only on OK, by index. Closing the dialog any other way leaves every
                // IsSelected as it was.
                for (var i = 0; i < radioButtons.Count; i++)
                {
                    radioButtonValues[i].IsSelected = radioButtons[i].IsChecked == true;
                }

                return true;
            });
        });
    }

    public void SelectButtonValues(string name, string stepDescription, Bitmap? selectedImage, ObservableCollection<ISelectableValue> buttonValues,
        CancellationToken cancellationToken)
    {
        // A value's button marks it selected and closes the dialog itself.
        ShowDialog(name, stepDescription, selectedImage, cancellationToken, _ =>
        {
            var panel = new WrapPanel();
            foreach (var buttonValue in buttonValues)
            {
                // All values are cleared first, so a dialog closed without pressing a button
                // leaves none selected.
                buttonValue.IsSelected = false;
                panel.Children.Add(new ButtonValueEditor(buttonValue));
            }

            return (panel, null);
        });
    }

    public void ShowFileContend(string title, string infoText, string fileContent, Bitmap? selectedImage,
        CancellationToken cancellationToken)
    {
        // A read-only monospaced box, capped at 500 pixels high and scrolling in both directions,
        // so long files do not grow the dialog past that height.
        ShowDialog(title, infoText, selectedImage, cancellationToken, _ =>
            (new TextBox
            {
                Text = fileContent,
                IsReadOnly = true,
                MaxHeight = 500,
                MinWidth = 400,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
            }, () => true));
    }

    /// <summary>
    /// The question is formatted with the current culture and answered on the UI thread by
    /// AskForRepeat.
    /// </summary>
    public bool RepeatTestSpecificationOnDemand(string specName)
        => AskForRepeat(string.Format(CultureInfo.CurrentCulture, EditorText.TestRunnerAskRepeatSpecification, specName));

    public bool RepeatTestCaseOnDemand(string caseName)
        => AskForRepeat(string.Format(CultureInfo.CurrentCulture, EditorText.TestRunnerAskRepeatCase, caseName));

    /// <summary>
    /// Repeats until the tester stops the loop (the stop commands set <paramref name="stopRepeating" />).
    /// </summary>
    public bool RepeatTestCaseWithoutDemand(string caseName, bool stopRepeating) => !stopRepeating;

    /// <summary>
    /// Continues while selectedRepeats &gt;= currentRepeat. With selectedRepeats 3, currentRepeat 1
    /// to 3 gives true and 4 gives false.
    /// </summary>
    public bool RepeatTeastCaseNumbered(string caseName, int selectedRepeats, int currentRepeat) => selectedRepeats >= currentRepeat;

    /// <summary>
    /// Uses the same rule as the test case variant: the loop goes on until stopRepeating is set.
    /// </summary>
    public bool RepeatTestSpecificationWithoutDemand(string specificationName, bool stopRepeating) => !stopRepeating;

    /// <summary>
    /// Uses the same comparison as the test case variant.
    /// </summary>
    public bool RepeatTeastSpecificationNumbered(string caseName, int selectedRepeats, int currentRepeat) => selectedRepeats >= currentRepeat;

    /// <summary>
    /// Invoke blocks the calling thread until the tester answers, and only Yes returns true.
    /// </summary>
    private static bool AskForRepeat(string question)
        => Application.Current.Dispatcher.Invoke(() =>
            MessageBox.Show(Application.Current.MainWindow, question, EditorText.TestRunnerAskRepeatTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes);

    /// <summary>
    /// Shows a modal dialog with an optional text and image above the content. The content factory
    /// returns the content and what OK does (<see langword="null" />: no OK button); cancelling the
    /// run closes the dialog and throws <see cref="OperationCanceledException" />.
    /// </summary>
    private static void ShowDialog(string title, string? text, Bitmap? image, CancellationToken cancellationToken,
        Func<Window, (FrameworkElement Content, Func<bool>? Confirm)> createContent)
    {
        // Checked before switching threads, so an already cancelled run never opens a dialog.
        cancellationToken.ThrowIfCancellationRequested();

        // Invoke rather than BeginInvoke, so this method returns only after the modal dialog has
        // closed. Called on the UI thread, it runs the delegate directly.
        Application.Current.Dispatcher.Invoke(() =>
        {
            var window = new Window
            {
                Title = title,
                Owner = Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                MinWidth = 300,
            };

            // The factory gets the window so its confirm function can own the message boxes it
            // shows.
            var (content, confirm) = createContent(window);
            var panel = new StackPanel { Margin = new Thickness(8) };

            // Text that is null, empty or whitespace adds no block.
            if (!string.IsNullOrWhiteSpace(text))
            {
                panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 600, Margin = new Thickness(0, 0, 0, 8) });
            }

            if (image is not null)
            {
                panel.Children.Add(new Image { Source = ToImageSource(image), MaxHeight = 300, Margin = new Thickness(0, 0, 0, 8) });
            }

            panel.Children.Add(content);

            // Without a confirm function there is no OK button, so the dialog ends only through
            // its content, the window's close box or cancellation.
            if (confirm is not null)
            {
                var ok = new Button { Content = EditorText.Ok, IsDefault = true, MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
                // Setting DialogResult closes the modal window. A confirm that returns false
                // leaves it open for corrections.
                ok.Click += (_, _) =>
                {
                    if (confirm())
                    {
                        window.DialogResult = true;
                    }
                };
                panel.Children.Add(ok);
            }

            window.Content = panel;

            // The callback may run on the cancelling thread, so Close is queued on the window's
            // dispatcher. If the token fires between the first check and Register, the callback
            // runs at once and the queued Close is executed once the dialog's message loop starts.
            // Disposing the registration after ShowDialog returns keeps a later cancellation from
            // touching the closed window.
            using (cancellationToken.Register(() => window.Dispatcher.BeginInvoke(window.Close)))
            {
                window.ShowDialog();
            }
        });

        // Distinguishes a dialog closed by cancellation, which throws OperationCanceledException,
        // from one the tester closed. Closing by the tester returns normally whether or not OK was
        // pressed.
        cancellationToken.ThrowIfCancellationRequested();
    }

    /// <summary>
    /// Converts the GDI+ bitmap into a WPF image source by a PNG round trip through memory.
    /// </summary>
    private static BitmapImage ToImageSource(Bitmap bitmap)
    {
        using var stream = new MemoryStream();
        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        stream.Position = 0;

        var image = new BitmapImage();
        image.BeginInit();
        // OnLoad decodes the whole stream during EndInit, which is what lets the 'using' dispose
        // the stream when the method returns.
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = stream;
        image.EndInit();
        // Freezing makes the image read-only and usable from any thread.
        image.Freeze();
        return image;
    }
}
