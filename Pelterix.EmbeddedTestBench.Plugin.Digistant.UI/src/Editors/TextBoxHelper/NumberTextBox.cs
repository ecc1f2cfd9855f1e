using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.TextBoxHelper;

/// <summary>
/// Text box for a double. Its Text is bound two-way to InternalTextContent, so every keystroke is
/// parsed and range-checked, and failures appear as validation errors.
/// </summary>
public sealed class NumberTextBox : TextBox, INotifyPropertyChanged
{
    /// <summary>
    /// NaN means no bound. IsBelowMinimum and IsAboveMaximum also ignore infinite bounds.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumberTextBox), new PropertyMetadata(double.NaN, OnMinimumChanged));

    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumberTextBox), new PropertyMetadata(double.NaN, OnMaximumChanged));

    /// <summary>
    /// CoerceNumber keeps Number inside Minimum..Maximum whichever way it is set.
    /// </summary>
    public static readonly DependencyProperty NumberProperty = DependencyProperty.Register(nameof(Number), typeof(double), typeof(NumberTextBox), new PropertyMetadata(0.0, OnNumberChanged, CoerceNumber));

    private bool hasNumberDecimalSeparator;

    public double Minimum
    {
        get => (double)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public double Maximum
    {
        get => (double)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public double Number
    {
        get => (double)GetValue(NumberProperty);
        set => SetValue(NumberProperty, value);
    }

    public string InternalTextContent
    {
        // The flag keeps a decimal separator the user has just typed at the end of the text.
        // Without it, reformatting from Number would drop the separator mid-entry.
        get => NumberStringHelper.DoubleWithOptionalNumberDecimalSeparator(Number, hasNumberDecimalSeparator);
        set
        {
            if (double.TryParse(value, NumberStyles.Float, Thread.CurrentThread.CurrentCulture, out var result))
            {
                if (IsBelowMinimum(result))
                {
                    // Out-of-range input throws instead of clamping. The binding then marks the
                    // text invalid and Number keeps its previous value.
                    throw new ArgumentException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.ValueBelowOtherFormat, Minimum));
                }

                if (IsAboveMaximum(result))
                {
                    throw new ArgumentException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.ValueAboveOtherFormat, Maximum));
                }

                Number = result;
                hasNumberDecimalSeparator = NumberStringHelper.EndsWithNumberDecimalSeparator(value);
                return;
            }

            throw new ArgumentException(ExceptionMessages.InputIsNotANumber);
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public NumberTextBox()
    {
        SetInternalTextContentBinding();
        FindAndSetDefaultTextBoxStyle();
    }

    private void SetInternalTextContentBinding()
    {
        // ValidatesOnExceptions turns the setter's ArgumentExceptions into validation errors. The
        // PropertyChanged trigger runs that check on every keystroke.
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
        // FindResource throws when no resource with this key is reachable. If the resource isn't a
        // Style, the cast leaves Style null.
        Style style = base.FindResource("validationTemplateStyle") as Style;
        base.Style = style;
    }

    private bool IsBelowMinimum(double value)
    {
        if (!double.IsNaN(Minimum))
        {
            // Example: with Minimum 0, a value of -1 gives true. With Minimum NaN or -∞, the
            // result is always false.
            return !double.IsInfinity(Minimum) && value < Minimum;
        }

        return false;
    }

    private bool IsAboveMaximum(double value)
    {
        if (!double.IsNaN(Maximum))
        {
            return !double.IsInfinity(Maximum) && value > Maximum;
        }

        return false;
    }

    private void OnMinimumChanged(double newMinimum)
    {
        if (IsBelowMinimum(Number))
        {
            // Raising Minimum above the current Number pulls Number up to it. For example, Number
            // 2 becomes 5 when Minimum is set to 5.
            Number = newMinimum;
        }
    }

    private void OnMaximumChanged(double newMaximum)
    {
        if (IsAboveMaximum(Number))
        {
            Number = newMaximum;
        }
    }

    private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is NumberTextBox { } number && e.NewValue is double newValue)
        {
            number.OnMinimumChanged(newValue);
        }
    }

    private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is NumberTextBox { } number && e.NewValue is double newValue)
        {
            number.OnMaximumChanged(newValue);
        }
    }

    private static void OnNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is NumberTextBox { } number)
        {
            number.CoerceValue(MinimumProperty);
            number.CoerceValue(MaximumProperty);
            number.InvokePropertyChanged("InternalTextContent");
        }
    }

    /// <summary>
    /// Minimum is applied before Maximum, so Maximum wins when the bounds cross. Example: Minimum
    /// 5, Maximum 3 and value 4 gives 5, then 3. A NaN or infinite result falls back to Minimum.
    /// </summary>
    private static object CoerceNumber(DependencyObject d, object value)
    {
        if (d is NumberTextBox { } numberTextBox && value is double number)
        {
            if (numberTextBox.IsBelowMinimum(number))
            {
                number = numberTextBox.Minimum;
            }

            if (numberTextBox.IsAboveMaximum(number))
            {
                number = numberTextBox.Maximum;
            }

            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                number = numberTextBox.Minimum;
            }

            return number;
        }

        return value;
    }

    private void InvokePropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
