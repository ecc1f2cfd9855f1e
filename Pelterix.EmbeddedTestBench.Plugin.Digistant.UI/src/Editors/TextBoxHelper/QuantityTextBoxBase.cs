using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.TextBoxHelper;

/// <summary>
/// Text box for a UnitsNet quantity. Typed text is read as a number in the current Unit, and
/// derived classes supply the range check and unit conversion.
/// </summary>
public abstract class QuantityTextBoxBase<TQuantity, TUnitType> : TextBox, INotifyPropertyChanged where TQuantity : IQuantity<TUnitType> where TUnitType : Enum
{
    /// <summary>
    /// Both properties bind two-way by default and are inherited, so a Unit set on a container
    /// applies to the boxes inside it.
    /// </summary>
    public static readonly DependencyProperty QuantityValueProperty = DependencyProperty.Register("QuantityValue", typeof(TQuantity), typeof(QuantityTextBoxBase<TQuantity, TUnitType>), new FrameworkPropertyMetadata(default(TQuantity), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Inherits, OnQuantityPropertyChanged));

    public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(TUnitType), typeof(QuantityTextBoxBase<TQuantity, TUnitType>), new FrameworkPropertyMetadata(default(TUnitType), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Inherits, OnUnitPropertyChanged));

    private bool hasNumberDecimalSeparator;

    public TQuantity QuantityValue
    {
        get => (TQuantity)GetValue(QuantityValueProperty);
        set => SetValue(QuantityValueProperty, value);
    }

    public TUnitType Unit
    {
        get => (TUnitType)GetValue(UnitProperty);
        set
        {
            if (!value.Equals(Unit))
            {
                SetValue(UnitProperty, value);
            }
        }
    }

    public string InternalTextContent
    {
        get => Helper.QuantityWithOptionalNumberDecimalSeparator<TUnitType>(QuantityValue, hasNumberDecimalSeparator);
        set
        {
            if (double.TryParse(value, NumberStyles.Float, Thread.CurrentThread.CurrentCulture, out var result))
            {
                // The parsed number is taken as already being in Unit. It is not converted from
                // any other unit.
                TQuantity val = (TQuantity)Quantity.From((QuantityValue)result, Unit);
                // The derived check throws before QuantityValue is assigned. Rejected text leaves
                // the stored quantity unchanged and shows as a validation error.
                ThrowOnOutOfRange(val);
                QuantityValue = val;
                hasNumberDecimalSeparator = NumberStringHelper.EndsWithNumberDecimalSeparator(value);
                return;
            }

            throw new ArgumentException(ExceptionMessages.InputIsNotANumber);
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected QuantityTextBoxBase()
    {
        SetInternalTextContentBinding();
        FindAndSetDefaultTextBoxStyle();
    }

    private void SetInternalTextContentBinding()
    {
        Binding binding = new Binding("InternalTextContent")
        {
            Source = this,
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            ValidatesOnExceptions = true
        };
        SetBinding(TextProperty, binding);
    }

    private void FindAndSetDefaultTextBoxStyle()
    {
        Style style = base.FindResource("validationTemplateStyle") as Style;
        base.Style = style;
    }

    private void OnUnitChanged(TUnitType newUnit)
    {
        // The separator flag is reset because the text is rebuilt from the converted value, which
        // no longer matches what was typed.
        hasNumberDecimalSeparator = false;
        TQuantity quantityValue = TransformToNewUnit(QuantityValue, newUnit);
        QuantityValue = quantityValue;
        // The notification is raised explicitly because OnQuantityPropertyChanged raises it only
        // when the new quantity differs by Equals.
        InvokePropertyChanged("InternalTextContent");
    }

    protected abstract void ThrowOnOutOfRange(TQuantity value);

    protected abstract TQuantity TransformToNewUnit(TQuantity oldValue, TUnitType newUnit);

    private static void OnQuantityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // If the previous value is null, the pattern match fails and no notification is raised for
        // that change.
        if (d is QuantityTextBoxBase<TQuantity, TUnitType> { } quantityTextBoxBase && e.OldValue is TQuantity oldValue && e.NewValue is TQuantity quantity && !oldValue.Equals(quantity))
        {
            quantityTextBoxBase.InvokePropertyChanged("InternalTextContent");
        }
    }

    private static void OnUnitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is QuantityTextBoxBase<TQuantity, TUnitType> { } quantityTextBoxBase && !e.OldValue.Equals(e.NewValue) && e.NewValue is TUnitType newUnit)
        {
            quantityTextBoxBase.OnUnitChanged(newUnit);
        }
    }

    protected void InvokePropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
