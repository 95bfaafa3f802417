using System;

namespace VelriVik.Common.ExtensionMethods
{
    /// <summary>
    /// A text for an enum member, returned by GetDescription when the member has no Description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
