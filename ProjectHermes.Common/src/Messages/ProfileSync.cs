/*
 * Request and response each wrap one Profile, created fresh by default so Profile is non-null on a
 * newly constructed message.
 */
namespace ProjectHermes.Common.Messages
{
    public class ProfileSync
    {
        public class Request
        {
            public ProjectHermes.Common.Representations.Profile.Profile Profile { get; set; } = new ProjectHermes.Common.Representations.Profile.Profile();
        }

        public class Response
        {
            public ProjectHermes.Common.Representations.Profile.Profile Profile { get; set; } = new ProjectHermes.Common.Representations.Profile.Profile();
        }
    }
}
