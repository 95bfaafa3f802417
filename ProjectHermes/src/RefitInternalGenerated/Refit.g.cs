#pragma warning disable
using System;
using System.Diagnostics.CodeAnalysis;
using Refit;

namespace ProjectHermes.RefitInternalGenerated
{
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.AttributeUsage (global::System.AttributeTargets.Class | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Delegate | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        //
        // Summary:
        //     Specifies whether all members of the type should be preserved.
        //
        // Returns:
        //     true if all members of the type should be preserved; otherwise, false. The default
        //     is false.
        public bool AllMembers;

        //
        // Summary:
        //     Specifies whether the type should be preserved if its dependencies are preserved.
        //
        // Returns:
        //     true if the type should be preserved; otherwise, false. The default is false.
        public bool Conditional;
    }
}
#pragma warning restore
