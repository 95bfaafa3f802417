/*
 * Declares an internal, sealed attribute with AllMembers and Conditional flags that can mark
 * classes, members, delegates, enums and interfaces. It holds no logic, so any effect comes from
 * tools that read it.
 */
using System;
using System.Diagnostics.CodeAnalysis;



namespace VelriVik.Mobile.Auth.Common.RefitInternalGenerated
{
    #pragma warning disable
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    [ExcludeFromCodeCoverage]
    sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
    #pragma warning restore
}
