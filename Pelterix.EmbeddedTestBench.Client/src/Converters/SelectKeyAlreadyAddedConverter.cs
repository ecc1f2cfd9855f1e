namespace Pelterix.EmbeddedTestBench.Client.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Pelterix.EmbeddedTestBench.Client.ViewModel;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;

    /// <summary>
    /// Liefert eine Hintergrundfarbe, die anzeigt, ob ein Schlüssel bereits hinzugefügt wurde
    /// </summary>
    [ValueConversion(typeof(IKey), typeof(Brush))]
    public sealed class SelectKeyAlreadyAddedConverter : IMultiValueConverter
    {
        /// <summary>
        /// Erwartet den Schlüssel und das zugehörige <see cref="SelectKeyViewModel"/>
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the key at index 0 and the SelectKeyViewModel at index 1. Any other shape,
            // such as unresolved bindings, returns UnsetValue, so the binding uses its fallback.
            if (values != null && values.Length >= 2
                && values[0] is IKey key
                && values[1] is SelectKeyViewModel viewModel)
            {
                // LightGreen marks a key the view model already holds. Every other valid key gets
                // White.
                if (viewModel.KeyAlreadyAdded(key))
                {
                    return Brushes.LightGreen;
                }

                return Brushes.White;
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Rückkonvertierung wird nicht unterstützt
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
