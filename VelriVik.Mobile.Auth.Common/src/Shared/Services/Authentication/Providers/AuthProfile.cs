using VelriVik.Common.Attributes;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers
{
	/// <summary>
	/// The signed-in user as a provider describes them; public setters let it round-trip through
	/// JSON in secure storage.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class AuthProfile
	{
		public AuthProfile() : this(AuthProvider.None, "", "", "", "", "", "")
		{
		}

		public AuthProfile(AuthProvider authProvider, string id, string firstName, string lastName, string fullName, string email, string imageUrl)
		{
			AuthProvider = authProvider;
			Id = id;
			FirstName = firstName;
			LastName = lastName;
			FullName = fullName;
			Email = email;
			ImageUrl = imageUrl;
		}

		public AuthProvider AuthProvider { get; set; }
		public string Id { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string FullName { get; set; }
		public string Email { get; set; }
		public string ImageUrl { get; set; }
	}
}
