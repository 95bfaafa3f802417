/*
 * Names four text casings; None is first, so it is the enum's default value.
 */
namespace VelriVik.Mobile.Common.Shared.Converters
{
    public enum TextCaseType
    {
        None,
        UpperCase,
        LowerCase,
        TitleCase
    }
}
