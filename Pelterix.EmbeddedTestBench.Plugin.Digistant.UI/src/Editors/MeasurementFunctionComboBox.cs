using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.UiHelper;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors;

/// <summary>
/// Dropdown menu for electrical and temperature measurement functions.
/// </summary>
public sealed class MeasurementFunctionComboBox : ComboBoxWithItemsBase<DigistantMeasurementFunction>
{
    /// <summary>
    /// Items start out labelled in the language active when the control is created; later changes
    /// come through LanguagePropertyChangedCallback.
    /// </summary>
    public MeasurementFunctionComboBox() : base( ItemsForMeasurementFunctions() )
    {
    }

    static MeasurementFunctionComboBox()
    {
        // Overriding the Language default replaces WPF's built-in en-US with the current thread
        // culture, read once when this type is first used, and hooks the callback that relabels
        // the items whenever Language changes.
        LanguageProperty.OverrideMetadata( typeof( MeasurementFunctionComboBox ),
                                           new FrameworkPropertyMetadata( XmlLanguage.GetLanguage(
                                                                              System.Threading.Thread
                                                                                    .CurrentThread
                                                                                    .CurrentCulture
                                                                                    .IetfLanguageTag ),
                                                                          LanguagePropertyChangedCallback ) );
    }

    /// <summary>
    /// Each call builds fresh items, so the StringLUT labels are read again. Selection is restored
    /// by position, so this order must stay the same on every call.
    /// </summary>
    private static IReadOnlyCollection<ComboBoxItem<DigistantMeasurementFunction>>
        ItemsForMeasurementFunctions() => new List<ComboBoxItem<DigistantMeasurementFunction>>()
                                          {
                                              new( DigistantMeasurementFunction.Voltage,
                                                   StringLUT.MeasurementFunction_Voltage ),
                                              new( DigistantMeasurementFunction.Current,
                                                   StringLUT.MeasurementFunction_Current ),
                                              new( DigistantMeasurementFunction.ThermocoupleMeasurementInternalReferenceJunction,
                                                   StringLUT
                                                      .MeasurementFunction_InternalThermocouple ),
                                              new( DigistantMeasurementFunction
                                                      .ThermocoupleMeasurementManualReferenceJunction,
                                                   StringLUT
                                                      .MeasurementFunction_ThermocoupleManualReferenceJunction ),
                                              new( DigistantMeasurementFunction
                                                      .ThermocoupleMeasurementExternalReferenceJunction,
                                                   StringLUT
                                                      .MeasurementFunction_ThermocoupleExternalReferenceJunction ),
                                              new( DigistantMeasurementFunction.ThermocoupleMeasurement4to20mA,
                                                   StringLUT
                                                      .MeasurementFunction_Thermocouple4to20mA ),
                                              new( DigistantMeasurementFunction.ThermocoupleMeasurement0to20mA,
                                                   StringLUT
                                                      .MeasurementFunction_Thermocouple0to20mA ),
                                              new( DigistantMeasurementFunction.TemperatureRtd,
                                                   StringLUT.MeasurementFunction_Rtd ),
                                              new( DigistantMeasurementFunction.Resistance,
                                                   StringLUT.MeasurementFunction_Resistance ),
                                          }.AsReadOnly();

    private static void LanguagePropertyChangedCallback( DependencyObject d,
                                                         DependencyPropertyChangedEventArgs
                                                            e )
    {
        // Only instances of this combo box are relabelled; other objects are ignored.
        if( d is MeasurementFunctionComboBox instance )
        {
            // Read before ItemsSource is replaced, because the new item instances do not carry
            // over the old selection.
            int selectedIndex = instance.SelectedIndex;
            instance.ItemsSource = ItemsForMeasurementFunctions();
            // Steps through index 0 before restoring the saved index; a saved -1 ends with nothing
            // selected.
            instance.SelectedIndex = 0;
            instance.SelectedIndex = selectedIndex;
        }
    }
}
