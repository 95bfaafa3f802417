using System;

namespace VelriVik.Common.Providers
{
    public static class SystemTime
    {
        /// <summary>
        /// Read afresh on every access, with an offset of zero.
        /// </summary>
        public static DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
    }
}
