using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Validation;

/// <summary>
/// Editor base that keeps the chosen validation type, its parameters and the Validator dependency
/// property in step. Changing either side updates the other.
/// </summary>
public class ValidationControlBase<T> : UserControl, INotifyPropertyChanged where T : struct, IQuantity, IComparable<T>, IEquatable<T>
{
    /// <summary>
    /// The default is an EmptyValidator, so a fresh control reports ValidationType.None. Inherits
    /// lets a validator set on an ancestor flow down to nested controls.
    /// </summary>
    public static readonly DependencyProperty ValidatorProperty = DependencyProperty.Register(nameof(Validator), typeof(IMeasurementValidator<T>), typeof(ValidationControlBase<T>), new FrameworkPropertyMetadata(new EmptyValidator<T>(), FrameworkPropertyMetadataOptions.Inherits, OnValidatorChanged));

    private ValidationType validationType;

    private T setPoint;

    private double lowerPercentage;

    private double upperPercentage;

    private T lowerBorder;

    private T upperBorder;

    private bool displayControlsForPercentageValidator;

    private bool displayControlsForAbsoluteValuesValidator;

    public event PropertyChangedEventHandler? PropertyChanged;

    public IMeasurementValidator<T> Validator
    {
        get => (IMeasurementValidator<T>)GetValue(ValidatorProperty);
        set => SetValue(ValidatorProperty, value);
    }

    public ValidationType ValidationType
    {
        get => validationType;
        set
        {
            // Only a real change rebuilds the validator. Without this guard, assigning the same
            // type again would replace a configured validator with a newly built one.
            if (validationType != value)
            {
                validationType = value;
                OnValidationTypeChanged();
                InvokePropertyChanged("ValidationType");
            }
        }
    }

    public T SetPoint
    {
        get => setPoint;
        set
        {
            // There is no equality check here. Every assignment pushes the value into the current
            // validator and raises PropertyChanged.
            setPoint = value;
            OnSetPointChanged();
            InvokePropertyChanged("SetPoint");
        }
    }

    public double LowerPercentage
    {
        get => lowerPercentage;
        set
        {
            lowerPercentage = value;
            OnLowerPercentageChanged();
            InvokePropertyChanged("LowerPercentage");
        }
    }

    public double UpperPercentage
    {
        get => upperPercentage;
        set
        {
            upperPercentage = value;
            OnUpperPercentageChanged();
            InvokePropertyChanged("UpperPercentage");
        }
    }

    public T LowerBorder
    {
        get => lowerBorder;
        set
        {
            lowerBorder = value;
            OnLowerBorderChanged();
            InvokePropertyChanged("LowerBorder");
        }
    }

    public T UpperBorder
    {
        get => upperBorder;
        set
        {
            upperBorder = value;
            OnUpperBorderChanged();
            InvokePropertyChanged("UpperBorder");
        }
    }

    public bool DisplayControlsForPercentageValidator
    {
        get => displayControlsForPercentageValidator;
        private set
        {
            if (displayControlsForPercentageValidator != value)
            {
                displayControlsForPercentageValidator = value;
                InvokePropertyChanged("DisplayControlsForPercentageValidator");
            }
        }
    }

    public bool DisplayControlsForAbsoluteValuesValidator
    {
        get => displayControlsForAbsoluteValuesValidator;
        private set
        {
            if (displayControlsForAbsoluteValuesValidator != value)
            {
                displayControlsForAbsoluteValuesValidator = value;
                InvokePropertyChanged("DisplayControlsForAbsoluteValuesValidator");
            }
        }
    }

    public ValidationControlBase()
        : this(default(T))
    {
    }

    /// <summary>
    /// All three quantity fields start at the same value. Switching to absolute values before
    /// editing therefore gives a zero-width range at initialValue.
    /// </summary>
    public ValidationControlBase(T initialValue)
    {
        setPoint = initialValue;
        lowerBorder = initialValue;
        upperBorder = initialValue;
    }

    private void OnValidationTypeChanged()
    {
        // Both flags are cleared first, so at most one set of editor controls is shown.
        DisplayControlsForAbsoluteValuesValidator = false;
        DisplayControlsForPercentageValidator = false;
        switch (validationType)
        {
            case ValidationType.None:
                // Assigning Validator can re-enter OnValidatorChanged through the property
                // callback, which re-reads the fields from the new validator and raises the
                // matching notifications.
                Validator = new EmptyValidator<T>();
                break;
            case ValidationType.Percentage:
                Validator = CreatePercentageValidator(setPoint, lowerPercentage, upperPercentage);
                DisplayControlsForPercentageValidator = true;
                break;
            case ValidationType.Absolute:
                Validator = new AbsoluteValuesValidator<T>(lowerBorder, upperBorder);
                DisplayControlsForAbsoluteValuesValidator = true;
                break;
            default:
                // An enum value without a case here throws instead of leaving the previous
                // validator in place.
                throw new NotImplementedException();
        }
    }

    private void OnSetPointChanged()
    {
        // The value reaches the live validator only when its kind matches. Otherwise the field is
        // just stored and used the next time Percentage is selected.
        if (Validator is PercentageValidatorBase<T> percentageValidatorBase)
        {
            percentageValidatorBase.SetValue = setPoint;
        }
    }

    private void OnLowerPercentageChanged()
    {
        if (Validator is PercentageValidatorBase<T> percentageValidatorBase)
        {
            percentageValidatorBase.LowerPercentage = lowerPercentage;
        }
    }

    private void OnUpperPercentageChanged()
    {
        if (Validator is PercentageValidatorBase<T> percentageValidatorBase)
        {
            percentageValidatorBase.UpperPercentage = upperPercentage;
        }
    }

    private void OnLowerBorderChanged()
    {
        if (Validator is AbsoluteValuesValidator<T> absoluteValuesValidator)
        {
            absoluteValuesValidator.LowerBorder = lowerBorder;
        }
    }

    private void OnUpperBorderChanged()
    {
        if (Validator is AbsoluteValuesValidator<T> absoluteValuesValidator)
        {
            absoluteValuesValidator.UpperBorder = upperBorder;
        }
    }

    /// <summary>
    /// This writes the backing fields, not the properties. That way the setters' change handlers
    /// don't push values back into the validator or rebuild it.
    /// </summary>
    protected virtual void OnValidatorChanged(IMeasurementValidator<T> newValidator)
    {
        DisplayControlsForAbsoluteValuesValidator = false;
        DisplayControlsForPercentageValidator = false;
        if (newValidator is EmptyValidator<T>)
        {
            // Only the type changes here. Set point, percentages and borders keep their last
            // values.
            validationType = ValidationType.None;
            InvokePropertyChanged("ValidationType");
        }
        else if (newValidator is PercentageValidatorBase<T> percentageValidator)
        {
            DisplayControlsForPercentageValidator = true;
            validationType = ValidationType.Percentage;
            setPoint = percentageValidator.SetValue;
            lowerPercentage = percentageValidator.LowerPercentage;
            upperPercentage = percentageValidator.UpperPercentage;
            InvokePropertyChanged("ValidationType");
            InvokePropertyChanged("SetPoint");
            InvokePropertyChanged("LowerPercentage");
            InvokePropertyChanged("UpperPercentage");
        }
        else if (newValidator is AbsoluteValuesValidator<T> absoluteValuesValidator)
        {
            DisplayControlsForAbsoluteValuesValidator = true;
            validationType = ValidationType.Absolute;
            lowerBorder = absoluteValuesValidator.LowerBorder;
            upperBorder = absoluteValuesValidator.UpperBorder;
            InvokePropertyChanged("ValidationType");
            InvokePropertyChanged("LowerBorder");
            InvokePropertyChanged("UpperBorder");
        }
        else
        {
            // A validator of any other kind is rejected.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Derived controls must override this. If they don't, selecting Percentage throws here.
    /// </summary>
    protected virtual PercentageValidatorBase<T> CreatePercentageValidator(T setValue, double lowerPercentage, double upperPercentage)
    {
        throw new NotImplementedException();
    }

    protected void InvokePropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private static void OnValidatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // A null new value matches no case, so clearing Validator leaves the control's state
        // unchanged.
        if (d is ValidationControlBase<T> validationControl && e.NewValue is IMeasurementValidator<T> validator)
        {
            validationControl.OnValidatorChanged(validator);
        }
    }
}
