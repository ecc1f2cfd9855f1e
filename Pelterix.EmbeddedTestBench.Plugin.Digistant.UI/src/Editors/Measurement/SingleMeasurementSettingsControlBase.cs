using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

/// <summary>
///  Represents a control with a Digistant measurement setting.
/// </summary>
public class SingleMeasurementSettingsControlBase<T> : UserControl, INotifyPropertyChanged where T : class, IDigistantMeasurementSetting
{
    /// <summary>
    /// Represents the DependencyProperty for the measurement setting.
    /// </summary>
    public static readonly DependencyProperty DigistantMeasurementSettingProperty = DependencyProperty.Register(
        nameof(DigistantMeasurementSetting),
        typeof(Interfaces.IDigistantMeasurementSetting),
        typeof(SingleMeasurementSettingsControlBase<T>),
        new FrameworkPropertyMetadata(
            default(IDigistantMeasurementSetting),
            FrameworkPropertyMetadataOptions.Inherits,
            OnDigistantMeasurementSettingChanged
        )
    );

    /// <inheritdoc/>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Provides a general (as opposed to type-specific) way to access the underlying measurement settings.
    /// </summary>
    /// <value>The general (as opposed to type-specific) way to access the underlying measurement settings.</value>
    public IDigistantMeasurementSetting? DigistantMeasurementSetting
    {
        // The property is registered per closed generic type and marked to inherit along the
        // element tree. A value that is not a measurement setting reads as null.
        get => GetValue(DigistantMeasurementSettingProperty) as IDigistantMeasurementSetting;
        set => SetValue(DigistantMeasurementSettingProperty, value);
    }

    /// <summary>
    /// Provides a type-specific way to access the underlaying measurement setting.
    /// </summary>
    /// <value>The type-specific way to access the underlying measurement setting.</value>
    public T? MeasurementSetting
    {
        // Null when the bound setting is of another type; derived panels then skip writing back.
        get { return DigistantMeasurementSetting as T; }
        set { DigistantMeasurementSetting = value; }
    }

    /// <summary>
    /// Updates the source dynamically in case the setting is changed.
    /// Needs to be overridden for the value to provide the type-specific version of setting.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    protected virtual void UpdateMeasurementSetting(T newValue)
    {
    }

    /// <summary>
    /// Invokes the property changed event.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected void InvokePropertyChanged(string propertyName)
    {
        // Does nothing while no binding listens.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Invokes the UpdateMeasurementSetting method when the value of the measurement setting is changed.
    /// </summary>
    /// <param name="d">The dependency object.</param>
    /// <param name="e">The event.</param>
    private static void OnDigistantMeasurementSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var instance = d as SingleMeasurementSettingsControlBase<T>;
        // A cleared setting, or a sender that is not such a panel, returns early, so the panel
        // keeps showing the previous values.
        if(instance?.DigistantMeasurementSetting == null)
        {
            return;
        }

        // A setting of another type is ignored and the fields stay as they were.
        if(e.NewValue is T newValue)
        {
            instance.UpdateMeasurementSetting(newValue);
        }
    }
}
