namespace Pelterix.EmbeddedTestBench.Client.Controls.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Pelterix.EmbeddedTestBench.Client.Helper;
    using Pelterix.EmbeddedTestBench.Client.Ui.Key;
    using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
    using Pelterix.EmbeddedTestBench.Core.UI.Tools;

    /// <summary>
    /// Benutzeroberfläche für einen Testfall
    /// </summary>
    public partial class TestCasePage : UserControl
    {
        private readonly ListViewSorter testCaseSorter;
        private readonly ListViewSorter testStepSorter;
        private readonly ITestStepTypeProvider stepTypeProvider;

        /// <summary>
        /// Initialisiert die <see cref="TestCasePage"/>-Klasse
        /// </summary>
        public TestCasePage(ITestCase testCase, ITestStepTypeProvider stepTypeProvider, IPropertyEditorProvider editorProvider)
        {
            TestCase = testCase ?? throw new ArgumentNullException(nameof(testCase));
            this.stepTypeProvider = stepTypeProvider ?? throw new ArgumentNullException(nameof(stepTypeProvider));
            PropertyEditorProvider = editorProvider ?? throw new ArgumentNullException(nameof(editorProvider));
            InitializeComponent();
            // Each list gets its own sorter, so the sort state is kept per list. Both comparer
            // types need a constructor (string, ListSortDirection). The arrow templates come from
            // this page's Resources.
            testStepSorter = new ListViewSorter(lvTestSteps, typeof(KvpKeyTestStepListComparer), Resources);
            testCaseSorter = new ListViewSorter(lvTestCase, typeof(IKeyComparer), Resources);
        }

        /// <summary>
        /// Ruft den aktuellen Testfall ab
        /// </summary>
        public ITestCase TestCase { get; }

        /// <summary>
        /// Ruft die Property-Editor-Fabrik ab
        /// </summary>
        public IPropertyEditorProvider PropertyEditorProvider { get; }

        /// <summary>
        /// Ruft alle auswählbaren Arten von Testschritten ab
        /// </summary>
        public IEnumerable<ITestStepTypeMetadata> SelectableStepTypes
            => stepTypeProvider.CachedValues;

        /// <summary>
        /// Ruft alle Wiederholungsmodi ab
        /// </summary>
        public static IEnumerable<RepeatMode> RepeatModes => Enum.GetValues<RepeatMode>();

        private void CommandAddEmptyKey_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding a key is always allowed.
            e.CanExecute = true;
        }

        private void CommandAddEmptyKey_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // ShowDialog blocks until the window closes. The window works on the test case's
            // SelectedKeys collection and on the test project that the test specification refers
            // to.
            new SelectKeyWindow(TestCase.SelectedKeys, TestCase.TestSpecification.TestProject).ShowDialog();
        }

        /// <summary>
        /// The header click bubbles up from the ListView, so e.OriginalSource is the clicked
        /// header.
        /// </summary>
        private void TestStepKeyColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            testStepSorter.Sort(e);
        }

        private void TestCaseKeysColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            testCaseSorter.Sort(e);
        }
    }
}
