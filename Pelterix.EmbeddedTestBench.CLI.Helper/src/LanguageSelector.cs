/*
 * Applies a language's culture to formatting and UI resources, both as the default for threads
 * created later and on the calling thread; a null language leaves every culture unchanged.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces;

using System.Globalization;
using System.Threading;

namespace Pelterix.EmbeddedTestBench.CLI.Helper;

internal static class LanguageSelector
{
    public static void SetLanguage(ILanguage? language)
    {
        if (language is null)
        {
            return;
        }

        CultureInfo.DefaultThreadCurrentUICulture = language.Culture;
        CultureInfo.DefaultThreadCurrentCulture = language.Culture;

        Thread.CurrentThread.CurrentCulture = language.Culture;
        Thread.CurrentThread.CurrentUICulture = language.Culture;
    }
}
