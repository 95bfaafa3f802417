/*
 * Enumerates the selectable app languages, each with a display name and language code.
 */
using System.ComponentModel;
using VelriVik.Common.Attributes;

namespace ProjectHermes.Features.Settings.Language
{
    public enum SupportedLanguages
    {
        [Description("English"),
         LanguageCode("en")]
        English = 1
    }
}
