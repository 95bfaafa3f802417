/*
 * Holds one account's pump entries for a single calendar day. The Id joins the account id with the
 * day's row-key form, so the same account and date always map to the same Id. AddPump, UpdatePump
 * and DeletePump each check their input against the list and the day, and they throw before
 * changing anything when a check fails. On success each one stamps this parent's UpdatedBy and
 * UpdatedDate, so a change to any pump shows on the day.
 */
using ProjectHermes.Common.ExtensionMethods;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectHermes.Common.Representations.DailyGeneralEvent
{
    public class DailyGeneralEvent : BaseRepresentation
    {
        public DailyGeneralEvent()
        {
        }

        public DailyGeneralEvent(string accountId, DateTime loggedDate, DateTimeOffset creationDate, string createdBy)
            : this(accountId, new List<PumpEvent>(), loggedDate, createdBy, creationDate, creationDate, createdBy, RepresentationState.Active)
        {
        }

        /// <summary>
        /// LoggedDate is normalized with StartOfDay using the Utc kind, while the Id is built from
        /// the date as it was passed in.
        /// </summary>
        public DailyGeneralEvent(string accountId, IList<PumpEvent> pumps, DateTime loggedDate, string createdBy, DateTimeOffset creationDate, DateTimeOffset updatedDate, string updatedBy, RepresentationState state)
            : base($"{accountId}_{loggedDate.ToRowKeyFormat()}", createdBy, creationDate, updatedDate, updatedBy, state)
        {
            AccountId = accountId;
            Pumps = pumps;
            LoggedDate = loggedDate.StartOfDay(DateTimeKind.Utc);
        }


        public string AccountId { get; set; } = GuidMaker.NewGuid.ToString();

        public IList<PumpEvent> Pumps { get; set; } = new List<PumpEvent>();

        public DateTime LoggedDate { get; set; } = SystemTime.UtcNow.LocalDateTime.Date;

        public void AddPump(PumpEvent pumpEvent)
        {
            // Matching is by Id only, and deleted pumps stay in the list, so their Ids also count
            // as existing.
            if (Pumps.FirstOrDefault(x => x.Id == pumpEvent.Id) != null)
            {
                throw new Exception($"The Pump already exists. Please use UpdatePump instead");
            }

            // DateTimeOffset.Date is the calendar date in the pump's own offset, so 23:30 at
            // +02:00 counts for that local day, not the UTC day.
            if (pumpEvent.LoggedDate.Date != LoggedDate.Date)
            {
                throw new Exception($"The PumpEvent StartTime of {pumpEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {LoggedDate.Date}");
            }

            Pumps.Add(pumpEvent);

            ChangeUpdatedBy(pumpEvent.CreatedBy);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }

        public void UpdatePump(string id, DateTimeOffset loggedDate, double leftBreastAmount, double rightBreastAmount, string notes, IList<string> images, string userName)
        {
            PumpEvent? pumpEvent = Pumps.FirstOrDefault(x => x.Id == id);

            if (pumpEvent == null)
            {
                throw new Exception($"The Pump doesn't exist. Please use AddPump instead");
            }

            if (loggedDate.Date != LoggedDate.Date)
            {
                throw new Exception($"The PumpEvent StartTime of {loggedDate.Date} does not match the DailyChildEvent Date of {LoggedDate.Date}");
            }

            // The pump stamps its own audit fields, and the two lines that follow repeat that on
            // the day.
            pumpEvent.Update(loggedDate, leftBreastAmount, rightBreastAmount, notes, images, userName);

            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }

        public void DeletePump(string id, string userName)
        {
            PumpEvent? pumpEvent = Pumps.FirstOrDefault(x => x.Id == id);

            if (pumpEvent == null)
            {
                throw new Exception($"The PumpEvent cant be found in the Diapers for the DailyGeneralEvent Date of {LoggedDate.Date}");
            }

            // The pump stays in Pumps, marked Deleted, rather than being removed.
            pumpEvent.MarkDeleted(userName);

            ChangeUpdatedBy(userName);
            ChangeUpdatedDate(SystemTime.UtcNow);
        }
    }
}
