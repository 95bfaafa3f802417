// Stand-in for Mono.Android: Android.Runtime, the binding's own attributes and helpers.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public interface IJavaObject : IDisposable
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On a device this rewrites library resource ids to the app's; here every id is final as
        /// compiled, so there is nothing to rewrite.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
