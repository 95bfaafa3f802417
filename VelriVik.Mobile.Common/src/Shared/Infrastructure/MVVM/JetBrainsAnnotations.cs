/*
 * Declares three marker attributes with no behaviour of their own: CanBeNull for members and
 * parameters that may hold null, NotifyPropertyChangedInvocator for methods that raise
 * PropertyChanged, and DoNotNotify for classes, fields and properties.
 */
using System;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface |
        AttributeTargets.GenericParameter)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        private string _parameterName;

        public NotifyPropertyChangedInvocatorAttribute()
        {
            ParameterName = "";
        }

        [CanBeNull]
        private string ParameterName { set => _parameterName = value; }
    }

    /// <summary>
    /// Inherited = false means a derived class or overriding property does not pick this attribute
    /// up from its base.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Field |
        AttributeTargets.Property, Inherited = false)]
    public class DoNotNotifyAttribute : Attribute { }
}
