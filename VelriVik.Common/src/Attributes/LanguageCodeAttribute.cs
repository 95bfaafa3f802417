using System;

namespace VelriVik.Common.Attributes
{
    /// <summary>
    /// The two-letter language code of an enum member, read by GetLanguageCode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LanguageCodeAttribute : Attribute
    {
        public LanguageCodeAttribute(string code)
        {
            Code = code;
        }

        public string Code { get; }
    }
}
