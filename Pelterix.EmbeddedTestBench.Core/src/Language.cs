using System.Globalization;
using System.Resources;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces;

namespace Pelterix.EmbeddedTestBench.Core
{
    /// <summary>
    /// Implements the <see cref="ILanguage"/> interface.
    /// </summary>
    public class Language : ILanguage
    {
        /// <summary>
        /// This holds a resource key into StringLUT, not display text. DisplayName looks the key up
        /// on every read under the current UI culture, so the title follows later culture changes.
        /// ResourceManager returns null for a key it lacks.
        /// </summary>
        private readonly string displayName;

        /// <summary>
        /// Gets a title to be used in a select element.
        /// </summary>
        public string DisplayName => new ResourceManager(@"Pelterix.EmbeddedTestBench.Core.Resources.StringLUT", typeof(Language).Assembly).GetString(displayName, Thread.CurrentThread.CurrentUICulture);

        /// <summary>
        /// Gets the language culture.
        /// </summary>
        /// <see cref="ILanguage.Culture"/>
        public CultureInfo Culture { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Language"/> class.
        /// </summary>
        /// <param name="name">
        /// The displayname of the language.
        /// </param>
        /// <param name="culture">
        /// The <see cref="CultureInfo"/>.
        /// </param>
        public Language(string name, CultureInfo culture)
        {
            // The name has to match a StringLUT entry for DisplayName to yield text.
            this.displayName = name;
            this.Culture = culture;
        }
    }

}
