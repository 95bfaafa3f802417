/*
 * Classifies account types through two fixed sets: Free and Linked can be linked, and Paid and
 * Linked have premium access. Banned is in neither set, and Paid is premium but not linkable.
 */
using System.Linq;

namespace ProjectHermes.Common.Representations.Enums
{
    public static class AccountTypeExtensionMethods
    {
        private static readonly AccountType[] LinkableAccountTypes = new[]
        {
            AccountType.Free,
            AccountType.Linked,
        };

        private static readonly AccountType[] FullAccessAccountTypes = new[]
        {
            AccountType.Paid,
            AccountType.Linked,
        };

        public static bool IsLinkableAccountType(this AccountType accountType)
        {
            return LinkableAccountTypes.Contains(accountType);
        }

        public static bool HasPremiumAccess(this AccountType accountType)
        {
            return FullAccessAccountTypes.Contains(accountType);
        }
    }
}
