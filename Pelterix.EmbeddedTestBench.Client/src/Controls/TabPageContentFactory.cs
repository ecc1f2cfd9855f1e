namespace Pelterix.EmbeddedTestBench.Client.Controls
{
    using System;
    using System.Windows.Controls;
    using Pelterix.EmbeddedTestBench.Client.Controls.Pages;
    using Pelterix.EmbeddedTestBench.Client.Resources;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
    using Pelterix.EmbeddedTestBench.Core.UI.Controls;

    /// <summary>
    /// Erzeugt neue <see cref="UserControl"/> für die Darstellung des jeweiligen
    /// Reiters in der obersten TabControl. (= Pages)
    /// </summary>
    internal sealed class TabPageContentFactory : ITabPageContentFactory
    {
        private readonly IHardwareTypeProvider hardwareTypeProvider;
        private readonly IPropertyEditorProvider propertyEditorProvider;
        private readonly ITestStepTypeProvider testStepTypeProvider;

        /// <summary>
        /// Initialisiert die <see cref="TabPageContentFactory"/>-Klasse
        /// </summary>
        public TabPageContentFactory(
            ITestStepTypeProvider testStepTypeProvider,
            IPropertyEditorProvider propertyEditorProvider, 
            IHardwareTypeProvider hardwareTypeProvider)
        {
            // All three providers are passed on to the pages, so they are checked once here.
            this.testStepTypeProvider = testStepTypeProvider ?? throw new ArgumentNullException(nameof(testStepTypeProvider));
            this.propertyEditorProvider = propertyEditorProvider ?? throw new ArgumentNullException(nameof(propertyEditorProvider));
            this.hardwareTypeProvider = hardwareTypeProvider ?? throw new ArgumentNullException(nameof(hardwareTypeProvider));
        }

        /// <summary>
        /// Erstellt zu einem Element die entsprechende Benutzeroberfläche
        /// </summary>
        public UserControl CreateProjectElementControl(object referencingItem)
        {
            // A null item is rejected before the type dispatch, which would otherwise report it as
            // an invalid type.
            ArgumentNullException.ThrowIfNull(referencingItem);
            // Cases are tried in order. An item that implements several of these interfaces gets
            // the page of the first match. Any other type throws ArgumentException.
            return referencingItem switch
            {
                ITestSpecification testSpecification => new TestSpecificationPage(testSpecification),
                ITestCase testCase => new TestCasePage(testCase, testStepTypeProvider, propertyEditorProvider),
                ITestStep testStep => new TestStepPage(testStep, testStepTypeProvider, propertyEditorProvider),
                IHardware hardware => new HardwarePage(hardware, propertyEditorProvider, hardwareTypeProvider),
                _ => throw new ArgumentException(ExceptionMessages.MainWindowViewModelInvalidReferenceType, nameof(referencingItem))
            };
        }
    }
}
