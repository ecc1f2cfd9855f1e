using Pelterix.EmbeddedTestBench.Core.Extensions;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;

using System.Windows;

using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.TextBoxHelper
{
    /// <summary>
    /// A textbox used to get or set a <see cref="Temperature">temperature</see> which checks the ranges according to the <see cref="ThermocoupleModel"/>.
    /// </summary>
    public sealed class ThermocoupleTemperatureTextBox
        : QuantityTextBoxBase<Temperature, TemperatureUnit>
    {
        /// <summary>
        /// The dependency property for the thermocouple.
        /// </summary>
        public static readonly DependencyProperty ThermocoupleProperty
            = DependencyProperty.Register("Thermocouple", typeof(ThermocoupleModel), typeof(ThermocoupleTemperatureTextBox), new(default(ThermocoupleModel), OnThermocoupleChanged));
        /// <summary>
        /// The dependency property that sets the value, when the thermocouple is changed.
        /// </summary>
        public static readonly DependencyProperty ResetTemperatureOnChangedThermocoupleProperty
            = DependencyProperty.Register("ResetTemperatureOnChangedThermocouple", typeof(bool), typeof(ThermocoupleTemperatureTextBox), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the thermocouple.
        /// </summary>
        public ThermocoupleModel Thermocouple
        {
            get { return (ThermocoupleModel)GetValue(ThermocoupleProperty); }
            set { SetValue(ThermocoupleProperty, value); }
        }
        /// <summary>
        /// Gets or sets if the temperature should be set to the minimum of the new thermocouple when it changes.
        /// </summary>
        public bool ResetTemperatureOnChangedThermocouple
        {
            get { return (bool)GetValue(ResetTemperatureOnChangedThermocoupleProperty); }
            set { SetValue(ResetTemperatureOnChangedThermocoupleProperty, value); }
        }

        private void ResetTemperatureForChangedThermocouple(ThermocoupleModel newThermocouple)
        {
            // Defaults to true, so a thermocouple change overwrites whatever the user typed unless
            // this is set to false.
            if (!ResetTemperatureOnChangedThermocouple)
                return;

            // The new thermocouple's own minimum is used, so the reset value always lies within
            // the range checked by ThrowOnOutOfRange.
            var mintemp = Helper.MinimumTemperature(newThermocouple);
            // The minimum is converted to the unit currently shown, so the displayed unit is kept;
            // unlike TransformToNewUnit, it is not rounded here.
            QuantityValue = mintemp.ToUnit(Unit);
            // Raised so the shown text follows the new QuantityValue.
            InvokePropertyChanged(nameof(InternalTextContent));
        }

        /// <inheritdoc />
        protected override void ThrowOnOutOfRange(Temperature value)
        { ThrowHelper.ThrowOnThermocoupleTemperatureOutOfRange(Thermocouple, value); }

        /// <inheritdoc />
        protected override Temperature TransformToNewUnit(Temperature oldValue, TemperatureUnit newUnit)
        { return Helper.Round(oldValue.ToUnit(newUnit), 2); }

        private static void OnThermocoupleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback fires only when the value actually changes, so binding the default
            // thermocouple at load never resets the temperature.
            if (d is ThermocoupleTemperatureTextBox element && e.NewValue is ThermocoupleModel newThermocouple)
                element.ResetTemperatureForChangedThermocouple(newThermocouple);
        }
    }
}
