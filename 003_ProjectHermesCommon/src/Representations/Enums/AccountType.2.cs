namespace ProjectHermes.Common.Representations.Enums
{
    public enum AccountType
    {
        /// <summary>
        /// Free is 0, so an unset value reads as a free account.
        /// </summary>
        Free = 0,
        Paid = 1,
        Linked = 2,
        Banned = 3,
    }
}
