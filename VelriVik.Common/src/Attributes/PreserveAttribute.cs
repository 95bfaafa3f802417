using System;

namespace VelriVik.Common.Attributes
{
    /// <summary>
    /// A linker hint: the linker keeps what carries an attribute of this name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
