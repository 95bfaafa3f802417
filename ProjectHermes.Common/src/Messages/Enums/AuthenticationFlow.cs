/*
 * Authentication flow kinds; Unknown is the zero default value.
 */
namespace ProjectHermes.Common.Messages.Enums
{
    public enum AuthenticationFlow
    {
        Unknown,
        ClientDirected,
        ServerDirected,
    }
}
