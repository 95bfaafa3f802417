/*
 * Checks, for each of four account types, the pair of flags its extension methods return: premium
 * access holds for paid and linked accounts, and linking for free and linked ones.
 */
using ProjectHermes.Common.Representations.Enums;
using Xunit;

namespace ProjectHermes.Tests.Common
{
    public class AccountTypeExtensionMethodsTests
    {
        [Theory]
        [InlineData(AccountType.Free, false, true)]
        [InlineData(AccountType.Paid, true, false)]
        [InlineData(AccountType.Linked, true, true)]
        [InlineData(AccountType.Banned, false, false)]
        public void PremiumAndLinking_FollowTheAccountType(AccountType accountType, bool hasPremium, bool isLinkable)
        {
            Assert.Equal(hasPremium, accountType.HasPremiumAccess());
            Assert.Equal(isLinkable, accountType.IsLinkableAccountType());
        }
    }
}
