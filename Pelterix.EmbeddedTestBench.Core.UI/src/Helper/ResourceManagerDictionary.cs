using System.Collections;
using System.Globalization;
using System.Resources;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Core.UI.Helper;

/// <summary>
/// The strings of a resource manager in one culture as a WPF resource dictionary, so XAML can
/// look them up by key (DynamicResource) and follow a change of language.
/// </summary>
public sealed class ResourceManagerDictionary : ResourceDictionary
{
    public ResourceManagerDictionary(ResourceManager resourceManager, CultureInfo culture)
    {
        ArgumentNullException.ThrowIfNull(resourceManager);
        ArgumentNullException.ThrowIfNull(culture);

        // The neutral resources are read first, then the culture's own ones (or its parent's, such as
        // "de" for "de-DE") overwrite them.
        foreach (var resourceCulture in new[] { CultureInfo.InvariantCulture, culture })
        {
            var resourceSet = resourceManager.GetResourceSet(resourceCulture, true, true);

            if (resourceSet is null)
            {
                continue;
            }

            foreach (DictionaryEntry entry in resourceSet)
            {
                this[entry.Key] = entry.Value;
            }
        }
    }
}
