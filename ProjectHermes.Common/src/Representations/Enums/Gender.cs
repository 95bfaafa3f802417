/*
 * Two values; Male is the zero default when a value is unset.
 */
namespace ProjectHermes.Common.Representations.Enums
{
    public enum Gender
    {
        Male = 0,
        Female = 1,
    }
}
