/*
 * Bit flags: Wet and Dirty combine to 3, and Dry means no bits are set.
 */
using System;

namespace ProjectHermes.Common.Representations.Enums
{
    [Flags]
    public enum DiaperState
    {
        Dry = 0,
        Wet = 1,
        Dirty = 2,
    }
}
