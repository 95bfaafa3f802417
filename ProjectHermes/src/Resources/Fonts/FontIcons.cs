/*
 * Holds icon-font glyphs as string constants, grouped into nested static classes by area or
 * sub-event type, so views refer to a name instead of a raw character. Each value is one escaped
 * character from the Unicode private-use range. It shows the intended icon only when drawn with
 * the matching icon font. Across all groups, every code point from U+E900 to U+E932 is used
 * exactly once, so no two names share a glyph.
 */
namespace ProjectHermes.Resources.Fonts
{
    /// <summary>
    /// These are const fields, so C# copies each value into every caller at compile time. Changing
    /// one requires rebuilding any assembly that references it, and the names can also be used in
    /// attributes and switch cases.
    /// </summary>
    public static class FontIcons
    {
        public static class General
        {
            /// <summary>
            /// General takes values from across the whole range rather than one contiguous block,
            /// so a glyph's group says nothing about its code point.
            /// </summary>
            public const string Delete = "\ue901";
            public const string SwitchChild = "\ue90e";
            public const string Swap = "\ue91a";
            public const string Photos = "\ue90f";
            public const string Cancel = "\ue912";
            public const string Family = "\ue913";
            public const string LightBulb = "\ue915";
            public const string Graph = "\ue914";
            public const string Phone = "\ue916";
            public const string NoAdvert = "\ue917";
            public const string Alarm = "\ue91b";
            public const string Save = "\ue91c";
            public const string PieChart = "\ue91e";
            public const string Profile = "\ue926";
            public const string Settings = "\ue927";
            public const string Home = "\ue928";
            public const string Plus = "\ue929";
            public const string Left = "\ue92a";
            public const string Right = "\ue92b";
            public const string Export = "\ue92e";
            public const string Attention = "\ue92f";
            public const string NoInternet = "\ue932";
        }

        public static class Date
        {
            public const string Birthday = "\ue903";
            public const string Calendar = "\ue910";
            public const string Today = "\ue911";
            public const string Day = "\ue918";
            public const string Night = "\ue919";
            public const string DayNight = "\ue922";
            public const string AlarmClock = "\ue92c";
            public const string Clock = "\ue92d";
        }

        /// <summary>
        /// The nested class names repeat sub-event type names such as DiaperEvent. Inside
        /// FontIcons, an unqualified DiaperEvent therefore resolves to this nested class, not to
        /// the event type.
        /// </summary>
        public static class DiaperEvent
        {
            public const string Diaper = "\ue905";
            public const string Dirty = "\ue906";
            public const string Wet = "\ue907";

        }

        public static class TemperatureEvent
        {
            public const string Temperature = "\ue904";
        }

        public static class BathEvent
        {
            public const string Bath = "\ue90d";
            public const string WashHair = "\ue930";
        }

        public static class BottleEvent
        {
            public const string Bottle = "\ue900";
        }

        public static class WeightEvent
        {
            public const string Weight = "\ue902";
        }

        public static class HeightEvent
        {
            public const string Height = "\ue90a";
        }

        public static class BreastFeedEvent
        {
            public const string BreastFeed = "\ue921";
        }

        public static class FeedingEvent
        {
            public const string Eat = "\ue909";
        }

        public static class SleepEvent
        {
            public const string Sleep = "\ue90c";
        }

        public static class MedicineEvent
        {
            public const string Medicine = "\ue90b";
        }

        public static class PumpEvent
        {
            public const string BreastPump = "\ue908";
        }

        public static class HeadCircumferenceEvent
        {
            public const string HeadCircumference = "\ue91d";
        }

        public static class Media
        {
            public const string Play = "\ue91f";
            public const string Pause = "\ue920";
            public const string Stop = "\ue931";
        }

        public static class SocialMedia
        {
            public const string Facebook = "\ue924";
            public const string Google = "\ue923";
            public const string Apple = "\ue925";
        }
    }
}
