using System.Globalization;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

/// <summary>
/// Describes an interface for a language.
/// </summary>
public interface ILanguage
{
    /// <summary>
    /// The display language for the user (english, english (United Kingdom), french, ...)
    /// </summary>
    string DisplayName { get; }

    /// <summary>
    /// The culture of the language.
    /// </summary>
    CultureInfo Culture { get; }
}
