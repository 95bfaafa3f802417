/*
 * Turns a DiaperState flag combination into a localized display string from CommonResources. The
 * combined case is checked first, so a value carrying both flags does not stop at a single-flag
 * branch.
 */
namespace ProjectHermes.Common.ExtensionMethods
{
    public static class EnumExtensionMethods
    { 
        public static string ToReadableString(this ProjectHermes.Common.Representations.Enums.DiaperState diaperState)
        {
            // Wet | Dirty (value 3) must be tested before the single flags, because HasFlag(Dirty)
            // alone also matches 3 and would return the dirty-only text.
            if (diaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Dirty) && diaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Wet))
            {
                return CommonResources.DiaperWetAndDirty;
            }

            if (diaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Dirty))
            {
                return CommonResources.DiaperDirty;
            }

            if (diaperState.HasFlag(ProjectHermes.Common.Representations.Enums.DiaperState.Wet))
            {
                return CommonResources.DiaperWet;
            }

            // Reached for Dry (0) and for any value with neither the Wet nor the Dirty bit set.
            return CommonResources.DiaperDry;
        }
    }
}
