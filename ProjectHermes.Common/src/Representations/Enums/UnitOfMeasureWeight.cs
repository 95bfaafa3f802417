/*
 * Weight units start at 1, so the default 0 matches no member; Description holds the unit label.
 */
using System.ComponentModel;

namespace ProjectHermes.Common.Representations.Enums
{
    public enum UnitOfMeasureWeight
    {
        [Description("lb/oz")]
        PoundAndOunce = 1,

        [Description("kg")]
        Kilogram = 2
    }
}
