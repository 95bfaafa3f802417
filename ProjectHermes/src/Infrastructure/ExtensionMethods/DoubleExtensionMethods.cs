/*
 * Converts metric input values (centimetres, kilograms, Celsius, millilitres) to the user's chosen
 * unit and back, and formats them as display strings. Each ToPreferred method returns the value
 * unchanged unless the imperial unit is chosen. The formatted variants call it first and then
 * append the unit's description text.
 */
using System;

using ProjectHermes.Common.Representations.Enums;

using VelriVik.Common.ExtensionMethods;

namespace ProjectHermes.Infrastructure.ExtensionMethods
{
    public static class DoubleExtensionMethods
    {
        public static double ToPreferredLength(this double length, UnitOfMeasureLength unitOfMeasure, int decimals = 2)
        {
            // Centimetres to inches at 2.54 cm per inch: for example 10 / 2.54 = 3.937, which
            // rounds to 3.94 with the default two decimals.
            return unitOfMeasure == UnitOfMeasureLength.Inch
                       ? Math.Round(length / 2.54, decimals)
                       : length;
        }

        public static double ToCentimeter(this double inches)
        {
            return inches * 2.54;
        }

        public static string ToPreferredFormattedLength(this double length, UnitOfMeasureLength unitOfMeasure)
        {
            length = length.ToPreferredLength(unitOfMeasure);
            // The 0.## pattern prints at most two decimals and drops trailing zeros, so 3.90
            // prints as 3.9.
            return String.Format("{0:0.##}", length) + unitOfMeasure.GetDescription();
        }

        public static double ToPreferredWeight(this double weight, UnitOfMeasureWeight unitOfMeasure, int decimals = 2)
        {
            // Kilograms to pounds at 2.205 lb per kg, rounded; ToKilograms divides by the same
            // factor without rounding.
            return unitOfMeasure == UnitOfMeasureWeight.PoundAndOunce
                       ? Math.Round(weight * 2.205, decimals)
                       : weight;
        }

        public static double ToKilograms(this double poundsAndOunces)
        {
            return poundsAndOunces / 2.205;
        }

        public static string ToPreferredFormattedWeight(this double weight, UnitOfMeasureWeight unitOfMeasure)
        {
            if (unitOfMeasure == UnitOfMeasureWeight.PoundAndOunce)
            {
                var totalpounds = weight.ToPreferredWeight(unitOfMeasure);
                var fullPound = Math.Floor(totalpounds);
                // Example: 3.5 kg gives 7.72 lb, so 7 full pounds and 0.72 * 16 = 11.52, which
                // rounds to 12 ounces and shows as 7lbs 12oz.
                var ounces = Math.Round((totalpounds - fullPound) * 16);

                // A fraction close to a whole pound can round to 16 ounces: 7.98 lb gives 15.68,
                // which rounds to 16, so it carries into the pound count and shows as 8lbs.
                if (Math.Abs(ounces - 16) < 0.01)
                {
                    fullPound++;
                    ounces = 0;
                }

                if (Math.Abs(ounces) > 0.01)
                {
                    return string.Format("{0}lbs {1:0.##}oz", fullPound, ounces);
                }

                return string.Format("{0}lbs", fullPound);
            }
            else
            { 
                return String.Format("{0:0.##}", weight) + unitOfMeasure.GetDescription();
            }
        }

        public static double ToPreferredTemperature(this double temperature, UnitOfMeasureTemperature unitOfMeasure, int decimals = 2)
        {
            // Celsius to Fahrenheit as 1.8C + 32, so 37 gives 98.6; ToCelsius reverses the formula
            // and also rounds.
            return unitOfMeasure == UnitOfMeasureTemperature.Fahrenheit
                ? Math.Round(((1.8 * temperature) + 32), decimals)
                : temperature;
        }

        public static double ToCelsius(this double fahrenheit, int decimals = 2)
        {
            return Math.Round((fahrenheit - 32) * 5 / 9, decimals);
        }

        public static string ToPreferredFormattedTemperature(this double temperature, UnitOfMeasureTemperature unitOfMeasure)
        {
            temperature = temperature.ToPreferredTemperature(unitOfMeasure);
            return String.Format("{0:0.##}", temperature) + unitOfMeasure.GetDescription();
        }

        public static double ToPreferredVolume(this double volume, UnitOfMeasureVolume unitOfMeasure, int decimals = 2)
        {
            // Millilitres to US fluid ounces at 29.574 mL each; ToMilliliter multiplies back
            // without rounding.
            return unitOfMeasure == UnitOfMeasureVolume.FluidOunce
                       ? Math.Round(volume / 29.574, decimals)
                       : volume;
        }

        public static double ToMilliliter(this double fluidOunces)
        {
            return fluidOunces * 29.574;
        }

        public static string ToPreferredFormattedVolume(this double volume, UnitOfMeasureVolume unitOfMeasure)
        {
            volume = volume.ToPreferredVolume(unitOfMeasure);
            return String.Format("{0:0.##}", volume) + unitOfMeasure.GetDescription();
        }
    }
}
