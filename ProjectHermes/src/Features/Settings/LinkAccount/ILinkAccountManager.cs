using System.Threading.Tasks;

namespace ProjectHermes.Features.Settings.LinkAccount
{
    /// <summary>
    /// Invite ids carry an encoded account id.
    /// </summary>
    public interface ILinkAccountManager
    {
        /// <summary>
        /// Links the account to the secondary user's account, giving them access to child data.
        /// </summary>
        /// <param name="inviteId">The invite id to decode in order to retrieve the account id.</param>
        Task LinkAccount(string inviteId);

        /// <summary>
        /// Encodes the account id to make it readable when sharing amongst other users.
        /// </summary>
        /// <param name="accountId">The account id to encode.</param>
        /// <returns>The encoded string.</returns>
        string EncodeAccountId(string accountId);

        /// <summary>
        /// Decodes the given encoded account id.
        /// </summary>
        /// <param name="inviteId">The encoded account id string.</param>
        string DecodeAccountId(string inviteId);
    }
}
