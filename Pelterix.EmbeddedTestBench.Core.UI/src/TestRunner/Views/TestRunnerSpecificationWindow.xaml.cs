/*
 * Code-behind for the specification test runner window, adding an elapsed-time display and
 * language switching to the base window. Each timer and execution override first calls the base
 * and then updates text blocks through the Dispatcher, because the System.Timers events are not
 * raised on the UI thread. The start command resets the elapsed-time prefix before the base starts
 * the run, and the finished event switches it. The language handlers resolve a culture tag, apply
 * it, retitle the grid columns and save the choice in user settings.
 */
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelterix.EmbeddedTestBench.Core.UI.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.TestRunner.ViewModels;

namespace Pelterix.EmbeddedTestBench.Core.UI.TestRunner.Views;

/// <summary>
/// Interaktionslogik für TestRunnerSpecificationWindow.xaml.
/// </summary>
internal sealed partial class TestRunnerSpecificationWindow : TestRunnerWindowBase
{
   public TestRunnerSpecificationWindow(TestRunnerSpecificationViewModel testRunnerViewModel, Window owner)
   : base(testRunnerViewModel, owner)
   {
      InitializeComponent();
   }

   /// <summary>
   /// async void because this is an event handler, and InvokeAsync moves the text change onto the
   /// UI thread.
   /// </summary>
   protected override async void OnTestExecutionFinished(object? sender, EventArgs e)
   {
      base.OnTestExecutionFinished(sender, e);

      await Dispatcher.InvokeAsync(() => txtElapsedTimePrefix.Text = EditorText.TestRunnerWindowElapsedTimeFinished);
   }

   protected override void TimerElapsed_Elapsed(object? sender, ElapsedEventArgs e)
   {
      base.TimerElapsed_Elapsed(sender, e);

      Dispatcher.Invoke((TextBlock textBlock) =>
                        {
                           // Example: 1 h 2 min 5 s shows as "01:02:05"; hh is only the hours
                           // component, so 25 h would show as "01".
                           textBlock.Text = ElapsedTime.ToString("hh\\:mm\\:ss", Thread.CurrentThread.CurrentCulture);
                        }, txtElapsedTime);
   }

   protected override void CommandStart_Executed(object sender, ExecutedRoutedEventArgs e)
   {
      // Set before the base call so that the running label is already in place when the timer
      // starts ticking.
      txtElapsedTimePrefix.Text = EditorText.TestRunnerWindowElapsedTime;
      base.CommandStart_Executed(sender, e);
   }

   private void SelectGermanLanguage(object sender, RoutedEventArgs e)
   {
      SetLanguage("de-DE");
   }

   private void SelectEnglishLanguage(object sender, RoutedEventArgs e)
   {
      SetLanguage("en-US");
   }

   private void SetLanguage(string cultureTag)
   {
      ArgumentException.ThrowIfNullOrEmpty(cultureTag);

      // An exact ordinal tag match; an unmatched tag falls back to the first supported language,
      // and First throws if the list is empty.
      var supportedLanguage = SupportedLanguages.Languages.FirstOrDefault(x => x.Culture.IetfLanguageTag.Equals(cultureTag, StringComparison.Ordinal))
                              ?? SupportedLanguages.Languages.First();

      ChangeLanguage(supportedLanguage.Culture);
      UpdateColumns(supportedLanguage.Culture);

      // Saves the resolved tag, so after a fallback the fallback language is what gets persisted.
      Properties.Settings.Default.SelectedLanguage = supportedLanguage.Culture.IetfLanguageTag;
      Properties.Settings.Default.Save();
   }

   /// <summary>
   /// The indexes are fixed positions of the grid columns, so column 0 is left alone and the grid
   /// needs at least nine columns. Reordering the columns means updating these indexes.
   /// </summary>
   private void UpdateColumns(System.Globalization.CultureInfo culture)
   {
      // Column 1 = StepNr
      dataGridTestSteps.Columns[1].Header = EditorText.TestRunnerStepNr;

      // Column 2 = Step
      dataGridTestSteps.Columns[2].Header = EditorText.TestRunnerStep;

      // Column 3: Begin Zeit
      // Column 4: Ende Zeit
      dataGridTestSteps.Columns[3].Header = EditorText.TestRunnerStartTime;
      dataGridTestSteps.Columns[4].Header = EditorText.TestRunnerEndTime;

      // Column 5 = Beschreibung
      dataGridTestSteps.Columns[5].Header = EditorText.TestRunnerDescription;

      // Column 6 = Expected Result
      dataGridTestSteps.Columns[6].Header = EditorText.TestRunnerExpectedResult;

      // Column 7 = Actual Result
      dataGridTestSteps.Columns[7].Header = EditorText.TestRunnerActualResult;

      // Column 8 = Status
      dataGridTestSteps.Columns[8].Header = EditorText.TestRunnerStatus;
   }
}
