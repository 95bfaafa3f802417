/*
 * Holds a child's profile under an account and applies changes to it with audit stamps from the
 * base class. The constructor and Update both pass the birth date through StartOfDay with a UTC
 * kind, so stored dates take one form whichever path set them. Update and Delete then record the
 * acting user and SystemTime.UtcNow as the last change.
 */
using ProjectHermes.Common.Representations.Enums;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;
using System;

namespace ProjectHermes.Common.Representations.Child
{
    public class Child : BaseRepresentation
    {
        public string AccountId { get; set; }
        public string ChildId { get; set; }
        public string Name { get; set; }
        public Gender Gender { get; set; }
        public DateTime DateOfBirth { get; set; }
        public bool IsPremature { get; set; }
        public string ImageUrl { get; set; }

        public Child()
        {
        }

        public Child(string accountId, string childId, string name, Gender gender, DateTime dateOfBirth, bool isPremature,
            string imageUrl = null, string createdBy = "")
            : base(createdBy)
        {
            AccountId = accountId;
            ChildId = childId;
            Name = name;
            Gender = gender;
            DateOfBirth = dateOfBirth.StartOfDay(DateTimeKind.Utc);
            IsPremature = isPremature;
            ImageUrl = imageUrl;
        }

        public void Update(string name, Gender gender, DateTime dateOfBirth, bool isPremature, string imageUrl,
            string userName)
        {
            Name = name;
            Gender = gender;
            DateOfBirth = dateOfBirth.StartOfDay(DateTimeKind.Utc);
            IsPremature = isPremature;
            ImageUrl = imageUrl;
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }

        public void Delete(string userName)
        {
            // Flags the record through MarkDeleted, then stamps user and time as Update does; the
            // profile fields keep their values.
            MarkDeleted(userName);
            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
