/*
 * Breast side values, with None as the zero default.
 */
namespace ProjectHermes.Common.Representations.Enums
{
    public enum Breast
    {
        None = 0,
        Left = 1,
        Right = 2,
    }
}
