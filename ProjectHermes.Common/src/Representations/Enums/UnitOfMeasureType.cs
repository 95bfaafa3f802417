/*
 * Measurement categories, with Unknown as the zero default value.
 */
namespace ProjectHermes.Common.Representations.Enums
{
    public enum UnitOfMeasureType
    {
        Unknown = 0,
        Length = 1,
        Weight = 2,
        Volume = 3,
        Temperature = 4
    }
}
