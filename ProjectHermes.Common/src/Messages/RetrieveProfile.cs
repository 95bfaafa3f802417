/*
 * Response-only message wrapping one Profile, initialized to a new instance by default.
 */
namespace ProjectHermes.Common.Messages
{
    public class RetrieveProfile
    {
        public class Response
        {
            public ProjectHermes.Common.Representations.Profile.Profile Profile { get; set; } = new ProjectHermes.Common.Representations.Profile.Profile();
        }
    }
}
