using System.Runtime.Serialization;

namespace ProjectHermes.Common.Representations.Enums
{
    public enum AccountType
    {
        /// <summary>
        /// EnumMember values are the numbers as strings, so member names can change without
        /// altering the mapped value.
        /// Free is 0, so an unset value reads as a free account.
        /// </summary>
        [EnumMember(Value = "0")]
        Free = 0,

        [EnumMember(Value = "1")]
        Paid = 1,

        [EnumMember(Value = "2")]
        Linked = 2,

        [EnumMember(Value = "3")]
        Banned = 3,
    }
}
