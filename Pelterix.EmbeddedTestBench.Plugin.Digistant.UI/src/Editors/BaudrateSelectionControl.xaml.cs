using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.UiHelper;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors;

/// <summary>
/// Interaction logic for BaudrateSelectionControl.xaml
/// </summary>
[PropertyEditorAttribute("{33BC91CE-5270-4A9F-8408-3881AFD8326E}")]
public partial class BaudrateSelectionControl : UserControl
{
    /// <summary>
    /// The item for the dropdown selection
    /// </summary>
    [PropertyEditorEditValueDependencyProperty]
    public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(nameof(EditValue), typeof(int), typeof(BaudrateSelectionControl), new PropertyMetadata(19200));

    /// <summary>
    /// The item for the dropdown selection
    /// </summary>
    public int EditValue
    {
        get => (int)GetValue(EditValueDependencyProperty);
        set => SetValue(EditValueDependencyProperty, value);
    }

    /// <summary>
    /// The possible baudrates for the digistant device.
    /// </summary>
    public IReadOnlyCollection<ComboBoxItem<int>> PossibleBaudrates { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="BaudrateSelectionControl"/> class.
    /// </summary>
    public BaudrateSelectionControl()
    {
        // This is assigned before InitializeComponent because the property raises no change
        // notification. Anything reading it during initialization would otherwise see null.
        PossibleBaudrates = GetPossibleBaudrates();

        InitializeComponent();
    }

    /// <summary>
    /// Get the possible baudrates for the digistant.
    /// </summary>
    /// <returns>A collection of baudrates with an item containing baudrate and respective baudrate description.</returns>
    private static IReadOnlyCollection<ComboBoxItem<int>> GetPossibleBaudrates()
    {
        // Rates are listed from highest to lowest. The first entry, 19200, equals the dependency
        // property default, so the default has a matching item.
        var baudrates = new List<ComboBoxItem<int>>
        {
            new ComboBoxItem<int>(19200, StringLUT.Baudrate19200),
            new ComboBoxItem<int>(9600, StringLUT.Baudrate9600),
            new ComboBoxItem<int>(4800, StringLUT.Baudrate4800),
            new ComboBoxItem<int>(2400, StringLUT.Baudrate2400),
            new ComboBoxItem<int>(1200, StringLUT.Baudrate1200),
            new ComboBoxItem<int>(600, StringLUT.Baudrate600),
            new ComboBoxItem<int>(300, StringLUT.Baudrate300),
        };

        // The read-only wrapper stops callers from adding or removing rates through the exposed
        // collection.
        return baudrates.AsReadOnly();
    }
}
