namespace Pelterix.EmbeddedTestBench.Client.Helper
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Tools zur Handhabung der visuellen Hierachie eines Steuerelements
    /// </summary>
    internal static class VisualTreeTools
    {
        /// <summary>
        /// Sucht im visuellen Baum eines angegebenen Elements das erste Elternelement des Typen T.
        /// </summary>
        /// <param name="element">Zu durchsuchendes Element</param>
        /// <returns>Elternelement des Typen T</returns>
        /// <exception cref="ArgumentNullException">Wird geworden wenn keinElement angegeben wurde</exception>
        public static T? FindVisualParent<T>(DependencyObject element) where T : DependencyObject
        {
            // The search starts at the parent, so the element itself is never returned even if it
            // is a T.
            ArgumentNullException.ThrowIfNull(element);
            DependencyObject? parent = element;
            do
            {
                parent = VisualTreeHelper.GetParent(parent);
                if (parent is T result)
                {
                    return result;
                }

            } while (parent != null);

            // The root was reached without finding a T.
            return null;
        }
    }
}
