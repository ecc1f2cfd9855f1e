using System.Collections.Generic;
using System.Globalization;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core
{
    /// <summary>
    /// Provides languages supported by the system.
    /// </summary>
    public static class SupportedLanguages
    {
        /// <summary>
        /// The list is built on first read and kept. Each read wraps the same list in a new
        /// read-only view, so callers cannot add or remove languages.
        /// </summary>
        private static IList<ILanguage> languages;

        /// <summary>
        /// Gets the list of languages.
        /// </summary>
        public static IList<ILanguage> Languages => (languages ??= new List<ILanguage>
        {
            new Language("LanguageGerman", new CultureInfo(StringLUT.LanguageCodeGerman)),
            new Language("LanguageEnglish", new CultureInfo(StringLUT.LanguageCodeEnglish))
        }).AsReadOnly();
    }
}
