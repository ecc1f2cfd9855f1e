namespace Pelterix.EmbeddedTestBench.Client.Controls.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Pelterix.EmbeddedTestBench.Client.Helper;
    using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
    using Pelterix.EmbeddedTestBench.Core.UI.Tools;

    /// <summary>
    /// Benutzeroberfläche für eine Testspezifikation
    /// </summary>
    public sealed partial class TestSpecificationPage : UserControl
    {
        private readonly ListViewSorter testCaseSorter;

        /// <summary>
        /// Initialisiert die <see cref="TestSpecificationPage"/>-Klasse
        /// </summary>
        public TestSpecificationPage(ITestSpecification testSpecification)
        {
            // TestSpecification is set before InitializeComponent so the ElementName binding on
            // the list finds it.
            TestSpecification = testSpecification ?? throw new ArgumentNullException(nameof(testSpecification));
            InitializeComponent();
            // This must run after InitializeComponent, because lv and the arrow templates in
            // Resources come from the XAML. The comparer needs a constructor (string,
            // ListSortDirection).
            testCaseSorter = new ListViewSorter(lv, typeof(KvpKeyTestCaseListComparer), Resources);
        }

        /// <summary>
        /// Ruft die aktuelle Testspezifikation ab
        /// </summary>
        public ITestSpecification TestSpecification { get; }

        /// <summary>
        /// Gibt alle RepeatModen zurück
        /// </summary>
        public static IEnumerable<RepeatMode> RepeatModes => Enum.GetValues<RepeatMode>();

        /// <summary>
        /// Sortiert die Liste nach der angeklickten Spalte
        /// </summary>
        private void ColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            // Repeated clicks on the same column toggle between ascending and descending.
            testCaseSorter.Sort(e);
        }
    }
}
