using System;

namespace VelriVik.Common.Providers
{
    public static class GuidMaker
    {
        /// <summary>
        /// A new Guid on every read.
        /// </summary>
        public static Guid NewGuid => Guid.NewGuid();
    }
}
