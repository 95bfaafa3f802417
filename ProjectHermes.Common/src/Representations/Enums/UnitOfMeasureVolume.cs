/*
 * Volume units start at 1, so the default 0 matches no member; Description holds the unit symbol.
 */
using System.ComponentModel;

namespace ProjectHermes.Common.Representations.Enums
{
    public enum UnitOfMeasureVolume
    {
        [Description("fl oz")]
        FluidOunce = 1,

        [Description("ml")]
        Milliliter = 2,
    }
}
