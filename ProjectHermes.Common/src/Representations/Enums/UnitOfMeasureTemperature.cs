/*
 * Temperature units start at 1, so the default 0 matches no member; Description holds the unit
 * symbol.
 */
using System.ComponentModel;

namespace ProjectHermes.Common.Representations.Enums
{
    public enum UnitOfMeasureTemperature
    {
        [Description("°F")]
        Fahrenheit = 1,

        [Description("°C")]
        Celsius = 2,
    }
}
