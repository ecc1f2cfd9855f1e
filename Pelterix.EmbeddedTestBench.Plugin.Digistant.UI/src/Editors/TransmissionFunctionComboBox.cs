using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.UiHelper;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors;

/// <summary>
/// Dropdown menu for electrical and temperature transmission functions.
/// </summary>
public sealed class TransmissionFunctionComboBox
    : ComboBoxWithItemsBase<DigistantTransmissionFunction>
{
    /// <summary>
    /// Starts with labels in the language active when the control is created;
    /// LanguagePropertyChangedCallback refreshes them later.
    /// </summary>
    public TransmissionFunctionComboBox() : base( ItemsForTransmissionFunctions() )
    {
    }

    static TransmissionFunctionComboBox()
    {
        // Sets the default Language to the current thread culture instead of WPF's en-US; the tag
        // is read once, on first use of this type. The callback rebuilds the items on every
        // Language change.
        LanguageProperty.OverrideMetadata( typeof( TransmissionFunctionComboBox ),
                                           new FrameworkPropertyMetadata( XmlLanguage.GetLanguage(
                                                                              System.Threading.Thread
                                                                                    .CurrentThread
                                                                                    .CurrentCulture
                                                                                    .IetfLanguageTag ),
                                                                          LanguagePropertyChangedCallback ) );
    }

    /// <summary>
    /// A new list with new items is built per call, so the StringLUT labels are looked up afresh.
    /// The saved selection is restored by index, which only holds while this order stays fixed.
    /// </summary>
    private static IReadOnlyCollection<ComboBoxItem<DigistantTransmissionFunction>>
        ItemsForTransmissionFunctions() => new List<ComboBoxItem<DigistantTransmissionFunction>>()
                                           {
                                               new( DigistantTransmissionFunction.Voltage,
                                                    StringLUT.TransmissionFunction_Voltage ),
                                               new( DigistantTransmissionFunction.Current,
                                                    StringLUT.TransmissionFunction_Current ),
                                               new( DigistantTransmissionFunction
                                                       .ThermocoupleSimulationWithoutReferenceJunction,
                                                    StringLUT
                                                       .TransmissionFunction_InternalThermocouple ),
                                               new( DigistantTransmissionFunction
                                                       .ThermocoupleSimulationManualReferenceJunction,
                                                    StringLUT
                                                       .TransmissionFunction_ThermocoupleManualReferenceJunction ),
                                               new( DigistantTransmissionFunction
                                                       .ThermocoupleSimulationExternalReferenceJunction,
                                                    StringLUT
                                                       .TransmissionFunction_ThermocoupleExternalReferenceJunction ),
                                               new( DigistantTransmissionFunction
                                                       .ThermocoupleSimulation4to20mA,
                                                    StringLUT
                                                       .TransmissionFunction_Thermocouple4to20mA ),
                                               new( DigistantTransmissionFunction
                                                       .ThermocoupleSimulation0to20mA,
                                                    StringLUT
                                                       .TransmissionFunction_Thermocouple0to20mA ),
                                               new( DigistantTransmissionFunction.TemperatureRtd,
                                                    StringLUT.TransmissionFunction_Rtd ),
                                               new( DigistantTransmissionFunction.Resistance,
                                                    StringLUT.TransmissionFunction_Resistance ),
                                           }.AsReadOnly();

    private static void LanguagePropertyChangedCallback( DependencyObject d,
                                                         DependencyPropertyChangedEventArgs
                                                            e )
    {
        // Anything other than this combo box is left untouched.
        if( d is TransmissionFunctionComboBox instance )
        {
            // Captured first: once ItemsSource is replaced with new instances, the previous
            // selection is lost.
            int selectedIndex = instance.SelectedIndex;
            instance.ItemsSource = ItemsForTransmissionFunctions();
            // Passes through index 0, then restores the saved index; if nothing was selected (-1),
            // nothing is selected afterwards.
            instance.SelectedIndex = 0;
            instance.SelectedIndex = selectedIndex;
        }
    }
}
