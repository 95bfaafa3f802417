/*
 * Length units start at 1, so the default 0 matches no member; Description holds the unit symbol.
 */
using System.ComponentModel;

namespace ProjectHermes.Common.Representations.Enums
{
    public enum UnitOfMeasureLength
    {
        [Description("in")]
        Inch = 1,

        [Description("cm")]
        Centimeter = 2,
    }
}
