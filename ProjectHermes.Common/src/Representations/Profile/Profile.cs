/*
 * Describes a user's profile: identity provider, contact details, account id and type, and linking
 * flags, with timestamps. A temporary profile uses the empty GUID as its Id, which IsLoggedIn
 * reads as signed out. Update copies another profile's fields only when one of them differs, while
 * each single-field Update method sets its field and stamps UpdatedDate. Three members are
 * excluded from JSON, so IsActiveSyncProfile comes back false after deserialization.
 */
using ProjectHermes.Common.Representations.Enums;
using VelriVik.Common.Providers;
using System;
using System.Text.Json.Serialization;

namespace ProjectHermes.Common.Representations.Profile
{
    public class Profile
    {
        /// <summary>
        /// Reads DateTimeOffset.UtcNow directly for its dates. The constructor already sets
        /// IsActiveSyncProfile to true, so the extra call only moves UpdatedDate to the SystemTime
        /// clock.
        /// </summary>
        public static Profile CreateTemporaryProfile()
        {
            Profile profile = new Profile(Guid.Empty.ToString(), "None", DateTimeOffset.UtcNow);
            profile.UpdateIsActiveSyncProfile(true);

            return profile;
        }

        public Profile()
        {
        }

        /// <summary>
        /// Creation, update and last-seen dates all start equal to creationDate, and AccountId
        /// keeps the fresh GUID from its initializer.
        /// </summary>
        public Profile(string id, string identityProvider, DateTimeOffset creationDate)
        {
            Id = id;
            IdentityProvider = identityProvider;
            IsActiveSyncProfile = true;
            CreationDate = creationDate;
            UpdatedDate = creationDate;
            LastSeenDate = creationDate;
        }

        public Profile(string id, string identityProvider, string emailAddress, string profilePictureUrl, string accountId, string firstName, string lastName, string fullName, AccountType accountType, bool isMainAccountHolder, bool isLinkedAccount, DateTimeOffset lastSeenDate, DateTimeOffset creationDate, DateTimeOffset updatedDate)
        {
            Id = id;
            IdentityProvider = identityProvider;
            EmailAddress = emailAddress;
            ProfilePictureUrl = profilePictureUrl;
            AccountId = accountId;
            FirstName = firstName;
            LastName = lastName;
            FullName = fullName;
            AccountType = accountType;
            IsMainAccountHolder = isMainAccountHolder;
            IsLinkedAccount = isLinkedAccount;
            CreationDate = creationDate;
            UpdatedDate = updatedDate;
            LastSeenDate = lastSeenDate;
        }



        /// <summary>
        /// Signed out only when Id equals the empty GUID's string form, as CreateTemporaryProfile
        /// sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsLoggedIn => Id != (Guid.Empty.ToString());

        public string Id { get; set; } = "";

        public string IdentityProvider { get; set; } = "";

        public string EmailAddress { get; set; } = "";

        public string ProfilePictureUrl { get; set; } = "";

        /// <summary>
        /// Each new Profile gets its own random account id until Update or UpdateAccountId replaces
        /// it.
        /// </summary>
        public string AccountId { get; set; } = GuidMaker.NewGuid.ToString();


        public string FirstName { get; set; } = "";

        public string LastName { get; set; } = "";

        public string FullName { get; set; } = "";

        /// <summary>
        /// JsonIgnore keeps this out of serialized output, so it is local state only, and
        /// deserialized profiles start with it false.
        /// </summary>
        [JsonIgnore]
        public bool IsActiveSyncProfile { get; set; }

        public AccountType AccountType { get; set; }

        /// <summary>
        /// Defaults to true, so a profile built by the parameterless constructor counts as a main
        /// holder until set otherwise.
        /// </summary>
        public bool IsMainAccountHolder { get; set; } = true;

        public bool IsLinkedAccount { get; set; }

        /// <summary>
        /// Computed from AccountType on each read: Paid and Linked give true, Free and Banned give
        /// false.
        /// </summary>
        [JsonIgnore]
        public bool HasPremiumAccess => AccountType.HasPremiumAccess();

        public DateTimeOffset LastSeenDate { get; set; } = SystemTime.UtcNow;

        public DateTimeOffset CreationDate { get; set; } = SystemTime.UtcNow;

        public DateTimeOffset UpdatedDate { get; set; } = SystemTime.UtcNow;

        /// <summary>
        /// Comparing first leaves UpdatedDate unchanged when the incoming profile carries the same
        /// values. LastSeenDate, CreationDate and IsActiveSyncProfile are never copied, so this
        /// profile keeps its own. For example, if only FirstName differs, all eleven fields are
        /// reassigned and UpdatedDate becomes now.
        /// </summary>
        public void Update(Profile profile)
        {
            if (AccountId != profile.AccountId
                || Id != profile.Id
                || IdentityProvider != profile.IdentityProvider
                || AccountType != profile.AccountType
                || EmailAddress != profile.EmailAddress
                || FirstName != profile.FirstName
                || LastName != profile.LastName
                || FullName != profile.FullName
                || ProfilePictureUrl != profile.ProfilePictureUrl
                || IsMainAccountHolder != profile.IsMainAccountHolder
                || IsLinkedAccount != profile.IsLinkedAccount)
            {
                AccountId = profile.AccountId;
                Id = profile.Id;
                IdentityProvider = profile.IdentityProvider;
                AccountType = profile.AccountType;
                EmailAddress = profile.EmailAddress;
                FirstName = profile.FirstName;
                LastName = profile.LastName;
                FullName = profile.FullName;
                ProfilePictureUrl = profile.ProfilePictureUrl;
                IsMainAccountHolder = profile.IsMainAccountHolder;
                IsLinkedAccount = profile.IsLinkedAccount;
                UpdatedDate = SystemTime.UtcNow;
            }
        }

        /// <summary>
        /// Unlike Update, these single-field setters stamp UpdatedDate even when the new value
        /// equals the old one.
        /// </summary>
        public void UpdateAccountType(AccountType accountType)
        {
            AccountType = accountType;
            UpdatedDate = SystemTime.UtcNow;
        }

        public void UpdateAccountId(string accountId)
        {
            AccountId = accountId;
            UpdatedDate = SystemTime.UtcNow;
        }


        public void UpdateIsMainAccountHolder(bool isMainAccountHolder)
        {
            IsMainAccountHolder = isMainAccountHolder;
            UpdatedDate = SystemTime.UtcNow;
        }

        public void UpdateIsLinkedAccount(bool isLinkedAccount)
        {
            IsLinkedAccount = isLinkedAccount;
            UpdatedDate = SystemTime.UtcNow;
        }

        public void UpdateEmailAddress(string emailAddress)
        {
            EmailAddress = emailAddress;
            UpdatedDate = SystemTime.UtcNow;
        }

        public void UpdateFirstName(string firstName)
        {
            FirstName = firstName;
            UpdatedDate = SystemTime.UtcNow;
        }

        public void UpdateLastName(string lastName)
        {
            LastName = lastName;
            UpdatedDate = SystemTime.UtcNow;
        }

        public void UpdateFullName(string fullName)
        {
            FullName = fullName;
            UpdatedDate = SystemTime.UtcNow;
        }

        public void UpdateIsActiveSyncProfile(bool isActiveSyncProfile)
        {
            IsActiveSyncProfile = isActiveSyncProfile;
            UpdatedDate = SystemTime.UtcNow;
        }

        public void UpdateProfilePictureUrl(string profilePictureUrl)
        {
            ProfilePictureUrl = profilePictureUrl;
            UpdatedDate = SystemTime.UtcNow;
        }
    }
}
