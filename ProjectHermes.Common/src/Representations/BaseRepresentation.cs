/*
 * Holds the identity and audit fields for stored records: an Id, who created and last updated it,
 * when, and a RepresentationState. Subclass constructors chain into the full constructor, and the
 * Change methods and MarkDeleted adjust the audit fields afterward. The date setters cap any date
 * they are given at the current SystemTime.
 */
using ProjectHermes.Common.Representations.Enums;
using VelriVik.Common.Providers;
using System;


namespace ProjectHermes.Common.Representations
{
    public class BaseRepresentation
    {
        public string Id { get; set; } = GuidMaker.NewGuid.ToString();

        public string CreatedBy { get; set; } = "";

        public DateTimeOffset CreationDate { get; set; } = SystemTime.UtcNow;

        public DateTimeOffset UpdatedDate { get; set; } = SystemTime.UtcNow;

        public string UpdatedBy { get; set; } = "";

        /// <summary>
        /// Property initializers give a fresh GUID Id and current dates, and State keeps the enum's
        /// default value.
        /// </summary>
        public BaseRepresentation()
        {
        }

        /// <summary>
        /// The creator doubles as the first updater, both dates are now, and the record starts
        /// Active.
        /// </summary>
        protected BaseRepresentation(string createdBy)
            : this(GuidMaker.NewGuid.ToString(), createdBy, SystemTime.UtcNow, SystemTime.UtcNow, createdBy, RepresentationState.Active)
        {

        }

        protected BaseRepresentation(string id, string createdBy)
            : this(id, createdBy, SystemTime.UtcNow, SystemTime.UtcNow, createdBy, RepresentationState.Active)
        {

        }

        protected BaseRepresentation(string id, string createdBy, DateTimeOffset creationDate, DateTimeOffset updatedDate, string updatedBy, RepresentationState state)
        {
            Id = id;
            CreatedBy = createdBy;
            CreationDate = creationDate;
            UpdatedDate = updatedDate;
            UpdatedBy = updatedBy;
            State = state;
        }

        public RepresentationState State { get; set; }

        public void ChangeCreatedBy(string createdBy)
        {
            CreatedBy = createdBy;
        }

        public void ChangeUpdatedBy(string updatedBy)
        {
            UpdatedBy = updatedBy;
        }

        public void ChangeUpdatedDate(DateTimeOffset updatedDate)
        {
            // Future dates are capped, so a time one hour ahead is stored as the current time
            // instead.
            UpdatedDate = updatedDate <= SystemTime.UtcNow ? updatedDate : SystemTime.UtcNow;
        }

        public void ChangeCreatedDate(DateTimeOffset createdDate)
        {
            CreationDate = createdDate <= SystemTime.UtcNow ? createdDate : SystemTime.UtcNow;
        }

        public void ChangeState(RepresentationState state)
        {
            State = state;
        }

        /// <summary>
        /// Soft delete: the record is kept, its state is set to Deleted, and it is stamped with who
        /// deleted it and when.
        /// </summary>
        internal void MarkDeleted(string userName)
        {
            State = RepresentationState.Deleted;
            UpdatedDate = SystemTime.UtcNow;
            UpdatedBy = userName;
        }
    }
}
